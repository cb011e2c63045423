using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Text;
using SniperRemote.Client;
using SniperRemote.Dtos;
using GameClient.Online;
using GameClient.Online.DataModel;
using GameClient.Online.Services;

public class OptionsMenu : FrontEndMenu {

	private const string k_MusicVolumeKey = "Music Volume Setting";
	private const string k_FXVolumeKey = "FX Volume Setting";
	private const string k_CSTSid = "";

	[Header("General")]
	public ToggleData Music;
	public ToggleData Sound;
	public ToggleData Notifications;
	public ToggleData Blood;

	public Text MainTitleText;
	public Text MainMusicText;
	public Text MainSFXText;
	public Text MainNotificationsText;
	public Text MainBloodText;
	public Text MainResetSave;
	public Text MainResetDefault;

	public Text MenuControls;
	public Text MenuGameStats;
	public Text MenuAbout;
	public Text MenuHelp;
	public Text MenuConnectFacebook;
	public Text MenuConnectiOS;
	public Text MenuRate;
	
	public Slider TouchSensitivitySlider;
	public float TouchMaxSensitivity;

	public Button rateGameButton;
	public string storePageIOS;
	public string rateURLIOS;
	public string storePageAndroid;
	public string rateURLAndroid;
	

	[Header("Controls")]
	public ChoiceDisplay ControlsChoice;
	public GameObject PressureControlOption;
	public ToggleData ReverseZoomSlider;
	public ToggleData Lefthanded;

    public Text controlsTitle;
    public Text pinchZoom;
    public Text reverseZoom;
    public Text leftHand;
    public Text classicPlay;
	public Text id;

	void Awake()
	{
		base.Awake();

		MainTitleText.text = HfxLocalization.TextLocalizationHelper.ExpandLocPlaceholders("$[505: GAME OPTIONS]", 0, int.MaxValue);
		MainMusicText.text = HfxLocalization.TextLocalizationHelper.ExpandLocPlaceholders("$[506: MUSIC]", 0, int.MaxValue);
		MainSFXText.text = HfxLocalization.TextLocalizationHelper.ExpandLocPlaceholders("$[507: SFX]", 0, int.MaxValue);
		MainNotificationsText.text= HfxLocalization.TextLocalizationHelper.ExpandLocPlaceholders("$[508: NOTIFICATIONS]", 0, int.MaxValue);
		MainBloodText.text = HfxLocalization.TextLocalizationHelper.ExpandLocPlaceholders("$[509: BLOOD]", 0, int.MaxValue);
		MainResetSave.text = HfxLocalization.TextLocalizationHelper.ExpandLocPlaceholders("$[510: RESET SAVE]", 0, int.MaxValue);
		MainResetDefault.text= HfxLocalization.TextLocalizationHelper.ExpandLocPlaceholders("$[511: RESET TO DEFAULT]", 0, int.MaxValue);

		MenuControls.text = HfxLocalization.TextLocalizationHelper.ExpandLocPlaceholders("$[512: CONTROLS]", 0, int.MaxValue);
		MenuGameStats.text = HfxLocalization.TextLocalizationHelper.ExpandLocPlaceholders("$[513: GAME STATS]", 0, int.MaxValue);
		MenuAbout.text= HfxLocalization.TextLocalizationHelper.ExpandLocPlaceholders("$[514: ABOUT]", 0, int.MaxValue);
		MenuHelp.text = HfxLocalization.TextLocalizationHelper.ExpandLocPlaceholders("$[515: HELP]", 0, int.MaxValue);
		MenuConnectFacebook.text = HfxLocalization.TextLocalizationHelper.ExpandLocPlaceholders("$[516: CONNECT]", 0, int.MaxValue);
		MenuConnectiOS.text = HfxLocalization.TextLocalizationHelper.ExpandLocPlaceholders("$[516: CONNECT]", 0, int.MaxValue);
		MenuRate.text = HfxLocalization.TextLocalizationHelper.ExpandLocPlaceholders("$[517: RATE THIS GAME]", 0, int.MaxValue);
        id.text = "ID: " + LoginManager.Instance.userId;

        Music.Init();
		Sound.Init();
		Notifications.Init();
		Blood.Init();

		TouchSensitivitySlider.onValueChanged.AddListener(SetTouchSensitivity);

		ReverseZoomSlider.Init();
		Lefthanded.Init();

		PressureControlOption.SetActive(Input.touchPressureSupported);
		UpdateControls();

		rateGameButton.onClick.AddListener(() => {OpenStorePage();});
	}

	public override IEnumerator OnTransitionIn() {
		yield return base.OnTransitionIn();
		
		UpdateControls();
	}

	void UpdateControls()
	{
		Music.Update(SaveData.Instance.GetBool(k_MusicVolumeKey));
		Sound.Update(SaveData.Instance.GetBool(k_FXVolumeKey));
		Notifications.Update(SaveData.Instance.NotificationsOn);
		Blood.Update(GameClient.PersistentData.PlayerProfile.Instance.bloodOn);

		TouchSensitivitySlider.value = GameClient.PersistentData.PlayerProfile.Instance.touchSensitivity/TouchMaxSensitivity;
		ReverseZoomSlider.Update(GameClient.PersistentData.PlayerProfile.Instance.reverseZoomSlider);
		Lefthanded.Update(SaveData.Instance.LeftHandedControls);
	}

	public static void LoadSettings()
	{
		AudioManager.SetChannelMuted("Music", !(SaveData.Instance.GetBool(k_MusicVolumeKey)));
		AudioManager.SetChannelMuted("FX", !(SaveData.Instance.GetBool(k_FXVolumeKey)));
        AudioManager.SetChannelMuted("UI", !(SaveData.Instance.GetBool(k_FXVolumeKey)));
    }

	public static void InitializeSaveData()
	{
        SaveData.Instance.SetBool(k_MusicVolumeKey, true);
		SaveData.Instance.SetBool(k_FXVolumeKey, true);
		SaveData.Instance.NotificationsOn = true;
		GameClient.PersistentData.PlayerProfile.Instance.SetBloodEnabled(true);
	}
	
	public void OpenControlsMenu()
	{
		PopupManager.Instance.Show(PopupManager.EPopupType.SettingsControls);
	}
	
	public void OpenStatsMenu()
	{
		PopupManager.Instance.Show(PopupManager.EPopupType.SettingsStats);
	}
	
	public void OpenAboutMenu()
	{
		PopupManager.Instance.Show(PopupManager.EPopupType.SettingsAbout);
	}
	
	public void OpenHelpMenu()
	{
		PopupManager.Instance.Show(PopupManager.EPopupType.SettingsHelp);
	}

	public void ResetDefaults()
	{
		InitializeSaveData();
		LoadSettings();
		UpdateControls();
	}

	public void ResetSave()
	{
		RemoteApi.DeleteSave(
			(savedto) => {Reboot();}, 
			(fail) => {}
		);
	}

	void Reboot()
	{
		FlowManager.Reboot();
	}
	
	public void SetMusicOn(bool on)
	{
		AudioManager.SetChannelMuted("Music", !on);
		SaveData.Instance.SetBool(k_MusicVolumeKey, on);
	}
	
	public void SetFXOn(bool on)
	{
		AudioManager.SetChannelMuted("FX", !on);
        AudioManager.SetChannelMuted("UI", !on);
        SaveData.Instance.SetBool(k_FXVolumeKey, on);
	}

	public void ToggleNotifications(bool on)
	{
		SaveData.Instance.NotificationsOn = on;
	}

	public void ToggleBlood(bool on)
	{
		GameClient.PersistentData.PlayerProfile.Instance.SetBloodEnabled(on);
	}

	public void ToggleSlider(bool on)
	{
		GameClient.PersistentData.PlayerProfile.Instance.SetSliderEnabled(on);
	}

	public void SetTouchSensitivity(float to)
	{
		GameClient.PersistentData.PlayerProfile.Instance.SetTouchSensitivity(to * TouchMaxSensitivity);
	}

	public void ToggleReverseZoom(bool on)
	{
		GameClient.PersistentData.PlayerProfile.Instance.SetReverseZoomSliderEnabled(on);
	}

	public void ToggleLeftHanded(bool on)
	{
		SaveData.Instance.LeftHandedControls = on;
	}

	public void SetZoomControlMode(int value)
	{
		GameClient.PersistentData.PlayerProfile.Instance.SetZoomControlMode(value);
	}

	private void OpenStorePage()
	{
		#if UNITY_IOS || UNITY_ANDROID
		string url;
		#if UNITY_IOS
		url = rateURLIOS;
		#endif
		#if UNITY_ANDROID
		url = storePageAndroid + rateURLAndroid;
		#endif
		Application.OpenURL(url); 
		#endif
	}

	public void OpenCSTS()
	{
		string urlPath = GenerateUrl();
		Application.OpenURL(urlPath);
	}

	private string GenerateUrl()
	{
		IGameEnvironmentService gameEnvService = HfxOnlineManager.Instance.controller.GetServiceInterface<IGameEnvironmentService>();
		string csTsId = gameEnvService.GetGameEnvironmentValue(EGameEnvironmentAttribute.cstsId);
		string countryCode = RegionUtils.GetCurrentCountryCode();
		string language = RegionUtils.GetCurrentLanguageCode();
		string uplayId = LoginManager.Instance.userId;
		bool plunketPurchase = !SaveData.Instance.FreePlayer;
		string extraInfo = string.Empty;

		if ((String.IsNullOrEmpty(csTsId)) || 
			(String.IsNullOrEmpty(countryCode)) || 
			(String.IsNullOrEmpty(language)) || 
			(String.IsNullOrEmpty(uplayId)))
		{
			return "https://support.example";
		}
		else
		{
			StringBuilder sb;
			string url = gameEnvService.GetGameEnvironmentValue(EGameEnvironmentAttribute.cstsUrl);
			sb = new StringBuilder(url);
			sb.Append(string.Format("?cstsuid={0}&country={1}&language={2}&iap={3}&igpid={4}", 
				csTsId, countryCode, language, plunketPurchase.ToString().ToLower(), uplayId));
			sb.Append("&platform="+"android");
			AndroidJavaClass buildClass = new AndroidJavaClass("android.os.Build");
			AndroidJavaClass buildVERSIONClass = new AndroidJavaClass("android.os.Build$VERSION");
			AndroidJavaClass systemClass = new AndroidJavaClass("java.lang.System");
			string OSversion = systemClass.CallStatic<string>("getProperty", "os.version");
			string androidversion = buildVERSIONClass.GetStatic<string>("INCREMENTAL");
			int APIlevel = buildVERSIONClass.GetStatic<int>("SDK_INT");
			string device = buildClass.GetStatic<string>("DEVICE");
			string model = buildClass.GetStatic<string>("MODEL");
			sb.Append("&device="+WWW.EscapeURL("android version:"+OSversion+"("+androidversion+");android API Level:"+APIlevel+";device:"+device+";model:"+model));

			if (!String.IsNullOrEmpty(extraInfo))
			{
				sb.Append("&misc=" + WWW.EscapeURL(extraInfo));
			}

			return sb.ToString();
		}
	}
	
	[System.Serializable]
	public struct ToggleData {
		public GameObject onGraphic, offGraphic;
		public Toggle toggle;

		public void Init() {
			ToggleData self = this;
			toggle.onValueChanged.AddListener(delegate(bool on) {self.onGraphic.SetActive(on); self.offGraphic.SetActive(!on);});
		}
		
		public void Update(bool value) {
			if(toggle.isOn == value) {
				toggle.onValueChanged.Invoke(value);
			} else {
				toggle.isOn = value;
			}
		}
	}
}
