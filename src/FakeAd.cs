/*
 * Shows the Ad object for five seconds with a countdown, then hides it and runs the optional
 * callback; a static flag shared by all instances ignores new requests while one plays.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FakeAd : MonoBehaviour
{
	public GameObject Ad;
	public Text AdCountdownText;

	public delegate void OnAdWatchComplete();

	public static bool FakeAdIsPlaying { get; private set; }

	public void TriggerWatchAd(OnAdWatchComplete cb)
	{
		if(!FakeAdIsPlaying)
		{
			StartCoroutine(WatchAd(cb));
		}
	}

	private IEnumerator WatchAd(OnAdWatchComplete cb)
	{
		FakeAdIsPlaying = true;

		Ad.SetActive(true);
		float tStart = Time.time;
		while(Time.time < tStart + 5)
		{
			// Remaining time is truncated, so 4.7 s left shows "4".
			AdCountdownText.text = "" +(int)((tStart + 5) - Time.time);
			yield return null;
		}
		Ad.SetActive(false);

		FakeAdIsPlaying = false;

		if(null != cb)
		{
			cb();
		}

	}

}
