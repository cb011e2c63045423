/*
 * Binds a named channel to an AudioMixer group and its exposed volume parameter, and applies the
 * channel's loop and priority settings to AudioSources. Configure runs first: it finds the group,
 * wraps the exposed float named "<group> Volume", then pushes defaultVolume through the Volume
 * mapping. After that, ConfigureAudioSource routes sources to the group it found.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;
using System.Collections.Generic;

[Serializable]
public class AudioChannel 
{
    private const string k_VolumeFormatString = "{0} Volume";

    public string mixerGroupName;
    /// <summary>
    /// Caches one exposed mixer parameter. Setting Value updates both the cache and the mixer, and
    /// Refresh re-reads the mixer, falling back to 1 when the parameter cannot be read.
    /// </summary>
    private struct MixerProperty 
    {
        public MixerProperty(AudioMixer mixer, string key) 
        {
            _value = 0f;
            this.mixer = mixer;
            this.key = key;

            Refresh();
        }

        public void Refresh() 
        {
            float value;
            if (!mixer.GetFloat(key, out value))
                value = 1f;

            _value = value;
        }

        public float Value {
            get { return _value; }
            set
            {
                _value = value;
                mixer.SetFloat(key, value);
            }
        }

        private float _value;
        private AudioMixer mixer;
        private string key;
    }
    [Tooltip("Maxe sure only one of these is set as default! This is the channel sounds will play on when none is specified")]
    public bool isDefault;
    [Tooltip("Loop tracks in this channel?")]
    public bool loopTracks;
    [Tooltip("Priority for tracks on this channel (-1 = use default AudioManager priority)")]
    public int priority = -1;

    private MixerProperty volume;
    [NonSerialized]
    public AudioMixerGroup mixer;
    public float defaultVolume = 0.75f;

    private HashSet<Sound> sounds = new HashSet<Sound>();

    public float Volume {
        // 0 = -80dB, 1 = 0dB
        get { return 1 - Mathf.Sqrt(Mathf.Max(0f, volume.Value / -80f)); }
        // The setter maps 0..1 onto -80..0 dB along an ease-out curve, and the getter inverts it.
        // For 0.75: 1-(0.25*0.25)=0.9375, giving -80+80*0.9375=-5 dB; reading back -5 dB gives
        // 1-sqrt(0.0625)=0.75. Max clamps any positive dB reading to a volume of 1.
        set {
            volume.Value = Mathf.Lerp(-80f, 0f, 1- ((1-value)*(1-value)));
        }
    }

    public void AddSound(Sound s) {
        sounds.Add(s);
    }

    public void RemoveSound(Sound s) {
        sounds.Remove(s);
    }

    public void Configure(AudioMixer mixer) {
        AssignMixerGroup(mixer);

        if (this.mixer != null) {
            string key = string.Format(k_VolumeFormatString, mixerGroupName);
            volume = new MixerProperty(mixer, key);
        }

        Volume = defaultVolume;
    }

    void AssignMixerGroup(AudioMixer mixer) {
        AudioMixerGroup[] groups = mixer.FindMatchingGroups(mixerGroupName);
        if (groups.Length == 0) {
            return;
        }

        // The first group whose name ends with mixerGroupName wins; if none matches, mixer keeps
        // its previous value.
        int index = -1;
        for (int i = 0; i < groups.Length; i++)
        {
            if (groups[i].name.EndsWith(mixerGroupName))
            {
                index = i;
                break;
            }
        }

        if (index < 0) {
            return;
        }
        
        this.mixer = groups[index];
    }

    public void ConfigureAudioSource(AudioSource source) {
        source.outputAudioMixerGroup = mixer;
        source.loop = loopTracks;
        // Only positive values are applied, so -1 and 0 leave the source's own priority unchanged.
        if (priority > 0) {
            source.priority = priority;
        }
    }
}
