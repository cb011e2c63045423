/*
 * Shows the time left until an end date in this object's Text component, counting against
 * TimeManager.Now in a coroutine that runs only while the component is enabled and restarts
 * whenever SetEndDateTime changes the target.
 */
using HFXOnline.Houston.Services;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class StoreTimer : MonoBehaviour
{
    private const string k_Format = "{0:D2}:{1:D2}:{2:D2}";

    private const string k_DaysFormat = "{0} days";

    private DateTime m_endDateTime = StoreHelper.k_defaultEndDate;

    public void SetEndDateTime(DateTime endDateTime)
    {
        m_endDateTime = endDateTime;
        if (base.isActiveAndEnabled)
        {
            StopAllCoroutines();
            StartCoroutine(UpdateTimer());
        }
    }

    private void OnEnable()
    {
        StartCoroutine(UpdateTimer());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private IEnumerator UpdateTimer()
    {
        Text textField = GetComponent<Text>();
        while (textField != null)
        {
            TimeSpan timeRemaining = m_endDateTime - TimeManager.Now;
            if (timeRemaining < TimeSpan.Zero)
            {
                textField.text = $"{0:D2}:{0:D2}:{0:D2}";
                break;
            }
            int totalHours = timeRemaining.Days * 24 + timeRemaining.Hours;
            string text;
            float yieldSeconds;
            // Example: 5 days 3 hours is 123 hours, so it shows "5 days" and refreshes every 30
            // seconds; 2 days 3 hours is 51 hours, so it shows "51:mm:ss" and refreshes every
            // second.
            if (totalHours > 99)
            {
                text = $"{timeRemaining.Days} days";
                yieldSeconds = 30f;
            }
            else
            {
                text = $"{totalHours:D2}:{timeRemaining.Minutes:D2}:{timeRemaining.Seconds:D2}";
                yieldSeconds = 1f;
            }
            textField.text = text;
            yield return new WaitForSeconds(yieldSeconds);
        }
    }
}
