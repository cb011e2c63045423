/*
 * Drives the color of the attached Graphic from a Gradient sampled at the animation parameter,
 * either replacing the color or adding to or multiplying the color captured in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Graphic))]
public class AnimatedGraphicColor : AnimatedUIComponent
{
	public Gradient colors;

	public enum AnimationType
	{
		SetColor,
		AddColor,
		MultiplyColor,
	}

	public AnimationType animationType;	

	Graphic graphic;
	Color basecolor;

	void Awake()
	{
		graphic = GetComponent(typeof(Graphic)) as Graphic;
		basecolor = graphic.color;
	}

	public override void Animate(float t)
	{
		if (graphic != null)
		{
			switch (animationType)
			{
				case AnimationType.SetColor:
					graphic.color = colors.Evaluate(t);
					break;

				case AnimationType.AddColor:
					graphic.color = basecolor + colors.Evaluate(t);
					break;

				case AnimationType.MultiplyColor:
					// Example: base (1, 0.5, 0.5, 1) times a gradient sample of (0.5, 1, 1, 1)
					// gives (0.5, 0.5, 0.5, 1).
					graphic.color = basecolor * colors.Evaluate(t);
					break;
			}
		}
	}
}
