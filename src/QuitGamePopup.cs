/*
 * Popup that either quits the application or, on Back, hides itself through the popup manager.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuitGamePopup : PopupWindow
{
	public void PressQuit()
	{
		Application.Quit();
	}

	public void PressBack()
	{
		PopupManager.Instance.Hide();
	}
}
