/*
 * Plays a UI sound when the Button on the same GameObject is clicked, then reports the click to
 * analytics. Awake adds PlaySound as an onClick listener, and PlaySound maps the PressedSound
 * choice set in the editor to a named clip.
 */
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(Button))]
public class ButtonAudio : MonoBehaviour {
	// list of sounds bound to a button
	public enum ButtonSoundOptions
	{
		None,
		BasicButtonClick,
		StrongButtonClick,
		WeakButtonClick,
		PaneAnimIn,
		PaneAnimOut,
		PopupBasic,
		PopupStrong,
		Upgrade
	};


	// editor controls
	public ButtonSoundOptions PressedSound;





	// private members
	private Button m_button;

	// Use this for initialization
	public void Awake () {
		m_button = GetComponent<Button>();
		m_button.onClick.AddListener(PlaySound);
	}


	// Play a corresponding button sound depending on the setting
	private void PlaySound()
	{
		string soundName = string.Empty;
		switch(PressedSound)
		{
		// None still plays the basic click, the same as BasicButtonClick, so no option is silent.
		case ButtonSoundOptions.None:
			soundName = "ui_button_click_basic";
	        break;
		case ButtonSoundOptions.BasicButtonClick:
			soundName = "ui_button_click_basic";
	        break;
		case ButtonSoundOptions.StrongButtonClick:
			soundName = "ui_button_click_strong";
	        break;
		case ButtonSoundOptions.WeakButtonClick:
			soundName = "ui_button_click_weak";
	        break;
		case ButtonSoundOptions.PaneAnimIn:
			soundName = "ui_slide_in";
	        break;
		case ButtonSoundOptions.PaneAnimOut:
			soundName = "ui_slide_out";
	        break;
		case ButtonSoundOptions.PopupBasic:
			soundName = "ui_appear_basic"; 
	        break;
		case ButtonSoundOptions.PopupStrong: 
			soundName = "ui_appear_strong";
	        break;
		case ButtonSoundOptions.Upgrade:
			soundName = "ui_upgrade"; 
	        break;
		}

		// The sound plays on the "UI" channel before the analytics call, which receives the
		// GameObject's name as the button's identifier.
		AudioManager.Instance.PlaySound(soundName, Sound.Channel("UI"));
		
		GameClient.Analytics.AnalyticsManager.valueStore.OnButtonPressed(gameObject.name.ToString());		
	}
}
