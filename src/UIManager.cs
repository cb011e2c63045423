/*
 * Runs the in-mission HUD: it passes button, slider and touch input to the sniper, keeps a pool of
 * per-character overlays, counts down a mission clock with audio cues, and shows the marking,
 * alert, objective and tutorial panels. Awake must run first, because it publishes the singleton,
 * builds the overlay pool, hides the HUD and picks the pause button. Each LateUpdate refreshes the
 * reload buttons, decays the UI-use counter, hides a stale mark meter, expires the tutorial pane
 * and ticks the clock. The input handlers reset that counter to UITimeout, and RequestMovement
 * reads it to refuse movement for fingers that just touched a control.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using GameClient.Localization.UI;
using HfxLocalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIManager : MonoBehaviour, ISingleton
{
	[SerializeField]
	private EventCalloutFeed CalloutFeed;

	public GameObject ZoomToggle;

	public ZoomSliderKnob ZoomSliderKnob;

	public Transform Canvas;

	[HideInInspector]
	public Sniper Hero;

	public GameObject[] PauseButtons;

	public LocalizedText ZoomIndicator;

	/// <summary>
	/// Countdown for RequestMovement, which relies on the enum order None=0, Pending=1, Agreed=2.
	/// An init call sets it to Agreed, the next call decrements it to Pending, and the one after
	/// reaches None and returns Agreed.
	/// </summary>
	private UIManager.MovementRequest m_RequestMovement;

	public List<Objective> Objectives;

	public GameObject ReticleAttachPoint;

	public LocalizedText CurrentAmmo;

	public LocalizedText MaxAmmo;

	public LocalizedText MarkedTargetText;

	public LocalizedText MarkedDistanceText;

	public LocalizedText ClockText;

	/// <summary>
	/// Seconds left on the mission clock. UpdateClock counts it down and clamps it at zero.
	/// </summary>
	[HideInInspector]
	public float Clock;

	public GameObject AlertIcon;

	public GameObject CautiousIcon;

	public LocalizedText AlertText;

	public Meter MarkMeter;

	public ResultScreen MissionSummary;

	public GameObject HUD;

	public Button ReloadButton;

	public Button StopReloadButton;

	public GameObject AmmoUI;

	public ShootButton ShootButton;

	public Image ShootButtonFill;

	public List<GameObject> ConsumablePopUps;

	public Button winCheatButton;

	public Button disconnectCheatButton;

	public Button hideUIButton;

	/// <summary>
	/// Together with currentCountdown, this keeps the repeating tick from restarting while the same
	/// countdown type is already playing.
	/// </summary>
	private bool audioCountdownStarted;

	private UIManager.CountdownType currentCountdown;

	private static UIManager _Instance;

	[HideInInspector]
	public MarkingController LastMark;

	public float MinMarkerSize = 0.5f;

	public float MaxMarkerSize = 1.25f;

	public CharacterUI CharacterUITemplate;

	public int CharacterUIPoolSize;

	public List<CharacterUI> CharacterUIPool;

	public Transform PVECharacterUIRoot;

	public Transform PVPCharacterUIRoot;

	/// <summary>
	/// Number of LateUpdate frames after a UI touch during which RequestMovement denies movement.
	/// </summary>
	private int UITimeout = 5;

	/// <summary>
	/// Frames left in the UI-use window. It is decremented every LateUpdate and may go negative,
	/// because only a value above zero is checked.
	/// </summary>
	private int m_UsedUI;

	/// <summary>
	/// When true, the clock uses Time.deltaTime; otherwise it uses ScriptManager's DeltaTime.
	/// </summary>
	private bool RealTimeClock;

	private bool ClockPaused;

	public GameObject TutorialPaneRoot;

	public Text TutorialTitle;

	public Text TutorialDescription;

	public Image TutorialPicture;

	public Color BlueMeterColor;

	public Color RedMeterColor;

	public Color GreenMeterColor;

	/// <summary>
	/// Seconds before the tutorial pane hides itself. A duration of zero or less leaves the pane up
	/// until it is hidden explicitly.
	/// </summary>
	private float m_TutorialTextTimer;

	public bool LeftHanded;

	public string EquippedGun;

	public PauseScreen PauseMenu;

	public Image MuzzleFlash;

	public List<Sprite> SpriteReferences;

	public GameObject ConsumablesRoot;

	public static UIManager Instance
	{
		get
		{
			return UIManager._Instance;
		}
	}

	/// <summary>
	/// While true, sending the app to the background neither opens the pause menu nor disconnects.
	/// </summary>
	public bool suppressPauseScreen
	{
		get;
		set;
	}

	/// <summary>
	/// Unsubscribing a freshly built delegate works because delegates compare equal by target and
	/// method, so this removes the handler added in Awake.
	/// </summary>
	private void OnDestroy()
	{
		EmoteController.onSurrenderButtonPressed -= new Action(this.PauseMenu.PressPause);
		this.Destroy();
	}

	/// <summary>
	/// A reward is passed only when there is no MultiplayerManager; in multiplayer it is sent as
	/// zero.
	/// </summary>
	public void AddFeed(EventCalloutFeed.ECalloutType type, string feed, Sprite icon, int reward = 0)
	{
		this.CalloutFeed.Add(EventCalloutFeed.ECalloutType.HeadShot, feed, icon, (!(MultiplayerManager.Instance != null)) ? reward : 0);
	}

	public void AddFeed(string message)
	{
		this.CalloutFeed.Add(message);
	}

	/// <summary>
	/// Shown only when a MultiplayerManager exists.
	/// </summary>
	public void AddGunPerkFeed(string message)
	{
		if (MultiplayerManager.Instance != null)
		{
			this.CalloutFeed.Add(message);
		}
	}

	/// <summary>
	/// effectPercentage is a fraction that is truncated to a whole percent, so 0.25 appends "
	/// +25%".
	/// </summary>
	public void AddGunPerkFeed(string message, float effectPercentage)
	{
		if (MultiplayerManager.Instance != null)
		{
			this.AddFeed(message + " +" + (int)(effectPercentage * 100f) + "%");
		}
	}

	public void HideFeed()
	{
		this.CalloutFeed.HideFeed();
	}

	/// <summary>
	/// Acts only when the app goes to the background while the HUD or GoldenBullet is active.
	/// Single player opens the pause menu, and multiplayer soft-disconnects if MultiplayerPlay is
	/// set. Resuming does nothing here.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{
			if (!this.suppressPauseScreen)
			{
				if (this.HUD.activeInHierarchy || GoldenBullet.Instance.gameObject.activeInHierarchy)
				{
					if (MultiplayerManager.Instance == null)
					{
						this.PauseMenu.GetComponent<PauseScreen>().PressPause();
					}
					else if (MultiplayerManager.MultiplayerPlay)
					{
						MultiplayerManager.Instance.SoftDisconnect();
					}
				}
			}
		}
	}

	public void RegisterHero(Sniper hero)
	{
		this.Hero = hero;
	}

	private void Awake()
	{
		// A zero clock also hides the clock panel.
		this.SetClock(0f, false);
		this.ClockPaused = false;
		this.SetNeutralState();
		UIManager._Instance = this;
		SingletonList.Add(UIManager._Instance);
		this.HUD.SetActive(false);
		this.TutorialPaneRoot.SetActive(false);
		if (this.LeftHanded)
		{
			this.FlipUI();
		}
		// The zoom indicator reads the sniper's animator, so it is set only when a sniper exists.
		if (Sniper.Instance != null)
		{
			this.UpdateZoomIndicator(0f);
		}
		// The template itself is slot 0, and the loop starting at 1 adds clones. With
		// CharacterUIPoolSize 10, that gives the template plus 9 clones.
		this.CharacterUIPool.Add(this.CharacterUITemplate);
		Transform parent = this.CharacterUITemplate.transform.parent;
		// The PVP root is used in multiplayer when it is set. Otherwise the PVE root is used if it
		// is set, and failing that the template's current parent.
		if (MultiplayerManager.Instance != null && this.PVPCharacterUIRoot != null)
		{
			parent = this.PVPCharacterUIRoot;
			this.CharacterUITemplate.transform.SetParent(parent, false);
		}
		else if (this.PVECharacterUIRoot != null)
		{
			parent = this.PVECharacterUIRoot;
			this.CharacterUITemplate.transform.SetParent(parent, false);
		}
		for (int i = 1; i < this.CharacterUIPoolSize; i++)
		{
			GameObject characterUIObject = UnityEngine.Object.Instantiate<GameObject>(this.CharacterUITemplate.gameObject);
			characterUIObject.transform.position = Vector3.zero;
			characterUIObject.name = "CharacterUI" + i;
			characterUIObject.transform.SetParent(parent, false);
			this.CharacterUIPool.Add(characterUIObject.GetComponent<CharacterUI>());
		}
		// Every slot starts hidden, including the template.
		using (List<CharacterUI>.Enumerator enumerator = this.CharacterUIPool.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				CharacterUI characterUI = enumerator.Current;
				characterUI.gameObject.SetActive(false);
			}
		}
		using (List<Objective>.Enumerator enumerator2 = this.Objectives.GetEnumerator())
		{
			while (enumerator2.MoveNext())
			{
				Objective objective = enumerator2.Current;
				objective.gameObject.SetActive(false);
			}
		}
		EmoteController.onSurrenderButtonPressed += new Action(this.PauseMenu.PressPause);
		// PauseButtons needs at least two entries: index 0 is for multiplayer mission status and
		// index 1 for everything else.
		if (MissionManager.Exists && MissionManager.Instance.CurrentMissionStatus is MultiplayerMissionStatus)
		{
			this.PauseButtons[0].SetActive(true);
			this.PauseButtons[1].SetActive(false);
		}
		else
		{
			this.PauseButtons[0].SetActive(false);
			this.PauseButtons[1].SetActive(true);
		}
	}

	private void OnEnable()
	{
		// SaveData may not exist yet when this runs, so the cheat-button setup waits in a
		// coroutine.
		base.StartCoroutine(this.SaveDataTasks());
	}

	public void Destroy()
	{
		SingletonList.Remove(UIManager._Instance);
		UIManager._Instance = null;
	}

	private void LateUpdate()
	{
		// Reload buttons are refreshed only while controls are unlocked; otherwise they keep their
		// last state.
		if (Sniper.Instance != null && !Sniper.Instance.LockControls)
		{
			this.ReloadButton.gameObject.SetActive(Sniper.Instance.CanReload() && !Sniper.Instance.isDroneMission);
			this.StopReloadButton.gameObject.SetActive(Sniper.Instance.CanInterruptReload() && Sniper.Instance.SniperGun.ShellObject != null);
		}
		this.m_UsedUI--;
		// The meter hides when there is no last mark, marking has stopped, or the target has been
		// marked for over a second.
		if (this.LastMark == null || !this.LastMark.Marking() || (this.LastMark.TimeSinceLastMark() > 1f && this.LastMark.Marked))
		{
			this.MarkMeter.gameObject.SetActive(false);
		}
		if (this.m_TutorialTextTimer > 0f)
		{
			this.m_TutorialTextTimer -= Time.deltaTime;
			if (this.m_TutorialTextTimer <= 0f)
			{
				// An empty description routes through the hide path of ShowTutorialPane.
				this.ShowTutorialPane(string.Empty, 0f, -1);
			}
		}
		this.UpdateClock();
		if (this.CalloutFeed != null)
		{
			this.CalloutFeed.Tick();
		}
	}

	private IEnumerator SaveDataTasks()
	{
		yield return new WaitUntil(() => SaveData.Instance != null);
		
		// Cheat buttons show only with quick cheats enabled. The disconnect cheat additionally
		// needs an active multiplayer game.
		bool cheatson = SaveData.Instance.QuickCheatsEnabled;
		
		winCheatButton.gameObject.SetActive(cheatson);
		disconnectCheatButton.gameObject.SetActive(cheatson && MultiplayerManager.Instance != null && MultiplayerManager.MultiplayerPlay);
		hideUIButton.gameObject.SetActive(SaveData.Instance.HideUIOption);
		
		if(cheatson)	
		{
			this.winCheatButton.onClick.AddListener(delegate
			                                        {
				SaveData.Instance.DebugMenuUsed = true;
				if (MissionManager.Instance.CurrentMissionType == MissionPackage.MissionType.PVP)
				{
					// Team 0 targets "Red_Main_Base" and any other team targets "Blue_Main_Base".
					InteractiveObject enemyBase = MissionManager.Instance.CurrentMission.MissionScript.Instance((MultiplayerManager.Instance.Team != 0) ? "Blue_Main_Base" : "Red_Main_Base");
					if (enemyBase != null)
					{
						// 1 - Team maps team 0 to 1 and team 1 to 0. The damage sent is the base's
						// hit points divided by its PlayerDamageAbsorb.
						MultiplayerManager.Instance.ShotBase(1 - MultiplayerManager.Instance.Team, enemyBase.name, Sniper.Instance.transform.position, enemyBase.HitPoints / ((MPBaseTargetController)((object)enemyBase.TargetController)).PlayerDamageAbsorb);
					}
				}
				else
				{
					MissionManager.Instance.CurrentMission.MissionScript.SetMissionSuccessful();
				}
			}
			);
		}
	}

	/// <summary>
	/// Ticks only while the clock is positive, unpaused and a ScriptManager exists. A clock set to
	/// zero therefore never runs.
	/// </summary>
	public void UpdateClock()
	{
		if (this.Clock > 0f && !this.ClockPaused && ScriptManager.Instance != null)
		{
			if (this.RealTimeClock)
			{
				this.Clock -= Time.deltaTime;
			}
			else
			{
				this.Clock -= ScriptManager.Instance.DeltaTime;
			}
			this.Clock = Math.Max(this.Clock, 0f);
			this.DisplayTime();
		}
	}

	public void ToggleClockPaused(bool toggle)
	{
		this.ClockPaused = toggle;
	}

	/// <summary>
	/// Takes the first slot with no owner, but only if the character has a MarkingController. It
	/// returns the slot index for later Unregister or Mark calls, or -1 when no slot is free or the
	/// controller is missing.
	/// </summary>
	public int Register(InteractiveObject character, Color color, bool useLifeMeter = true)
	{
		for (int i = 0; i < this.CharacterUIPool.Count; i++)
		{
			if (this.CharacterUIPool[i].Owner == null)
			{
				MarkingController markingController = character.MarkingController;
				if (markingController != null)
				{
					this.CharacterUIPool[i].Assign(character, markingController.MarkIcons, markingController.MarkedAlertFrames, markingController.AlertMasks, true, useLifeMeter);
					this.CharacterUIPool[i].LifeBar.GetComponent<Image>().color = color;
					return i;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Only active slots are released, so an owned but inactive slot keeps its owner.
	/// </summary>
	public void ClearAllCharacterUI()
	{
		for (int i = 0; i < this.CharacterUIPool.Count; i++)
		{
			if (this.CharacterUIPool[i].gameObject.GetActive())
			{
				this.Unregister(i);
			}
		}
	}

	/// <summary>
	/// Counts owned slots whose owner's InteractiveObject is flagged Hostile.
	/// </summary>
	public int GetRegisteredEnemyCount()
	{
		int hostileCount = 0;
		for (int i = 0; i < this.CharacterUIPool.Count; i++)
		{
			if (this.CharacterUIPool[i].Owner != null && this.CharacterUIPool[i].Owner.gameObject.GetComponent<InteractiveObject>().Hostile)
			{
				hostileCount++;
			}
		}
		return hostileCount;
	}

	/// <summary>
	/// A negative index is ignored, so passing the -1 from a failed Register does nothing.
	/// </summary>
	public void Unregister(int meterIndex)
	{
		if (meterIndex >= 0)
		{
			this.CharacterUIPool[meterIndex].gameObject.SetActive(false);
			this.CharacterUIPool[meterIndex].Owner = null;
			this.CharacterUIPool[meterIndex].TroopLevel.text = string.Empty;
		}
	}

	/// <summary>
	/// Ignored while multiplayer is disconnected or time is stopped. A press during a reload
	/// interrupts the reload instead of firing.
	/// </summary>
	public void PressShootButton()
	{
		if (MultiplayerManager.Instance != null && !MultiplayerManager.Instance.IsConnected(false))
		{
			return;
		}
		if (Time.timeScale > 0f)
		{
			this.m_UsedUI = this.UITimeout;
			if (Sniper.Instance.TryInterruptReload())
			{
				return;
			}
			if (!Sniper.Instance.NeedEarlyExit() && this.Hero.FireRateAllowsShot())
			{
				this.Hero.TriggerShoot();
			}
		}
	}

	public void SetLowHealth(int idx, bool lowHealth)
	{
	}

	/// <summary>
	/// The double division cancels, so the label equals MinZoom + (Zoom - MinZoom) * pct. For
	/// example, MinZoom 10, Zoom 40 and pct 0.5 give 60/25 = 2.4, then 60/2.4, shown as "25.0x". A
	/// pct of 0 shows "0.0x".
	/// </summary>
	private void UpdateZoomIndicator(float pct)
	{
		if (Time.timeScale > 0f)
		{
			string zoomLabel = string.Format("{0:0.0}", 0f) + "x";
			if (pct != 0f)
			{
				float num = 60f / (this.Hero.SniperGun.ServerData.MinZoom + (this.Hero.GunStats.Zoom - this.Hero.SniperGun.ServerData.MinZoom) * pct);
				zoomLabel = string.Format("{0:0.0}", 60f / num) + "x";
			}
			this.ZoomIndicator.text = zoomLabel;
			Animator sniperAnimator = Sniper.Instance.GetComponentInChildren<Animator>();
			// The bool is set only if the animator defines that parameter.
			for (int i = 0; i < sniperAnimator.parameterCount; i++)
			{
				if (sniperAnimator.parameters[i].name == "ZoomSliderActive")
				{
					Sniper.Instance.GetComponentInChildren<Animator>().SetBool("ZoomSliderActive", pct != 0f);
				}
			}
		}
	}

	/// <summary>
	/// The toggle jumps straight to full zoom or to none, and swaps the On and Off child visuals to
	/// match.
	/// </summary>
	public void PressedZoomToggle(bool toggleActive)
	{
		bool flag = true;
		Sniper hero = this.Hero;
		float zoomPct;
		if (!toggleActive)
		{
			zoomPct = 0f;
		}
		else
		{
			zoomPct = 1f;
		}
		hero.UpdateZoom(zoomPct);
		this.ZoomToggle.transform.FindChild("On").gameObject.SetActive(toggleActive == flag);
		this.ZoomToggle.transform.FindChild("Off").gameObject.SetActive(!toggleActive);
		Sniper.Instance.animator.SetBool("ZoomSliderActive", toggleActive);
	}

	public void ChangedZoomSlider(float pct)
	{
		if (Time.timeScale > 0f)
		{
			if (Sniper.Instance.isDroneMission)
			{
				// In drone missions the zoom is floored just above zero. Moving the slider then
				// never reports zero, so ZoomSliderActive stays true.
				pct = Math.Max(pct, 1E-05f);
			}
			this.m_UsedUI = this.UITimeout;
			if (!Sniper.Instance.NeedEarlyExit())
			{
				this.Hero.UpdateZoom(pct);
				this.UpdateZoomIndicator(pct);
			}
		}
	}

	/// <summary>
	/// Movement is denied during the UI-use window for fingers recorded by UsedUI, or when fingerId
	/// is -1. Otherwise it follows the countdown kept in m_RequestMovement.
	/// </summary>
	public UIManager.MovementRequest RequestMovement(int fingerId, bool init)
	{
		if (this.m_UsedUI > 0 && (fingerId == -1 || Sniper.Instance.FingerIds.Contains(fingerId)))
		{
			this.m_RequestMovement = UIManager.MovementRequest.None;
			return UIManager.MovementRequest.Denied;
		}
		if (init)
		{
			this.m_RequestMovement = UIManager.MovementRequest.Agreed;
			return UIManager.MovementRequest.Pending;
		}
		if (--this.m_RequestMovement == UIManager.MovementRequest.None)
		{
			return UIManager.MovementRequest.Agreed;
		}
		return UIManager.MovementRequest.Pending;
	}

	/// <summary>
	/// Select events pass -1 and only restart the window. Pointer presses also record their finger.
	/// </summary>
	public void UsedUI(int pointerId)
	{
		if (pointerId != -1)
		{
			Sniper.Instance.FingerIds.Add(pointerId);
		}
		this.m_UsedUI = this.UITimeout;
	}

	private void OnShowSummary()
	{
		this.HUD.SetActive(false);
		this.CancelCountdownAudio();
	}

	public void ShowMissionSummary(string text, bool success)
	{
		this.OnShowSummary();
		this.MissionSummary.ShowResult(text, success);
	}

	/// <summary>
	/// The meter updates only within a second of the last mark, or for scripted marks. The distance
	/// is shown in metres with one decimal.
	/// </summary>
	public void MarkTarget(MarkingController target, float markPct, bool playSound = true, bool scriptMark = false)
	{
		this.LastMark = target;
		if (this.LastMark.TimeSinceLastMark() <= 1f || scriptMark)
		{
			if (!this.MarkMeter.gameObject.activeInHierarchy)
			{
				this.MarkMeter.gameObject.SetActive(true);
			}
			this.MarkMeter.SetTargetValue(markPct);
			this.MarkedTargetText.text = "???";
			this.MarkedDistanceText.text = (target.transform.position - Sniper.Instance.transform.position).magnitude.ToString("0.0") + "M";
			// A full mark reveals the target's name and marks its overlay through UIIndex, so the
			// target must have been registered with Register.
			if (markPct >= 1f)
			{
				this.MarkedTargetText.text = TextLocalizationHelper.ExpandLocPlaceholders(target.MarkName, 0, int.MaxValue);
				InteractiveObject markedObject = target.GetComponent<InteractiveObject>();
				if (markedObject != null)
				{
					if (playSound)
					{
						AudioManager.Instance.PlaySound("ui_mark_icon", new Sound.Option[]
						                                {
							Sound.Channel("UI")
						});
					}
					this.CharacterUIPool[markedObject.UIIndex].Mark();
				}
			}
		}
	}

	/// <summary>
	/// An empty description hides the pane. If the pane is already hidden, the method returns early
	/// without touching mission data.
	/// </summary>
	public void ShowTutorialPane(string description, float duration = 0f, int pictureIndex = -1)
	{
		bool hidePane = string.IsNullOrEmpty(description);
		if (hidePane && !this.TutorialPaneRoot.activeInHierarchy)
		{
			return;
		}
		if (!hidePane)
		{
			AudioManager.Instance.PlaySound("ui_appear_basic", new Sound.Option[]
			                                {
				Sound.Channel("UI")
			});
		}
		this.TutorialTitle.text = TextLocalizationHelper.ExpandLocPlaceholders(MissionManager.Instance.CurrentMission.Title, 0, int.MaxValue);
		this.TutorialDescription.text = TextLocalizationHelper.ExpandLocPlaceholders(description, 0, int.MaxValue);
		// The picture loads asynchronously through callbacks: on success it is shown, and on
		// failure the sprite is cleared.
		if (pictureIndex >= 0)
		{
			SpriteDictionary.LoadSprite(MissionManager.Instance.CurrentMission.name + "handler" + pictureIndex, "agent_pictures", MissionManager.Instance.CurrentMission.DialogueSpriteLinks[pictureIndex], delegate(Sprite s)
			{
				this.TutorialPicture.sprite = s;
			}, delegate
			{
				this.TutorialPicture.sprite = null;
			});
		}
		this.TutorialPicture.gameObject.SetActive(pictureIndex >= 0);
		this.TutorialPaneRoot.SetActive(!hidePane);
		// With a duration of zero, the pane stays up until it is hidden explicitly.
		this.m_TutorialTextTimer = duration;
	}

	/// <summary>
	/// Mirrors the horizontal anchors, so anchors 0.8–1.0 become 0.0–0.2. It then negates the
	/// element's x-scale and flips each child Text back so the text still reads left to right.
	/// </summary>
	public void Flip(GameObject g)
	{
		RectTransform rectTransform = g.GetComponent<RectTransform>();
		float newMinX = 1f - rectTransform.anchorMax.x;
		float newMaxX = 1f - rectTransform.anchorMin.x;
		rectTransform.anchorMin = new Vector2(newMinX, rectTransform.anchorMin.y);
		rectTransform.anchorMax = new Vector2(newMaxX, rectTransform.anchorMax.y);
		rectTransform.anchoredPosition3D = Vector3.zero;
		g.transform.localScale = new Vector3(-1f, 1f, 1f);
		Text[] childTexts = g.GetComponentsInChildren<Text>(true);
		for (int i = 0; i < childTexts.Length; i++)
		{
			childTexts[i].gameObject.transform.localScale = new Vector3(-childTexts[i].gameObject.transform.localScale.x, 1f, 1f);
		}
	}

	/// <summary>
	/// Each name is looked up as a direct child of HUD, so every listed element must exist there.
	/// </summary>
	public void FlipUI()
	{
		string[] flippedElements = new string[]
		{
			"ShootButton",
			"ZoomSlider",
			"SlowMoButton",
			"ThermalButton",
			"APButton",
			"TutorialPane",
			"SwitchButton",
			"ReloadButton",
			"PrimarySlot",
			"SecondarySlot",
			"PauseButton"
		};
		for (int i = 0; i < flippedElements.Length; i++)
		{
			GameObject g = this.HUD.transform.Find(flippedElements[i]).gameObject;
			this.Flip(g);
		}
	}

	/// <summary>
	/// The UI-use window is restarted even when the early-exit check skips the action.
	/// </summary>
	public void StopReload()
	{
		if (Time.timeScale > 0f)
		{
			if (!Sniper.Instance.NeedEarlyExit())
			{
				Sniper.Instance.TryInterruptReload();
			}
			this.m_UsedUI = this.UITimeout;
		}
	}

	public void Reload()
	{
		if (Time.timeScale > 0f)
		{
			if (!Sniper.Instance.NeedEarlyExit())
			{
				Sniper.Instance.PressReloadGunButton();
			}
			this.m_UsedUI = this.UITimeout;
		}
	}

	/// <summary>
	/// Packs minutes and seconds into one number. For example, 125.7 s becomes 2*100+5 = 205, which
	/// formats as "02:05".
	/// </summary>
	private void DisplayTime()
	{
		int packedTime = (int)this.Clock / 60 * 100 + (int)this.Clock % 60;
		// This runs every frame, and StartAudioCountdown's guard keeps the strong tick from
		// restarting.
		if (packedTime == 5)
		{
			this.StartAudioCountdown(UIManager.CountdownType.Strong);
		}
		else if (packedTime == 0)
		{
			this.CancelCountdownAudio();
		}
		this.ClockText.SetTemplateText(packedTime.ToString("00:00"));
	}

	/// <summary>
	/// Resets the pause state. A time of zero hides the clock panel, which is the text's
	/// grandparent.
	/// </summary>
	public void SetClock(float time, bool realTime = false)
	{
		this.Clock = time;
		this.ClockPaused = false;
		this.RealTimeClock = realTime;
		if (this.Clock == 0f)
		{
			this.ClockText.transform.parent.parent.gameObject.SetActive(false);
		}
		else
		{
			this.ClockText.transform.parent.parent.gameObject.SetActive(true);
			this.DisplayTime();
		}
	}

	public void SetAlertState()
	{
		this.AlertIcon.SetActive(true);
		this.CautiousIcon.SetActive(false);
		this.AlertText.transform.parent.gameObject.SetActive(true);
		this.AlertText.text = TextLocalizationHelper.ExpandLocPlaceholders("ALERTED", 0, int.MaxValue);
	}

	public void SetCautiousState()
	{
		this.AlertIcon.SetActive(false);
		this.CautiousIcon.SetActive(true);
		this.AlertText.transform.parent.gameObject.SetActive(true);
		this.AlertText.text = TextLocalizationHelper.ExpandLocPlaceholders("CAUTION", 0, int.MaxValue);
	}

	public void SetNeutralState()
	{
		this.AlertIcon.SetActive(false);
		this.CautiousIcon.SetActive(false);
		this.AlertText.transform.parent.gameObject.SetActive(false);
	}

	/// <summary>
	/// Three passes in order: first reuse a slot already showing this sprite, then take an unset
	/// slot, then recycle a slot with nothing left. It returns -1 only when every slot is still
	/// active.
	/// </summary>
	public int AddObjective(Sprite objectiveSprite)
	{
		for (int i = 0; i < this.Objectives.Count; i++)
		{
			if (this.Objectives[i].Picture.sprite == objectiveSprite)
			{
				this.Objectives[i].AddTarget();
				return i;
			}
		}
		for (int j = 0; j < this.Objectives.Count; j++)
		{
			if (!this.Objectives[j].IsSet())
			{
				this.Objectives[j].Set(objectiveSprite);
				this.Objectives[j].AddTarget();
				return j;
			}
		}
		for (int k = 0; k < this.Objectives.Count; k++)
		{
			if (this.Objectives[k].Left() == 0)
			{
				this.Objectives[k].Clear();
				this.Objectives[k].Set(objectiveSprite);
				this.Objectives[k].AddTarget();
				return k;
			}
		}
		return -1;
	}

	public void CompleteObjective(int objectiveIndex)
	{
		this.Objectives[objectiveIndex].ClearTarget();
	}

	/// <summary>
	/// Swaps the consumables panel for the vantage buttons.
	/// </summary>
	public void EnableVantageButtons()
	{
		TugOWar.Instance.SetVantageButtonsVisibility(true);
		this.ConsumablesRoot.SetActive(false);
	}

	/// <summary>
	/// Does nothing if the same type is already playing. Otherwise it stops both ticks and starts a
	/// sound that repeats every second, beginning at once.
	/// </summary>
	public void StartAudioCountdown(UIManager.CountdownType countdownType)
	{
		if (!this.audioCountdownStarted || this.currentCountdown != countdownType)
		{
			this.currentCountdown = countdownType;
			if (countdownType == UIManager.CountdownType.Light)
			{
				this.CancelCountdownAudio();
				base.InvokeRepeating("LightCountdown", 0f, 1f);
				this.audioCountdownStarted = true;
			}
			else if (countdownType == UIManager.CountdownType.Strong)
			{
				this.CancelCountdownAudio();
				base.InvokeRepeating("StrongCountdown", 0f, 1f);
				this.audioCountdownStarted = true;
			}
		}
	}

	/// <summary>
	/// Stops both repeating ticks by method name.
	/// </summary>
	public void CancelCountdownAudio()
	{
		base.CancelInvoke("StrongCountdown");
		base.CancelInvoke("LightCountdown");
		this.audioCountdownStarted = false;
	}

	private void StrongCountdown()
	{
		AudioManager.Instance.PlaySound("ui_timer_strong", new Sound.Option[]
		                                {
			Sound.Channel("UI")
		});
	}

	private void LightCountdown()
	{
		AudioManager.Instance.PlaySound("ui_timer_light", new Sound.Option[]
		                                {
			Sound.Channel("UI")
		});
	}

	/// <summary>
	/// When connected, this soft-disconnects. Otherwise it adds 5 seconds to the reconnect attempt
	/// timer.
	/// </summary>
	public void ClickDebugDisconnect()
	{
		if (PhotonNetwork.connectionState == ConnectionState.Connected)
		{
			MultiplayerManager.Instance.SoftDisconnect();
		}
		else
		{
			((PhotonEngine)MultiplayerManager.Instance.Engine).ReconnectAttemptTimer += 5f;
		}
	}

	public enum CountdownType
	{
		Strong,
		Light
	}

	/// <summary>
	/// The numeric order matters, because RequestMovement decrements this enum as a counter.
	/// </summary>
	public enum MovementRequest
	{
		None,
		Pending,
		Agreed,
		Denied
	}
}
