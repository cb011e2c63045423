/*
 * Marks a vantage point whose child meshes stay hidden until the mission intro finishes. On
 * FlowEvent.OnMissionIntroComplete it hides the environment renderers under objects tagged with
 * this point's name plus "_Hide", then shows its own meshes. It then stops listening and raises
 * FlowEvent.OnVantagePointDisplayed.
 */
using UnityEngine;

public class VantagePoint : MonoBehaviour
{
    /// <summary>
    /// Member names are used to build tag strings, so renaming one changes the tag searched for.
    /// The field is saved as its number, so inserting members shifts saved selections.
    /// </summary>
    public enum EVantagePoints
    {
        VantagePoint_A,
        VantagePoint_B,
        VantagePoint_C,
        VantagePoint_D,
        VantagePoint_E,
        VantagePoint_F,
        VantagePoint_G,
        VantagePoint_H,
        VantagePoint_I,
        VantagePoint_J,
        VantagePoint_K,
        VantagePoint_L,
        VantagePoint_M,
        VantagePoint_N,
        VantagePoint_O,
        VantagePoint_P,
        VantagePoint_Q,
        VantagePoint_R,
        VantagePoint_S,
        VantagePoint_T,
        VantagePoint_U,
        VantagePoint_V,
        VantagePoint_W,
        VantagePoint_X,
        VantagePoint_Y,
        VantagePoint_Z,
        VantagePoint_Helicopter_A
    };

    public EVantagePoints vantagePoint;

    private MeshRenderer[] m_VantagePointMeshes;

    void Awake()
    {
        Init();
        ToggleVantagePointMeshes(false);
    }

    void OnDestroy()
    {
        Uninit();
    }

    private void Init()
    {
        FlowManager.Register(OnFlowEvent, 0);
        // Collected once here; inactive children are skipped by default, and children added later
        // are never toggled.
        m_VantagePointMeshes = GetComponentsInChildren<MeshRenderer>();
    }

    private void Uninit()
    {
        FlowManager.Unregister(OnFlowEvent);
        m_VantagePointMeshes = null;
    }

    private void OnFlowEvent(FlowEvent onEvent)
    {
        if (onEvent == FlowEvent.OnMissionIntroComplete)
        {
            DisableTaggedEnvironmentMeshes();
            // This must run before Uninit, which drops the array; after that,
            // ToggleVantagePointMeshes does nothing.
            ToggleVantagePointMeshes(true);
            Uninit();

            FlowManager.TriggerEvent(FlowEvent.OnVantagePointDisplayed);
        }
    }

    private void ToggleVantagePointMeshes(bool isEnabled)
    {
        if (m_VantagePointMeshes != null)
        {
            for (int index = 0; index < m_VantagePointMeshes.Length; ++index)
            {
                m_VantagePointMeshes[index].enabled = isEnabled;
            }
        }
    }

    private void DisableTaggedEnvironmentMeshes()
    {
        // Example: VantagePoint_C searches for objects tagged "VantagePoint_C_Hide".
        string meshTaglabel = string.Format("{0}_Hide", vantagePoint.ToString());
        GameObject[] currentEnvironmentMeshTag = null;

        try
        {
            currentEnvironmentMeshTag = GameObject.FindGameObjectsWithTag(meshTaglabel);
        }
        catch (UnityException)
        {
            // If UnityException IS thrown, that means GameObject.FindGameObjectsWithTag(meshTaglabel) could not find the list of game objects.
            // If not found, simply exit.
            return;
        }

        // This loop is reached only when the lookup succeeded; every MeshRenderer on and under
        // each tagged object is turned off.
        for (int x = 0; x < currentEnvironmentMeshTag.Length; ++x)
        {
            GameObject envMesh = currentEnvironmentMeshTag[x];
            MeshRenderer[] envMeshRenderers = envMesh.GetComponentsInChildren<MeshRenderer>();

            foreach (MeshRenderer envMeshRenderer in envMeshRenderers)
            {
                envMeshRenderer.enabled = false;
            }
        }

        // The component disables itself only on this path; the catch path returns earlier and
        // leaves it enabled.
        enabled = false;
    }
}
