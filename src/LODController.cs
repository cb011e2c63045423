/*
 * Awake keeps this object active only if the static isEnabled flag is set; SwitchLOD sets
 * Shader.globalMaximumLOD to its value times 100, truncated (0.5 gives 50), and OnDisable restores
 * 500.
 */
using UnityEngine;

public class LODController : MonoBehaviour 
{
    [HideInInspector]
    private static bool m_IsEnabled;

    public static bool isEnabled
    {
        get { return m_IsEnabled; }
        set { m_IsEnabled = value; }
    }

    void Awake()
    {
        gameObject.SetActive(m_IsEnabled);
    }

    public void SwitchLOD(float val)
    {
        Shader.globalMaximumLOD = (int)(val * 100);
    }

    void OnDisable()
    {
        Shader.globalMaximumLOD = 500;
    }
}
