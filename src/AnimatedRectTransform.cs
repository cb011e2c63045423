/*
 * Offsets a RectTransform's anchored position, size delta and Z rotation from a captured base
 * pose. Each channel maps t through its own curve and then lerps within its range. Reset restores
 * the base pose and makes the next Animate recapture it.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class AnimatedRectTransform : AnimatedUIComponent
{
	public AnimationCurve xScaleCurve;
	public Vector2 xScaleRange;

	public AnimationCurve yScaleCurve;
	public Vector2 yScaleRange;

	public AnimationCurve xAnchoredPositionCurve;
	public Vector2 xAnchoredPositionRange;

	public AnimationCurve yAnchoredPositionCurve;
	public Vector2 yAnchoredPositionRange;

	public AnimationCurve rotationCurve;
	public Vector2 rotationRange;

	Vector2 baseSize;
	Vector2 baseAnchoredPosition;
	Quaternion baseRotation;

	RectTransform tf;

	bool animating;

	void Awake()
	{
		tf = GetComponent<RectTransform>();
		if (tf != null)
		{
			Init();
		}
	}

	void Init()
	{
		baseSize = tf.sizeDelta;
		baseAnchoredPosition = tf.anchoredPosition;
		baseRotation = tf.localRotation;
	}

	public void Reset()
	{
		if (tf == null) { return; }

		tf.sizeDelta = baseSize;
		tf.anchoredPosition = baseAnchoredPosition;
		tf.localRotation = baseRotation;
		animating = false;
	}

	public override void Animate(float t)
	{
		// The base pose is recaptured on the first Animate after Awake or Reset, so layout changes
		// made before animating become the new base.
		if (!animating)
		{
			Init();
			animating = true;
		}

		tf.anchoredPosition = baseAnchoredPosition + new Vector2(
			Mathf.Lerp(xAnchoredPositionRange.x, xAnchoredPositionRange.y, xAnchoredPositionCurve.Evaluate(t)),
			Mathf.Lerp(yAnchoredPositionRange.x, yAnchoredPositionRange.y, yAnchoredPositionCurve.Evaluate(t))
		);

		// Example: xScaleRange (0, 20) with xScaleCurve returning 0.5 adds 10 to the base width;
		// Mathf.Lerp clamps curve values outside 0 to 1.
		tf.sizeDelta = baseSize + new Vector2(
			Mathf.Lerp(xScaleRange.x, xScaleRange.y, xScaleCurve.Evaluate(t)),
			Mathf.Lerp(yScaleRange.x, yScaleRange.y, yScaleCurve.Evaluate(t))
		);

		tf.localRotation = baseRotation * Quaternion.AngleAxis(Mathf.Lerp(rotationRange.x, rotationRange.y, rotationCurve.Evaluate(t)), Vector3.forward);
	}
}
