/*
 * Crossfades between a primary Sound and a secondary AudioSource by splitting one volume between
 * them: primary gets (1 - blend) * volume and secondary gets blend * volume. StartBlend runs as a
 * coroutine that samples blendCurve each frame until StopBlending is called. AudioManager pools
 * these objects: GetObject creates one, Configure attaches it to a Sound and copies its routing,
 * and Reset clears it for reuse.
 */
using UnityEngine;
using System;
using System.Collections;

public class BlendedSound : MonoBehaviour {
    public AudioClipDatabase.AudioClipGetter clipGetter;

    public Sound primary;
    public AudioSource secondary;

    private float _volume;
    public float volume {
        get { return _volume; }
        set { _volume = value; UpdateBlend(); }
    }

    public bool isPlaying { get { return primary.isPlaying || secondary.isPlaying; } }

    private float _blend;
    public float blend {
        get { return _blend; }
        set { _blend = value; UpdateBlend(); }
    }

    /// <summary>
    /// Called once per frame while blending; it should return a value in 0..1.
    /// </summary>
    public Func<float> blendCurve;

    public static BlendedSound GetObject(Transform parent = null)
    {
        GameObject g = new GameObject("Blend Secondary", new Type[] { typeof(AudioSource), typeof(BlendedSound) });
        g.transform.SetParent(parent, false);
        BlendedSound me = g.GetComponent<BlendedSound>();
        me.secondary = g.GetComponent<AudioSource>();
        me.secondary.playOnAwake = false;
        me.Reset();
        return me;
    }

    public void Configure(Sound primary)
    {
        // Parented under the primary so it follows the primary's position.
        gameObject.transform.SetParent(primary.transform, false);

        this.primary = primary;
        AudioSource ps = primary.source;

        secondary.outputAudioMixerGroup = ps.outputAudioMixerGroup;
        secondary.loop = ps.loop;
        secondary.priority = ps.priority;
        secondary.spatialBlend = ps.spatialBlend;
    }

    public void Reset()
    {
        StopBlending();

        // The backing fields are written directly because the property setters call UpdateBlend,
        // which reads primary, and primary is nulled here.
        _volume = 1;
        _blend = 0;
        primary = null;
 
        secondary.clip = null;
        secondary.volume = 0;
    }

    public IEnumerator StartBlend()
    {
        isBlending = true;

        if (clipGetter != null)
        {
            secondary.clip = clipGetter();
        }

        secondary.Play();

        // With a curve returning 0.25 and volume 0.8, primary plays at 0.6 and secondary at 0.2.
        float next = blendCurve();

        while (isBlending)
        {
            blend = next;
            // After StopBlending the loop ends on the next resume and the last blend stays in
            // effect.
            yield return 1;
            next = blendCurve();
        }
    }

    private bool isBlending = false;

    public void StopBlending()
    {
        isBlending = false;
    }

    public void Stop()
    {
        StopBlending();
        secondary.Stop();
    }

    private void UpdateBlend()
    {
        // Requires primary to be set by Configure.
        primary.volume = (1f - blend) * volume;
        secondary.volume = blend * volume;
    }
}
