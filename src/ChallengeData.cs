/*
 * Serializable challenge definition: an enabled flag, a required mode unlock, gun, card and tier,
 * integer thresholds and description text.
 */
using UnityEngine;

[System.Serializable]
public class ChallengeData
{
    public bool enabled = false;

    public ERequiredModeUnlock RequiredUnlock;
    public Gun RequiredGun;
    public DeploymentCard RequiredCard;
    public int RequiredTier;
    public int[] thresholds;
    public string description;

    public enum ERequiredModeUnlock
    {
        None = 0,
        Assault = 1,
        Shotgun = 2,
        Sniper = 3,
        Gear = 4
    }
}
