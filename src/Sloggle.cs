/*
 * Switches a two-state button between its On and Off objects by a quick tap or by holding and
 * sliding. Pointer down stamps the time and starts a hold. A release before SloggleActivationTimer
 * toggles. A longer hold lets Update set the state from which side of the control the pointer is
 * on. Every change goes through SetToggleState, which also reports the state to UIManager.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class Sloggle : UIButton
{
    public GameObject On;
    public GameObject Off;
    public bool StartsOn;
    public bool Vertical;
    public float SloggleActivationTimer;

    /// <summary>
    /// Real time of the last pointer down. It is reset to zero on release.
    /// </summary>
    private float HoldTimeStamp;
    private bool ToggleState;
    private bool HoldState;
    private int TouchIndex;

    protected override void Awake()
    {
        base.Awake();

        On.SetActive(StartsOn);
        Off.SetActive(!StartsOn);
        HoldTimeStamp = 0.0f;
        ToggleState = false;
        HoldState = false;
    }

    private void OnLoseFocus()
    {
        // Double check to see if we held down
        if (Time.realtimeSinceStartup - HoldTimeStamp < SloggleActivationTimer)
        {
            // A release inside the timer counts as a tap. With a 0.3 s timer, releasing after 0.1
            // s toggles. Releasing after 0.5 s leaves the state that Update chose during the hold.
            Toggle();
        }

        HoldState = false;
        HoldTimeStamp = 0.0f;
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);

        OnLoseFocus();
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);

        // realtimeSinceStartup is not scaled by Time.timeScale, so the hold is timed the same when
        // the game is slowed or paused.
        HoldTimeStamp = Time.realtimeSinceStartup;
        HoldState = true;
        TouchIndex = eventData.pointerId;
    }

    public void SetToggleState(bool on)
    {
        // Turning off always applies. Turning on is ignored while the Sniper's animator has Walk
        // set, and then UIManager is not called.
        if (!on || !Sniper.Instance.GetComponent<InteractiveObject>().Animator.GetBool("Walk"))
        {
            ToggleState = on;

            On.SetActive(ToggleState);
            Off.SetActive(!ToggleState);

            UIManager.Instance.PressedZoomToggle(ToggleState);
        }
    }

    private void Toggle()
    {
        SetToggleState(!ToggleState);
    }

    private void Update()
    {
        if (HoldState)
        {
            if (Time.realtimeSinceStartup - HoldTimeStamp >= SloggleActivationTimer)
            {
                RectTransform rectTransform = GetComponent<RectTransform>();
                bool imagePosition;

                // Touch
                Vector2 pointerPosition = Input.mousePosition;
                if (Input.touchCount > 0)
                {
                    // The stored pointer id is clamped into the current touch range. Id 3 with 2
                    // touches reads touch 1, and a negative id reads touch 0.
                    TouchIndex = Math.Max(0, Math.Min(TouchIndex, Input.touchCount - 1));
                    pointerPosition = Input.GetTouch(TouchIndex).position;
                }
                // When vertical, a pointer below the control's position means on. When horizontal,
                // a pointer to its left means on.
                imagePosition = pointerPosition.y < rectTransform.position.y;

                if (!Vertical)
                    imagePosition = pointerPosition.x < rectTransform.position.x;

                // The state changes only when the pointer crosses sides, so UIManager is told once
                // per crossing rather than every frame.
                if (imagePosition != ToggleState)
                {
                    Toggle();
                }
            }
        }
    }
}
