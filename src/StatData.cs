/*
 * Asset that describes one stat: its ID key, localization key, telemetry flag and challenge data.
 */
using UnityEngine;


public class StatData : ScriptableObject
{
    public string statID;

    public string localizationString;

    public bool reportToTelemetry;

    public ChallengeData challengeData;
}
