/*
 * Shows a badge on a UI element that is either an on/off alert or a numeric counter, pulling its
 * state from a delegate registered with SetAlertUpdate or SetCounterUpdate. Every write to Value
 * or Count recomputes Visible and runs UpdateGraphics, which shows or hides the badge by the
 * configured style: instant alpha, a cross-fade, an animator trigger, or caller-supplied
 * callbacks. Each frame it follows the interactable state of the nearest Selectable. It zeroes the
 * alert while that control is non-interactable and re-queries the delegate when the control
 * becomes interactable again.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class AlertMarker : MonoBehaviour
{
    public enum AlertType
    {
        Alert, Counter
    };

    public enum Style
    {
        None,
        Fade,
        Animation,
        Event
    };

    public bool enableIfParentInteractable = true;
    public delegate bool AlertUpdate();

    public delegate int CounterUpdate();

    [SerializeField] Style m_style;

    [SerializeField] AlertType m_type;

    [SerializeField] Text m_counterText;

    [SerializeField] Animator m_animator;

    public bool disableAnimatorOnHide;

    /// <summary>
    /// Raised from OnDisable only if the marker was visible at that moment, so listeners learn that
    /// a shown alert went out of view.
    /// </summary>
    public event CallToActionManager.AlertCallback OnViewedAlert;

    private string m_callToActionKey = string.Empty;

    public string CallToActionKey
    {
        get { return m_callToActionKey; }
    }

    AlertUpdate m_alertUpdate;
    CounterUpdate m_counterUpdate;

    GraphicBatchController m_fadeController;

    private Selectable m_parentSelectable;

    private bool m_parentIsEnabled;

    System.Action m_onBecameVisible;
    System.Action m_onBecameInvisible;

    bool _value;
    public bool Value
    {
        get { return _value; }
        set
        {
            _value = value;
            UpdateGraphics();
        }
    }

    int _count;
    public int Count
    {
        get { return _count; }
        set
        {
            // Alert-type markers ignore counts, so Count stays 0 for them and Visible depends on
            // Value alone.
            if (m_type != AlertType.Counter)
            {
                return;
            }
            _count = value;
            if (m_counterText != null)
            {
                // At zero the label keeps its previous number; the marker hides through Visible
                // instead, because Count > 0 is false.
                if (_count > 0)
                {
                    m_counterText.text = _count.ToString();
                }
            }

            UpdateGraphics();
        }
    }

    public bool Visible
    {
        get
        {
            // Example: a counter at 3 under a non-interactable parent is hidden because
            // m_parentIsEnabled is false; once the parent is interactable again, Count 3 makes it
            // visible even with Value false.
            return m_parentIsEnabled && (Value || Count > 0);
        }
    }

    public Animator Animator
    {
        get { return m_animator; }
    }

    public bool debug;

    void OnEnable()
    {
        // Re-reads the delegate on enable because OnDisable cleared the backing fields; with no
        // delegate registered the marker stays at false or 0.
        switch (m_type)
        {
            case AlertType.Alert:
                if (m_alertUpdate != null)
                {
                    Value = m_alertUpdate();
                }

                break;
            case AlertType.Counter:
                if (m_counterUpdate != null)
                {
                    Count = m_counterUpdate();
                }

                break;
        }
    }

    void OnDisable()
    {
        if (OnViewedAlert != null && Visible)
        {
            OnViewedAlert();
        }

        // Writes the backing fields directly, so no graphics update or event fires while
        // disabling; the next OnEnable restores state from the delegate.
        _value = false;
        _count = 0;
    }

    void Awake()
    {
        // The added controller is what UpdateGraphics uses for the None and Fade styles.
        m_fadeController = gameObject.AddComponent<GraphicBatchController>();
        // Searches this GameObject and its ancestors, so a Selectable on the marker's own object
        // also counts.
        m_parentSelectable = gameObject.GetComponentInParent<Selectable>();
        m_parentIsEnabled = true;
    }

    void Update()
    {
        if (enableIfParentInteractable)
        {

            // if enabled alert on parent interactable
            if (m_parentSelectable != null && m_parentIsEnabled != m_parentSelectable.interactable)
            {
                // The cached flag is updated before Value or Count is written, so Visible already
                // reflects the new parent state inside UpdateGraphics.
                m_parentIsEnabled = m_parentSelectable.interactable;

                if (m_parentSelectable.interactable)
                {
                    UpdateValue();
                }
                else
                {
                    switch (m_type)
                    {
                        case AlertType.Alert:
                            Value = false;

                            break;
                        case AlertType.Counter:
                            Count = 0;
                            break;
                    }
                }
            }

        }
    }



    /// <summary>
    /// Assign a delegate called to check the alert status.
    /// </summary>
    public void SetAlertUpdate(AlertUpdate update)
    {
        // Setting a delegate evaluates it at once, so the marker shows current state without
        // waiting for OnEnable.
        m_alertUpdate = update;
        UpdateValue();
    }

    /// <summary>
    /// Assign a delegate called to check the count's value.
    /// </summary>
    public void SetCounterUpdate(CounterUpdate update)
    {
        m_counterUpdate = update;
        UpdateValue();
    }

    /// <summary>
    /// Given Style.Event, will trigger these actions when the graphic becomes visible or invisible, respecitively.
    /// </summary>
    public void SetGraphicEvents(Action visibleAction, Action invisibleAction)
    {
        m_onBecameVisible = visibleAction;
        m_onBecameInvisible = invisibleAction;
    }

    /// <summary>
    /// Recalcuates and resets the current value or count.
    /// </summary>
    public void UpdateValue()
    {
        // Each type consults only its own delegate; a counter marker that has only an alert
        // delegate keeps its count.
        switch (m_type)
        {
            case AlertType.Alert:
                if (m_alertUpdate != null)
                {
                    Value = m_alertUpdate();
                }
                break;
            case AlertType.Counter:
                if (m_counterUpdate != null)
                {
                    Count = m_counterUpdate();
                }

                break;
        }
    }

    void UpdateGraphics()
    {   
        // Styles other than Animation can switch the animator off while hidden and back on when
        // shown; the Animation style is excluded from this.
        if (disableAnimatorOnHide && m_style != Style.Animation && m_animator != null)
        {
            m_animator.enabled = Visible;
        }

        switch (m_style)
        {
            case Style.None:
                if (m_fadeController != null)
                {
                    m_fadeController.SetAlpha(!Visible ? 0 : 1);
                }

                break;
            case Style.Fade:
                if (m_fadeController != null)
                {
                    m_fadeController.CrossFadeAlpha(!Visible ? 0 : 1, 0.25f, true);
                }

                break;
            case Style.Animation:
                // The trigger fires only when visible; hiding under this style changes no graphics
                // here.
                if (m_animator != null && Visible)
                {
                    m_animator.SetTrigger("Glimmer");
                }

                break;
            case Style.Event:
                // Callbacks fire on every Value or Count assignment, not only on a change, so
                // handlers can run repeatedly with the same visibility.
                if (Visible)
                {
                    if (m_onBecameVisible != null)
                    {
                        m_onBecameVisible();
                    }
                }
                else
                {
                    if (m_onBecameInvisible != null)
                    {
                        m_onBecameInvisible();
                    }
                }

                break;
        }
    }

}
