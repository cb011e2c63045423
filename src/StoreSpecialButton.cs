/*
 * Once timers have loaded, starts "STORE SPECIAL TIMER" running to TimeManager.Tomorrow, unless it
 * is already running.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreSpecialButton : MonoBehaviour
{
	public Image	itemImage;
	public Text		timerText;

	void Awake()
	{
		TimeManager.OnTimersLoaded (
			() =>
			{
				if (!TimeManager.Instance.IsRunning("STORE SPECIAL TIMER"))
				{
					TimeManager.Instance.StartTimer("STORE SPECIAL TIMER", TimeManager.Tomorrow, true);
				}
			});
	}

	public void Refresh()
	{
	}
}
