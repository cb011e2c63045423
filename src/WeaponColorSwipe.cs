using UnityEngine;
using HfxCore;

[RequireComponent (typeof(Camera))]
[ExecuteInEditMode]
public class WeaponColorSwipe : MonoBehaviour
{
	// Public members.
	[Tooltip("Required Quality Level for effect to be applied.")]
	public DeviceQuality minimumQualityLevel = DeviceQuality.Low;
	
	// Color swipe.
	public bool doColorSwipe = false;
	public Color m_SwipeColor = Color.white;
	public Texture m_SwipeTex;
	public float m_SwipeClip;
	public float m_SwipeWidth = 0.05f;
	public float m_SwipeRotation = 0.0f;

	// The shader used for rendering the effect.
	private Shader m_ColorSwipeShader;
	
	// The material instance used for applying the effect.
	private Material m_ColorSwipeMaterial;
	
	// Track whether the effect has been updated because of a change in properties.
	private bool m_Dirty = false;

	// Called when this component is begin to be used.
	void Awake()
	{
		// Shader is looked up once by name; if it is not found, the later new Material receives
		// null.
		m_ColorSwipeShader = Shader.Find("GalleLix/PostEffects/ColorSwipe");
		GenerateMaterial();
	}

	// Activate a new instance.
	void OnEnable() 
	{
		m_Dirty = true;
	}

	// Dispose of resources created.
	void OnDestroy()
	{
		m_ColorSwipeShader = null;
		CleanupMaterial();
	}
	
	// Validate and track property change.
	void OnValidate()
	{
		m_Dirty = true;
	}

	// Generate material.
	void GenerateMaterial()
	{
		// The material is flagged HideAndDontSave, so it is neither saved with the scene nor
		// unloaded with it and has to be destroyed by CleanupMaterial.
		m_ColorSwipeMaterial = new Material(m_ColorSwipeShader);
		m_ColorSwipeMaterial.name = "Color Swipe Material";
		m_ColorSwipeMaterial.hideFlags = HideFlags.HideAndDontSave;
		m_ColorSwipeMaterial.SetColor("_Color", m_SwipeColor);
		m_ColorSwipeMaterial.SetFloat("_Clip", m_SwipeClip);
		m_ColorSwipeMaterial.SetFloat("_Width", m_SwipeWidth);
		m_ColorSwipeMaterial.SetFloat("_Rotation", m_SwipeRotation);
		m_ColorSwipeMaterial.SetTexture("_MainTex", m_SwipeTex);
	}

	// Update material properties.
	public void SetProperties()
	{	
		// Safe to call before Awake; does nothing until the material exists.
		if ( m_ColorSwipeMaterial != null )
		{
			m_ColorSwipeMaterial.SetColor("_Color", m_SwipeColor);
			m_ColorSwipeMaterial.SetFloat("_Clip", m_SwipeClip);
			m_ColorSwipeMaterial.SetFloat("_Width", m_SwipeWidth);
			m_ColorSwipeMaterial.SetTexture("_MainTex", m_SwipeTex);
			m_ColorSwipeMaterial.SetFloat("_Rotation", m_SwipeRotation);
		}
	}
	
	// Remove any used up resources.
	void CleanupMaterial()
	{
		UnityHelper.SmartDestroy( ref m_ColorSwipeMaterial );
	}

	// Called by camera to apply image effect.
	void OnRenderImage (RenderTexture src, RenderTexture dest)
	{
		// Runs only when enabled and the device quality is at or below the threshold;
		// DeviceLODManager.Quality is compared as an ordered enum, so with the default Low only
		// the lowest levels pass.
		if ( doColorSwipe && DeviceLODManager.Quality <= minimumQualityLevel )
		{
			// m_Dirty is set by OnEnable and OnValidate, so an inspector edit or re-enable
			// rebuilds the material on the next rendered frame.
			if ( m_Dirty )
			{
				m_Dirty = false;
			
				// Get ride of old material.
				CleanupMaterial();
				
				// Make the new one.
				GenerateMaterial();
			}

			// Update material. (Should do this less often).
			m_ColorSwipeMaterial.SetColor("_Color", m_SwipeColor);
			m_ColorSwipeMaterial.SetFloat("_Clip", m_SwipeClip);
			m_ColorSwipeMaterial.SetFloat("_Width", m_SwipeWidth);
			m_ColorSwipeMaterial.SetFloat("_Rotation", m_SwipeRotation);

			// Apply material.
			Graphics.Blit(src, dest, m_ColorSwipeMaterial);
	    }
		else
		{
			Graphics.Blit(src, dest);
		}
	}
}
