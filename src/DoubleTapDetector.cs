/*
 * Invokes OnDoubleTap when two clicks on this object land less than thresholdSeconds apart, timed
 * with Time.fixedTime.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class DoubleTapDetector : MonoBehaviour, IPointerClickHandler
{
    public float thresholdSeconds;
    public UnityEvent OnDoubleTap;

    float lastTap;

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        float tapTime = Time.fixedTime;
        if (tapTime - lastTap < thresholdSeconds)
        {
            if (OnDoubleTap != null)
            {
                OnDoubleTap.Invoke();
            }
            // Reset so that a third quick tap is not paired with the second.
            lastTap = 0;
        }
        else
        {
            lastTap = tapTime;
        }
    }
}
