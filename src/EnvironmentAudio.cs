/*
 * Starts the named background sound looping and switches the mixer to the Indoors or Outdoors
 * snapshot on start.
 */
using System;
using Random = UnityEngine.Random;

public class EnvironmentAudio : UnityEngine.MonoBehaviour
{

    public string BackgroundAudio;

    public bool IsIndoors;


    public void Start()
    {
        AudioManager.Instance.PlaySound(BackgroundAudio, Sound.Loop);
        AudioManager.SetSnapshot(IsIndoors ? "Indoors" : "Outdoors");
    }
}
