/*
 * Wraps an AudioSource as a sound configured by Option delegates. Configuration.Apply resets the
 * sound to defaults and then runs each option in order. Options either set source properties
 * directly, queue effect coroutines that start on each Play, or append steps to a sequence. Play
 * restarts the effects, then runs the step sequence or plays a single clip, and finished, clipless
 * or stopped sounds are handed back to AudioManager for reparenting. Awake and OnDestroy register
 * and deregister the sound with AudioManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Sound : MonoBehaviour
{
	[Serializable]
	public struct Configuration
	{
		public Option[] options;

		public Configuration(Option[] options)
		{
			this.options = options;
		}

		/// <summary>
		/// Defaults are restored first, so options never stack on an earlier configuration, and
		/// later options override earlier ones.
		/// </summary>
		public void Apply(Sound s)
		{
			RestoreDefaults(s);

			for (int i = 0; i < options.Length; i++)
				options[i](s);
		}
	}

	public delegate void Option(Sound sound);

	private struct Step
	{
		public AudioClip clip;
		public AudioClipDatabase.AudioClipGetter clipGetter;
		public Func<Coroutine> effect;
		public bool loop;

		public AudioClip GetClip()
		{
			if (clipGetter != null)
			{
				return clipGetter();
			}
			else
			{
				return clip;
			}
		}
	}
	/// <summary>
	/// A struct, but steps is a shared List, so adding steps through a copied Sequence still
	/// reaches the sound's own list.
	/// </summary>
	private struct Sequence
	{
		public List<Step> steps;
		public Coroutine currentEffect;

		public bool hasSteps { get { return steps.Count > 0; } }

		public void AddStep(AudioClipDatabase.AudioClipGetter clip, bool loop)
		{
			steps.Add(new Step() { clipGetter = clip, loop = loop, effect = null });
		}

		public void AddStep(AudioClipDatabase.AudioClipGetter clip, Func<Coroutine> effect, bool loop)
		{
			steps.Add(new Step() { clipGetter = clip, loop = loop, effect = effect });
		}

		/// <summary>
		/// Reuses the previous step's clip getter so a new effect can continue the same clip; on an
		/// empty list the step has no clip.
		/// </summary>
		public void AddEffectStep(Func<Coroutine> effect, bool loop)
		{
			if (steps.Count > 0)
				steps.Add(new Step() { clipGetter = steps[steps.Count - 1].clipGetter, effect = effect, loop = loop });
			else
				steps.Add(new Step() { clipGetter = null, effect = effect, loop = loop });
		}
	}

	public AudioSource source;
	public AudioChannel channel;
	public BlendedSound blend;
	public AudioClipDatabase.AudioClipGetter clipGetter;
	Sequence sequence;
	bool released;
	List<Func<Coroutine>> effects = new List<Func<Coroutine>>();
	List<Coroutine> currentsEffects = new List<Coroutine>();
	public string cacheName;

	public bool isPlaying { get { return source.isPlaying; } }
	public float volume { get { return source.volume; } set { source.volume = value; } }

	/// <summary>
	/// Only this factory creates the steps list, which Play and RestoreDefaults read.
	/// </summary>
	public static Sound GetObject(string name, Transform parent = null)
	{
		var go = new GameObject(name, typeof(AudioSource), typeof(Sound));
		go.transform.SetParent(parent);
		var sound = go.GetComponent<Sound>();
		sound.source = go.GetComponent<AudioSource>();
		sound.sequence = new Sequence();
		sound.sequence.steps = new List<Step>();
		sound.source.playOnAwake = false;
		return sound;
	}

	void Awake()
	{
		AudioManager.RegisterSound(this);
	}

	void OnDestroy()
	{
		AudioManager.DeregisterSound(this);
	}

	public void AddEffect(Func<Coroutine> effect)
	{
		effects.Add(effect);
	}

	/// <summary>
	/// Returns early when the channel is unchanged; passing null detaches from the old channel
	/// without configuring the source.
	/// </summary>
	public void SetChannel(AudioChannel channel)
	{
		if (this.channel == channel)
			return;

		if (this.channel != null) // remove from previous channel
			this.channel.RemoveSound(this);

		this.channel = channel;

		if (channel == null)
			return;

		channel.AddSound(this);
		channel.ConfigureAudioSource(source);
	}

	public void PlaySound(AudioClip clip)
	{
		source.clip = clip;

		if (blend != null)
		{
			blend.Configure(this);
			StartCoroutine(blend.StartBlend());
		}

		source.Play();

		Invoke("ReturnToAudioManager", clip.length);
	}

	/// <summary>
	/// Coroutines from the previous Play are stopped before each effect factory runs again; null
	/// entries are skipped.
	/// </summary>
	public void Play()
	{
		foreach (var effect in currentsEffects)
			StopCoroutine(effect);

		currentsEffects.Clear();

		foreach (var effect in effects)
			if (effect != null)
				currentsEffects.Add(effect());

		if (sequence.hasSteps)
		{
			StartCoroutine(PlaySequence());
		}
		else
		{
			if (clipGetter != null)
				source.clip = clipGetter();

			// With no clip even after the getter runs, the sound goes straight back to
			// AudioManager without playing.
			if (source.clip == null)
			{
				ReturnToAudioManager();
				return;
			}

			gameObject.name = source.clip.name;
			source.Play();

			if (blend != null)
			{
				blend.Configure(this);
				StartCoroutine(blend.StartBlend());
			}

			// A looping single clip gets no timed return; only Stop hands it back.
			if (!source.loop)
				Invoke("ReturnToAudioManager", source.clip.length);
		}
	}

	/// <summary>
	/// A non-looping step waits its clip length, counted down with deltaTime, or until released. A
	/// looping step waits only for release and then clears the flag. With LoopWithInOut, Release
	/// during the loop step plays the out clip in full before returning, while Release during the
	/// in clip also ends the loop step at once.
	/// </summary>
	public IEnumerator PlaySequence()
	{
		released = false;

		for (int i = 0; i < sequence.steps.Count; ++i)
		{
			var step = sequence.steps[i];

			source.loop = step.loop;
			var clip = step.GetClip();
			source.clip = clip;
			source.Play();

			if (sequence.currentEffect != null)
				StopCoroutine(sequence.currentEffect);

			if (step.effect != null)
				sequence.currentEffect = step.effect();

			if (!source.loop)
			{
				var t = source.clip != null ? source.clip.length : 0f;
				while (!released && t > 0)
				{
					t -= Time.deltaTime;
					yield return 1;
				}
			}
			else
			{
				while (!released)
					yield return 1;

				released = false;
			}
		}

		ReturnToAudioManager();
	}

	/// <summary>
	/// A sequenced source is not stopped here; only the release flag and the immediate return apply
	/// to it.
	/// </summary>
	public void Stop()
	{
		Release();

		if (!sequence.hasSteps)
			source.Stop();

		if (blend != null)
			blend.Stop();

		CancelInvoke("ReturnToAudioManager");
		ReturnToAudioManager();
	}

	public void Release()
	{
		released = true;
	}

	void ReturnToAudioManager()
	{
		AudioManager.Instance.ReparentSoundObject(this);
	}

	public static void Loop(Sound sound)
	{
		sound.source.loop = true;
	}

	/// <summary>
	/// worldPositionStays is false, so the sound keeps its local position relative to t, and it
	/// takes AudioManager's 3D spatial blend.
	/// </summary>
	public static Option AttachTo(Transform t)
	{
		return (sound) =>
		{
			sound.transform.SetParent(t, false);
			sound.source.spatialBlend = AudioManager.SpatialBlend3D;
		};
	}

	public static Option Channel(string channel)
	{
		return (sound) =>
		{
			AudioManager.SetChannel(sound, channel);
		};
	}

	public static Option Fade(float duration)
	{
		return Fade((t) => t, duration);
	}

	public static Option Fade(Func<float, float> easing, float duration)
	{
		return (sound) =>
		{
			sound.AddEffect(() => sound.StartCoroutine(sound._Fade(easing, duration)));
		};
	}

	/// <summary>
	/// t runs from 0 to 1 in steps of deltaTime over duration. With duration 2 and 0.5 s frames,
	/// the volume goes easing(0), easing(0.25), easing(0.5), easing(0.75), then easing(1). A zero
	/// duration ends after one frame.
	/// </summary>
	IEnumerator _Fade(Func<float, float> easing, float duration)
	{
		source.volume = easing(0f);
		var t = 0f;

		while (t < 1f)
		{
			source.volume = easing(t);
			yield return 1;

			t += Time.deltaTime / duration;
		}

		source.volume = easing(1f);
	}

	/// <summary>
	/// Reads sound.clipGetter when the option runs, so all three steps use the getter set by an
	/// earlier option in the same configuration.
	/// </summary>
	public static Option LoopWithFadeInOut(float timeIn, float timeOut)
	{
		return (sound) =>
		{
			var sequence = sound.sequence;
			sequence.AddStep(
				sound.clipGetter,
				() => sound.StartCoroutine(sound._Fade(t => t, timeIn)),
				false);
			sequence.AddStep(sound.clipGetter, true);
			sequence.AddStep(
				sound.clipGetter,
				() => sound.StartCoroutine(sound._Fade(t => 1f - t, timeOut)),
				false);
		};
	}

	/// <summary>
	/// The blended sound comes from AudioManager and goes back to it in RestoreDefaults.
	/// </summary>
	public static Option BlendOverTime(Func<float> blendGetter, string other)
	{
		return (sound) =>
		{
			var blend = AudioManager.GetBlendedSound();
			blend.clipGetter = AudioManager.GetClipGetter(other);
			blend.blendCurve = blendGetter;
			sound.blend = blend;
		};
	}

	public static Option LoopWithInOut(string inClip, string loop, string outClip)
	{
		return (sound) =>
		{
			var sequence = sound.sequence;
			sequence.AddStep(AudioManager.GetClipGetter(inClip), false);
			sequence.AddStep(AudioManager.GetClipGetter(loop), true);
			sequence.AddStep(AudioManager.GetClipGetter(outClip), false);
		};
	}

	public static Option UseCached(string lookup)
	{
		return (sound) =>
		{
			AudioManager.Instance.ApplyCachedOptions(sound, lookup);
		};
	}

	public static Option FallbackClip(string clipName)
	{
		return (sound) =>
		{
			if (sound.clipGetter == null)
				sound.clipGetter = AudioManager.GetClipGetter(clipName);
		};
	}

	public static Option FallbackClip(AudioClip clip)
	{
		return (sound) =>
		{
			if (sound.source.clip == null)
				sound.source.clip = clip;
		};
	}

	public static Option Priority(int priority)
	{
		return (sound) =>
		{
			sound.source.priority = priority;
		};
	}

	public static Option Name(string name)
	{
		return (sound) =>
		{
			sound.name = name;
		};
	}

	public static Option Delay(float delay)
	{
		return (sound) =>
		{
			sound.AddEffect(() =>
			{
				return sound.StartCoroutine(sound._Delay(delay));
			});
		};
	}

	/// <summary>
	/// The source plays muted through the wait, then restarts from the beginning unmuted.
	/// </summary>
	IEnumerator _Delay(float time)
	{
		source.mute = true;

		yield return new WaitForSeconds(time);

		source.Stop();
		source.mute = false;
		source.Play();
	}

	/// <summary>
	/// Also releases any blended sound and stops all coroutines on this component, so fades and
	/// delays end.
	/// </summary>
	public static void RestoreDefaults(Sound sound)
	{
		var source = sound.source;
		source.clip = null;
		source.loop = false;
		source.spatialBlend = 0.0f;
		source.priority = AudioManager.DefaultPriority;
		source.volume = 1f;
		source.mute = false;
		sound.SetChannel(AudioManager.DefaultChannel);
		if (sound.blend != null)
		{
			AudioManager.ReleaseBlendedSound(sound.blend);
			sound.blend = null;
		}
		sound.sequence.steps.Clear();
		sound.effects.Clear();
		sound.StopAllCoroutines(); // halt delays, fades, etc.
		sound.released = false;
		sound.clipGetter = null;
	}
}
