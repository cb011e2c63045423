/*
 * A shared asset: each distinct style gets its own mesh and intensity-curve texture.
 */
using UnityEngine;

public class LensDebrisProjectorStyle : ScriptableObject
{
	public AnimationCurve intensityCurve;

	public float maxSize = 0.2f;
}
