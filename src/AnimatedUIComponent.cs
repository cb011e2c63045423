/*
 * Base for UI animators: calls Animate on each frame where the public parameter differs from its
 * last value, so a parameter that stays at its initial 0 never triggers it.
 */
using UnityEngine;

public class AnimatedUIComponent : MonoBehaviour
{
	public float animationParameter;

	float lastUpdate;

	public virtual void Animate(float t)
	{

	}

	void Update()
	{
		if (lastUpdate != animationParameter)
		{
			Animate(animationParameter);
			lastUpdate = animationParameter;
		}
	}
}
