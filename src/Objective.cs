/*
 * Tracks a counted objective. AddTarget raises the target count and ClearTarget raises progress,
 * and both refresh the count and total labels. The check mark appears when progress reaches the
 * target, and Clear resets both counts.
 */
using System;
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;


public class Objective : MonoBehaviour
{
	public Image Picture;
	public Image Check;

	public LocalizedText KillCount;
	public LocalizedText KillTotal;

	private int CurrentCount;
	private int TargetCount;

	public int Left()
	{
		return TargetCount - CurrentCount;
	}

	public bool IsMet()
	{
		return CurrentCount >= TargetCount;
	}

	public bool IsSet()
	{
		return TargetCount > 0;
	}

	public void Clear()
	{
		TargetCount = 0;
		CurrentCount = 0;

		Check.gameObject.SetActive(false);
    }

	public void Set(Sprite objective)
	{
		gameObject.SetActive(true);

		Check.gameObject.SetActive(false);
		Picture.sprite = objective;
    }

	public void AddTarget()
	{
		TargetCount++;

		if (TargetCount >= 1)
		{
			// Each label gets a plain form and a two-digit form, such as 3 and 03.
			KillCount.SetTemplateText(CurrentCount.ToString(), CurrentCount.ToString("00"));
			KillTotal.SetTemplateText("/" + TargetCount.ToString(), "/" + TargetCount.ToString("00"));
		}
		else 
		{
			KillCount.SetTemplateText(string.Empty, string.Empty);
			KillTotal.SetTemplateText(string.Empty, string.Empty);
		}

		Check.gameObject.SetActive(false);
    }

	public void ClearTarget()
	{
		CurrentCount++;

		if (TargetCount >= 1)
		{
			// Capped so that extra clears never show more than the total.
			int number = Math.Min(CurrentCount, TargetCount);
			KillCount.SetTemplateText(number.ToString(), number.ToString("00"));
		}

		// The check turns on when progress first equals the target; later clears leave it as it
		// is.
		if (CurrentCount == TargetCount)
		{
			Check.gameObject.SetActive(true);
		}
	}
}
