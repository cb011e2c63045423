/*
 * Samples curve alone in Single mode. In MinMax mode it blends curve and curve2 at the same input,
 * by seed or a given factor that Mathf.Lerp clamps to 0–1; for example, 0.25 gives ¾ of curve plus
 * ¼ of curve2.
 */
using UnityEngine;

[System.Serializable]
public class ExtendedAnimationCurve 
{
	public enum Mode
	{
		Single,
		MinMax
	}
    
	public Mode mode;

	public AnimationCurve curve;
	public AnimationCurve curve2;
    public float seed;
    
    public float Evaluate(float input)
	{
		switch(mode)
		{
		case Mode.Single:
		{
			return curve.Evaluate(input);
		}
        case Mode.MinMax:
        {
            return Evaluate(input, seed);
        }
		}
		
		return curve.Evaluate(input);
	}
    
    // Sampling both curves
    public float Evaluate(float input, float input2)
	{
		switch(mode)
		{
		case Mode.Single:
		{
			return curve.Evaluate(input);
		}
        case Mode.MinMax:
        {
            float evaluated = Mathf.Lerp(curve.Evaluate(input), curve2.Evaluate(input), input2);
            return evaluated;
        }
		}
		
		// Reached only for enum values outside Mode.
		return curve.Evaluate(input);
	}
}
