/*
 * A draggable zoom knob whose anchored y is clamped between its own height (MinAnchor) and the
 * slider's height (MaxAnchor). Position maps to percent as 1 − (pos − Min)/(Max − Min) and is
 * pushed to ZoomSlider.UpdateValue. OnPointerDown records the pointer ID. Each frame, while that
 * finger is down and its y differs from the press, Update turns the y change since the last frame
 * into a fraction of the track height and applies it through SetValueDelta.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ZoomSliderKnob : UIButton 
{
	public bool 		Touched { get; private set; }
	private float		MinAnchor;
	private float		MaxAnchor;
	private ZoomSlider 	Owner;

	private int			PointerID;

	private RectTransform KnobRect;
	
	protected override void Start()
	{
		Owner = transform.parent.GetComponent<ZoomSlider>();
        KnobRect = this.GetComponent<RectTransform>();

        moved = false;
        Touched = false;

		// For example, a knob 40 high on a slider 400 high gives a travel of 360.
		MinAnchor = KnobRect.rect.height;
		MaxAnchor = Owner.GetComponent<RectTransform>().rect.height;
        base.Start();

        // A delta of 2 or −1 always clamps to one end. Outside play mode the profile is not read,
        // and 2.0 is used.
        float defaultValue = 2.0f;
        if(Application.isPlaying)
        {
            defaultValue = GameClient.PersistentData.PlayerProfile.Instance.reverseZoomSlider? 2.0f: (-1.0f);
        }

		SetValueDelta(defaultValue);
        // Finger positions are measured in the button's rect.
        touchReference = (Owner.GetComponentInChildren<ZoomSliderButton>() as ZoomSliderButton).GetComponent<RectTransform>();

	}

	public override void OnPointerDown (PointerEventData eventData)
	{
		// Presses are ignored while time is paused or the slider is disabled.
		if(Time.timeScale > 0.0f && GameClient.PersistentData.PlayerProfile.Instance.enableSlider)
		{
			PointerID = eventData.pointerId;
        base.OnPointerDown(eventData);

        touchPosition = eventData.position.y;
        Touched = true;

        uiCamera = eventData.pressEventCamera;

        moved = false;
        // Seeds lastPosition at the press, so the first drag delta is measured from the press
        // point; the returned delta is dropped.
        UpdateLastPosition();
    }
	}

    // Delta in percent
    public void SetValueDelta(float delta)
    {
        // A zero delta, or a call before Start has cached KnobRect, reports nothing.
        if(delta != 0.0f && KnobRect != null)
        {
            // With Min 40, Max 400, pos 100 and delta 0.5, pos becomes 280 and percent becomes 1 −
            // 240/360 ≈ 0.333.
            var pos = KnobRect.anchoredPosition.y + (MaxAnchor - MinAnchor) * delta;
            pos = System.Math.Min(pos, MaxAnchor);
            pos = System.Math.Max(pos, MinAnchor);

            float percent = 1.0f - (pos - MinAnchor) / (MaxAnchor - MinAnchor);
            Owner.UpdateValue(percent);

            KnobRect.anchoredPosition = new Vector2(KnobRect.anchoredPosition.x, pos);
        }
    }

    // Pos in units
    public void SetPosition(float positionY)
    {
        // Adds half the knob's height before clamping: positionY 100 with a 40-high knob gives
        // 120.
        float offset = KnobRect.rect.height * 0.5f;
        float height = positionY + offset;
        height = System.Math.Min(height, MaxAnchor);
        height = System.Math.Max(height, MinAnchor);

        float percent = 1.0f - (height - MinAnchor) / (MaxAnchor - MinAnchor);
        Owner.UpdateValue(percent);

        KnobRect.anchoredPosition = new Vector2(KnobRect.anchoredPosition.x, height);
    }

    // in percent
    public void SetPercent(float percent)
    {
        // Percent 0 maps to MaxAnchor and 1 to MinAnchor, and Lerp clamps the percent. Half the
        // knob's height is taken off to cancel what SetPosition adds.
        float positionY = Mathf.Lerp(MaxAnchor, MinAnchor, percent);
        SetPosition(positionY - KnobRect.rect.height * 0.5f);
    }

    private float UpdateLastPosition()
    {
        Vector2 localPosition = Vector2.zero;
        bool mouse = false;
        if(mouse)
        {
            bool result = RectTransformUtility.ScreenPointToLocalPointInRectangle(touchReference, Input.mousePosition, uiCamera, out localPosition);
        }
        else
        {
            for(int i = 0; i < Input.touchCount; ++i)
            {
                // If the finger is gone, localPosition stays zero and height becomes just the
                // offset.
                if(Input.touches[i].fingerId == PointerID)
                {
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(touchReference, Input.touches[i].position, uiCamera, out localPosition);
                }
            }
        }
     
        float value = localPosition.y;
        
        float offset = Owner.GetComponent<RectTransform>().rect.height * 0.5f;
        // Position between height of min & max
        float height = offset + value;
		
		// Returns the change since the previous call, so successive calls give per-frame deltas.
		float delta = height - lastPosition;
		lastPosition = height;
		
		return delta;
    }

    public void Update()
    {
        if (Touched)
        {
            bool movement = false;
            bool touched = false;
            bool mouse = false;
            float currentPosition;

            if (mouse)
            {
                touched = Input.GetMouseButton(0);
                movement |= (Input.mousePosition.y != touchPosition);
            }
            else
            {
                for(int i = 0; i < Input.touches.Length; ++i)
                {
                    var touch = Input.touches[i];

                    if (touch.fingerId == PointerID)
                    {
                        // Ended or Canceled leaves touched false, which stops tracking below.
                        touched = (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary);
                        movement |= ((touch.position.y != touchPosition));
                    }
                }
            }

            if (touched)
            {
                if (movement)
                {
                    float percentage = 1.20f;
                    float delta = UpdateLastPosition();

                    // A 30-unit move on a 400-unit reference gives 30/400 × 1.2 = 0.09 of the
                    // travel.
                    SetValueDelta(delta / touchReference.rect.height * percentage);
                }
            }
            else
            {
                Touched = false;
            }
        }
    }
    
    private float lastPosition;
    float touchPosition;
    bool moved;
    private Camera uiCamera;
    private RectTransform touchReference;
}
