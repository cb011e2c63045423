/*
 * Makes the slider track clickable when the profile enables the slider. A press is turned into
 * local coordinates of the child "Meter" rect and offset by half this button's height: height 400
 * and local y −50 give 150. The knob jumps there and starts its own drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ZoomSliderButton : UIButton 
{
	private RectTransform		touchReference;
	private ZoomSlider			slider;
	private ZoomSliderKnob		knob;

	protected override void Awake()
	{
		base.Awake();
		
		slider = GetComponentInParent<ZoomSlider>();
		knob = slider.GetComponentInChildren<ZoomSliderKnob>();
		// FindChild returns null when there is no "Meter" child, and GetComponent then throws.
		touchReference = this.transform.FindChild("Meter").GetComponent<RectTransform>();
	}
	
	public RectTransform GetTouchReference()
	{
		return touchReference;
	}

	public override void OnPointerDown (PointerEventData eventData)
	{
		if(GameClient.PersistentData.PlayerProfile.Instance.enableSlider)
		{
			base.OnPointerDown(eventData);
			
			Vector2 localPosition = Vector2.zero;		
			bool result = RectTransformUtility.ScreenPointToLocalPointInRectangle(touchReference, eventData.position, eventData.pressEventCamera, out localPosition);
			
			if(result)
			{
				float value = localPosition.y;

				float offset = this.GetComponent<RectTransform>().rect.height * 0.5f;
				float height = offset + value;

				knob.SetPosition(height);
				knob.OnPointerDown(eventData);
			}
		}
	}

	public override void OnSelect(BaseEventData eventData)
	{
		// Do nothing. Otherwise the Select event would set us inside the event system tree. Cant have that.
	}
}
