/*
 * Sets the attached Slider's value from a caller-supplied function of the animation parameter,
 * writing only when the result differs from the current value; without a function it does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
public class AnimatedSlider : AnimatedUIComponent
{
	public delegate float ValueCallback(float t);
	public ValueCallback ValueGetter;

	Slider sliderComponent;

	void Awake()
	{
		sliderComponent = GetComponent<Slider>();
	}

	public override void Animate(float t)
	{
		if (sliderComponent != null && ValueGetter != null)
		{
			float val = ValueGetter(t);
			if (val != sliderComponent.value)
			{
				sliderComponent.value = val;
			}
		}
	}
}
