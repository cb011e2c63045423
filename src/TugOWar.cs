/*
 * Runs the in-match multiplayer HUD as a scene singleton. Awake builds pools of minimap icons and
 * meters by cloning template objects. Callers then keep the index that AssignMinimapIcon or
 * AssignMinimapMeter returns and pass it back to UpdateIcon, UpdateMeter and UnassignIcon. Each
 * Update reprojects the stored world positions through TranslateCoordinates, ticks the deployment
 * cooldowns and vantage locks, and refreshes health, feed and unit count. Deployment buttons share
 * the parallel CooldownTimers and TargetCooldowns lists, indexed by deck slot:
 * UpdateReinforcementUI reads them, while PressedReinforcementButton and SpendTime write them.
 * Start deactivates the object, so Init is what brings the HUD up.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using GameClient.Localization.UI;
using GameClient.Analytics;

/// <summary>
/// Sets the static instance and adds it to SingletonList in Awake, and clears it in Destroy.
/// Instance is therefore null before Awake and after OnDestroy.
/// </summary>
public class TugOWar : MonoBehaviour, ISingleton
{
    /// <summary>
    /// Total count of minimap icons, including the Dot_01 template. Any value below 2 leaves only
    /// the template in the pool.
    /// </summary>
    public int IconPoolSize;

    [Tooltip("World position of a corner of the multiplayer field")]
    public Vector3 FieldCorner1;
    [Tooltip("World position of the FieldCorner1's opposing corner")]
    public Vector3 FieldCorner2;
    /// <summary>
    /// Parent rect of the icon dots; its width and height scale the world-to-minimap projection in
    /// TranslateCoordinates.
    /// </summary>
    private RectTransform FieldRect;
    private float MinUIX, MaxUIX;
    private static TugOWar _Instance;
    public static TugOWar Instance { get { return _Instance; } }

    /// <summary>
    /// Pairs a UI element with the anchored position it is moved to when FlowManager reports a 4:3
    /// screen; Init applies it once.
    /// </summary>
    [Serializable]
    public class iPadRectPosition
    {
        public RectTransform target;
        public Vector2 anchoredPosition;
    }

    /// <summary>
    /// Looked up again on every access until the manager returns a controller, then cached. Because
    /// the controller is a Component, Unity's null check also triggers a new lookup after it is
    /// destroyed.
    /// </summary>
    MPPlayerAIController _player;
    public MPPlayerAIController PlayerAI
    {
        get
        {
            if (_player == null)
            {
                _player = MultiplayerManager.Instance.GetPlayerInstance(MultiplayerManager.Instance.Team);
            }

            return _player;
        }
    }

    /// <summary>
    /// Same lazy lookup as PlayerAI, but for the manager's EnemyTeam.
    /// </summary>
    MPPlayerAIController _enemy;
    public MPPlayerAIController EnemyAI
    {
        get
        {
            if (_enemy == null)
            {
                _enemy = MultiplayerManager.Instance.GetPlayerInstance(MultiplayerManager.Instance.EnemyTeam);
            }

            return _enemy;
        }
    }


    #region MinimapHandling
    /// <summary>
    /// Wraps one pooled minimap Image. A non-null sprite is what marks the slot as in use (see
    /// enabled), and life counts the seconds spent in the current spawn or death animation.
    /// </summary>
    public class MinimapIcon
    {
        public Image image;
        public RectTransform rect;
        public float life;
        /// <summary>
        /// With both flags false the icon is spawning, with only introPlayed it is idle, and with
        /// markedForDeath it is fading out.
        /// </summary>
        public bool introPlayed;
        public bool markedForDeath;

        public MinimapIcon(Image image)
        {
            this.image = image;
            rect = this.image.GetComponent<RectTransform>();
            life = 0.0f;
            introPlayed = false;
            markedForDeath = false;
        }

        /// <summary>
        /// Resets alpha to 0 and life to 0 so that Update replays the spawn curves from the start
        /// on a reused slot.
        /// </summary>
        public void Assign(Sprite sprite)
        {
            image.enabled = true;
            image.sprite = sprite;
            SetAlpha(0.0f);
            introPlayed = false;
            markedForDeath = false;
            life = 0.0f;
        }

        /// <summary>
        /// Setting introPlayed keeps Update out of the spawn branch. The sprite is kept, so the
        /// icon stays in use until the death animation ends and Unassign runs.
        /// </summary>
        public void MarkForDeath()
        {
            introPlayed = true;
            markedForDeath = true;
            life = 0.0f;
        }

        /// <summary>
        /// Clearing the sprite is what frees the slot for AssignMinimapIcon.
        /// </summary>
        public void Unassign()
        {
            image.enabled = false;
            image.sprite = null;
            introPlayed = false;
            markedForDeath = false;
            life = 0.0f;
        }

        /// <summary>
        /// Changes only the X scale and keeps Y. The two-argument Vector3 constructor sets Z to 0.
        /// Does nothing once the sprite is cleared.
        /// </summary>
        public void SetScale(float xScaling)
        {
            if(image != null && image.sprite != null)
                rect.localScale = new Vector3(xScaling, rect.localScale.y);
        }

        /// <summary>
        /// Keeps the current RGB and replaces only the alpha, so the tint set by UpdateIcon
        /// survives the fades.
        /// </summary>
        public void SetAlpha(float alpha)
        {
            if(image != null && image.sprite != null)
                image.color = new Color(image.color.r, image.color.g, image.color.b, alpha);
        }

        /// <summary>
        /// True while a sprite is assigned. This differs from image.enabled and is the slot-in-use
        /// test for the pool and Update.
        /// </summary>
        public bool enabled
        {
            get { return image != null && image.sprite != null; }
        }
    }
    /// <summary>
    /// The time axis is seconds of icon life, and the time of the last key sets the length of each
    /// animation. Scale output is applied to X only.
    /// </summary>
    public AnimationCurve minimapSpawnScale;
    public AnimationCurve minimapDeathScale;
    public AnimationCurve minimapSpawnAlpha;
    public AnimationCurve minimapDeathAlpha;
    /// <summary>
    /// Pool and PoolPositions are parallel, and the index is the handle given to callers.
    /// PoolPositions holds the last world position written for each slot.
    /// </summary>
    private List<MinimapIcon> Pool;
    private List<Vector3> PoolPositions;

    /// <summary>
    /// Three parallel lists with six entries: the Meter_01 template plus five clones.
    /// </summary>
    private List<Meter> Meters;
    private List<Vector3> MeterPositions;
    private List<Vector2> MeterOffsets;

    public FrontEndMenuTransitionAnimation Map;
    public GameObject VantagePointsRoot;
    public List<Image> VantagePointHighlightStates;
    public UnityEngine.UI.Button mapToggleButton;

    /// <summary>
    /// UI parts of one deployment slot. SpawnType is filled from the card in AssignButton.
    /// </summary>
    [Serializable]
    public class ButtonInfo
    {
        public UnityEngine.UI.Button Button;
        public Image FillMeter;
        public CardImage Picture;
        public LocalizedText CostLabel;
        public Image LoadingPlate;
        public Text MaxLabel;
        public Image Highlight;
        public Image AutoSpawnIcon;
        public Color AffordableCostColor;
        public Color UnaffordableCostColor;
        [HideInInspector]
        public string SpawnType;
    }
    /// <summary>
    /// The list index matches the deck slot and the index into CooldownTimers and TargetCooldowns.
    /// </summary>
    public List<ButtonInfo> DeploymentButtons;
    /// <summary>
    /// Seconds left before each slot can deploy again; Update lets them run below zero.
    /// TargetCooldowns holds the full length as the divisor for the fill. For example, timer 3 of
    /// target 4 gives fill 0.75.
    /// </summary>
    private List<float> CooldownTimers;
    private List<float> TargetCooldowns;
    /// <summary>
    /// -1 means no auto-deploy; otherwise that slot is pressed automatically once its fill reaches
    /// zero. The field starts at 0 until Init clears it.
    /// </summary>
    private int AutoDeployButton;
    public DeploymentPointMeter ManaMeter;
    public Text LogisticDP;
    public Text ManaMeterCounter;
    public Text BlueScore, RedScore;
    /// <summary>
    /// Chosen by comparing a team with the local team, not by team number: own side uses
    /// BlueLifeMeter and the other side uses RedLifeMeter.
    /// </summary>
    public Color BlueLifeMeter, RedLifeMeter;
    public Sprite MainBaseIcon, SubBaseIcon, BaseFlagIcon;

    public Text[] PlayerNames, PlayerClans;
    public Slider[] PlayerHealthBars;
    public Text[] PlayerHitpoints;
    public Image[] BlueTopBaseIcons, RedTopBaseIcons;
    public Image[] LaneChangeButtons;
    public GameObject[] ActiveLaneHighlights;
    public Text DeploymentCount;
    public Text FieldRespawnTimer;

    public MPFeed MPMessageFeed;
    /// <summary>
    /// While false, AddFeedMessage drops messages rather than queuing them.
    /// </summary>
    bool FeedEnabled;

    [Serializable]
    public class EndOfRoundBanner
    {
        [Serializable]
        public struct VictoryStateColors
        {
            public Color titleColor;
            public Color descriptionColor;
            public Color topGlowColor;
            public Color bottomGlowColor;
            public Color topBarColor;
            public Color bottomBarColor;
        }
        public GameObject root;
        public Text title;
        public Text description;
        public Image topGlow;
        public Image bottomGlow;
        public Image topBar;
        public Image bottomBar;
        public VictoryStateColors victory;
        public VictoryStateColors defeat;
        public VictoryStateColors stalemate;

        /// <summary>
        /// Sets both texts, then picks the colour set that matches the win state.
        /// </summary>
        public void Prepare(MultiplayerMissionStatus.WinState winState, string title, string description)
        {
            AssignText(title, description);
            AssignColors(winState);
        }

        /// <summary>
        /// Clears the texts and falls back to the stalemate colours.
        /// </summary>
        public void Reset()
        {
            AssignText(string.Empty, string.Empty);
            AssignColors(stalemate);
        }

        public void AssignText(string title, string description)
        {
            this.title.text = title;
            this.description.text = description;
        }

        /// <summary>
        /// The default label sits with Draw, so any state other than Win or Loser gets the
        /// stalemate colours.
        /// </summary>
        public void AssignColors(MultiplayerMissionStatus.WinState winState)
        {
            switch (winState)
            {
                case MultiplayerMissionStatus.WinState.Win:
                    AssignColors(victory);
                    break;
                case MultiplayerMissionStatus.WinState.Loser:
                    AssignColors(defeat);
                    break;
                default:
                case MultiplayerMissionStatus.WinState.Draw:
                    AssignColors(stalemate);
                    break;
            }
        }

        public void AssignColors(VictoryStateColors colorSet)
        {
            title.color = colorSet.titleColor;
            description.color = colorSet.descriptionColor;
            topGlow.color = colorSet.topGlowColor;
            bottomGlow.color = colorSet.bottomGlowColor;
            topBar.color = colorSet.topBarColor;
            bottomBar.color = colorSet.bottomBarColor;
        }
    }
    public EndOfRoundBanner endOfRoundBanner;

    public EndGameSequence endGameSequence;
    /// <summary>
    /// Non-null while an end sequence coroutine is held. The Escape skip in Update only works while
    /// it is set.
    /// </summary>
    Coroutine endSequenceCoroutine;
    public bool UpdateMinimapEveryFrame { get; set; }

    public Canvas AnimatedCanvas;
    Coroutine CanvasFader;

    public iPadRectPosition[] iPadUIAdjustments;

    /// <summary>
    /// HUD lane, either 1 or 2; it is flipped with 3 - lane.
    /// </summary>
    int ActiveLane;
    /// <summary>
    /// Seconds left on each vantage lock, parallel to VantagePointHighlightStates.
    /// </summary>
    List<float> VantageLock;
    public GameObject OnDeathTooltips;
    public LocalizedText DeathTooltipText;
    /// <summary>
    /// Position in the mission's VantageTooltips list, advanced each time the death tooltips are
    /// shown.
    /// </summary>
    int tooltipIndex;
    #endregion MinimapHandling

    #region MonoBehaviour
    void OnDestroy()
    {
        Destroy();
    }

    /// <summary>
    /// Builds every pool before any other call can use an index. It also hides the deployment
    /// buttons until AssignButton and resets the end sequence.
    /// </summary>
    void Awake()
    {
        UpdateMinimapEveryFrame = true;
        TugOWar._Instance = this;
        SingletonList.Add(_Instance);

        ActiveLane = 1;

        //initialize minimap pool
        Pool = new List<MinimapIcon>();
        PoolPositions = new List<Vector3>();

        Meters = new List<Meter>();
        MeterPositions = new List<Vector3>();
        MeterOffsets = new List<Vector2>();

        //first make a copy into our pool and assign it
        GameObject pivot = Utils.RecursiveFind(AnimatedCanvas.transform, "Dot_01").gameObject;
        // The Dot_01 template itself becomes pool entry 0, so the pool holds IconPoolSize icons in
        // total.
        Pool.Add(new MinimapIcon(pivot.GetComponent<Image>()));
        PoolPositions.Add(Vector3.zero);

        // Starts at 2 so clone names follow the template. ToString("00") pads the number, so 7
        // gives Dot_07 and 12 gives Dot_12.
        for (int i = 2; i <= IconPoolSize; i++)
        {
            GameObject dot = Instantiate(pivot);
            dot.transform.SetParent(pivot.transform.parent, false);
            dot.name = "Dot_" + i.ToString("00");
            dot.GetComponent<Image>().enabled = false;
            Pool.Add(new MinimapIcon(dot.GetComponent<Image>()));
            PoolPositions.Add(Vector3.zero);
        }

        //then hide it
        pivot.GetComponent<Image>().enabled = false;
        FieldRect = pivot.transform.parent.GetComponent<RectTransform>();

        //initialize graphic value meters
        pivot = Utils.RecursiveFind(AnimatedCanvas.transform, "Meter_01").gameObject;
        // Meter_01 becomes entry 0. The loop up to 6 adds five inactive clones.
        Meters.Add(pivot.GetComponent<Meter>());
        MeterPositions.Add(Vector3.zero);
        // Vector3.zero converts implicitly to the Vector2 element type.
        MeterOffsets.Add(Vector3.zero);

        for (int i = 2; i <= 6; i++)
        {
            GameObject meter = Instantiate(pivot);
            meter.transform.SetParent(pivot.transform.parent, false);
            meter.name = "Meter_" + i.ToString("00");
            meter.GetComponent<Meter>().enabled = false;
            meter.SetActive(false);
            Meters.Add(meter.GetComponent<Meter>());
            MeterPositions.Add(Vector3.zero);
            MeterOffsets.Add(Vector3.zero);
        }

        pivot.SetActive(false);
        pivot.GetComponent<Meter>().enabled = false;

        //deployment buttons
        CooldownTimers = new List<float>();
        TargetCooldowns = new List<float>();
        // Each button starts hidden, with a zero cooldown and target. The shared container is
        // found through DeploymentButtons[0], so the list must not be empty.
        for (int i = 0; i < DeploymentButtons.Count; i++)
        {
            DeploymentButtons[i].Button.gameObject.SetActive(false);
            CooldownTimers.Add(0.0f);
            TargetCooldowns.Add(0.0f);
        }
        DeploymentButtons[0].Button.transform.parent.gameObject.SetActive(false);

        VantageLock = new List<float>();
        // One lock timer per vantage highlight, all unlocked at first.
        for (int i = 0; i < VantagePointHighlightStates.Count; i++)
            VantageLock.Add(0.0f);

        FeedEnabled = true;

        DisableEndGameSequence();

        tooltipIndex = 0;
    }

    /// <summary>
    /// Public teardown, also reached from OnDestroy. It stops this object's coroutines, which
    /// include HUD fades and the end sequence.
    /// </summary>
    public void Destroy()
    {
        SingletonList.Remove(_Instance);
        StopAllCoroutines();
        _Instance = null;
    }

    /// <summary>
    /// AnimatedCanvas is toggled apart from this object, so it has to be hidden here and shown
    /// again in Init.
    /// </summary>
    void OnDisable()
    {
        if (AnimatedCanvas != null)
        {
            AnimatedCanvas.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Keeps the HUD inactive from the start until Init is called. Calling Init before Start has
    /// run would be undone here.
    /// </summary>
    void Start()
    {
        gameObject.SetActive(false);
    }

    public void Init()
    {
        gameObject.SetActive(true);

        // Passing -1 always ends with AutoDeployButton at -1, whatever it held before. This clears
        // the default slot 0.
        ToggleAutoDeploy(-1);

        if (FlowManager.is43AspectRatio)
        {
            for (int i = 0; i < iPadUIAdjustments.Length; i++)
            {
                iPadUIAdjustments[i].target.anchoredPosition = iPadUIAdjustments[i].anchoredPosition;
            }
        }

        if(MPMessageFeed != null)
        {
            MPMessageFeed.Initialize();
        }

        AnimatedCanvas.gameObject.SetActive(true);
    }

    public void RegisterAdditionalUITargets()
    {
        OnboardingHelper onboardingHelper = GetComponent<OnboardingHelper>();
        if(onboardingHelper != null)
        {
            onboardingHelper.RegisterAdditionalOnboarding();
        }

        if(AnimatedCanvas != null)
        {
            OnboardingController.SetOnboardingDialogueParent(AnimatedCanvas.GetComponent<RectTransform>());
        }
    }

    public void UnregisterAdditionalUITargets()
    {
        OnboardingHelper onboardingHelper = GetComponent<OnboardingHelper>();
        if(onboardingHelper != null)
        {
            onboardingHelper.UnregisterAdditionalOnboarding();
        }
    }

    public void ToggleMapInteractable(bool interactable)
    {
        Map.ToggleInteractable(interactable);
    }

    public void ToggleMapDisplay(bool toggle)
    {
        Map.SetFieldActive(toggle);
    }

    public void SetMapRespawnTimerValue(int value)
    {
        // Blank while the map is showing or the value is 0 or less. For example, 4 with the map
        // closed shows "4".
        if(!Map.Showing && value > 0)
        {
            FieldRespawnTimer.text = value.ToString();
        }
        else
        {
            FieldRespawnTimer.text = string.Empty;
        }
    }

    /// <summary>
    /// Overwrites any time left rather than adding to it. It shows the "X" child next to the
    /// highlight, which Update hides when the timer runs out.
    /// </summary>
    public void LockVantage(int index, float duration)
    {
        VantageLock[index] = duration;

        Transform vantageMarker = Utils.RecursiveFind(VantagePointHighlightStates[index].transform.parent, "X");
        if(vantageMarker != null)
        {
            vantageMarker.gameObject.SetActive(true);
        }
    }

    public bool IsVantageLocked(int index)
    {
        return VantageLock[index] > 0.0f;
    }

    /// <summary>
    /// A living player's bar never shows below 5% of max. With HitPoints 200 and current 3, the bar
    /// shows 10; at 0 it shows 0.
    /// </summary>
    private float minimumHealthSlice = 0.05f;

    void Update()
    {
        // Cooldowns only tick while the local player is alive and not respawning. SpendTime can
        // move them forward in one step.
        if(PlayerAI != null)
        {
            if (PlayerAI.Owner.CurrentHitPoints > 0.0f && !PlayerAI.IsRespawning())
            {
                for (int i = 0; i < CooldownTimers.Count; i++)
                {
                    CooldownTimers[i] -= ScriptManager.Instance.DeltaTime;
                }
            }
        }

        // Vantage locks tick whatever the player state is, and the marker is hidden on the frame
        // the timer crosses zero.
        for (int i = 0; i < VantageLock.Count; i++)
        {
            if (VantageLock[i] > 0.0f)
            {
                VantageLock[i] -= ScriptManager.Instance.DeltaTime;
                if(VantageLock[i] <= 0.0f)
                {
                    Transform vantageMarker = Utils.RecursiveFind(VantagePointHighlightStates[i].transform.parent, "X");
                    if (vantageMarker != null)
                    {
                        vantageMarker.gameObject.SetActive(false);
                    }
                }
            }
        }

        if(MultiplayerManager.Instance != null && PlayerAI != null)
        {
            PlayerHealthBars[0].value = Mathf.Max(PlayerAI.Owner.CurrentHitPoints > 0.0f ? PlayerAI.Owner.HitPoints * minimumHealthSlice : 0, PlayerAI.Owner.CurrentHitPoints);
            PlayerHealthBars[1].value = Mathf.Max(EnemyAI.Owner.CurrentHitPoints > 0.0f ? EnemyAI.Owner.HitPoints * minimumHealthSlice : 0, EnemyAI.Owner.CurrentHitPoints);

            // The "000" format pads and rounds, so 7.6 shows as "008".
            PlayerHitpoints[0].text = PlayerAI.Owner.CurrentHitPoints.ToString("000");
            PlayerHitpoints[1].text = EnemyAI.Owner.CurrentHitPoints.ToString("000");
        }

        //this effectively rebuilds the minimap every frame as things move. things that don't move just sit still
        if (UpdateMinimapEveryFrame && MultiplayerManager.Instance != null)
        {
            // Every slot is placed again from its stored world position, free slots included, so a
            // moving unit only has to update PoolPositions.
            for (int i = 0; i < PoolPositions.Count; i++)
            {
                MinimapIcon icon = Pool[i];
                icon.rect.anchoredPosition = TranslateCoordinates(PoolPositions[i]);

                if(icon.enabled)
                {
                    // Spawn branch: runs until life reaches the last key, then clamps and sets
                    // introPlayed. Idle icons then stop animating and keep the final scale and
                    // alpha.
                    if(!icon.markedForDeath && !icon.introPlayed)
                    { 
                        icon.life += ScriptManager.Instance.DeltaTime;

                        if(icon.life >= minimapSpawnScale[minimapSpawnScale.length-1].time)
                        {
                            icon.life = minimapSpawnScale[minimapSpawnScale.length - 1].time;
                            icon.introPlayed = true;
                        }

                        icon.SetScale(minimapSpawnScale.Evaluate(icon.life));
                        icon.SetAlpha(minimapSpawnAlpha.Evaluate(icon.life));
                    }
                    else if(icon.markedForDeath)
                    {
                        // Death branch: once life passes the last key, Unassign clears the sprite.
                        // The SetScale and SetAlpha calls that follow then do nothing because of
                        // their sprite check.
                        icon.life += ScriptManager.Instance.DeltaTime;

                        if (icon.life >= minimapDeathScale[minimapDeathScale.length-1].time)
                        {
                            icon.life = minimapDeathScale[minimapDeathScale.length - 1].time;
                            icon.Unassign();
                        }

                        icon.SetScale(minimapDeathScale.Evaluate(icon.life));
                        icon.SetAlpha(minimapDeathAlpha.Evaluate(icon.life));
                    }
                }
            }

            for (int i = 0; i < MeterPositions.Count; i++)
            {
                // Meters follow their world position plus the vertical offset chosen in
                // AssignMinimapMeter.
                Meters[i].GetComponent<RectTransform>().anchoredPosition = TranslateCoordinates(MeterPositions[i]) + MeterOffsets[i];
            }
        }

        if (MultiplayerManager.Instance != null)
            DeploymentCount.text = MultiplayerMission.SingletonInstance.GetSpawnedUnits(MultiplayerManager.Instance.Team, false).Count + " / " + MultiplayerMissionData.Instance.MaxDeployment;

        if (MPMessageFeed != null)
        {
            MPMessageFeed.Tick(ScriptManager.Instance.DeltaTime);
        }

        //end of round skip
        if (Input.GetKeyDown(KeyCode.Escape) && endGameSequence != null && endSequenceCoroutine != null)
        {
            // Skips the end-of-round sequence only while its coroutine handle is held.
            EndGameAdvance();
        }
    }

    /// <summary>
    /// Ignored while another fade is running. A startingAlpha of -1 means read the current groups:
    /// the average when both exist (1.0 and 0.5 give 0.75), else whichever one exists. With neither
    /// group present, no fade starts.
    /// </summary>
    public void FadeHUDAlpha(float targetAlpha, float duration, float startingAlpha = -1)
    {
        if (CanvasFader == null)
        {
            var baseUIGroup = UIManager.Instance.Canvas.GetComponent<CanvasGroup>();
            var animatedGroup = AnimatedCanvas.GetComponent<CanvasGroup>();

            if (startingAlpha == -1)
            {
                if (baseUIGroup != null && animatedGroup != null)
                {
                    startingAlpha = (baseUIGroup.alpha + animatedGroup.alpha) / 2.0f;
                }
                else if (baseUIGroup != null)
                {
                    startingAlpha = baseUIGroup.alpha;
                }
                else if (animatedGroup != null)
                {
                    startingAlpha = animatedGroup.alpha;
                }
                else
                    return;
            }

            CanvasFader = StartCoroutine(FadeHUD(baseUIGroup, animatedGroup, startingAlpha, targetAlpha, duration));
        }
    }

    /// <summary>
    /// Sets both groups at once. It does not stop a running fade, which writes its own value on the
    /// next frame.
    /// </summary>
    public void SetHUDAlpha(float alpha)
    {
        alpha = Mathf.Clamp(alpha, 0.0f, 1.0f);
        var baseUIGroup = UIManager.Instance.Canvas.GetComponent<CanvasGroup>();
        var animatedGroup = AnimatedCanvas.GetComponent<CanvasGroup>();

        if (baseUIGroup != null)
            baseUIGroup.alpha = alpha;
        if (animatedGroup != null)
            animatedGroup.alpha = alpha;
    }

    /// <summary>
    /// Lerps by timer / duration. Mathf.Lerp clamps t, so the last frame lands exactly on the
    /// target; with duration 0.5 and steps of 0.2, t goes 0.4, 0.8, then 1.2 clamped to 1. A
    /// duration of 0 or less skips the loop and leaves alpha unchanged.
    /// </summary>
    IEnumerator FadeHUD(CanvasGroup baseUIGroup, CanvasGroup animatedGroup, float startingAlpha, float target, float duration)
    {
        target = Mathf.Clamp(target, 0.0f, 1.0f);
        float timer = 0.0f;
        float newAlpha = startingAlpha;

        while (timer < duration)
        {
            timer += ScriptManager.Instance.DeltaTime;
            newAlpha = Mathf.Lerp(startingAlpha, target, timer / duration);

            if(baseUIGroup != null)
                baseUIGroup.alpha = newAlpha;
            if(animatedGroup != null)
                animatedGroup.alpha = newAlpha;

            yield return 0;
        }

        // Clearing the handle lets the next FadeHUDAlpha start.
        CanvasFader = null;
    }

    /// <summary>
    /// Takes the first slot with no sprite and returns its index, or -1 when every slot is in use.
    /// The off-screen parking lasts only until Update reprojects the world position still stored
    /// for that slot.
    /// </summary>
    public int AssignMinimapIcon(int minimapSize, Sprite sprite, float angle = 0.0f)
    {
        for (int i = 0; i < Pool.Count; i++)
        {
            if (!Pool[i].enabled)
            {
                Pool[i].Assign(sprite);
                Pool[i].rect.sizeDelta = new Vector2(minimapSize, minimapSize);
                Pool[i].rect.anchoredPosition = new Vector2(-10000.0f, -10000.0f);
                Pool[i].rect.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Returns -1 when there is no manager or all six meters are in use. The meter starts full,
    /// with hp as both current and target. It is only activated later, when UpdateMeter gets a
    /// positive value.
    /// </summary>
    public int AssignMinimapMeter(float hp, Vector3 worldPosition, int team, float meterOffset)
    {
        if (MultiplayerManager.Instance == null)
            return -1;

        // The offset points one way for the local team and the other way for the enemy. With
        // meterOffset 20, the local team gets -20 and the enemy gets +20.
        float direction = team == MultiplayerManager.Instance.Team ? -1.0f : 1.0f;

        //assign a meter
        for (int i = 0; i < Meters.Count; i++)
        {
            if (!Meters[i].enabled)
            {
                var meter = Meters[i];
                MeterPositions[i] = worldPosition;
                MeterOffsets[i] = new Vector2(0.0f, meterOffset * direction);
                meter.enabled = true;
                meter.GetComponent<RectTransform>().anchoredPosition = TranslateCoordinates(worldPosition) + new Vector2(0.0f, meterOffset * direction);
                meter.ValuePerMeter = hp;
                meter.CurrentValue = hp;
                meter.TargetValue = hp;
                meter.UpdateGraphics();
                Utils.RecursiveFind(meter.transform, "Meter").GetComponent<Image>().color = (team == MultiplayerManager.Instance.Team ? BlueLifeMeter : RedLifeMeter);
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Maps world X/Z inside the corner box to coordinates centred on FieldRect: world Z becomes UI
    /// x and world X becomes UI y. With corners at x,z (0,0) and (100,200) and a 400x300 rect,
    /// world z 150 gives 300 - 200 = 100, clamped to ±195, and world x 50 gives 150 - 150 = 0. Team
    /// 0 mirrors both. The corners must differ in both x and z.
    /// </summary>
    Vector2 TranslateCoordinates(Vector3 worldPosition)
    {
        float worldWidth = FieldCorner2.x - FieldCorner1.x;
        float worldHeight = FieldCorner2.z - FieldCorner1.z;

        float halfWidth = FieldRect.rect.width * 0.5f;
        float halfHeight = FieldRect.rect.width * 0.5f;

        float offsetZ = (worldPosition.z - FieldCorner1.z) / worldHeight;
        float offsetX = (worldPosition.x - FieldCorner1.x) / worldWidth;

        offsetZ *= FieldRect.rect.width;
        offsetX *= FieldRect.rect.height;

        float percentage = 0.975f;
        // Only the UI x is clamped, to 97.5% of the half-width.
        offsetZ = Mathf.Clamp(offsetZ - halfWidth, -halfWidth * percentage, halfWidth * percentage);
        offsetX = offsetX - (FieldRect.rect.height * 0.5f);

        if (MultiplayerManager.Instance.Team == 0)
        {
            offsetX = -offsetX;
            offsetZ = -offsetZ;
        }

        return new Vector2(offsetZ, offsetX);
    }

    /// <summary>
    /// Keeps the icon's current alpha so the spawn and death fades are not overwritten. It also
    /// stores the position so Update keeps the icon in place.
    /// </summary>
    public void UpdateIcon(int iconIndex, Color color, Vector3 worldPosition)
    {
        if (MultiplayerManager.Instance != null && iconIndex >= 0)
        {
            Pool[iconIndex].rect.anchoredPosition = TranslateCoordinates(worldPosition);
            Pool[iconIndex].image.color = new Color(color.r, color.g, color.b, Pool[iconIndex].image.color.a);
            PoolPositions[iconIndex] = worldPosition;
        }
    }

    /// <summary>
    /// Passing a null sprite would mark the slot free, since the enabled check tests the sprite.
    /// </summary>
    public void UpdateIcon(int iconIndex, Sprite sprite, Vector3 worldPosition)
    {
        if (MultiplayerManager.Instance != null && iconIndex >= 0)
        {
            Pool[iconIndex].rect.anchoredPosition = TranslateCoordinates(worldPosition);
            Pool[iconIndex].image.sprite = sprite;
            PoolPositions[iconIndex] = worldPosition;
        }
    }

    /// <summary>
    /// A target of 0 or less hides the meter object but keeps it counted as in use. Unlike
    /// UpdateIcon, a negative index is not filtered out.
    /// </summary>
    public void UpdateMeter(int meterIndex, float targetValue)
    {
        if (targetValue <= 0.0f)
        {
            Meters[meterIndex].gameObject.SetActive(false);
        }
        else
        {
            Meters[meterIndex].gameObject.SetActive(true);
            Meters[meterIndex].SetTargetValue(targetValue);
        }
    }

    /// <summary>
    /// Starts the death fade; the slot is freed only when the fade ends. It always returns -1,
    /// which a caller can store back over its handle.
    /// </summary>
    public int UnassignIcon(int iconIndex)
    {
        if (iconIndex >= 0)
        {
            Pool[iconIndex].MarkForDeath();
        }

        return -1;
    }

    /// <summary>
    /// Fills the chosen list's slot, but always shows the container of DeploymentButtons[0] and
    /// resets the mana meter to zero. The cost is stored as label text that
    /// PressedReinforcementButton parses back, so it must stay a plain integer.
    /// </summary>
    public void AssignButton(Inventory.Item item, List<ButtonInfo> buttons, int buttonIndex)
    {
        var card = item.baseCard as DeploymentCard;
        buttons[buttonIndex].Button.gameObject.SetActive(true);
        buttons[buttonIndex].Picture.SetCard(item.baseCard);
        buttons[buttonIndex].CostLabel.text = (card.ServerData as DeploymentCardServerData).DeploymentCost.ToString();

        buttons[buttonIndex].SpawnType = card.SpawnType();

        buttons[buttonIndex].FillMeter.fillAmount = 1.0f;

        DeploymentButtons[0].Button.gameObject.transform.parent.gameObject.SetActive(true);
        ManaMeter.Init(MultiplayerMissionData.Instance.MaximumMana);
        ManaMeter.SetValue(0.0f);
        ManaMeterCounter.text = "0";
    }

    /// <summary>
    /// The highlight needs the slot ready, affordable and not at the unit limit. Any other button
    /// shrinks to 75%.
    /// </summary>
    void SetPlateGraphic(int buttonIndex, bool loading, bool canAfford, bool atMax)
    {
        var button = DeploymentButtons[buttonIndex];
        button.LoadingPlate.enabled = loading;
        button.CostLabel.color = canAfford ? button.AffordableCostColor : button.UnaffordableCostColor;
        button.MaxLabel.enabled = atMax;
        button.AutoSpawnIcon.gameObject.SetActive(AutoDeployButton == buttonIndex);

        bool highlight = !loading && canAfford && !atMax;
        button.Highlight.enabled = highlight;
        button.Button.GetComponent<RectTransform>().localScale = highlight ? Vector3.one : new Vector3(0.75f, 0.75f, 1.0f);
    }

    /// <summary>
    /// Pressing the active slot again turns auto-deploy off. The onboarding event fires only for a
    /// real slot.
    /// </summary>
    public void ToggleAutoDeploy(int buttonIndex)
    {
        if (AutoDeployButton == buttonIndex)
        {
            AutoDeployButton = -1;
        }
        else
        {
            AutoDeployButton = buttonIndex;

            if (MultiplayerManager.Instance.Onboarding && buttonIndex >= 0)
            {
                OnboardingEventManager.OnAutoDeploySet(buttonIndex);
            }
        }
    }

    /// <summary>
    /// For each deck slot, the fill is 1 when the spawn is unavailable, the player is dead or
    /// respawning, or the lane is blocked; otherwise it is the cooldown ratio. Slots whose spawn is
    /// unavailable keep the fill meter they already show.
    /// </summary>
    public void UpdateReinforcementUI(float mana)
    {
        ManaMeter.SetValue(mana);
        ManaMeterCounter.text = ((int)mana).ToString();

        MultiplayerProfile.Deck chosenDeck = MultiplayerManager.Instance.missionStatus.LocalPlayerInfo.deck;
        for (int i = 0; i < DeploymentButtons.Count; i++)
        {
            // Empty deck slots keep their previous graphics.
            if (chosenDeck[i] == null)
                continue;

            float fillAmount = 0.0f;
            DeploymentCard deploymentCard = chosenDeck[i].baseCard as DeploymentCard;

            if (!MultiplayerMission.SingletonInstance.IsSpawnAvailable(MultiplayerManager.Instance.Team, i))
            {
                fillAmount = 1.0f;
            }
            else
            {
                //Are we trying to spawn a unit while the player is dead or respawning?
                if (PlayerAI != null)
                {
                    if (PlayerAI.IsRespawning() || PlayerAI.Owner.CurrentHitPoints <= 0.0f)
                    {
                        fillAmount = 1.0f;
                    }
                }

                //Are we going to spawn a unit in a blocked lane?
                string forwardPath;
                UnitCard unitCard = deploymentCard as UnitCard;
                // The blocked-lane check only applies to unit cards, and only when the slot is not
                // already blocked.
                if (fillAmount == 0.0f && unitCard != null && !MultiplayerMission.SingletonInstance.GetSpawnLocation(MultiplayerManager.Instance.Team, unitCard.UsePath, MultiplayerMission.SingletonInstance.SpawnLane, out forwardPath, true))
                {
                    fillAmount = 1.0f;
                }

                // Adds the cooldown ratio: timer 2.5 of 10 gives 0.25. A negative timer counts as
                // zero.
                fillAmount = Math.Max(fillAmount, Math.Max(0.0f, CooldownTimers[i] / TargetCooldowns[i]));

                // Auto-deploy fires at zero fill. The press calls UpdateReinforcementUI again, so
                // every slot is refreshed with the lower mana before this loop goes on.
                if (fillAmount == 0.0f && AutoDeployButton == i)
                {
                    PressedReinforcementButton(AutoDeployButton, true);
                }
                else
                {
                    DeploymentButtons[i].FillMeter.fillAmount = fillAmount;
                }
            }

            // At-limit test: spawned > MaxDeployment - RequiredSpawn. With max 8 and required 2, 7
            // spawned is at the limit and 6 is not.
            SetPlateGraphic(i, fillAmount > 0.0f, (deploymentCard.ServerData as DeploymentCardServerData).DeploymentCost <= PlayerAI.Mana, MultiplayerMission.SingletonInstance.GetSpawnedUnits(MultiplayerManager.Instance.Team, false).Count > MultiplayerMissionData.Instance.MaxDeployment - deploymentCard.RequiredSpawn);
        }
    }

    /// <summary>
    /// Always checks the local cooldown list, even when spawning for the other base. The cooldown
    /// length is always read from the local deck.
    /// </summary>
    public void PressedReinforcementButton(int buttonIndex, bool fromOwnersBase)
    {
        if (CooldownTimers[buttonIndex] <= 0.0f)
        {
            if (MultiplayerManager.Instance.IsConnected(false))
            {
                MPPlayerAIController player = fromOwnersBase ? PlayerAI : EnemyAI;
                // The other team is taken as 1 - Team, which assumes teams 0 and 1.
                int team = fromOwnersBase ? MultiplayerManager.Instance.Team : (1 - MultiplayerManager.Instance.Team);
                List<ButtonInfo> buttons = fromOwnersBase ? DeploymentButtons : PVPUnitTest.DeploymentButtons;

                if (player.Owner.CurrentHitPoints <= 0 || player.IsRespawning())
                {
                    return;
                }

                // The cost is parsed from the label text that AssignButton wrote.
                int cost = int.Parse(buttons[buttonIndex].CostLabel.text);
                if (player.Mana >= cost)
                {
                    if (MultiplayerMission.SingletonInstance.TrySpawnReinforcements(team, buttonIndex, MultiplayerMission.SingletonInstance.SpawnLane))
                    {
                        Inventory.Item item = MultiplayerMission.SingletonInstance.decks[team][buttonIndex];
                        string deploymentStatID = item.baseCard.name + "Deployed";
                        // Counts the deployment only if the card's stat (its name + "Deployed") is
                        // registered.
                        if (StatManager.Instance.statDataList.Exists(x => x.statID == deploymentStatID))
                        {
                            StatManager.Instance[deploymentStatID].count += 1;
                        }

                        AudioManager.Instance.PlaySound("ui_button_click_basic");
                        player.Mana -= cost;

                        CooldownTimers[buttonIndex] = (MultiplayerManager.Instance.missionStatus.LocalPlayerInfo.deck[buttonIndex].baseCard.ServerData as DeploymentCardServerData).Cooldown;
                        TargetCooldowns[buttonIndex] = CooldownTimers[buttonIndex];

                        // Global cooldown: every other slot is raised to at least GlobalCooldown.
                        // With a global value of 2, a slot at 0.5 goes to 2 and a slot at 5 stays
                        // at 5.
                        for (int i = 0; i < CooldownTimers.Count; i++)
                        {
                            if (i != buttonIndex && CooldownTimers[i] < MultiplayerManager.Instance.GlobalCooldown)
                            {
                                CooldownTimers[i] = MultiplayerManager.Instance.GlobalCooldown;
                                TargetCooldowns[i] = MultiplayerManager.Instance.GlobalCooldown;
                            }
                        }

                        UpdateReinforcementUI(player.Mana);
                    }
                }
            }
        }
    }

    public void displayLogisticHUD(string value)
    {
        LogisticDP.text = value;

        // Replays the label's Animation each call, so the component must be present.
        LogisticDP.GetComponent<Animation>().Play();
    }

    /// <summary>
    /// Map.Toggle runs even when the vantage is unchanged. WaitForSeconds uses scaled time, unlike
    /// the ScriptManager delta used elsewhere. The manager is checked again after the wait.
    /// </summary>
    IEnumerator DelayedChangeVantage(int newVantage, float delay)
    {
        MPPlayerAIController ai = ScriptManager.Instance.SpawnedInstances[MultiplayerManager.Instance.Team == 0 ? "BlueSniper" : "RedSniper"].GetComponent<MPPlayerAIController>();
        //wait for field to move out of the way IF it was open
        Map.Toggle();

        if (newVantage != ai.CurrentVantageIndex)
        {
            // Nudges the zoom slider one step, in the direction set by the reverseZoomSlider
            // setting.
            UIManager.Instance.ZoomSliderKnob.SetValueDelta(GameClient.PersistentData.PlayerProfile.Instance.reverseZoomSlider ? -1.0f : 1.0f);

            yield return new WaitForSeconds(delay);

            //then engage our new vantage point
            //...as long as our connection hasn't barfed...
            if (MultiplayerManager.Instance != null)
            {
                ai.ChangeVantagePoint(newVantage);

                HighlightVantage(newVantage);
            }
        }

        yield return 0;
    }

    /// <summary>
    /// The coroutine runs on the Sniper instance, so this object's StopAllCoroutines does not stop
    /// it. The delay is 0.75 seconds when zoomed, else none.
    /// </summary>
    public void OnChangeVantage(int newVantage)
    {
        if (!Sniper.Instance.NeedEarlyExit() && !IsVantageLocked(newVantage) && MultiplayerManager.Instance.IsConnected(false))
        {
            AudioManager.Instance.PlaySound("ui_button_click_basic");
            Sniper.Instance.StartCoroutine(DelayedChangeVantage(newVantage, Sniper.Instance.IsZoomed() ? 0.75f : 0.0f));
        }
    }


    /// <summary>
    /// Clan texts are only cleared here and are never set.
    /// </summary>
    public void DisplayPlayerNames(bool display)
    {
        if (display)
        {
            PlayerNames[0].text = MultiplayerManager.Instance.missionStatus.LocalPlayerInfo.name;
            PlayerNames[1].text = MultiplayerManager.Instance.missionStatus.EnemyPlayerInfo.name;
        }
        else
        {
            for (int i = 0; i < 2; i++)
            {
                PlayerNames[i].text = string.Empty;
                PlayerClans[i].text = string.Empty;
            }
        }
    }

    /// <summary>
    /// Must run before Update writes the bar values, because a Slider clamps value to maxValue.
    /// </summary>
    public void DisplayPlayerHealth()
    {
        PlayerHealthBars[0].maxValue = PlayerAI.Owner.HitPoints;
        PlayerHealthBars[1].maxValue = EnemyAI.Owner.HitPoints;
    }

    /// <summary>
    /// Colours the first icon not yet in the team colour, so points fill in array order. Does
    /// nothing once all are coloured.
    /// </summary>
    public void GiveFlagPoint(int team)
    {
        Image[] icons = team == MultiplayerManager.Instance.Team ? BlueTopBaseIcons : RedTopBaseIcons;
        Color flagColor = team == MultiplayerManager.Instance.Team ? BlueLifeMeter : RedLifeMeter;

        for (int i = 0; i < icons.Length; i++)
        {
            if (icons[i].color != flagColor)
            {
                icons[i].color = flagColor;
                break;
            }
        }
    }

    public void ShowLaneChangeButtons(bool visible)
    {
        LaneChangeButtons[0].gameObject.transform.parent.gameObject.SetActive(visible);
    }

    /// <summary>
    /// Only lanes 1 and 2 are valid. Index 2 - ActiveLane is the other lane and ActiveLane - 1 is
    /// this one, so lane 2 hides index 0 and shows index 1. A value of 0 or the current lane
    /// changes nothing.
    /// </summary>
    public void UpdateLaneChangeButtons(int activeButton = 0)
    {
        if (activeButton > 0 && activeButton != ActiveLane)
        {
            ActiveLane = activeButton;
            AudioManager.Instance.PlaySound("ui_button_click_basic");

            ActiveLaneHighlights[2 - ActiveLane].SetActive(false);
            ActiveLaneHighlights[ActiveLane - 1].SetActive(true);
            LaneChangeButtons[2 - ActiveLane].gameObject.SetActive(false);
            LaneChangeButtons[ActiveLane - 1].gameObject.SetActive(true);
        }
    }

    public int GetActiveLane()
    {
        return ActiveLane;
    }

    public void PressLaneChangeButton()
    {
        // 3 - lane flips 1 and 2.
        int newLane = 3 - ActiveLane;
        ManuallySetLane(newLane);
    }

    public void ManuallySetLane(int lane)
    {
        // Team 0 uses the HUD lane as the spawn lane, and other teams mirror it: team 1 with HUD
        // lane 1 spawns in lane 2. Analytics receives the HUD lane.
        int val = MultiplayerManager.Instance.Team == 0 ? lane : 3 - lane;
        
        if (MultiplayerManager.Instance.Onboarding && val != MultiplayerMission.SingletonInstance.SpawnLane)
        {
            OnboardingEventManager.OnLaneChange(MultiplayerManager.Instance.Team, val);
        }
        GameClient.Analytics.AnalyticsManager.valueStore.OnLaneChange(lane.ToString(), false);

        MultiplayerMission.SingletonInstance.SpawnLane = val;
        UpdateLaneChangeButtons(lane);
    }

    public void HighlightVantage(int vantage)
    {
        // An index out of range turns every highlight off.
        for (int i = 0; i < VantagePointHighlightStates.Count; i++)
        {
            VantagePointHighlightStates[i].gameObject.SetActive(vantage == i);
        }
    }

    public void SetVantageButtonsVisibility(bool visible)
    {
        TugOWar.Instance.VantagePointsRoot.SetActive(visible);
    }

    public void AddFeedMessage(MPFeed.MessageImportance importance, MPFeed.MessageType messageType,
        string message, Card leftCard, Card rightCard, float duration = -1.0f)
    {
        if(MPMessageFeed != null && FeedEnabled)
        {
            MPMessageFeed.AddMessage(importance, messageType, message, leftCard, rightCard, duration);
        }
    }

    public void ToggleFeed(bool toggle)
    {
        FeedEnabled = toggle;
    }

    /// <summary>
    /// Starts the sequence only once, guarded by the sequence's own Started flag. It returns true
    /// until the sequence reports Complete, so callers can poll it.
    /// </summary>
    public bool PlayEndingSequence(EndGameSequence.EndSequenceData endSequenceData)
    {
        if(!endGameSequence.Started)
        {
            endGameSequence.Started = true;
            endSequenceCoroutine = StartCoroutine(endGameSequence.BeginSequence(endSequenceData));
        }

        return !endGameSequence.Complete;
    }

    /// <summary>
    /// Stops the coroutine only while unfinished and always drops the handle, which also turns off
    /// the Escape skip in Update.
    /// </summary>
    void DisableEndGameSequence()
    {
        if (endGameSequence != null)
        {
            if (endSequenceCoroutine != null)
            {
                if(!endGameSequence.Complete)
                    StopCoroutine(endSequenceCoroutine);
                endSequenceCoroutine = null;
            }
            endGameSequence.Disable();
        }
    }

    public void EndGameStats()
    {
        endGameSequence.ToggleStats();
    }

    public void EndGameAdvance()
    {
        DisableEndGameSequence();
        UIManager.Instance.MissionSummary.PressNext();
    }

    public void ResetCooldownTimers()
    {
        // Makes every slot ready at once.
        for (int i = 0; i < CooldownTimers.Count; i++)
        {
            CooldownTimers[i] = 0.0f;
            TargetCooldowns[i] = 0.0f;
        }
    }

    /// <summary>
    /// Acts only when the panel's active state would change. Each showing uses the next tip in turn
    /// (0, 1, 2, 0 for three tips), and the panel stays hidden when no tip exists.
    /// </summary>
    public void ToggleDeathTooltips(bool toggle)
    {
        if(OnDeathTooltips != null && OnDeathTooltips.GetActive() != toggle)
        {
            if(toggle)
            {
                if(MultiplayerMissionData.Instance.VantageTooltips.Count > 0 && tooltipIndex < MultiplayerMissionData.Instance.VantageTooltips.Count)
                {
                    if(DeathTooltipText != null)
                    {
                        DeathTooltipText.text = MultiplayerMissionData.Instance.VantageTooltips[tooltipIndex];
                    }
                }
                else
                {
                    toggle = false;
                }
                 
                tooltipIndex = tooltipIndex + 1 < MultiplayerMissionData.Instance.VantageTooltips.Count ? tooltipIndex + 1 : 0;
            }
            
            OnDeathTooltips.SetActive(toggle);
        }
    }

    /// <summary>
    /// Moves all cooldowns forward by a lump of time. A target shrinks too while its timer is still
    /// positive: timer 6 of 10 after 2 seconds becomes 4 of 8, fill 0.5. Mana time is reduced by 5
    /// while respawning or by 8 at zero hit points, and can go negative (3 gives -2).
    /// </summary>
    public void SpendTime(float time)
    {
        if(time > 0.0f)
        {
            for (int i = 0; i < CooldownTimers.Count; i++)
            {
                CooldownTimers[i] -= time;
                if (CooldownTimers[i] > 0.0f)
                    TargetCooldowns[i] -= time;
            }

            var deadSniper = MultiplayerManager.Instance.GetPlayerInstance(-1);

            if(deadSniper.IsRespawning())
            {
                time -= 5.0f;
            }
            else if(deadSniper.Owner.CurrentHitPoints <= 0.0f)
            {
                time -= 8.0f;
            }
            MultiplayerManager.Instance.GetPlayerInstance(-1).IncreaseMana(time);
        }
    }
    #endregion MonoBehaviour
}
