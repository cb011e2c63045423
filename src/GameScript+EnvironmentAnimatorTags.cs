/*
 * Fires the named Animator trigger on the scene object whose tag equals the enum value's name. It
 * returns true whenever that object exists, even without an Animator.
 */
using UnityEngine;

public partial class GameScript : ScriptableObject
{
	public enum EnvironmentAnimatorTags
	{
		Environment_Animated_A,
		Environment_Animated_B,
		Environment_Animated_C
	}

	public bool TriggerAnimator(GameScript.EnvironmentAnimatorTags tag, string triggerName)
	{
		GameObject target = GameObject.FindGameObjectWithTag(tag.ToString());
		if (target != null)
		{
			Animator anim = target.GetComponent<Animator>();
			if (anim != null)
			{
				anim.SetTrigger(triggerName);
			}

			return true;
		}

		return false;
	}
}
