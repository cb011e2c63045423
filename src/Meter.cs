/*
 * Moves a meter's current value toward a target, with separate rates for rising and falling, and
 * redraws on every frame the value changes. UpdateGraphics turns the value into a fraction of
 * ValuePerMeter and draws it in one of three ways: the fill amount of EmptyMeterImage, the scale
 * of the first meter object, or the anchors of EmptyMeterImage. The first meter is hidden while an
 * offscreen or warning sprite is enabled, and the other meter objects are always hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Meter : MonoBehaviour
{
	public List<GameObject> Meters;
	public GameObject Frame;
	public GameObject Empty;
	public Image OffscreenSprite;
	public Image WarningSprite;
	public float ValuePerMeter;
	public float CurrentValue;
	public float TargetValue;
	public float IncreasePerSecond;
	public float DecreasePerSecond;
	public bool UseOffsightIcons;
	public bool Vertical;
	public bool Reverse;
	[Tooltip("Rather than move the anchors, change fill amount")]
	public bool AnimateFill;
	public Image EmptyMeterImage;

	bool isScopedIn;

	// Use this for initialization
	void Start()
	{
		UpdateGraphics();
	}

	public void SetTargetValue(float value)
	{
		TargetValue = value;
	}

	protected bool IsDisplayingOffMeter()
	{
		return (OffscreenSprite != null && OffscreenSprite.enabled) 
			|| (WarningSprite != null && WarningSprite.enabled);
	}

	// Update is called once per frame
	public void Update ()
    {
		if(CurrentValue != TargetValue)
        {
            if(CurrentValue < TargetValue)
            {
                // Min keeps the step from overshooting the target; Max does the same on the way
                // down.
                CurrentValue = System.Math.Min(CurrentValue + Time.deltaTime * IncreasePerSecond, TargetValue);
            }
			else if(CurrentValue > TargetValue)
            {
                CurrentValue = System.Math.Max(CurrentValue - Time.deltaTime * DecreasePerSecond, TargetValue);
			}

            UpdateGraphics();
        }
    }

	public virtual void UpdateGraphics()
    {
		// Example: CurrentValue 30 with ValuePerMeter 100 gives 0.3.
		float value = CurrentValue / ValuePerMeter;

		if(Meters[0].activeInHierarchy != !IsDisplayingOffMeter())
			Meters[0].SetActive(!IsDisplayingOffMeter());

		if (AnimateFill)
		{
			if (Reverse)
			{
				EmptyMeterImage.fillAmount = value;
			}
			else
			{
				// EmptyMeterImage covers the empty part, so without Reverse its fill is the
				// remainder: 0.3 gives 0.7.
				EmptyMeterImage.fillAmount = 1f - value;
			}
		}
		else if (EmptyMeterImage == null)
		{
			// With no empty-part image, the first meter itself is scaled along one axis.
			RectTransform rect = Meters[0].GetComponent<RectTransform>();
			if (Vertical)
			{
				rect.localScale = new Vector3(rect.localScale.x, value, rect.localScale.z);
			}
			else
			{
				rect.localScale = new Vector3(value, rect.localScale.y, rect.localScale.z);
			}
		}
		else
		{
			RectTransform rect = EmptyMeterImage.GetComponent<RectTransform>();
			if (Vertical)
			{
				if (Reverse)
				{
					rect.anchorMax = new Vector2(rect.anchorMax.x, 1f - value);
				}
				else
				{
					rect.anchorMin = new Vector2(rect.anchorMin.x, value);
				}
				// Resetting the position keeps the image flush with its new anchors.
				rect.anchoredPosition3D = Vector3.zero;
			}
			else
			{
				if (Reverse)
				{
					rect.anchorMax = new Vector2(1f - value, rect.anchorMax.y);
				}
				else
				{
					rect.anchorMin = new Vector2(value, rect.anchorMin.y);
				}
				rect.anchoredPosition3D = Vector3.zero;
			}
		}

		for(int i=1; i < Meters.Count; i++)
			Meters[i].SetActive(false);
	}
}
