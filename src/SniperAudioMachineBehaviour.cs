/*
 * Animator state behaviour that fires one sound each time the state's normalized time passes
 * playAtTime plus a whole number of loops. With no clipName, it routes the chosen Sound to the
 * matching Sniper.Instance handler. With a clipName, it plays that clip on the sniper channel.
 */
using UnityEngine;

public class SniperAudioMachineBehaviour : StateMachineBehaviour 
{
    [System.Serializable]
    public enum Sound 
    {
        MagOut,
        MagIn,
        BoltCycle,
        BoltOut,
        BoltIn,
        BodyFall,
        PouchOut,
        SlapGun,
    }

    public Sound toPlay;
    public string clipName;
    public float playAtTime;

    private float nextPlayTime;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Resets the threshold on entry, so a re-entered state plays again at playAtTime.
        nextPlayTime = playAtTime;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The integer part of normalizedTime counts completed loops, so with playAtTime 0.3 the
        // sound plays at 0.3, 1.3, 2.3 and so on.
        if (stateInfo.normalizedTime >= nextPlayTime)
        {
            Play();
        }
    }

    private void Play()
    {
        if (string.IsNullOrEmpty(clipName))
        {
            switch (toPlay)
            {
                case Sound.BodyFall:
                    Sniper.Instance.OnBodyFall();
                    break;
                case Sound.MagOut:
                    Sniper.Instance.OnMagOut();
                    break;
                case Sound.MagIn:
                    Sniper.Instance.OnMagIn();
                    break;
                case Sound.BoltCycle:
                    Sniper.Instance.OnBoltCycle();
                    break;
                case Sound.BoltOut:
                    Sniper.Instance.OnBoltOut();
                    break;
                case Sound.BoltIn:
                    Sniper.Instance.OnBoltIn();
                    break;
                case Sound.PouchOut:
                    Sniper.Instance.OnMagPouchOut();
                    break;
                case Sound.SlapGun:
                    Sniper.Instance.OnSlapGun();
                    break;
            }
        }
        else
        {
            AudioManager.Instance.PlaySound(clipName, global::Sound.Channel(SniperAudio.SniperChannel));
        }

        // Moving the threshold forward by one whole loop allows one play per loop. If
        // normalizedTime has already passed several thresholds, one play happens per update until
        // it catches up.
        nextPlayTime++;
    }
}
