using UnityEngine;

public static class TouchPressure
{
    /// <summary>
    /// Fraction of the maximum possible pressure, from 0 to 1, that has to be exceeded to start a
    /// 3D touch.
    /// </summary>
    const float k_InitialPressureThreshold = 0.2f;

    static bool s_Using3DTouch;

    public static void Reset()
    {
        s_Using3DTouch = false;
    }

    public static bool Get3DTouch(out float pressurePercent)
    {
        pressurePercent = 0.0f;

        // On devices without pressure support the stored state is returned unchanged, which stays
        // false unless it was set earlier.
        if (!Input.touchPressureSupported)
            return s_Using3DTouch;

        int touchCount = Input.touches.Length;

        if (touchCount == 0)
        {
            // If we were previously 3D touching, reset and return true to
            // simulate a button click on release.
            if (s_Using3DTouch)
            {
                s_Using3DTouch = false;
                return true;
            }

            return s_Using3DTouch;
        }

        // Find the touch with the maximum recorded pressure.
        float maxPressure = 0.0f;
        // Starts at 1 to avoid division by zero when no direct touch is found; in that case the
        // percentage is 0.
        float maxedPressure = 1.0f;
        for (int i = 0; i < touchCount; ++i)
        {
            Touch touch = Input.touches[i];

            float touchPressure = touch.pressure;
            // Using >= lets a later touch at equal pressure win, so the maximum it reports is the
            // one that goes with the selected touch.
            if (touch.type == TouchType.Direct && touchPressure >= maxPressure)
            {
                maxPressure = touchPressure;
                maxedPressure = touch.maximumPossiblePressure;
            }
        }

        pressurePercent = maxPressure / maxedPressure;

        // Once the pressure threshold is passed, 3D touch is "on" until the
        // touch ends.
        if (pressurePercent > k_InitialPressureThreshold) s_Using3DTouch = true;

        if (s_Using3DTouch) Log("pressure = " + maxPressure + "/" + maxedPressure + " (PRESSING)");

        return s_Using3DTouch;
    }

    [System.Diagnostics.Conditional("PRESSURE_DEBUG_LOG")]
    static void Log(string msg)
    {
        Debug.Log(string.Format("[TouchPressure] {0}", msg));
    }
}
