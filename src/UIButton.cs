/*
 * Button that also reports UI use to UIManager on pointer press or selection, passing the pointer
 * id, or -1 for selection.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIButton : UnityEngine.UI.Button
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
