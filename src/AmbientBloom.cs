/*
 * Feeds the bloom part of the shared post-effects material. When device quality allows, Initialize
 * enables POSTEFFECTS_BLOOM, takes the cubemap from a scene AmbientBloomController or builds a
 * black fallback, and binds it as _BloomTex. Update, driven from PostEffects before culling,
 * rebinds the texture when m_Dirty is set. It then pushes the camera position and inverse
 * view-projection matrix, using cameraOverride ahead of CameraManager's main camera.
 */
using UnityEngine;

[System.Serializable]
public class AmbientBloom 
{
	private bool m_Initialized = false;
	private Material m_Material = null;
	private Cubemap m_Cubemap = null;
	private bool m_Dirty = false;

	public DeviceQuality minimumQualitySetting = DeviceQuality.Low;

	[HideInInspector]
	public Camera cameraOverride = null;

	private AmbientBloomController m_AmbientBloomController = null;

	public void Initialize(PostEffects postEffects, Material material)
	{
		// The effect runs only when the current quality is at or below minimumQualitySetting.
		// Otherwise the keyword is turned off and m_Initialized stays false, so Update does
		// nothing.
		if (DeviceLODManager.Quality <= minimumQualitySetting)
		{
			m_Material = material;
			m_AmbientBloomController = Object.FindObjectOfType<AmbientBloomController>() as AmbientBloomController;

			Shader.EnableKeyword("POSTEFFECTS_BLOOM");

			m_Initialized = true;

			UpdateCubemap();
			UpdateMaterial();
			m_Dirty = false;
		}
		else
		{
			Shader.DisableKeyword("POSTEFFECTS_BLOOM");
		}
	}

	public void Uninitialize()
	{
		CleanupCubemap();
		m_Material = null;
	}

	public void Update()
	{
		if (m_Initialized)
		{
			if (m_Dirty)
			{
				m_Dirty = false;
				UpdateMaterial();
			}

			if (m_Material != null)
			{
				Camera camera = null;

				if (cameraOverride != null)
					camera = cameraOverride;
				else if (CameraManager.Instance != null && CameraManager.Instance.main != null)
					camera = CameraManager.Instance.main;

				if (camera != null)
				{
					m_Material.SetVector("_WldCameraPos", camera.transform.position);
					m_Material.SetMatrix("_TransformMatrix", (camera.projectionMatrix * camera.worldToCameraMatrix).inverse);
				}
			}
		}
	}

	private void UpdateCubemap()
	{
		if (m_Material != null && m_AmbientBloomController != null && m_AmbientBloomController.cubemap != null)
		{
			m_Cubemap = m_AmbientBloomController.cubemap;
		}
		else
		{
			// This path is taken when there is no material, no controller, or no controller
			// cubemap. Each face gets 16 x 16 = 256 black pixels, so _BloomTex still receives a
			// texture.
			m_Cubemap = new Cubemap(16, TextureFormat.RGBA32, false);

			Color[] colors = new Color[16 * 16];
			for (int i = 0; i < colors.Length; i++)
				colors[i] = Color.black;
			
			m_Cubemap.SetPixels(colors, CubemapFace.NegativeX);
			m_Cubemap.SetPixels(colors, CubemapFace.PositiveX);
			m_Cubemap.SetPixels(colors, CubemapFace.NegativeY);
			m_Cubemap.SetPixels(colors, CubemapFace.PositiveY);
			m_Cubemap.SetPixels(colors, CubemapFace.NegativeZ);
			m_Cubemap.SetPixels(colors, CubemapFace.PositiveZ);
			m_Cubemap.Apply();
		}
	}

	private void CleanupCubemap()
	{
		m_Cubemap = null;
	}

	private void UpdateMaterial()
	{
		if (m_Material != null)
			m_Material.SetTexture("_BloomTex", m_Cubemap);
	}
}
