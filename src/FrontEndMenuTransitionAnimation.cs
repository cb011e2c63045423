/*
 * Moves a front-end menu panel between shown and hidden states through an Animator that has "Show"
 * and "Hide" triggers and may also have "Instant Show" and "Instant Hide" triggers. The Showing
 * property fires these triggers and passes the new state down to child transitions. State
 * behaviours on the animator call back into OnShowStart, OnShowEnd, OnHideStart and OnHideEnd,
 * which raise the UnityEvents, switch the root object on or off and clear Animating. Awake must
 * run first: it finds the animator, applies the initial state and records each Section's base
 * layout. After that, Update maps the public param through each section's curve every frame and
 * reports param through paramUpdate while a transition plays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FrontEndMenuTransitionAnimation : MonoBehaviour
{
    public bool debug;

    /// <summary>
    /// One RectTransform moved by the transition, from the layout captured in Init toward either a
    /// target rectangle or a screen-scaled offset.
    /// </summary>
    [Serializable]
    private class Section
    {
        public RectTransform root;
        public AnimationCurve curve;

        [Tooltip("Offset for sending in a general direction (usually offscreen)")]
        public Vector2 offset;

        [Tooltip("An alternative to above, override scaledOFfset, will send to a specitic position")]
        public RectTransform target;
        public bool matchTargetScale;

        [NonSerialized] // for debugging
        public Vector2 basePosition;
        [NonSerialized] // for debugging
        public Vector2 scaledOffset;

        // for anchor - scaling
        Vector3 baseAnchorMin;
        Vector3 baseAnchorMax;
        Vector3 baseSizeDelta;

        public Section()
        {
            root = null;
            curve = null;
            scaledOffset = basePosition = offset = Vector2.zero;
        }

        /// <summary>
        /// Captures the current anchored position, anchors and size as the state at curve value 0.
        /// Update lerps from these, so Init must run before the first Update or the section will
        /// lerp from zero.
        /// </summary>
        public void Init(Vector2 scalar)
        {
            if (root != null)
            {
                basePosition = root.anchoredPosition;
                // Component-wise product with the screen size, so the offset is in screen units:
                // offset (1, 0) on a 1920x1080 camera gives (1920, 0), one full width to the
                // right.
                scaledOffset = Vector2.Scale(scalar, offset);

                baseAnchorMax = root.anchorMax;
                baseAnchorMin = root.anchorMin;
                baseSizeDelta = root.sizeDelta;
            }
        }

        /// <summary>
        /// Vector2.Lerp clamps its factor to 0..1, so curve values outside that range hold the end
        /// poses and never overshoot.
        /// </summary>
        public void Update(float param)
        {
            if (root != null)
            {

                // When a target is set it takes precedence and the offset is ignored.
                if (target != null)
                {
                    root.anchoredPosition = Vector2.Lerp(basePosition, target.anchoredPosition, param);

                    // Also lerps anchors and size, so the section grows or shrinks into the
                    // target's rectangle instead of only sliding to it.
                    if (matchTargetScale)
                    {
                        root.anchorMax = Vector2.Lerp(baseAnchorMax, target.anchorMax, param);
                        root.anchorMin = Vector2.Lerp(baseAnchorMin, target.anchorMin, param);

                        root.sizeDelta = Vector2.Lerp(baseSizeDelta, target.sizeDelta, param);
                    }
                }
                else
                {
                    root.anchoredPosition = Vector2.Lerp(basePosition, basePosition + scaledOffset, param);
                }
            }
        }
    }

    /// <summary>
    /// Non-generic subclass of UnityEvent&lt;float&gt;, so the float event can be serialized and
    /// wired in the inspector.
    /// </summary>
    [Serializable]
    public class ParamUpdate : UnityEvent<float>
    {
    }


    #region VARIABLES
    /// <summary>
    /// Every entry is moved each frame by Update.
    /// </summary>
    [SerializeField]
    List<Section> m_sections;
    /// <summary>
    /// Child transitions that are given this component's Showing value whenever it changes here.
    /// </summary>
    [SerializeField]
    FrontEndMenuTransitionAnimation[] m_subTransitions;

    const float k_baseTransitionTime = .417f;
    public float transitionTime = k_baseTransitionTime; 

    public Transform root;
    public Button buttonToggle;

    public bool showOnAwake;
    /// <summary>
    /// When set, root is deactivated at hide end and reactivated at show start, before the
    /// show-start listeners run.
    /// </summary>
    public bool disableRootOnHide = false;
    /// <summary>
    /// When set, paramUpdate fires every frame, not only during a transition.
    /// </summary>
    public bool animateWhileIdle = false;

    public UnityEvent m_onShowStart;
    public UnityEvent m_onShowEnd;
    public UnityEvent m_onHideStart;
    public UnityEvent m_onHideEnd;

    public ParamUpdate paramUpdate;

    /// <summary>
    /// Value that each section's curve samples every frame. paramUpdate reports 0 at the end of a
    /// show and 1 at the end of a hide.
    /// </summary>
    public float param = 0f;
    public Animator animator;

    /// <summary>
    /// Main camera pixel size taken in Awake. It scales every section's offset.
    /// </summary>
    Vector2 dims;

    /// <summary>
    /// Filled in Awake from the animator's parameter names. When false, the instant methods fall
    /// back to the animated transition.
    /// </summary>
    bool hasInstantShow = false;
    bool hasInstantHide = false;

    /// <summary>
    /// Written directly by Awake and SetShowingInstantly. This skips the setter, so no trigger
    /// fires and the children are not updated from here.
    /// </summary>
    bool _showing;
    #endregion

    #region PROPERTIES
    public bool Showing
    {
        get { return _showing; }
        set
        {
            // Setting the same value is ignored, so a trigger is never fired twice in a row for
            // one state.
            if (value == _showing) return;

            _showing = value;

            if (animator != null)
            {
                // Stays true until OnShowEnd or OnHideEnd clears it, which Update uses to gate
                // paramUpdate.
                Animating = true;

                if (value)
                {
                   animator.SetTrigger("Show");
                }
                else
                {
                    animator.SetTrigger("Hide");
                }
            }

            // Runs even when no animator is assigned, so the children still follow the new state.
            UpdateSubtransitions();
        }
    }

    public bool Animating { get; private set; }
    #endregion


    #region STATES EVENTS
    public void OnShowStart()
    {
        if (disableRootOnHide)
        {
            root.gameObject.SetActive(true);
        }

        if (m_onShowStart != null)
            m_onShowStart.Invoke();
    }

    public void OnHideStart()
    {
        if (m_onHideStart != null)
            m_onHideStart.Invoke();
    }

    /// <summary>
    /// Reports param 0, the shown pose, through paramUpdate before the transition counts as
    /// finished.
    /// </summary>
    public void OnShowEnd()
    {
        if (m_onShowEnd != null)
            m_onShowEnd.Invoke();

        if (paramUpdate != null)
            paramUpdate.Invoke(0f);

        Animating = false;
    }

    /// <summary>
    /// Listeners run before root is deactivated, so they still see it active. paramUpdate then
    /// reports 1, the hidden pose.
    /// </summary>
    public void OnHideEnd()
    {
        if (m_onHideEnd != null)
            m_onHideEnd.Invoke();

        if (disableRootOnHide)
            root.gameObject.SetActive(false);

        if (paramUpdate != null)
            paramUpdate.Invoke(1f);

        Animating = false;
    }
    #endregion

    #region PUBLIC
    public void Toggle()
    {
        Showing = !Showing;
    }

    /// <summary>
    /// Inverted: passing true hides the panel and passing false shows it.
    /// </summary>
    public void SetFieldActive(bool toggle)
    {
        Showing = !toggle;
    }

    public void ToggleInteractable(bool interactable)
    {
        if (buttonToggle != null)
        {
            buttonToggle.interactable = interactable;
        }
    }


    /// <summary>
    /// Forces the instant path even when the state already matches.
    /// </summary>
    public void SetShowingInstantlyOrReset(bool showing)
    {
        SetShowingInstantly(showing, true);
    }


    /// <summary>
    /// Returns without doing anything when the state already matches, unless reset is true.
    /// </summary>
    public void SetShowingInstantly(bool showing, bool reset = false)
    {
        if (showing == Showing && !reset)
            return;

        if (showing)
        {
            InstantShow();
        }
        else
        {
            InstantHide();
        }
        // Set after InstantShow/InstantHide so the fallback Showing setter still sees the change
        // and fires its trigger.
        _showing = showing;

        // Each child applies the same showing and reset values and follows the same early-return
        // rule.
        for (int i = 0; i < m_subTransitions.Length; ++i)
        {
            m_subTransitions[i].SetShowingInstantly(showing, reset);
        }
    }

    /// <summary>
    /// With an "Instant Show" parameter, the start and end callbacks run in the same call around
    /// the trigger, so the events fire and Animating is cleared at once. Without it, the normal
    /// animated show is used.
    /// </summary>
    void InstantShow() 
    {
        if (hasInstantShow)
        {
            OnShowStart();
            animator.SetTrigger("Instant Show");
            OnShowEnd();
        }
        else
        {
            Showing = true;
        }
    }

    void InstantHide()
    {
        if (hasInstantHide)
        {
            OnHideStart();
            animator.SetTrigger("Instant Hide");
            OnHideEnd();
        }
        else
        {
            Showing = false;
        }
    }


    void SetSectionsEnabled(bool enabled)
    {
        for (int i = 0; i < m_sections.Count; ++i)
        {
            m_sections[i].root.gameObject.SetActive(enabled);
        }
    }
    #endregion

    #region HELPERS
    /// <summary>
    /// Each child's setter ignores values it already holds.
    /// </summary>
    void UpdateSubtransitions()
    {
        for (int i = 0; i < m_subTransitions.Length; ++i)
        {
            m_subTransitions[i].Showing = Showing;
        }
    }
    #endregion

    #region MONO
    /// <summary>
    /// Runs before anything else in this component and sets up the state that the other members
    /// rely on.
    /// </summary>
    void Awake()
    {
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }

        // Without an animator, only this component is removed; the GameObject stays.
        if (animator == null)
        {
            Destroy(this);
            return;
        }

        // record which states we have
        hasInstantShow = false;
        hasInstantHide = false;
        // Checks for the two instant trigger names among the animator's parameters.
        for (int i = 0; i < animator.parameters.Length; ++i)
        {
            var p = animator.parameters[i];
            if (p.name == "Instant Show")
            {
                hasInstantShow = true;
            }
            if (p.name == "Instant Hide")
            {
                hasInstantHide = true;
            }
        }

        // we disable animator so we don't have a single frame of animation
        animator.enabled = false;

        // show on awake
        if (showOnAwake)
        {
            InstantShow();
        }
        else
        {
            InstantHide();
        }
        // Assigned after the instant call, the same order used in SetShowingInstantly.
        _showing = showOnAwake;

        // initialize sections
        dims = Camera.main.pixelRect.size;
        // Each section records its layout at this moment as its base. An offset of (0, -1) on a
        // camera 1080 pixels tall gives (0, -1080).
        foreach (var section in m_sections)
        {
            section.Init(dims);
        }

        // restore animator
        animator.enabled = true;
    }

    /// <summary>
    /// Sections follow param every frame whether or not a transition is playing. The paramUpdate
    /// broadcast below is gated.
    /// </summary>
    void Update()
    {
        for (int i = 0; i < m_sections.Count; ++i)
        {
            var section = m_sections[i];
            section.Update(section.curve.Evaluate(param));
        }


        if (animateWhileIdle || Animating)
        {
            if (paramUpdate != null)
                paramUpdate.Invoke(param);
        }
    }
    #endregion
}
