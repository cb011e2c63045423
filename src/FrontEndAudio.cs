/// <summary>
/// String constants naming front-end sounds: the menu music track, button clicks in three
/// strengths, pane slide in and out, two popup strengths and an upgrade sound. Being const, they
/// compile into callers.
/// </summary>
public static class FrontEndAudio
{
    public const string MusicTrackName = "Menu Music";
    public const string ButtonStrongSoundName = "ui_button_click_strong";
    public const string ButtonBasicSoundName = "ui_button_click_basic";
    public const string ButtonWeakSoundName = "ui_button_click_weak";
    public const string PaneAnimInSoundName = "ui_slide_in";
    public const string PaneAnimOutSoundName = "ui_slide_out";
    public const string PopupBasicSoundName = "ui_appear_basic";
    public const string PopupStrongSoundName = "ui_appear_strong";
    public const string UpgradeSoundName = "ui_upgrade";
}
