/*
 * Runs the base event's toggle when a ticked value enters the range above lowerTriggerThreshold
 * and up to upperTriggerThreshold, and the opposite toggle when the value leaves it.
 */
using UnityEngine;

[System.Serializable]
public class VfxThresholdEvent : VfxEvent
{
	[Tooltip("Inclusive - When the outpost is between the lower and upper thresholds, the effect will be triggered")]
	public float upperTriggerThreshold;
	[Tooltip("Exclusive - When the outpost is between the lower and upper thresholds, the effect will be triggered")]
	public float lowerTriggerThreshold;

	private float previousValue = 0.0f;

	public override void Init(Transform parent, bool worldPositionStays = false, bool worldOrientationStays = false, bool searchForDefaultNode = true)
	{
		base.Init(parent, worldPositionStays, worldOrientationStays, searchForDefaultNode);
		previousValue = 0.0f;
	}

	public override void Tick(float value = 0.0f)
	{
		base.Tick(value);

		// Unchanged values are skipped. With bounds 0 and 1, moving from 0 to 0.5 enters the range
		// and toggles once, and dropping back to 0 toggles back.
		if (previousValue != value) {
			
			if (value > lowerTriggerThreshold && value <= upperTriggerThreshold) {
				if (!triggered) {
					triggered = true;
					ToggleParticles(eventBehavior == EventBehaviors.EnableOnTrigger);
					ToggleTransform(eventBehavior == EventBehaviors.EnableOnTrigger);
				}
			} else if (triggered) {
				triggered = false;
				ToggleParticles(!(eventBehavior == EventBehaviors.EnableOnTrigger));
				ToggleTransform(!(eventBehavior == EventBehaviors.EnableOnTrigger));
			}
			
			previousValue = value;
		}
	}
}
