/*
 * Keeps a table from string IDs to groups of clips and returns a random clip from the matching
 * group on each request. OnEnable builds the lookup from the serialized array, so the indexer and
 * GetAudioClipPicker need it to have run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioClipDatabase : ScriptableObject {
	[System.Serializable]
	public struct SoundIDClipPair {
		public string ID;
		public LazyAudioClip[] clips;

		public AudioClip GetRandomClip()
		{
			// An empty group yields null. Random.Range with int arguments excludes the upper
			// bound, so three clips give index 0, 1 or 2.
			if (clips.Length <= 0) return null;
			else return clips[Random.Range(0, clips.Length)].Value;
		}

		/// <summary>
		/// Each read can return a different clip from the group.
		/// </summary>
		public AudioClip clip 
		{
			get { return GetRandomClip(); }
		}
	}

	public delegate AudioClip AudioClipGetter();

	[SerializeField]
	protected SoundIDClipPair[] m_AudioClips;

	private Dictionary<string, SoundIDClipPair> m_ClipLookup;

	public AudioClip this[string id] {
		get {
			SoundIDClipPair spc;
			if (string.IsNullOrEmpty(id) || !m_ClipLookup.TryGetValue(id, out spc)) return null;
			return spc.clip;
		}
	}

	public AudioClipGetter GetAudioClipPicker(string id)
	{
		SoundIDClipPair clip;
		if (string.IsNullOrEmpty(id) || !m_ClipLookup.TryGetValue(id, out clip)) return null;
		// Returns a delegate bound to a copy of the pair, so each call to it picks a new random
		// clip.
		return clip.GetRandomClip;
	}

	void OnEnable()
	{
		m_ClipLookup = new Dictionary<string, SoundIDClipPair>();
		foreach (SoundIDClipPair soundclip in m_AudioClips)
		{
			// Uses the indexer rather than Add, so a repeated ID does not throw and the later
			// entry wins.
			m_ClipLookup[soundclip.ID] = soundclip;
		}
	}
}
