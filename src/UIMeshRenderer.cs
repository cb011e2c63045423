/*
 * Shows an arbitrary Mesh with a Material through the CanvasRenderer on the same object. It pushes
 * them when enabled and clears them when disabled; call SetMesh again after changing either.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(CanvasRenderer))]
public class UIMeshRenderer : MonoBehaviour
{
    public Mesh mesh;
    public Material material;

    private CanvasRenderer canvasRenderer;

    public void Awake()
    {
        canvasRenderer = GetComponent<CanvasRenderer>();
    }

    public void OnEnable()
    {
        SetMesh();
    }

    public void OnDisable()
    {
        canvasRenderer.Clear();
    }

    public void OnDrawGizmos()
    {
        if (mesh == null)
        {
            return;
        }

        Bounds b= mesh.bounds;
        Gizmos.DrawCube(b.center, mesh.bounds.size);
    }

    public void SetMesh()
    {
        // The renderer is cleared first, so a missing mesh or material leaves nothing drawn
        // instead of the previous content.
        canvasRenderer.Clear();

        if (mesh == null)
        {
            return;
        }

        if (material == null)
        {
            return;
        }

        Canvas.GetDefaultCanvasMaterial();

        canvasRenderer.SetMaterial(material, null);
        canvasRenderer.SetMesh(mesh);
    }
}
