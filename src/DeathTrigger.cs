/*
 * On death, finds the object named TargetName among spawned instances, or else in the scene by
 * game object name, and fires every listed trigger in order on the first Animator in it or its
 * children.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeathTrigger : IOComponent
{
	[Tooltip("Name of the interactive object or game object to receive the animation trigger.")]
	public string TargetName;

	[Tooltip("Animation Triggers")]
	public List<string> Triggers;

	public override void OnDeath()
	{
		GameObject targetObject;
		if (ScriptManager.Instance.SpawnedInstances.ContainsKey(TargetName))
		{
			targetObject = ScriptManager.Instance.SpawnedInstances[TargetName].gameObject;
		}
		else
		{
			targetObject = GameObject.Find(TargetName);
		}
		Animator animator = targetObject.GetComponentInChildren<Animator>();
		for (int i = 0; i < Triggers.Count; i++)
		{
			animator.SetTrigger(Triggers[i]);
		}
	}
}
