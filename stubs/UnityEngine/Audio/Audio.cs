// Stand-in for the Unity engine's audio (AudioSource, AudioClip, AudioListener, and UnityEngine.Audio's AudioMixer, AudioMixerGroup, AudioMixerSnapshot): sources and mixers keep what is set on them; no sound is played or mixed.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    /// <summary>A sound asset; no audio data is loaded, so its length is 0 seconds.</summary>
    public sealed class AudioClip : Object
    {
        public float length { get { return 0f; } }
    }

    /// <summary>The ears of the scene; nothing is heard.</summary>
    public sealed class AudioListener : Behaviour
    {
    }

    /// <summary>A sound emitter: keeps its clip and settings; it plays from Play until Stop, silently.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1f;
        public int priority { get; set; } = 128;
        public float spatialBlend { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>A mixer: keeps the values set on its parameters; the mixer asset's groups and snapshots are not loaded: a group is made for the path asked for, there are no snapshots.</summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            m_Values[name] = value;
            return true;
        }

        /// <summary>False when no value has been set for that name.</summary>
        public bool GetFloat(string name, out float value)
        {
            return m_Values.TryGetValue(name, out value);
        }

        /// <summary>The asset's groups are not loaded: the group asked for is there, named after the path.</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            AudioMixerGroup group = new AudioMixerGroup();
            group.name = subPath;
            return new AudioMixerGroup[] { group };
        }

        public AudioMixerSnapshot FindSnapshot(string name)
        {
            return null;
        }
    }

    public class AudioMixerGroup : Object
    {
    }

    public class AudioMixerSnapshot : Object
    {
        /// <summary>Blends the mixer to this snapshot: nothing is mixed here.</summary>
        public void TransitionTo(float timeToReach)
        {
        }
    }
}
