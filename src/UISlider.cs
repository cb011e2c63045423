/*
 * Slider that reports pointer presses with their finger id, and selections as -1, to UIManager to
 * open the UI-use window.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UISlider : Slider
{
	public override void OnPointerDown(PointerEventData eventData)
	{
		base.OnPointerDown(eventData);
		UIManager.Instance.UsedUI(eventData.pointerId);
	}

	public override void OnSelect(BaseEventData eventData)
	{
		base.OnSelect(eventData);
		UIManager.Instance.UsedUI(-1);
	}
}
