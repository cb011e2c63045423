/*
 * Extends Button with a manual highlight flag and a lock state. Each frame while unlocked,
 * UpdateState picks the visual state: manual highlight wins, then the lock test, then the
 * highlight test, else normal or disabled. Pointer hover and deselect events can be blocked so the
 * highlight set in code is not cleared by the mouse.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine;

public class HighlightableButton : Button
{
    //Designer Options
    public bool blockDeselectEvent;
    public bool blockPointerHoverEvents = true;
    public bool deselectOnSubmit;
    public bool debug;
    public GameObject lockedState;
    public GameObject unlockedState;

    public delegate bool StateTest();
    public event StateTest highlightTest;
    public event StateTest lockTest;

    //Data Members
    private bool manuallySet = false;
    private bool locked = false;

    //Properties
    public bool IsHighlighted
    {
        get
        {
            return manuallySet;
        }
    }
    
    //Methods
    public void Highlight(bool set)
    {
        manuallySet = set;
    }

    /// <summary>
    /// With a lockedState object the lock is shown by swapping objects; without one, locking only
    /// clears the manual highlight. Either way the stored flag then stops Update from calling
    /// UpdateState.
    /// </summary>
    public void SetLocked(bool locked)
    {
        if (lockedState != null)
        {
            lockedState.SetActive(locked);

            if (unlockedState != null)
            {
                unlockedState.SetActive(!locked);
            }
        }
        else
        {
            // Here locked is the parameter, not the field, which is assigned afterwards.
            Highlight(manuallySet && !locked);
        }

        this.locked = locked;
    }

    void UpdateState()
    {
        if (manuallySet && interactable)
        {
            DoStateTransition(SelectionState.Highlighted, gameObject.activeInHierarchy);
        }
        else if (lockTest != null && lockTest())
        {
            // Once lockTest passes, the button stays locked: Update no longer runs UpdateState, so
            // only an outside SetLocked(false) call unlocks it.
            SetLocked(true);
        }
        else if (highlightTest != null && highlightTest())
        {
            Highlight(true);
            DoStateTransition(SelectionState.Highlighted, gameObject.activeInHierarchy);
        }
        else
        {
            DoStateTransition(interactable ? Selectable.SelectionState.Normal : Selectable.SelectionState.Disabled, gameObject.activeInHierarchy);
        }
    }

    //Lifecycle
    protected override void Awake()
    {
        base.Awake();
        SetLocked(locked);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (!locked)
        {
            Highlight(manuallySet);
        }
    }

    void Update()
    {
        if (!locked)
        {
            UpdateState();
        }
    }

    void OnDestroy()
    {
        base.OnDestroy();
        lockTest = null;
        highlightTest = null;
    }

    //Event Handlers
    public override void OnPointerExit(PointerEventData eventData)
    {
        // While manually highlighted, pointer exit is ignored so leaving the button does not drop
        // the highlight.
        if (manuallySet || blockPointerHoverEvents)
            return;
        base.OnPointerExit(eventData);
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (blockPointerHoverEvents)
            return;
        base.OnPointerEnter(eventData);
    }
    
    public override void OnDeselect(BaseEventData eventData)
    {
        if (blockDeselectEvent)
            return;

        Highlight(false);
        base.OnDeselect(eventData);
    }

    public override void OnSubmit(BaseEventData eventData)
    {
        if (deselectOnSubmit && manuallySet)
        {
            Highlight(false);
        }

        base.OnSubmit(eventData);
    }
}
