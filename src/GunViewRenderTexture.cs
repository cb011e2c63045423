/*
 * While enabled, shows the front-end gun view camera's output in a RawImage through a temporary
 * RenderTexture. It spawns the current mission gun and overrides the camera's field of view and,
 * when given, the background sprite. OnDisable releases the texture and restores the field of
 * view, the background and the camera's earlier active state. Setup runs only when both the camera
 * and the RawImage are set.
 */
using UnityEngine;
using UnityEngine.UI;

public class GunViewRenderTexture : MonoBehaviour
{
    public Camera gunViewCamera;
    public RawImage renderTexture;
    public Sprite background;
    public float viewFOV;
    public SpriteRenderer bgrenderer;
    public float downSizeRatio = 1f;

    private float prevFOV;
    private RenderTexture tempBuffer;

    private bool wasCameraEnabled;

    void OnEnable()
    {
        if (gunViewCamera != null && renderTexture != null)
        {
            FrontEndGunView.Instance.Show(null);

            // Records whether the camera was active so OnDisable can put it back.
            wasCameraEnabled = gunViewCamera.gameObject.activeInHierarchy;
            gunViewCamera.gameObject.SetActive(true);

            FrontEndGunView.Instance.SpawnGun(WeaponManager.Instance.CurrentMissionGun.name, false);

            var texSize = renderTexture.GetComponent<RectTransform>().rect.size;
            // The texture size is the RawImage rect divided by downSizeRatio, with a 16-bit depth
            // buffer; an 800x600 rect with ratio 2 gives 400x300.
            tempBuffer = RenderTexture.GetTemporary((int)(texSize.x / downSizeRatio), (int)(texSize.y / downSizeRatio), 16);

            gunViewCamera.targetTexture = tempBuffer;
            renderTexture.texture = tempBuffer;

            // The previous field of view is saved so OnDisable can restore it.
            prevFOV = gunViewCamera.fieldOfView;
            gunViewCamera.fieldOfView = viewFOV;

            if (background != null && bgrenderer != null) {
                bgrenderer.enabled = true;
                bgrenderer.sprite = background;
            }
        }
    }

    void OnDisable()
    {
        // Detaches the camera before the texture is released, so the camera stops drawing into it.
        if (tempBuffer != null)
        {
            gunViewCamera.targetTexture = null;
            RenderTexture.ReleaseTemporary(tempBuffer);
        }

        gunViewCamera.fieldOfView = prevFOV;
        if (bgrenderer != null)
            bgrenderer.enabled = false;

        FrontEndGunView.Instance.Hide();
        // Puts the camera back to the active state it had before OnEnable.
        gunViewCamera.gameObject.SetActive(wasCameraEnabled);
    }
}
