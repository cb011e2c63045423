using System.Collections.Generic;

using UnityEngine;

// This is a global settings list that is used to keep track of the relevent settings for ragdoll deaths
public class RagdollSettings : MonoBehaviour, ISingleton
{
	/// <summary>
	/// Per-animation ragdoll delays, bullet impact and force. Default values cover animations
	/// without an entry.
	/// </summary>
	[System.Serializable]
	public class RagdollEntry
	{
		public DeathAnim Anim;
		public Vector2 Delays;
		public float BulletImpact;
		public float Force = 1000.0f;
	}
	
	public List<RagdollEntry> Data;

	public Vector2 DefaultDelay;

	public float DefaultForce;
	public float DefaultBulletImpact;
	
	public float LimbForcePct;
	
	public int QueueSize = 5;
	
	#region static

	private static RagdollSettings _Instance;

	public static RagdollSettings Instance
	{
		get { return _Instance; }
	}

	private void Awake()
	{
		// The most recent Awake wins, so a second instance replaces the first in Instance.
		_Instance = this;

		SingletonList.Add(_Instance);
	}
	
	public void Destroy()
	{
		// Instance is cleared on destroy, so callers must handle null after teardown.
		SingletonList.Remove(_Instance);
		_Instance = null;
	}
	
	private void OnDestroy()
	{
		Destroy();
	}

	#endregion

}
