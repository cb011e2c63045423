/*
 * Makes its button non-interactable for delay seconds after each click and turns it back on from a
 * coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class DelayBetweenButtonPresses : MonoBehaviour
{
	public float delay;

	private Button button;

	private void Awake()
	{
		button = GetComponent<Button>();
		button.onClick.AddListener(DisableForATime);
	}

	private void DisableForATime()
	{
		// The coroutine runs on FrontEndManager, so deactivating this object does not stop it;
		// when that manager is absent or inactive, the click leaves the button enabled.
		if ((bool)FrontEndManager.Instance && FrontEndManager.Instance.gameObject.activeInHierarchy)
		{
			button.interactable = false;
			FrontEndManager.Instance.StartCoroutine(WaitOnDelay());
		}
	}

	private IEnumerator WaitOnDelay()
	{
		yield return new WaitForSeconds(delay);
		// The button may have been destroyed during the wait.
		if ((bool)button)
		{
			button.interactable = true;
		}
	}
}
