/*
 * Pushes one animation value to a set of animated components and nested groups, optionally
 * remapping it through the group's curve first; null entries are skipped.
 */
using UnityEngine;

public class AnimatedUIComponentGroup : MonoBehaviour
{
	public AnimatedUIComponent[] animatedComponents;
	public AnimatedUIComponentGroup[] subGroups;

	public AnimationCurve groupCurve;
	public bool useGroupCurve;

	public void Animate(float t)
	{
		if (useGroupCurve)
		{
			t = groupCurve.Evaluate(t);
		}

		if (animatedComponents != null)
		{
			for (int i = 0; i < animatedComponents.Length; ++i)
			{
				if (animatedComponents[i] != null)
				{
					animatedComponents[i].Animate(t);
				}
			}
		}

		if (subGroups != null)
		{
			for (int i = 0; i < subGroups.Length; ++i)
			{
				if (subGroups[i] != null)
				{
					// Subgroups receive the already-remapped value and may apply their own curve
					// on top, so curves compose down the hierarchy.
					subGroups[i].Animate(t);
				}
			}
		}
	}
}
