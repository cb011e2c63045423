using UnityEngine;

public class BlobShadowProjector : MonoBehaviour
{    
    private Vector3 m_PrevPosition;
    
    //! Add the projector to the renderer. Must come here so we will be added after the BlobShadowMapRenderer is created. no need from unity to order it's awake.
    void Awake()
    {
        if (Application.isPlaying)
        {
            BlobShadowMapRenderer.RegisterCallbacks(new BlobShadowMapRenderer.DebrisCallback(Register), new BlobShadowMapRenderer.DebrisCallback(Unregister));
        }
    }
    
    void OnEnable()
    {
        if (!Application.isPlaying)
        {
            BlobShadowMapRenderer.RegisterCallbacks(new BlobShadowMapRenderer.DebrisCallback(Register), new BlobShadowMapRenderer.DebrisCallback(Unregister));
        }
    }
    
    void OnDestroy()
    {
        // Removal uses new delegates that compare equal by target and method, so the earlier
        // subscriptions are removed.
        BlobShadowMapRenderer.UnregisterCallbacks(new BlobShadowMapRenderer.DebrisCallback(Register), new BlobShadowMapRenderer.DebrisCallback(Unregister));
    }
    
    private void Register(BlobShadowMapRenderer blobShadowMapRenderer)
    {
        blobShadowMapRenderer.RegisterProjector(this);
    }
    
    private void Unregister(BlobShadowMapRenderer blobShadowMapRenderer)
    {
        blobShadowMapRenderer.UnregisterProjector(this);
    }
    

    /// <summary>
    /// Reports whether the position moved since the last call and records it, so each call consumes
    /// the change; rotation and scale are ignored.
    /// </summary>
    public Transform GetTransform(out bool hasChanged)
    {
        hasChanged = m_PrevPosition != transform.position;
        m_PrevPosition = transform.position;
        return transform;
    }
}
