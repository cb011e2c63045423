/*
 * Drives a global wind vector along this transform's forward direction. Its length comes from a
 * strength curve sampled over looping time and mapped between the min and max strengths.
 */
using UnityEngine;

public class WindController : MonoBehaviour 
{
	private float m_Time = 0.0f;
	private Keyframe[] m_WindCurveKeyframes = null;

    public AnimationCurve windStrength;
    public float windStrengthMin = 0.0f;
    public float windStrengthMax = 0.005f;

    void Start()
    {
        m_Time = 0.0f;
        CacheAnimationKeys();
        ApplyWindDirection();
    }

    void OnValidate()
    {
        CacheAnimationKeys();
    }

    void Update()
    {
        m_Time += Time.deltaTime;

        if (m_WindCurveKeyframes.Length > 0) {
            float timeMax = m_WindCurveKeyframes[m_WindCurveKeyframes.Length - 1].time;
            // Time wraps at the curve's last key, so with a last key at 4 seconds a time of 4.1
            // becomes about 0.1.
            if (m_Time >= timeMax) {
                m_Time -= timeMax;
            }
        }

        ApplyWindDirection();
    }

    private void CacheAnimationKeys()
    {
        m_WindCurveKeyframes = windStrength.keys;
    }

    private void ApplyWindDirection()
    {
		float curveValue = windStrength.Evaluate(m_Time);
		// Lerp clamps the curve value to 0..1, so curve values outside that range give the min or
		// max strength.
		float windValue = Mathf.Lerp(windStrengthMin, windStrengthMax, curveValue);
		Shader.SetGlobalVector("_Wind", transform.forward * windValue);
    }

	void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		Gizmos.DrawRay(transform.position, transform.forward);
	}
}
