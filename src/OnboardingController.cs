/*
 * Shows tutorial dialogue windows over the UI from one scene instance, which static methods reach
 * through _instance. ShowOnboarding looks up a registered window position and fills in the text,
 * overlay and portrait. When given a target key, it also lifts that element beside the window,
 * lights its glow and lays out a two-segment line to it, which Update then animates each frame. A
 * coroutine steps through the messages and waits on advanceTrigger, a timeout or disabling, then
 * calls Hide, which undoes all of this. Targets and positions come from the inspector arrays in
 * Awake, and helper components can add or remove them later.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class OnboardingController : MonoBehaviour, ISingleton {
    public RectTransform windowRoot = null;
    public RectTransform onboardingDialogueRoot = null;
    public Text windowText = null;
    public Image backgroundImage = null;
    public Button continueButton = null;
    public RectTransform line0 = null;
    public RectTransform line1 = null;
    public float lineThickness;
    public float lineAnimationTime;
    public bool loopLineAnimation = false;
    /// <summary>
    /// Taken from the background colour in Awake before the image is hidden, and used as the
    /// crossfade target whenever the faded overlay is shown.
    /// </summary>
    private float m_NormalBackgroundAlpha;
    public float lineFadeTime;
    public AnimationCurve lineAnimationCurve;
    /// <summary>
    /// Added to both segment lengths in Update and to the offset of the second segment's start in
    /// HighlightElement.
    /// </summary>
    [Tooltip( "How much the rects of the two line segments overlap or are separated" )]
    public float lineRectPadding;
    public Image agentPortrait = null;
    public OnboardingPing onboardingPing = null;

    /// <summary>
    /// HighlightElement records these and Hide uses them to put the highlighted element back under
    /// the same parent and at the same sibling index.
    /// </summary>
    private RectTransform m_CurrentTargetOriginalParent;
    private int m_CurrentTargetOriginalChildIndex;
    private TargetRect m_CurrentTarget;
    /// <summary>
    /// An EventTrigger component added to the current target's control, so that Hide can destroy it
    /// if the callback never fired.
    /// </summary>
    private EventTrigger m_CurrentAdvanceTrigger;

    [SerializeField]
    public TargetRect[] targets;
    [SerializeField]
    public WindowRect[] windowPositions;
    [SerializeField]
    public AgentPortrait[] agentPortraits;
    /// <summary>
    /// Keyed by the entries' key strings; Dictionary.Add throws if a key is registered twice.
    /// </summary>
    private Dictionary<string, TargetRect> m_UITargets = new Dictionary<string, TargetRect>();
    private Dictionary<string, WindowRect> m_RectTargets = new Dictionary<string, WindowRect>();
    private Dictionary<string, AgentPortrait> m_Portraits = new Dictionary<string, AgentPortrait>();
    /// <summary>
    /// Keyed by the behaviour's instance ID, holding a count of outstanding hides per layout group.
    /// </summary>
    private Dictionary<int, DisabledBehaviour> m_DisabledForOnboarding = new Dictionary<int, DisabledBehaviour>();

    [Header("Cheats")]
    [Tooltip("This button skips onboarding, SHOULD ALWAYS BE OFF IN RELEASE BUILDS!")]
    public GameObject SkipButton;

    /// Singleton /////////////////////////////////////////////
    private static OnboardingController _instance = null;
    public static bool OnboardingPingEnabled { get { return _instance != null && _instance.onboardingPing != null && _instance.onboardingPing.EffectActive(); } }
    /// <summary>
    /// Polled by MessageSequence. It is raised by the added EventTrigger's callback, by the cheat,
    /// and by setting Enabled to false.
    /// </summary>
    public bool advanceTrigger { get; set; }
    public static OnboardingController Instance { get { return _instance; } }

    /// <summary>
    /// True from ShowOnboarding until Hide; WaitForAdvance waits for it to drop.
    /// </summary>
    private static bool Showing = false;
    public static bool Enabled
    {
        // The saved OnboardingDisabled flag overrides the instance flag, so it turns onboarding
        // off even while the component is enabled.
        get { return _instance != null && _instance._enabled && !SaveData.Instance.OnboardingDisabled; }
        // With no instance, only Showing is cleared. On a real change, turning off also clears
        // Showing and raises advanceTrigger so a waiting sequence moves on, and turning on clears
        // advanceTrigger.
        set {
            if (_instance == null) {
                Showing = false;
            }
            else if (_instance._enabled != value) {
                _instance._enabled = value;
                Showing = Showing && value;
                _instance.advanceTrigger = !value;
            }
        }
    }

    public static void SetOnboardingDialogueParent(RectTransform parent) {
        if (_instance != null) {
            // With worldPositionStays false, the dialogue keeps its local layout values relative
            // to the new parent.
            _instance.onboardingDialogueRoot.SetParent(parent, false);
        }
    }

    public static Coroutine ShowOnboarding(string message, string windowRectKey, float time = -1, string targetObject = "", bool showFadedOverlay = false, bool showContinueButton = false, string agentName = "") {
        return ShowOnboarding(new string[] { message }, windowRectKey, time, targetObject, showFadedOverlay, showContinueButton, agentName);
    }

    /// <summary>
    /// Returns null and leaves the UI untouched when onboarding is off. Otherwise windowRectKey
    /// must be registered (the indexer throws KeyNotFoundException), and messages needs at least
    /// one entry.
    /// </summary>
    public static Coroutine ShowOnboarding(string[] messages, string windowRectKey, float time = -1, string targetObject = "", bool showFadedOverlay = false, bool showContinueButton = false, string agentName = "") {
        if (!Enabled) {
            return null;
        }

        Showing = true;
		
        if(Debug.isDebugBuild && _instance.SkipButton != null) {
            _instance.SkipButton.SetActive(true);
        }

        // The first message is set here so the window has text as soon as it is activated;
        // MessageSequence sets each message again in turn.
        _instance.windowText.text = HfxLocalization.TextLocalizationHelper.ExpandLocPlaceholders(messages[0]);
        WindowRect positioning = _instance.m_RectTargets[windowRectKey];
        // Copies anchors, size and anchored position from the stored rect, so the window takes
        // that position's place on screen.
        MatchRect(_instance.windowRoot, positioning.target);
        // Real time is used so the timeout ignores Time.timeScale. A time of zero or less (the
        // default is -1) means each message waits only for an advance or for onboarding to be
        // disabled.
        _instance.showStartTime = Time.realtimeSinceStartup;
        _instance.showDuration = time;
        if (_instance.backgroundImage != null) {
            if (showFadedOverlay) {
                _instance.backgroundImage.enabled = true;
                // The alpha starts at zero and fades to the alpha stored in Awake over one second;
                // the final true makes the fade ignore timeScale.
                _instance.backgroundImage.canvasRenderer.SetAlpha(0f);
                _instance.backgroundImage.CrossFadeAlpha( _instance.m_NormalBackgroundAlpha, 1f, true);
            } else {
                _instance.backgroundImage.enabled = false;
            }
        }

        _instance.windowRoot.gameObject.SetActive(true);

        if (showContinueButton && _instance.continueButton != null) {
            _instance.continueButton.gameObject.SetActive(true);
        }

        // Lines and highlighting need a target key and both line objects. HighlightElement returns
        // without highlighting when the key is not registered.
        if (!(String.IsNullOrEmpty(targetObject)) && _instance.line0 != null && _instance.line1 != null) {
            _instance.line0.gameObject.SetActive(true);
            _instance.line1.gameObject.SetActive(true);

            _instance.HighlightElement(positioning, targetObject);
        }
        if (_instance.agentPortrait != null) {
            AgentPortrait portrait;
            // The portrait is enabled at once. The loader's success callback fills in the sprite
            // and its failure callback clears it.
            if (!String.IsNullOrEmpty(agentName) && _instance.m_Portraits.TryGetValue(agentName, out portrait)) {
                SpriteDictionary.LoadSprite(_instance.agentPortrait, "agent_pictures", portrait.imageLink, (Sprite s) => { _instance.agentPortrait.sprite = s; },
                                            () => {
                                                _instance.agentPortrait.sprite = null;
                                            });
                _instance.agentPortrait.enabled = true;
            } else {
                _instance.agentPortrait.enabled = false;
            }
        }

        // The returned coroutine lets a caller yield until every message has been shown and Hide
        // has run.
        return CoroutineStarter.Launch(_instance.MessageSequence(messages));
    }

    public static void PingTarget( InteractiveObject target )
    {
        if( _instance.onboardingPing != null )
            _instance.onboardingPing.SetTarget( target );
    }

    public static void DisablePing()
    {
        // Passes null to the same setter PingTarget uses, but only while the ping effect is
        // active.
        if( _instance.onboardingPing != null && OnboardingPingEnabled )
            _instance.onboardingPing.SetTarget( null );
    }

    /// <summary>
    /// Unknown keys are skipped. Each hide deactivates the element and adds one to the disable
    /// count of its parent's layout group, so each call should be matched by ShowUIElements.
    /// </summary>
    public static void HideUIElements(params string[] keys) {
        TargetRect target = null;
        for (int i = 0; i < keys.Length; ++i) {
            if (_instance.m_UITargets.TryGetValue(keys[i], out target)) {
                _instance.SetUIComponentsEnabled(target, false);
            }
        }
    }

    public static void ShowUIElements(params string[] keys) {
        TargetRect target = null;
        for(int i = 0; i < keys.Length; ++i) {
            if(_instance.m_UITargets.TryGetValue(keys[i], out target)) {
                _instance.SetUIComponentsEnabled(target, true);
            }
        }
    }

    /// <summary>
    /// True only for a registered key whose entry has a control to interact with.
    /// </summary>
    public static bool HasTarget(string key) {
        TargetRect target = null;
        return _instance.m_UITargets.TryGetValue(key, out target) && target.advanceTrigger != null;
    }

    /// <summary>
    /// Init caches the glow graphics before registration. Empty keys are skipped, and a key that is
    /// already registered (from Awake or another helper) makes Add throw.
    /// </summary>
    public static void AddWindowRects(params TargetRect[] targets) {
        for (int i = 0; i < targets.Length; ++i) {
            if (!String.IsNullOrEmpty(targets[i].key)) {
                targets[i].Init();
                _instance.m_UITargets.Add(targets[i].key, targets[i]);
            }
        }
    }
    /// <summary>
    /// On 4:3 screens an iPad variant replaces its base entry. Registering "introiPad" removes
    /// "intro" (the text before the first "iPad") and adds "introiPad", and a later "intro" is
    /// skipped while "introiPad" is present. On other screens every keyed entry is added as is.
    /// </summary>
    public static void AddWindowPositions(params WindowRect[] windowPositions) {
        for (int i = 0; i < windowPositions.Length; ++i) {
            if (!String.IsNullOrEmpty(windowPositions[i].key)) {
                if(FlowManager.is43AspectRatio) {
                    if (windowPositions[i].key.Contains("iPad")) {
                        _instance.m_RectTargets.Remove(windowPositions[i].key.Substring(0, windowPositions[i].key.IndexOf("iPad")));
                    } else {
                        if (_instance.m_RectTargets.ContainsKey(windowPositions[i].key + "iPad")) {
                            continue;
                        }
                    }
                }
                _instance.m_RectTargets.Add(windowPositions[i].key, windowPositions[i]);
            }
        }
    }

    /// <summary>
    /// Dictionary.Remove ignores keys that are not present, so removing unregistered entries does
    /// nothing.
    /// </summary>
    public static void RemoveWindowRects(params TargetRect[] targets) {
        for (int i = 0; i < targets.Length; ++i) {
            if (!String.IsNullOrEmpty(targets[i].key)) {
                _instance.m_UITargets.Remove(targets[i].key);
            }
        }
    }
    public static void RemoveWindowPositions(params WindowRect[] windowPositions) {
        for (int i = 0; i < windowPositions.Length; ++i) {
            if (!String.IsNullOrEmpty(windowPositions[i].key)) {
                _instance.m_RectTargets.Remove(windowPositions[i].key);
            }
        }
    }

    private float showDuration;
    private float showStartTime;
    /// <summary>
    /// For each message it waits frame by frame until an advance, a disable, or showDuration
    /// seconds since showStartTime. The timer restarts per message, so three messages with time 5
    /// last at most 15 seconds. advanceTrigger is cleared first so an earlier press does not skip
    /// the first message. Once onboarding is disabled, the remaining messages pass without waiting
    /// before Hide.
    /// </summary>
    IEnumerator MessageSequence(string[] messages) {
        advanceTrigger = false;
        for (int i = 0; i < messages.Length; ++i) {
            windowText.text = HfxLocalization.TextLocalizationHelper.ExpandLocPlaceholders(messages[i]);
            while (Enabled && !advanceTrigger && (showDuration <= 0f || (Time.realtimeSinceStartup - showStartTime) < showDuration)) {
                yield return 1;
            }
            advanceTrigger = false;
            showStartTime = Time.realtimeSinceStartup;
        }
        Hide();
    }

    public static Coroutine WaitForAdvance() {
        // Finishes once Hide has cleared Showing or onboarding is disabled.
        return CoroutineStarter.Launch(new WaitUntil(() => !Showing || !Enabled));
    }

    public static void Hide () {
        // Cleared before the instance check so that waiters are released even without a
        // controller.
        Showing = false;
        if (_instance == null) {
            return;
        }

        if (_instance.backgroundImage != null) {
            _instance.backgroundImage.enabled = false;
        }
        _instance.windowRoot.gameObject.SetActive(false);
        if(_instance.continueButton != null) {
            _instance.continueButton.gameObject.SetActive(false);
        }

        if(_instance.line0 != null && _instance.line1 != null) {
            _instance.line0.gameObject.SetActive(false);
            _instance.line1.gameObject.SetActive(false);
        }

        // A destroyed Unity object compares equal to null. If the trigger's callback already
        // destroyed itself, this is skipped.
        if(_instance.m_CurrentAdvanceTrigger != null) {
            Destroy(_instance.m_CurrentAdvanceTrigger);
            _instance.m_CurrentAdvanceTrigger = null;
        }

        if(_instance.m_CurrentTarget != null) {
            _instance.m_CurrentTarget.GlowOn = false;
            // Reparenting with worldPositionStays true keeps the element where it is on screen,
            // and the sibling index restores its old draw order.
            _instance.m_CurrentTarget.target.transform.SetParent(_instance.m_CurrentTargetOriginalParent, true);
            _instance.m_CurrentTarget.target.transform.SetSiblingIndex(_instance.m_CurrentTargetOriginalChildIndex);
            _instance.m_CurrentTarget = null;
        }

        if(Debug.isDebugBuild && _instance.SkipButton != null) {
            _instance.SkipButton.SetActive(false);
        }
    }

    private void SetUIComponentsEnabled(TargetRect rect, bool enabled) {
        // Takes the first component on the parent that implements ILayoutGroup. The target must
        // have a parent, or this throws.
        MonoBehaviour layoutGroup = rect.target.parent.GetComponent(typeof(ILayoutGroup)) as MonoBehaviour;
        if(layoutGroup != null) {
            SetDisabledBehaviourActive(layoutGroup, enabled);
        }

        rect.target.gameObject.SetActive(enabled);
    }

    /// <summary>
    /// Reference counts disables per behaviour, which stays disabled while its count is above zero.
    /// Two hides give a count of 2. One show leaves 1, still disabled. A second show reaches 0,
    /// removes the entry and re-enables it. A show with no earlier hide finds no entry and leaves
    /// the behaviour as it is.
    /// </summary>
    private void SetDisabledBehaviourActive(MonoBehaviour behaviour, bool active) {
        DisabledBehaviour element = null;
        int id = behaviour.GetInstanceID();
        if (!_instance.m_DisabledForOnboarding.TryGetValue(id, out element) && !active) {
            element = new DisabledBehaviour();
            element.element = behaviour;
            element.count = 0;
            m_DisabledForOnboarding.Add(id, element);
        }

        if (element != null) {
            if (!active) {
                ++element.count;
            }
            else {
                --element.count;
                if (element.count == 0) {
                    m_DisabledForOnboarding.Remove(id);
                }
            }
            behaviour.enabled = element.count == 0;
        }
    }

    IEnumerator DelayedHide() {
        // Waits until showDuration seconds of real time have passed since showStartTime, then
        // hides. While showDuration is negative it keeps waiting.
        while (showDuration < 0f || (Time.realtimeSinceStartup - showStartTime) < showDuration) {
            yield return 1;
        }
        Hide();
    }
    
    /// <summary>
    /// One highlightable UI element, registered under key in m_UITargets.
    /// </summary>
    [Serializable]
    public class TargetRect {
        public string key;
        public RectTransform target;
        public RectTransform glowGraphicsRoot;
        [Tooltip("Control that needs to be interacted with to proceed with onboarding")]
        public Selectable advanceTrigger;
        [Tooltip("Input event to trigger hiding")]
        public EventTriggerType triggerType;
        [Tooltip("Endpoint for line indicator")]
        public RectTransform indicatorDestination;

        private Graphic[] glowGraphics;

        private bool _glowOn = false;
        /// <summary>
        /// Changes fade every Graphic under glowGraphicsRoot to full or zero alpha over half a
        /// second, ignoring timeScale. Init must have run first whenever a root is set, as Awake
        /// and AddWindowRects ensure.
        /// </summary>
        public bool GlowOn { 
            set {
                if(value != _glowOn && glowGraphicsRoot != null) {
                    float alpha = value ? 1f : 0f;
                    for (int j = 0; j < glowGraphics.Length; ++j) {
                        glowGraphics[j].CrossFadeAlpha(alpha, 0.5f, true);
                    }
                }
                _glowOn = value;
            }
            get {
                return _glowOn;
            }
        }

        public void Init() {
            if(glowGraphicsRoot != null) {
                glowGraphics = glowGraphicsRoot.GetComponentsInChildren<Graphic>();
            }
        }
    }

    [Serializable]
    public class DisabledBehaviour {
        public MonoBehaviour element;
        public int count;

        /// <summary>
        /// The element's instance ID, or 0 without an element.
        /// </summary>
        public override int GetHashCode() {
            return element == null ? 0 : element.GetInstanceID();
        }
    }

    /// <summary>
    /// Maps an agent name to the image link passed to SpriteDictionary.LoadSprite.
    /// </summary>
    [Serializable]
    public struct AgentPortrait
    {
        public string key;
        public string imageLink;
    }
        
    /// <summary>
    /// A named window placement whose target's anchors, size and position are copied onto the
    /// window.
    /// </summary>
    [Serializable]
    public struct WindowRect {
        public string key;
        public RectTransform target;
        [Tooltip("Should the line the goes to a highlighted UI element come out on the vertical side? (false -> horizontal side)")]
        public bool directHighlightLineDownwards;
    }

    /// <summary>
    /// Cached in Awake for alpha fades; Update needs them whenever both line objects exist.
    /// </summary>
    CanvasRenderer line0Renderer = null;
    CanvasRenderer line1Renderer = null;
    /// <summary>
    /// Written by HighlightElement and read each frame by Update to size and fade the two segments.
    /// </summary>
    Vector2 linesStart;
    Vector2 linesEnd;
    bool linesExitVertically;
    float lineShowTime;
    /// <summary>
    /// Set through the Enabled property, which OnEnable and OnDisable drive.
    /// </summary>
    bool _enabled = false;
    /// <summary>
    /// Moves the element under windowRoot's parent as its first sibling, keeping its world
    /// position, turns on its glow and hooks its advance control. It then lays out line0
    /// (horizontal) and line1 (vertical) from the window edge to the element.
    /// </summary>
    private void HighlightElement(WindowRect window, string elementKey) {
        TargetRect target;
        if(!m_UITargets.TryGetValue(elementKey, out target)) {
            return;
        }

        m_CurrentTarget = target;
        m_CurrentTargetOriginalParent = m_CurrentTarget.target.transform.parent as RectTransform;
        m_CurrentTargetOriginalChildIndex = m_CurrentTarget.target.transform.GetSiblingIndex();
        m_CurrentTarget.target.transform.SetParent(windowRoot.parent, true);
        m_CurrentTarget.target.transform.SetAsFirstSibling();
        target.GlowOn = true;

        if (target.advanceTrigger != null) {
            ConfigureAdvanceTrigger(target);
        }

        RectTransform lineEndPoint = target.indicatorDestination != null ? target.indicatorDestination : target.target;

        // Giving the endpoint, the lines and the window the same anchors, while keeping their
        // world positions, lets their anchoredPosition values be subtracted directly. The endpoint
        // keeps these anchors afterwards.
        MatchRectAnchors(lineEndPoint, windowRoot);
        Vector2 elementPos = lineEndPoint.anchoredPosition;
        MatchRectAnchors(line0, windowRoot);
        MatchRectAnchors(line1, windowRoot);
        Vector2 windowPos = windowRoot.anchoredPosition;
        Vector2 dif = elementPos - windowPos;

        line0.sizeDelta = Vector2.zero;
        line1.sizeDelta = Vector2.zero;

        // line0 points right or, rotated 180 degrees, left. line1 is turned 90 degrees up or -90
        // degrees down toward the element.
        if(dif.x < 0) {
            line0.localRotation = Quaternion.AngleAxis(180f, Vector3.forward);
        } else {
            line0.localRotation = Quaternion.AngleAxis(0f, Vector3.forward);
        }
        if(dif.y < 0) {
            line1.localRotation = Quaternion.AngleAxis(-90f, Vector3.forward);
        } else {
            line1.localRotation = Quaternion.AngleAxis(90f, Vector3.forward);
        }

        // Reads as (flag and |dy| > half height) or |dx| < half width. In a window 400 wide, an
        // element 150 to the right of centre gives 150 < 200, so the lines leave vertically
        // whatever the flag. sizeDelta equals the window size only when its anchors coincide.
        linesExitVertically = window.directHighlightLineDownwards && Mathf.Abs(dif.y) > windowRoot.sizeDelta.y / 2 || Mathf.Abs(dif.x) < windowRoot.sizeDelta.x / 2;

        Vector2 orthogonalHalfRectDiff = Vector2.zero;
        // Vertical case: with dif (300, -250) and height 200, line1 starts at the bottom edge
        // centre (windowPos - (0, 100)) and grows down 150 plus padding. line0 sits at y = -250 +
        // padding and grows 300 plus padding to the right.
        if (linesExitVertically) {
            orthogonalHalfRectDiff = Vector2.up * windowRoot.rect.height / 2;
            orthogonalHalfRectDiff = dif.y > 0 ? orthogonalHalfRectDiff : -orthogonalHalfRectDiff;
            line0.pivot = dif.y > 0 ? Vector2.zero : Vector2.up;
            line1.pivot = dif.y > 0 ? Vector2.up : Vector2.zero;

            line1.anchoredPosition = windowPos + orthogonalHalfRectDiff;
            line0.anchoredPosition = windowPos + (dif.y + lineRectPadding) * Vector2.up;
        } else {
            // Horizontal case: line0 starts at the left or right edge centre, and line1 stands at
            // the element's x offset plus padding.
            orthogonalHalfRectDiff = Vector2.right * windowRoot.rect.width / 2;
            orthogonalHalfRectDiff = dif.x > 0 ? orthogonalHalfRectDiff : -orthogonalHalfRectDiff;
            line0.pivot = dif.x > 0 ? Vector2.zero : Vector2.up;
            line1.pivot = dif.x > 0 ? Vector2.up : Vector2.zero;

            line0.anchoredPosition = windowPos + orthogonalHalfRectDiff;
            line1.anchoredPosition = windowPos + (dif.x + lineRectPadding) * Vector2.right;
        }

        linesStart = windowPos + orthogonalHalfRectDiff;
        linesEnd = elementPos;
        // Restarts the grow and fade timeline in Update.
        lineShowTime = Time.unscaledTime;
    }

    /// <summary>
    /// A new EventTrigger is added for each highlight. Its callback raises advanceTrigger and
    /// destroys the trigger, so it fires at most once.
    /// </summary>
    private void ConfigureAdvanceTrigger(TargetRect element) {
        Selectable childObject = element.advanceTrigger;

        EventTrigger trigger = childObject.gameObject.AddComponent<EventTrigger>();
        m_CurrentAdvanceTrigger = trigger;
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = element.triggerType;
        entry.callback.AddListener((BaseEventData _) => {
            advanceTrigger = true;
            Destroy(trigger);
        });
        trigger.triggers.Add(entry);
    }
    private static void MatchRect(RectTransform rect, RectTransform target) {
        MatchRectAnchors(rect, target);
        rect.sizeDelta = target.sizeDelta;
        rect.anchoredPosition = target.anchoredPosition;
    }

    /// <summary>
    /// Saves the world position, swaps in the target's anchors, then restores it. The rect stays
    /// put on screen while its anchoredPosition is re-expressed for the new anchors.
    /// </summary>
    private static void MatchRectAnchors(RectTransform rect, RectTransform target) {
        Vector3 position = rect.position;
        rect.anchorMax = target.anchorMax;
        rect.anchorMin = target.anchorMin;
        rect.position = position;
    }
    /// <summary>
    /// A second controller destroys its own component and stops. The first one registers every
    /// keyed inspector entry, where duplicate keys throw, and hides the overlay, window and
    /// continue button. windowRoot must be assigned.
    /// </summary>
    void Awake() {
        if (_instance != null && _instance != this) {
            Destroy(this);
            return;
        }
        _instance = this;
        SingletonList.Add(_instance);

		for (int i = 0; i < targets.Length; ++i)
        {
            if(!String.IsNullOrEmpty(targets[i].key))
            { 
                targets[i].Init();
                m_UITargets.Add(targets[i].key, targets[i]);
            }
		}
		for (int i = 0; i < windowPositions.Length; ++i)
        {
            if(!String.IsNullOrEmpty(windowPositions[i].key))
            { 
			    m_RectTargets.Add(windowPositions[i].key, windowPositions[i]);
            }
		}
        for(int i = 0; i < agentPortraits.Length; ++i)
        {
            if(!String.IsNullOrEmpty(agentPortraits[i].key))
            {
                m_Portraits.Add(agentPortraits[i].key, agentPortraits[i]);
            }
        }
        if (backgroundImage != null)
        {
            m_NormalBackgroundAlpha = this.backgroundImage.color.a;
            backgroundImage.enabled = false;
        }
        if(line0 != null && line1 != null) {
            line0Renderer = line0.GetComponent<CanvasRenderer>();
            line1Renderer = line1.GetComponent<CanvasRenderer>();
        }

        windowRoot.gameObject.SetActive(false);
        if(continueButton != null) {
            continueButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The timeline covers lineAnimationTime plus lineFadeTime. With 1 and 0.5, the animation share
    /// is 0.667. At 0.25 seconds progress is 0.167, in the first half, so the first segment is at
    /// curve(0.5). At 1.25 seconds progress is 0.833, so both alphas are 1 - (0.833 - 0.667) /
    /// 0.333 = 0.5.
    /// </summary>
    void Update() {
        if(line0 == null || line1 == null) {
            return;
        }
        float percentComplete = Mathf.Clamp01((Time.unscaledTime - lineShowTime) / (lineAnimationTime + lineFadeTime));
        float lineAnimationTimePercentage = lineAnimationTime / (lineAnimationTime + lineFadeTime);
        Vector2 absDiff = linesEnd - linesStart;
        absDiff.x = Mathf.Abs(absDiff.x) + lineRectPadding;
        absDiff.y = Mathf.Abs(absDiff.y) + lineRectPadding;

        // Vertical exit grows line1 first and then line0; the horizontal branch below does the
        // reverse.
        if(linesExitVertically) {
            if (percentComplete < lineAnimationTimePercentage)
            {
                if (percentComplete < 0.5f * lineAnimationTimePercentage)
                {
                    line1.sizeDelta = new Vector2(absDiff.y * lineAnimationCurve.Evaluate(percentComplete * 2 / lineAnimationTimePercentage),
                                                  lineThickness);
                }
                else
                {
                    line1.sizeDelta = new Vector2(absDiff.y,
                                                  lineThickness);
                    line0.sizeDelta = new Vector2(absDiff.x * lineAnimationCurve.Evaluate(2 * (percentComplete - 0.5f * lineAnimationTimePercentage) / lineAnimationTimePercentage),
                                                  lineThickness);
                }
            } else if (percentComplete < 1) {
                line0Renderer.SetAlpha(1f - (percentComplete - lineAnimationTimePercentage ) / (1 - lineAnimationTimePercentage));
                line1Renderer.SetAlpha(1f - (percentComplete - lineAnimationTimePercentage) / (1 - lineAnimationTimePercentage));
            } else if (loopLineAnimation) {
                line1.sizeDelta = new Vector2(0, lineThickness);
                line0.sizeDelta = new Vector2(0, lineThickness);
                lineShowTime = Time.realtimeSinceStartup;
                line0Renderer.SetAlpha(1f);
                line1Renderer.SetAlpha(1f);

            }
        } else {
            if (percentComplete < lineAnimationTimePercentage)
            {
                if (percentComplete < 0.5f * lineAnimationTimePercentage)
                {
                    line0.sizeDelta = new Vector2(absDiff.x * lineAnimationCurve.Evaluate(2 * percentComplete / lineAnimationTimePercentage),
                                                  lineThickness);
                }
                else
                {
                    line0.sizeDelta = new Vector2(absDiff.x,
                                                  lineThickness);
                    line1.sizeDelta = new Vector2(absDiff.y * lineAnimationCurve.Evaluate(2 * (percentComplete - 0.5f * lineAnimationTimePercentage) / lineAnimationTimePercentage),
                                                  lineThickness);
                }
            } else if (percentComplete < 1) {
                line0Renderer.SetAlpha(1f - (percentComplete - lineAnimationTimePercentage ) / (1 - lineAnimationTimePercentage));
                line1Renderer.SetAlpha(1f - (percentComplete - lineAnimationTimePercentage) / (1 - lineAnimationTimePercentage));
            } else if (loopLineAnimation) {
                line1.sizeDelta = new Vector2(0, lineThickness);
                line0.sizeDelta = new Vector2(0, lineThickness);
                lineShowTime = Time.realtimeSinceStartup;
                line0Renderer.SetAlpha(1f);
                line1Renderer.SetAlpha(1f);

            }
        }
    }

    void OnEnable()
    {
        // Setting Enabled false in OnDisable also raises advanceTrigger, releasing any message
        // that is waiting.
        Enabled = true;
    }
    void OnDisable()
    {
        Enabled = false;
    }

    /// <summary>
    /// This takes no parameters, so calls with an argument, such as Destroy(trigger), still resolve
    /// to UnityEngine.Object.Destroy.
    /// </summary>
    public void Destroy() {
        SingletonList.Remove(_instance);
        _instance = null;
    }

    void OnDestroy()
    {
        Destroy();
    }

    public static void CHEAT__TurnOffOnboarding()
    {
        // Saved opt-out; Enabled reads false from then on.
        SaveData.Instance.OnboardingDisabled = true;
    }

    public void _CHEAT__TurnOffOnboarding()
    {
        CHEAT__TurnOffOnboarding();
        // Also raises advanceTrigger so the current message's wait ends at once.
        advanceTrigger = true;
    }
}
