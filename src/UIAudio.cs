using UnityEngine;

/// <summary>
/// Sound names given as string identifiers for the audio system; renaming any of these values
/// breaks every lookup that uses it.
/// </summary>
public static class UIAudio
{
    //All SFX not under ui should go here

    public const string PopupSound = "ui_appear_basic";
    /// <summary>
    /// Same sound as SmallAlert.
    /// </summary>
    public const string AlarmSound = "ui_alert_small";
    public const string MarkSound = "ui_mark_icon";
    public const string FocusMarkerDrawIn = "ui_mark_focus";  //Final focus target drawin
    public const string SuccessSound = "UI Success";
    /// <summary>
    /// Static arrays rather than constants, so their contents can be changed at runtime.
    /// </summary>
    public static string[] SuccessMusic = new string[] {
        "Mission Success 1",
        "Mission Success 2",
        "Mission Success 3",
        "Mission Success 4"
    };
    public static string[] FailMusic = new string[] {
        "Mission Fail 1",
        "Mission Fail 2"
    };

    public const string TimerLight = "ui_timer_light";  //Generic light chime  //Timer - Light
    public const string TimerStrong = "ui_timer_strong";  //Generic strong alert  //Timer - Strong
    public const string Countdown = "ui_count_down";  //Countdown VO  //Count Down

    public const string LightScore = "ui_awarded_light";  //Score point light  //Award Light
    public const string MediumScore = "ui_awarded_medium"; //Award medium   //Award medium
    public const string StrongScore = "ui_awarded_strong";  //Score point heavy  //Award Strong
    public const string CountRollUp = "ui_score_scrolling";  //Score counting up  //ui_score_scrolling

    public const string LargeAlert = "ui_alert_large";  //Battle alert
    public const string SmallAlert = "ui_alert_small"; //Battle alert small

    public const string ChestCommon = "Chest Common";
    public const string ChestUncommon = "Chest Uncommon";
    public const string ChestRare = "Chest Rare";
    public const string ChestEpic = "Chest Epic";
    public const string ChestLegendary = "Chest Legendary";
}
