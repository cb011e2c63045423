/*
 * Keeps either the phone or the tablet variant of each configured object pair and destroys the
 * other as soon as the component wakes. Awake picks the tablet variants when debugIpad is set or
 * FlowManager reports a 4:3 aspect ratio. It applies that choice to the plain pairs and the three
 * menu pairs, and caches the FrontEndMenu of each kept menu object for the read-only properties.
 */
using UnityEngine;

public class DeviceUIPicker : MonoBehaviour {
    [System.Serializable]
    public class DeviceObjectChoice
    {
        public GameObject IphoneVersion;
        public GameObject IpadVersion;
    }

    [SerializeField]
    private DeviceObjectChoice[] choices;

    [SerializeField]
    private DeviceObjectChoice m_mainMenuChoices;

    [SerializeField]
    private DeviceObjectChoice m_soloMissionChoices;

    [SerializeField]
    private DeviceObjectChoice m_pvpMissionChoices;

    public bool debugIpad = false;
    private FrontEndMenu currentMainMenu = null;
    private FrontEndMenu currentSoloMissionMenu = null;
    private FrontEndMenu currentPvpMissionMenu = null;

    public void Awake()
    {
        // Worked out once, so every pair follows the same choice.
        bool forceIpad = debugIpad || FlowManager.is43AspectRatio;

        foreach (DeviceObjectChoice choice in choices)
        {
            if (forceIpad)
            {
                // DestroyImmediate removes the unused variant at once instead of at the end of the
                // frame.
                DestroyImmediate(choice.IphoneVersion);
            }
            else
            {
                DestroyImmediate(choice.IpadVersion);
            }
        }

        if (forceIpad)
        {
            DestroyImmediate(m_mainMenuChoices.IphoneVersion);
            // GetComponent gives null when the kept object has no FrontEndMenu, and the matching
            // property then returns null.
            currentMainMenu = m_mainMenuChoices.IpadVersion.GetComponent<FrontEndMenu>();

            DestroyImmediate(m_soloMissionChoices.IphoneVersion);
            currentSoloMissionMenu = m_soloMissionChoices.IpadVersion.GetComponent<FrontEndMenu>();

            DestroyImmediate(m_pvpMissionChoices.IphoneVersion);
            currentPvpMissionMenu = m_pvpMissionChoices.IpadVersion.GetComponent<FrontEndMenu>();
        }
        else
        {
            DestroyImmediate(m_mainMenuChoices.IpadVersion);
            currentMainMenu = m_mainMenuChoices.IphoneVersion.GetComponent<FrontEndMenu>();

            DestroyImmediate(m_soloMissionChoices.IpadVersion);
            currentSoloMissionMenu = m_soloMissionChoices.IphoneVersion.GetComponent<FrontEndMenu>();

            DestroyImmediate(m_pvpMissionChoices.IpadVersion);
            currentPvpMissionMenu = m_pvpMissionChoices.IphoneVersion.GetComponent<FrontEndMenu>();
        }
    }

    /// <summary>
    /// Null until Awake has run.
    /// </summary>
    public FrontEndMenu MainMenuObject
    {
        get
        {
            return currentMainMenu;
        }
    }

    public FrontEndMenu SoloMissionMenuObject
    {
        get
        {
            return currentSoloMissionMenu;
        }
    }

    public FrontEndMenu PvpMissionMenuObject
    {
        get
        {
            return currentPvpMissionMenu;
        }
    }
}
