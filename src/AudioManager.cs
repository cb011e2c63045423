/*
 * Owns a persistent pool of Sound objects and routes all playback through it. Each PlaySound and
 * CacheSound overload takes a Sound from FreeSource, resets it with Sound.RestoreDefaults,
 * attaches a clip getter from the clip database, and applies options. It then either plays the
 * Sound or files it under a cache key. Cached Sounds sit under their own root and stay out of the
 * pool until ClearCachedSound or ResetSounds hands them to ReparentSoundObject. Awake must run
 * first, since it builds the lookups and pools and hooks ResetSounds and RefreshSceneObjects to
 * loading-screen events; several static helpers dereference Instance directly.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;
using System.Collections;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour, ISingleton {

    /// <summary>
    /// Set by the first Awake and cleared by Destroy.
    /// </summary>
    public static AudioManager Instance { get; private set; }

    // Since the sound objects have been chained to the AudioManager,
    // we need to allow fallback if sound comes from an uninstantiated level.
    public static AudioChannel DefaultChannel
    {
        get
        {
            if (Instance != null) return Instance.m_defaultChannel;
            return null;
        }
    }

    public static int DefaultPriority
    {
        get
        {
            if (Instance != null) return Instance.m_defaultPriority;
            return 0;
        }
    }

	[Header("Debug")]
	public bool debugPrintMissingAudioClips = false;

    [Space]
    // Default size of pooled audio objects.
    [Tooltip("Size of pool for available AudioSources")]
    [SerializeField]
    private int m_SoundPoolSize;

    [SerializeField][Range(0f, 1f)]
    private float m_MasterVolume;
    /// <summary>
    /// Falls back to 1, fully 3D, when no manager exists.
    /// </summary>
    public static float SpatialBlend3D { get { return Instance==null?1f:Instance.m_3DSpatialBlend; } }

    [SerializeField][Range(0f, 1f)]
    private float m_3DSpatialBlend = 1f;

    [SerializeField]
    private AudioClipDatabase m_clipDatabase;

    [SerializeField]
    private AudioMixer m_audioMixer;

    [SerializeField]
    private AudioMixer m_musicMixer;

    [SerializeField]
    private AudioChannel[] m_channels;

    [SerializeField]
    private AudioChannel m_musicChannel;

    [SerializeField]
    private int m_defaultPriority;

    [SerializeField]
    private bool m_logActions = false;

    private HashSet<Sound> m_allSounds; // Because managers are made Persistent, OnDistroy won't get called until quit, so if we can get a sound handle per level (via child GameObject). We need to maintain our own list.

    /// <summary>
    /// Keyed by cache ID or clip name; one key can hold several Sounds because CacheAdd appends to
    /// an existing entry.
    /// </summary>
    private Dictionary<string, SoundCache> m_cachedSources;

    /// <summary>
    /// Idle Sounds ready for reuse; ReparentSoundObject keeps a Sound from being queued twice.
    /// </summary>
    private Queue<Sound> m_SoundPool;

    private Queue<BlendedSound> m_BlendedSoundPool;

    /// <summary>
    /// Named option sets stored by CacheOptions and applied by PlaySound(string, string).
    /// </summary>
    private Dictionary<string, Sound.Configuration> m_Configurations;

    private AudioChannel m_defaultChannel;
    private Dictionary<string, AudioChannel> m_channelLookup;
    private AudioListener m_audioListener;

    // Object Roots
    private Transform m_PoolRoot;
    private Transform m_CachedRoot;

    #region Static helper functions
    /// <summary>
    /// Returns null when no manager exists or the ID is not in the database.
    /// </summary>
    public static AudioClipDatabase.AudioClipGetter GetClipGetter(string name)
    {
        if (Instance == null) return null;
        return Instance.m_clipDatabase.GetAudioClipPicker(name);
    }

    public static void RegisterSound(Sound source)
    {
        if (Instance != null)
        {
            Instance.m_allSounds.Add(source);
            Instance.m_defaultChannel.AddSound(source);
        }
    }

    public static void DeregisterSound(Sound source)
    {
        if (Instance != null)
        {
            Instance.m_allSounds.Remove(source);
            Instance.m_defaultChannel.RemoveSound(source);
        }
    }

    public static void RegisterListener(AudioListener listener)
    {
        Instance.m_audioListener = listener;
    }

    /// <summary>
    /// When the pool is empty a new, unparented BlendedSound is created instead.
    /// </summary>
    public static BlendedSound GetBlendedSound()
    {
        if (Instance.m_BlendedSoundPool.Count == 0) return BlendedSound.GetObject();
        else return Instance.m_BlendedSoundPool.Dequeue();
    }

    public static void ReleaseBlendedSound(BlendedSound bs)
    {
        bs.transform.SetParent(Instance.transform, false);
        Instance.m_BlendedSoundPool.Enqueue(bs);
    }

    public static void SetChannel(Sound s, string channel)
    {
        AudioChannel targetChannel = Instance.m_defaultChannel;

        // On a failed lookup TryGetValue writes null into targetChannel, so the default has to be
        // restored on the next line.
        if (!string.IsNullOrEmpty(channel) && !Instance.m_channelLookup.TryGetValue(channel, out targetChannel))
        {
            targetChannel = Instance.m_defaultChannel;
        }

        s.SetChannel(targetChannel);
    }

    public static void SetChannelVolume(string channel, float volume)
    {
        AudioChannel targetChannel = null;
        
        if (!string.IsNullOrEmpty(channel) && Instance.m_channelLookup.TryGetValue(channel, out targetChannel))
        {
            targetChannel.Volume = volume;
        }
    }
    
    public static float GetChannelVolume(string channel)
    {
        AudioChannel targetChannel = null;
        
        if (!string.IsNullOrEmpty(channel) && Instance.m_channelLookup.TryGetValue(channel, out targetChannel))
        {
            return targetChannel.Volume;
        }
        
        // Returns -1 for an empty or unknown channel name, so callers must check for it.
        return -1.0f;
    }

    public static void SetChannelMuted( string channel, bool muted)
    {
        AudioChannel targetChannel = null;
        
        if (!string.IsNullOrEmpty(channel) && Instance.m_channelLookup.TryGetValue(channel, out targetChannel))
        {
            // Unmuting restores defaultVolume rather than the level before muting: set 0.3, mute,
            // then unmute, and the channel ends at defaultVolume.
            targetChannel.Volume = muted ? 0f : targetChannel.defaultVolume;
        }
    }
    
    public static void SetSnapshot(string name)
    {
        AudioMixerSnapshot snapshot = Instance.m_audioMixer.FindSnapshot(name);

        if (snapshot != null)
        {
            // A zero transition time switches at once; an unknown snapshot name changes nothing.
            snapshot.TransitionTo(0.0f);
        }
    }
    #endregion

    #region Sound Methods
    /// <summary>
    /// Plays a sound given an AudioClip.
    /// </summary>
    /// <param name="clip">The AudioClip we want to play</param>
    [Obsolete("Use PlaySound(string clipName, params Sound.Option[] options) instead!")]
    public void PlaySound(AudioClip clip, params Sound.Option[] options)
    {
        Sound source = FreeSource();
        if (source == null) return; // pool is full.

        // Have to set the clip name so that the prefab name is correct for Cache ID Operation!
        if ( clip != null)
        {
            source.name = clip.name;
        }
        else
        {
            source.name = "Sound";
        }
        
        // The clip and options are applied after RestoreDefaults, so they override whatever it
        // sets.
        Sound.RestoreDefaults(source);

        source.source.clip = clip;

        for (int i = 0; i < options.Length; ++i) options[i].Invoke(source);

        source.PlaySound(clip);
    }

    public void PlaySound(string clipName, params Sound.Option[] options)
    {
        AudioClipDatabase.AudioClipGetter getter = null;
        if (!string.IsNullOrEmpty(clipName))
        {
            getter = GetClipGetter(clipName);
        }
        
        // An empty or unknown name still plays, with a null getter.
        PlaySound(getter, options);
    }

    public void PlaySound(string clipName, string configurationName)
    {
        AudioClipDatabase.AudioClipGetter getter = null;
        if (!string.IsNullOrEmpty(clipName))
        {
            getter = GetClipGetter(clipName);
        }

        Sound source = FreeSource();
        if (source == null) return;
        source.name = clipName;
        
        Sound.RestoreDefaults(source);
        
        source.clipGetter = getter;

        // configurationName must not be null, since Dictionary.TryGetValue throws on a null key;
        // an unknown name leaves the defaults in place.
        ApplyCachedOptions(source, configurationName);

        source.Play();
    }

    public void PlaySound(AudioClipDatabase.AudioClipGetter clipGetter, params Sound.Option[] options)
    {
        Sound source = FreeSource();
        if (source == null) return;

        Sound.RestoreDefaults(source);

        source.clipGetter = clipGetter;
        
        for (int i = 0; i < options.Length; ++i) options[i].Invoke(source);
        
        source.Play();
    }

    /// <summary>
    /// Prepares a Sound without playing it, parked under the cached root for PlayCachedSound.
    /// Repeated calls with the same key add more Sounds to that cache, and all of them play
    /// together.
    /// </summary>
    public void CacheSound(string cacheID, string clipName, params Sound.Option[] options)
    {
        AudioClipDatabase.AudioClipGetter getter = null;
        if (!string.IsNullOrEmpty(clipName))
        {
            getter = GetClipGetter(clipName);
        }

        Sound source = FreeSource();
        if (source == null) return; // pool is full.

        // Have to set the clip name so that the prefab name is correct for Cache ID Operation!
        if ( !string.IsNullOrEmpty(cacheID))
        {
            source.name = cacheID;
            CacheAdd(cacheID, source);
        }
        else
        {
            source.name = clipName;
            CacheAdd(clipName, source);
        }

        source.transform.SetParent(m_CachedRoot, false);

        Sound.RestoreDefaults(source);

        source.clipGetter = getter;

        for (int i = 0; i < options.Length; ++i)
            options[i].Invoke(source);
    }

    /// <summary>
    /// Leaves the AudioSource without a clip, so one of the options has to supply it. An empty
    /// cacheID registers the Sound under no key.
    /// </summary>
    public void CacheSound(string cacheID, params Sound.Option[] options)
    {
        Sound source = FreeSource();
        if (source == null) return; // pool is full.

        if (!string.IsNullOrEmpty(cacheID))
        {
            source.name = cacheID;
            CacheAdd(cacheID, source);
        }

        source.transform.SetParent(m_CachedRoot, false);

        Sound.RestoreDefaults(source);

        source.source.clip = null;
        
        for ( int i = 0; i < options.Length; ++i )
        {
            options[i].Invoke(source);
        }
    }

    public void PlayCachedSound(string name)
    {
        SoundCache cache;

        // An unknown name does nothing.
        if (m_cachedSources.TryGetValue(name, out cache)) cache.Play();
    }
    
    public void CacheOptions(string cacheID, params Sound.Option[] options)
    {
        // Reusing an ID replaces the earlier configuration.
        m_Configurations[cacheID] = new Sound.Configuration(options);
    }

    public void ApplyCachedOptions(Sound s, string configurationName)
    {
        Sound.Configuration config;

        if (m_Configurations.TryGetValue(configurationName, out config)) config.Apply(s);
    }

	public void ClearCachedSound( string cacheID )
	{
		SoundCache cache = null;
		
		if ( m_cachedSources.TryGetValue(cacheID, out cache ) )
		{
			// The entry is removed before reparenting so that IsCached returns false; otherwise
			// ReparentSoundObject would return early and the Sounds would never reach the pool.
			m_cachedSources.Remove(cacheID);

            foreach (Sound s in cache.sounds)
            {
                s.cacheName = string.Empty;
                ReparentSoundObject(s);
            }
		}
	}

	public bool IsCached( Sound sound )
	{
		SoundCache cache = null;

		bool hasKey = sound != null && !string.IsNullOrEmpty(sound.cacheName) && m_cachedSources.TryGetValue(sound.cacheName, out cache);

		// Membership is checked as well, because a Sound's cacheName can name a cache that no
		// longer holds it.
		return hasKey && cache != null && cache.Contains(sound);
	}

    public void StopSound(string cacheID)
    {
        SoundCache cache = null;

        if (m_cachedSources.TryGetValue(cacheID, out cache)) cache.Stop();
    }

    public void ReparentSoundObject(Sound sound)
    {
        // Queue.Contains is a linear scan; the check stops one Sound from being handed out twice.
        if (IsCached(sound) || m_SoundPool.Contains(sound)) return;

        sound.transform.SetParent(m_PoolRoot, false);
        m_SoundPool.Enqueue(sound);

        // An attached blend goes back to its own pool, parented to the manager and reset.
        if (sound.blend != null)
        {
            m_BlendedSoundPool.Enqueue(sound.blend);
            sound.blend.transform.SetParent(transform, false);
            sound.blend.Reset();
        }
    }
    #endregion

    #region private functions
    /// <summary>
    /// Takes an idle Sound when one is queued. Otherwise it creates one only while m_allSounds is
    /// below m_SoundPoolSize. For example, with a size of 8 and an empty queue, 5 tracked Sounds
    /// leads to a new Sound, while 8 returns null.
    /// </summary>
    private Sound FreeSource()
    {
        Sound candidate = null;

        if (m_SoundPool.Count == 0)
        {
            if (m_allSounds.Count >= m_SoundPoolSize)
            {
                // Nothing we can do here, sounds all playing
            }
            else
            {
                candidate = Sound.GetObject("Sound", transform);
                m_allSounds.Add(candidate);
            }
        }
        else
        {
            candidate = m_SoundPool.Dequeue();
        }

        // Detached to the scene root; callers reparent the Sound if they need to.
        if (candidate != null) candidate.transform.parent = null;

        return candidate;
    }

    /// <summary>
    /// Runs at load start. The cache dictionary is cleared first so that IsCached is false and
    /// cached Sounds also return to the pool.
    /// </summary>
    private void ResetSounds()
    {
        if (m_cachedSources != null) m_cachedSources.Clear();

        if (m_allSounds != null)
        {
            foreach (Sound s in m_allSounds)
            {
                s.Stop();
                ReparentSoundObject(s);
            }
        }
    }

    private void RefreshSceneObjects()
    {
        AudioListener listener = FindObjectOfType<AudioListener>();

        // Keeps the previous listener if the new scene has none.
        if (listener != null) m_audioListener = listener;
    }

    private void CacheAdd(string key, Sound s)
    {
        SoundCache cache;

        if (!m_cachedSources.TryGetValue(key, out cache))
        {
            cache = new SoundCache();
            m_cachedSources.Add(key, cache);
        }

        s.cacheName = key;
        cache.AddSound(s);
    }
    #endregion

    #region MonoBehaviour functions
    void Awake()
    {
        // Later copies destroy themselves so only one manager survives.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        SingletonList.Add(Instance);
        SingletonHost.Instance.Subsume(gameObject, true);

        m_channelLookup = new Dictionary<string, AudioChannel>();
        m_cachedSources = new Dictionary<string, SoundCache>();
        m_allSounds = new HashSet<Sound>();

        for (int i = 0; i < m_channels.Length; ++i)
        {
            // Add throws on a repeated mixerGroupName, so the music channel's name must also
            // differ from every other channel's.
            m_channelLookup.Add(m_channels[i].mixerGroupName, m_channels[i]);
            m_channels[i].Configure(m_audioMixer);

            // If several channels are marked default the last wins; with none, m_defaultChannel
            // stays null and the pool loop below fails.
            if (m_channels[i].isDefault) m_defaultChannel = m_channels[i];
        }

        m_channelLookup.Add(m_musicChannel.mixerGroupName, m_musicChannel);
        m_musicChannel.Configure(m_musicMixer);
        
        m_PoolRoot = new GameObject("Sound Pool").transform;
        m_CachedRoot = new GameObject("Cached Sounds").transform;

        m_PoolRoot.SetParent(transform, false);
        m_CachedRoot.SetParent(transform, false);

        m_SoundPool = new Queue<Sound>();
        for (int i = 0; i < m_SoundPoolSize; ++i)
        {
            Sound s = Sound.GetObject("Sound", m_PoolRoot);
            m_SoundPool.Enqueue(s);
            m_defaultChannel.ConfigureAudioSource(s.source);
        }

        m_BlendedSoundPool = new Queue<BlendedSound>();
        m_Configurations = new Dictionary<string, Sound.Configuration>();

        // Used only when no listener was registered before Awake.
        if (m_audioListener == null) m_audioListener = GetComponent<AudioListener>();

        LoadingScreen.RegisterOnLoadStartCallback(ResetSounds);
        LoadingScreen.RegisterOnLoadCompleteCallback(RefreshSceneObjects);
        RefreshSceneObjects();
    }
    #endregion

    /// <summary>
    /// Returns every Sound to the pool and clears the singleton.
    /// </summary>
    public void Destroy()
    {
        ResetSounds();
        SingletonList.Remove(Instance);
        Instance = null;
    }

    void OnDestroy()
    {
        // Only the live instance tears down; duplicates destroyed in Awake leave Instance alone.
        if (Instance == this) Destroy();
    }

    /// <summary>
    /// The list is created lazily in AddSound; CacheAdd always adds a Sound right after creating a
    /// cache, so Contains, Play and Stop never see a null list.
    /// </summary>
    private class SoundCache
    {
        public List<Sound> sounds;

        public bool Contains(Sound s)
        {
            return sounds.Contains(s);
        }

        public void AddSound(Sound s)
        {
            if (sounds == null) sounds = new List<Sound>();
            sounds.Add(s);
        }

        public void Play()
        {
            for (int i = 0; i < sounds.Count; ++i)
            {
                Sound s = sounds[i];
                s.Play();
            }
        }

        public void Stop()
        {
            for (int i = 0; i < sounds.Count; ++i)
            {
                sounds[i].Stop();
            }
        }
    }
}
