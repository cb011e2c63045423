/*
 * Runs a timed slow-motion consumable: while Enabled, Update advances Timer and holds the game
 * speed at GameSpeed until the duration read from ValueManager elapses, then resets speed to 1 and
 * clears Enabled. ToggleSlowMo switches the camera's SlowMotion effect and notifies the static
 * slowMotionToggled delegate only when the state changes. Update does nothing while a GoldenBullet
 * instance is active in the hierarchy.
 */
using UnityEngine;


public class SlowMotionData : MonoBehaviour
{
    public bool Enabled;
    public float Duration;
    float Timer;
    public float GameSpeed;

    public static SlowMotionToggled slowMotionToggled;
    public delegate void SlowMotionToggled(bool isOn);

    private bool m_IsOn;

    /// <summary>
    /// Seeds m_IsOn from Enabled so ToggleSlowMo reacts only to changes made after this point.
    /// </summary>
    private void Awake()
    {
        m_IsOn = Enabled;
    }

    private void OnDestroy()
    {
        // The delegate is static, so destroying any instance drops every subscriber.
        slowMotionToggled = null;
    }

    void Update()
    {
        if (GoldenBullet.Instance == null || !GoldenBullet.Instance.gameObject.activeInHierarchy)
        {
            if (Enabled)
            {
                Timer += Time.deltaTime;
                // Once the configured duration is reached, speed returns to 1 and Enabled clears,
                // so the ToggleSlowMo call below turns the effect off in the same frame.
                if (Timer >= ValueManager.Instance["Slow Motion Consumable Duration"])
                {
                    Timer = 0;
                    Enabled = false;
                    ScriptManager.Instance.GameSpeed = 1;
                }
                else
                {
                    ScriptManager.Instance.GameSpeed = GameSpeed;
                }
            }
            ToggleSlowMo(Enabled);
        }
    }

    private void ToggleSlowMo(bool isOn)
    {
        if (CameraManager.Instance != null && CameraManager.Instance.transform != null)
        {
            SlowMotion slowMoScript = CameraManager.Instance.transform.GetComponentInChildren<SlowMotion>();
            if (slowMoScript != null)
            {
                if (isOn && !m_IsOn)
                {
                    slowMoScript.EnableEffect();
                    if (slowMotionToggled != null)
                    {
                        slowMotionToggled(true);
                    }
                }
                else if (!isOn && m_IsOn)
                {
                    slowMoScript.DisableEffect();
                    if (slowMotionToggled != null)
                    {
                        slowMotionToggled(false);
                    }
                }
            }
        }
        // Updated even when no camera or SlowMotion component is found, so a change made then is
        // never applied to the effect later.
        m_IsOn = isOn;
    }
}
