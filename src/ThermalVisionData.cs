/*
 * Keeps thermal vision on for the main camera for duration seconds of game time after isEnabled is
 * set, then turns it off. It forces the camera's ThermalVision enabled state every frame either
 * way.
 */
using UnityEngine;

public class ThermalVisionData : MonoBehaviour
{
    public bool isEnabled = false;
    public float duration = 0f;

    private float m_Timer = 0f;

    void Update()
    {
        if (isEnabled)
        {
            // The timer is scaled by GameSpeed. The frame that reaches duration still turns
            // thermal on, and it goes off on the next frame, so with duration 0 it stays on for
            // one frame.
            m_Timer += Time.deltaTime * ScriptManager.Instance.GameSpeed;
            if (m_Timer >= duration)
            {
                m_Timer = 0f;
                isEnabled = false;
            }

            ToggleThermal(isOn: true);
        }
        else
        {
            ToggleThermal(isOn: false);
        }
    }

    private void ToggleThermal(bool isOn)
    {
        if (CameraManager.Instance.main != null)
        {
            ThermalVision thermalVision = CameraManager.Instance.main.GetComponent<ThermalVision>();
            if (thermalVision != null)
            {
                thermalVision.enabled = isOn;
            }
        }
    }
}
