/*
 * Shows a lock-on flare where each registered laser's ray crosses a screen-sized quad collider in
 * front of quadCamera. Lasers register and unregister themselves, and the laser list is
 * index-paired with the flares found under flaresRoot: laser i positions flare i and sets its
 * style. Each Update first refits the quad to the camera's field of view, then raycasts every
 * laser against it to fill Laser.screenIntersection, then moves and toggles the flares from those
 * results.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;
using HfxGraphics.Effects.Flares;
using HfxCore;

/// <summary>
/// This class displays the 'lock on sniper' flare on the screen
/// </summary>
[RequireComponent(typeof(Camera))]
public class LaserFlare : MonoBehaviour
{
    private const int k_InitialFlarePoolSize = 4;
    
    
    /// <summary>
    /// Mesh collider to clip out bounds of the screen
    /// </summary>
    public MeshCollider hitQuad;
    /// <summary>
    /// The quad camera.
    /// </summary>
    public Camera quadCamera;
    /// <summary>
    /// The flares root.
    /// </summary>
    public GameObject flaresRoot;

    /// <summary>
    /// Order matters: position i pairs with flare i, and UnRegisterLaser restyles flares to keep
    /// that pairing after a removal.
    /// </summary>
    private List<Laser> m_Lasers;
    private List<Flare> m_Flares;
    private float m_Fov;

    private Transform m_HitQuadTransform;

    void Awake()
    {
        // Allocated in Awake, so RegisterLaser can add lasers even before Start has filled
        // m_Flares.
        m_Lasers = new List<Laser>(k_InitialFlarePoolSize);
        m_Flares = new List<Flare>(k_InitialFlarePoolSize);
    }

    void OnDestroy()
    {
        m_Lasers.Clear();
    }

    private void Start()
    {
        if(flaresRoot != null)
        {
            flaresRoot.GetComponentsInChildren<Flare>(m_Flares);
        }

        if (hitQuad != null && quadCamera != null)
        {
            m_HitQuadTransform = hitQuad.transform;
            m_HitQuadTransform.localPosition = new Vector3(0, 0, quadCamera.nearClipPlane);
        }
    }

    private void ResizeColliderQuad()
    {
        float fieldOfView = quadCamera.fieldOfView;
        // m_Fov starts at 0, so the first Update sizes the quad; later frames resize only when the
        // field of view changes.
        if (m_Fov != fieldOfView)
        {
            m_Fov = fieldOfView;
            if (quadCamera != null && m_HitQuadTransform != null)
            {
                float distance = Vector3.Distance(quadCamera.transform.position, m_HitQuadTransform.position);
                // Frustum size at the quad's distance: height is 2 times distance times
                // tan(fov/2), so fov 60 at distance 0.3 gives about 0.35, and aspect 16/9 makes
                // the width about 0.62.
                float height = 2.0f * distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                float width = height * quadCamera.aspect;
                m_HitQuadTransform.localScale = new Vector3(width, height, 1f);
            }
        }
    }

    private void Update()
    {
        ResizeColliderQuad();

        CalculateLaserIntersects();

        int flareCount = m_Flares.Count;
        int laserCount = m_Lasers.Count;

        Transform cameraTransform = quadCamera.transform;
        Vector3 cameraForward = cameraTransform.forward;
        Vector3 cameraPosition = cameraTransform.position;

        for (int i = 0; i < flareCount; ++i)
        {
            Flare f = m_Flares[i];
            if (f != null)
            {
                bool active = false;

                Laser l;
                // Flares past the laser count stay inactive, and lasers past the flare count get
                // no flare.
                if (laserCount > i)
                {
                    l = m_Lasers[i];
                    if (l != null && l.screenIntersection.HasValue)
                    {
                        Vector3 intersection = l.screenIntersection.Value;
                        // Nudged 0.01 along the camera's forward so the flare sits just beyond the
                        // quad surface.
                        f.cachedTransform.position = intersection + cameraForward * 0.01f;
                        active = true;
                    }
                }

                if (!active)
                {
                    f.cachedTransform.position = cameraPosition - cameraForward;
                }

                if (f.cachedGameObject.activeSelf != active)
                {
                    f.cachedGameObject.SetActive(active);
                }
            }
        }
    }

	/// <summary>
	/// Calculates the laser intersects.
	/// </summary>
    private void CalculateLaserIntersects()
    {
        RaycastHit hit;
        int count = m_Lasers.Count;
        for (int i = 0; i < count; ++i)
        {
            Laser l = m_Lasers[i];
            if (l != null)
            {
                // Cleared every frame so a laser that no longer crosses the quad loses its
                // previous hit point.
                l.screenIntersection = null;
                hit = new RaycastHit();
                // Only hits within twice the laser's length count.
                if (hitQuad.Raycast(l.ray, out hit, l.laserLength * 2f))
                {
                    l.screenIntersection = hit.point;
                }
            }
        }
    }

	/// <summary>
	/// Registers the laser.
	/// </summary>
	/// <param name="laser">Laser.</param>
    public void RegisterLaser(Laser laser)
    {
        // Duplicates are ignored, and a laser whose config has no flare style is not added, so it
        // gets no flare.
        if (laser != null && !m_Lasers.Contains(laser))
        {
            FlareStyle style = laser.laserConfig.flareStyle;
            if (style != null)
            {
                m_Lasers.Add(laser);

                // The new laser's index picks its flare; with more lasers than flares it is still
                // added but no flare is styled.
                int index = m_Lasers.Count - 1;
                if (m_Flares.Count > index)
                {
                    Flare f = m_Flares[index];
                    if (f != null)
                    {
                        f.ChangeStyle(style);
                    }
                }
            }
        }
    }

	/// <summary>
	/// Uns the register laser.
	/// </summary>
	/// <param name="laser">Laser.</param>
    public void UnRegisterLaser(Laser laser)
    {
        if (laser != null)
        {
            bool found = false;
            int index = -1;
            int count = m_Lasers.Count;

            for (int i = 0; i < count; ++i)
            {
                Laser l = m_Lasers[i];
                // Example: with lasers [A, B, C] and B found at 1, at i = 2 flare 1 takes C's
                // style, then RemoveAt(1) leaves [A, C] with flares 0 and 1 still matching.
                if (found && i - 1 < m_Flares.Count)
                {
                    // full remap of flares, index - 1, because we remove 1 index later
                    m_Flares[i - 1].ChangeStyle(l.laserConfig.flareStyle);
                }

                if (l == laser)
                {
                    // indicate that we should remove the laser
                    index = i;
                    found = true;
                }
            }

            if (found)
            {
                // remove at the index
                m_Lasers.RemoveAt(index);
            }
        }
    }

	/// <summary>
	/// Log the specified logType and message.
	/// </summary>
	/// <param name="logType">Log type.</param>
	/// <param name="message">Message.</param>
    [Conditional("DEBUG_LOGS")]
    public static void Log(LogType logType, string message)
    {
        // Calls to Log, including building their arguments, are compiled out unless the DEBUG_LOGS
        // symbol is defined.
        message = "[LaserFlare] " + message;
        switch (logType)
        {
            case LogType.Log:
                break;
            case LogType.Warning:
                break;
            case LogType.Error:
                break;
        }
    }
}
