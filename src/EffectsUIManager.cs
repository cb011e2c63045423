/*
 * Holds the blood-splat and hit-marker UI references behind a static Instance, adding itself to
 * SingletonList on Awake and removing itself on destroy.
 */
using UnityEngine;

public class EffectsUIManager : MonoBehaviour, ISingleton
{
	private static EffectsUIManager _Instance;

	public UIBloodSplats uiBloodSplats;

	public UIBloodSplats uiHitMarkers;

	public static EffectsUIManager Instance
	{
		get
		{
			return _Instance;
		}
	}

	private void Awake()
	{
		// The most recent instance to wake replaces any earlier one.
		_Instance = this;
		SingletonList.Add(_Instance);
	}

	public void Destroy()
	{
		SingletonList.Remove(_Instance);
		_Instance = null;
	}

	private void OnDestroy()
	{
		Destroy();
	}
}
