/*
 * A delay given in hours, minutes and seconds with a full skip price. The price charged to skip
 * falls in proportion to the time left on a running timer.
 */
using System;
using UnityEngine;

[Serializable]
public class SkippableDelay 
{
	public int Hours;
	public int Minutes;
	public int Seconds;

	public int Price;

	public TimeSpan GetTime()
	{
		return new TimeSpan(Hours, Minutes, Seconds);
	}

	public bool IsZero()
	{
		return Hours + Minutes + Seconds == 0;
	}

	public int GetSkipPrice(string timerKey)
	{
		if(TimeManager.Instance.IsRunning(timerKey))
		{
			double	secondsRemaining = TimeManager.Instance.GetTime(timerKey).TotalSeconds,
					totalSeconds = GetTime().TotalSeconds;
			// For example, price 10, a total of 3600 s and 900 s left gives ceil(2.5) = 3. A
			// running timer always costs at least 1, and a stopped one returns 0 below.
			return Mathf.Max(Mathf.CeilToInt(Price * (float) secondsRemaining/(float) totalSeconds), 1);
		}

		return 0;
	}

	public static SkippableDelay operator+(SkippableDelay a, SkippableDelay b)
	{
		SkippableDelay delay = new SkippableDelay();

		// Fields are added without carrying over, for example 50 + 30 minutes gives 80, which
		// TimeSpan accepts in GetTime.
		delay.Hours = a.Hours + b.Hours;
		delay.Minutes = a.Minutes + b.Minutes;
		delay.Seconds = a.Seconds + b.Seconds;

		delay.Price = a.Price + b.Price;

		return delay;
	}
}
