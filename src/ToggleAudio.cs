/*
 * Plays a click on the "UI" sound channel when the Toggle on the same object changes value, using
 * ToggledOnSound when it turns on and ToggledOffSound when it turns off. oldValue holds the last
 * state a sound was played for, so an event that reports an unchanged value plays nothing. The
 * listener is added in Start, so changes made before Start are silent.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class ToggleAudio : MonoBehaviour
{
    public enum ButtonSoundOptions
    {
        None = 0,
        BasicButtonClick = 1,
        StrongButtonClick = 2,
        WeakButtonClick = 3,
    }

    public ButtonSoundOptions ToggledOnSound;
    public ButtonSoundOptions ToggledOffSound;

    private Toggle m_toggle;
    /// <summary>
    /// Last toggle state a sound was played for, seeded from the toggle in Start.
    /// </summary>
    private bool oldValue;

    // Use this for initialization
    public void Start()
    {
        // RequireComponent guarantees the Toggle exists on this object.
        m_toggle = GetComponent<Toggle>();
        m_toggle.onValueChanged.AddListener(PlaySound);
        oldValue = m_toggle.isOn;
    }

    private void PlaySound(bool on)
    {
        string sound = string.Empty;
        // Both branches need a real change from oldValue, and each stores the toggle's current
        // state afterwards for the next event.
        if (on && oldValue != on)
        {
            switch (ToggledOnSound)
            {
                case ButtonSoundOptions.None:
                    sound = "ui_button_click_basic";
                    break;
                case ButtonSoundOptions.BasicButtonClick:
                    sound = "ui_button_click_basic";
                    break;
                case ButtonSoundOptions.StrongButtonClick:
                    sound = "ui_button_click_strong";
                    break;
                case ButtonSoundOptions.WeakButtonClick:
                    sound = "ui_button_click_weak";
                    break;
            }
            AudioManager.Instance.PlaySound(sound, Sound.Channel("UI"));
            oldValue = m_toggle.isOn;
        }
        else if (oldValue != on)
        {
            switch (ToggledOffSound)
            {
                case ButtonSoundOptions.None:
                    sound = "ui_button_click_basic";
                    break;
                case ButtonSoundOptions.BasicButtonClick:
                    sound = "ui_button_click_basic";
                    break;
                case ButtonSoundOptions.StrongButtonClick:
                    sound = "ui_button_click_strong";
                    break;
                case ButtonSoundOptions.WeakButtonClick:
                    sound = "ui_button_click_weak";
                    break;
            }
            AudioManager.Instance.PlaySound(sound, Sound.Channel("UI"));
            oldValue = m_toggle.isOn;
        }
    }
}
