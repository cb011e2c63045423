using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Input renderer.
/// Disables all images by default, then enables images and moves them into place to match touch
/// input positions.
/// </summary>
[RequireComponent(typeof(Canvas))]
public class InputRenderer : MonoBehaviour, ISingleton 
{
    /// <summary>
    /// Images to scale with touch input positions
    /// </summary>
    public Image[] images;
    /// <summary>
    /// Debug scale.
    /// </summary>
    [Range(0, 1080)]
    public float scale;

    private static InputRenderer m_Instance;
    private static bool m_IsEnabled;

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="InputRenderer"/> is enabled.
    /// </summary>
    /// <value><c>true</c> if is enabled; otherwise, <c>false</c>.</value>
    public static bool isEnabled
    {
        get { return m_IsEnabled; }
        set
        {
            m_IsEnabled = value;
            // Turning the renderer off hides every marker at once; turning it on again shows them
            // on the next LateUpdate.
            if (!m_IsEnabled && m_Instance != null)
            {
                m_Instance.Disable();
            }
        }
    }

    void Awake()
    {
        // A second instance destroys its own GameObject so that only the first one draws touch
        // markers.
        if (m_Instance != null && m_Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        // The surviving instance must be hosted and registered before isEnabled is set below,
        // because the setter acts on m_Instance.
        SingletonHost.Instance.Subsume(gameObject, true);
        // guaranteed singleton
        m_Instance = this;
        SingletonList.Add(m_Instance);

        // set initial value 

        isEnabled = (SaveData.Instance != null) && SaveData.Instance.InputRendererEnabled;
    }

    /// <summary>
    /// This clears the static instance so that a later renderer's Awake can take over as the
    /// singleton.
    /// </summary>
    public void Destroy()
    {
        SingletonList.Remove(m_Instance);
        m_Instance = null;
    }

    void LateUpdate()
    {
        if(isEnabled)
        {
            // A new list is allocated every frame while the renderer is enabled.
            List<Vector2> points = new List<Vector2>();
            if(Input.touchCount > 0)
            {
                for(int j = 0; j < Input.touchCount; ++j)
                {
                    Touch t = Input.GetTouch(j);
                    points.Add(t.position);
                }
            }

            for(int i = 0; i < images.Length; ++i)
            {
                Image img = images[i];

                // Image i follows touch i; images beyond the current touch count are hidden, and
                // touches beyond the image count are ignored.
                bool enabled = points.Count > i;
                img.gameObject.SetActive(enabled);
                if(enabled)
                {
                    Vector2 p = points[i];
                    Vector3 pos = new Vector3(p.x, p.y, 0);
                    // The scale is used as the pixel size of the marker, not as a transform scale.
                    Vector3 sca = new Vector3(scale, scale, scale);

                    img.rectTransform.position = pos;
                    img.rectTransform.sizeDelta = sca;
                }
            }
        }
    }

    void Disable()
    {
        for (int i = 0; i < images.Length; ++i)
        {
            Image img = images[i];
            img.gameObject.SetActive(false);
        }
    }
}
