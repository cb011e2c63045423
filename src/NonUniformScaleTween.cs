/*
 * Scales the object per axis from three animation curves on a shared clock. The clock starts after
 * delay seconds and plays once, loops, or ping-pongs over the length of the x curve.
 */
using UnityEngine;

public class NonUniformScaleTween : MonoBehaviour 
{
	public enum EAnimationType
	{
		Once, 
		Loop, 
		PingPong
	}
	public EAnimationType animationType = EAnimationType.Once;

	public AnimationCurve x = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);
	public AnimationCurve y = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);
	public AnimationCurve z = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);

	private float t = 0.0f;
	private float m_EvalValue = 0.0f;
	private float m_animationCurveLength = 0.0f;

	[Tooltip("Delay in seconds to start playing the animation")]
	public float delay = 0.0f;

	private void OnEnable()
	{
		t = 0;
		// The length is the time of the last x key, and the y and z curves are sampled over the
		// same range.
		m_animationCurveLength = x.keys[x.length - 1].time;
	}
	
	// Update is called once per frame
	private void Update () 
	{
		t += Time.deltaTime;
		switch (animationType)
		{
			case EAnimationType.Once: 
				// Until the delay passes, m_EvalValue keeps its previous value (0 on first
				// enable), so the scale holds there.
				if(t > delay)
				{
					m_EvalValue = t - delay;
				}
				break;
			case EAnimationType.Loop: 
				if(t > delay)
				{
					m_EvalValue = Mathf.Repeat(t - delay, m_animationCurveLength);
				}
				break;
			case EAnimationType.PingPong: 
				if(t > delay)
				{
					m_EvalValue = Mathf.PingPong(t - delay, m_animationCurveLength);
				}
				break;
		}
		transform.localScale = new Vector3(x.Evaluate(m_EvalValue), y.Evaluate(m_EvalValue), z.Evaluate(m_EvalValue));
	}
}
