/*
 * Renders a screen-sized mask of lens debris spots and hands it to a post-effect material.
 * Projectors are grouped by style into ProjectorMesh instances, and each instance keeps one quad
 * per projector in a shared mesh. A command buffer on the mask camera clears the mask and draws
 * every style's mesh after image effects. Update refreshes the meshes each frame and sets
 * _OnScreen on the material. Initialize has to run before projectors can register; projectors join
 * through static callbacks that fire when the system initializes or is torn down. The camera, mask
 * texture, instance and initialized flag are static and shared.
 */
using HfxCore;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Rendering;

[Serializable]
public class LensDebris : ISingleton
{
	public delegate void DebrisCallback(LensDebris lensDebris);

	/// <summary>
	/// One mesh and material per projector style. m_Dirty is set whenever the projector list
	/// changes, and the next UpdateMesh then rebuilds every buffer.
	/// </summary>
	private class ProjectorMesh
	{
		public List<LensDebrisProjector> m_Projectors;

		public Mesh mesh;

		public Material material;

		public float m_ScreenFalloffPercentage;

		private int[] m_Indices;

		private int[] m_Triangles;

		private Vector3[] m_Vertices;

		private Vector2[] m_Uvs;

		private Color[] m_VertexColors;

		private Shader m_Shader;

		private bool m_Dirty;

		private Texture2D m_CurveTex;

		/// <summary>
		/// The curve texture is built here, so the material already has _CurveTex before the
		/// command buffer draws this mesh.
		/// </summary>
		public ProjectorMesh(LensDebrisProjectorStyle style, float[] distanceCurve, float screenFalloffPercent)
		{
			m_Projectors = new List<LensDebrisProjector>(k_InitialProjectors);
			m_ScreenFalloffPercentage = screenFalloffPercent;
			m_Shader = Shader.Find("GalleLix/PostEffects/LensDebris/LensDebrisMask");
			material = new Material(m_Shader);
			material.hideFlags = HideFlags.HideAndDontSave;
			mesh = new Mesh();
			mesh.hideFlags = HideFlags.DontSave;
			GenerateTexture(style, distanceCurve);
		}

		/// <summary>
		/// After this runs m_Projectors is null, so the null checks in Add and Remove turn later
		/// calls into no-ops.
		/// </summary>
		public void Cleanup()
		{
			UnityHelper.SmartDestroy(ref mesh);
			UnityHelper.SmartDestroy(ref material);
			UnityHelper.SmartDestroy(ref m_CurveTex);
			m_Projectors.Clear();
			m_Projectors = null;
			m_Shader = null;
		}

		/// <summary>
		/// Adding a projector that is already in the list does nothing, so the buffers are not
		/// resized.
		/// </summary>
		public void Add(LensDebrisProjector projector)
		{
			if (m_Projectors != null && !m_Projectors.Contains(projector))
			{
				m_Projectors.Add(projector);
				m_Dirty = true;
			}
		}

		public void Remove(LensDebrisProjector projector)
		{
			if (m_Projectors != null && m_Projectors.Contains(projector))
			{
				m_Projectors.Remove(projector);
				m_Dirty = true;
			}
		}

		/// <summary>
		/// Builds one pixel per distance sample: red holds the cached distance value and green
		/// holds the style's intensity curve at the same time i/length. With 64 samples, pixel 32
		/// reads time 0.5 and the last pixel reads 63/64, never 1. The old texture is destroyed
		/// before it is replaced, and Apply discards the CPU-side copy.
		/// </summary>
		public void GenerateTexture(LensDebrisProjectorStyle style, float[] distanceCurve)
		{
			Color[] pixels = new Color[distanceCurve.Length];
			for (int i = 0; i < pixels.Length; i++)
			{
				float time = (float)i / (float)pixels.Length;
				pixels[i] = new Color
				{
					r = distanceCurve[i],
					g = style.intensityCurve.Evaluate(time)
				};
			}
			UnityHelper.SmartDestroy(ref m_CurveTex);
			m_CurveTex = new Texture2D(pixels.Length, 1, TextureFormat.ARGB32, false);
			m_CurveTex.wrapMode = TextureWrapMode.Clamp;
			m_CurveTex.SetPixels(pixels);
			m_CurveTex.Apply(false, true);
			if (material != null)
			{
				material.SetTexture("_CurveTex", m_CurveTex);
			}
		}

		/// <summary>
		/// Allocates four vertices per projector. The UVs run (0,0), (0,1), (1,1), (1,0) around
		/// each quad, and the indices are the identity because each quad owns its own four
		/// vertices. Vertex colors start at zero, so the first comparison below sees a change for
		/// any projector with a nonzero size.
		/// </summary>
		private void ResizeBuffers()
		{
			m_Vertices = new Vector3[m_Projectors.Count * 4];
			m_VertexColors = new Color[m_Vertices.Length];
			m_Indices = new int[m_Vertices.Length];
			m_Uvs = new Vector2[m_Vertices.Length];
			for (int i = 0; i < m_Uvs.Length; i += 4)
			{
				m_Uvs[i] = new Vector2(0f, 0f);
				m_Uvs[i + 1] = new Vector2(0f, 1f);
				m_Uvs[i + 2] = new Vector2(1f, 1f);
				m_Uvs[i + 3] = new Vector2(1f, 0f);
			}
			for (int j = 0; j < m_Indices.Length; j++)
			{
				m_Indices[j] = j;
			}
		}

		/// <summary>
		/// Each projector's localPosition is read as a pixel offset from the screen centre. For
		/// example, on a 1920x1080 camera a position of (100, -50, z) becomes screen point (1060,
		/// 490, z), and z is the depth passed to ScreenToWorldPoint. All four vertices of the quad
		/// get that world point. The red channel holds the size, which is 0 when inactive and
		/// otherwise localScale.x * scaleMultiplier. Only the first vertex is compared to detect a
		/// change.
		/// </summary>
		private bool UpdateVertsFromProjectors(bool force, out bool isOnScreen)
		{
			bool result = false;
			isOnScreen = false;
			Vector3 halfScreen = new Vector3((float)LensDebris.m_MaskCamera.pixelWidth * 0.5f, (float)LensDebris.m_MaskCamera.pixelHeight * 0.5f, 0f);
			for (int i = 0; i < m_Projectors.Count; i++)
			{
				bool changed = false;
				LensDebrisProjector projector = m_Projectors[i];
				bool active = projector.isActive && projector.gameObject.activeSelf;
				Transform transform = projector.transform;
				int firstVertex = i * 4;
				// A zero scale collapses the quad of an inactive projector without taking it out
				// of the buffers.
				float scale = (!active) ? 0f : 1f;
				scale *= projector.transform.localScale.x;
				float size = scale * projector.scaleMultiplier;
				changed |= (m_VertexColors[firstVertex].r != size);
				m_VertexColors[firstVertex].r = size;
				m_VertexColors[firstVertex + 1].r = size;
				m_VertexColors[firstVertex + 2].r = size;
				m_VertexColors[firstVertex + 3].r = size;
				Vector3 screenPos = transform.localPosition + halfScreen;
				Vector3 worldPos = LensDebris.m_MaskCamera.ScreenToWorldPoint(screenPos);
				changed |= (m_Vertices[firstVertex] != worldPos);
				m_Vertices[firstVertex] = worldPos;
				m_Vertices[firstVertex + 1] = worldPos;
				m_Vertices[firstVertex + 2] = worldPos;
				m_Vertices[firstVertex + 3] = worldPos;
				if (changed || force)
				{
					result = true;
				}
				// Only active projectors count toward the on-screen result.
				if (active)
				{
					isOnScreen |= this.IsOnScreen(screenPos, LensDebris.m_MaskCamera.pixelWidth, LensDebris.m_MaskCamera.pixelHeight);
				}
			}
			return result;
		}

		/// <summary>
		/// The screen is widened by the falloff fraction on every side. With 0.5 and a width of
		/// 1920, x is accepted from -960 to 2880.
		/// </summary>
		private bool IsOnScreen(Vector3 pos, float screenWidth, float screenHeight)
		{
			return pos.x >= -m_ScreenFalloffPercentage * screenWidth && pos.x <= screenWidth + m_ScreenFalloffPercentage * screenWidth && pos.y >= -m_ScreenFalloffPercentage * screenHeight && pos.y <= screenHeight + m_ScreenFalloffPercentage * screenHeight;
		}

		/// <summary>
		/// After a resize the mesh is cleared and fully reassigned, indices included. Otherwise
		/// vertices and colors are uploaded, and bounds recomputed, only when something moved or
		/// resized. The return value tells whether any active projector lies near the screen.
		/// </summary>
		public bool UpdateMesh()
		{
			bool isOnScreen = false;
			bool buffersResized = false;
			if (m_Dirty)
			{
				m_Dirty = false;
				buffersResized = true;
				ResizeBuffers();
			}
			bool vertsChanged = UpdateVertsFromProjectors(false, out isOnScreen);
			if (buffersResized)
			{
				mesh.Clear();
				mesh.vertices = m_Vertices;
				mesh.colors = m_VertexColors;
				mesh.uv = m_Uvs;
				mesh.SetIndices(m_Indices, MeshTopology.Quads, 0);
			}
			else if (vertsChanged)
			{
				mesh.MarkDynamic();
				mesh.vertices = m_Vertices;
				mesh.colors = m_VertexColors;
				mesh.RecalculateBounds();
			}
			return isOnScreen;
		}
	}

	private const int k_TextureSize = 16;

	/// <summary>
	/// The number of distance-curve samples, which is also the width of each style's curve texture.
	/// </summary>
	private const int k_LookupTextureWidth = 64;

	private const int k_InitialProjectors = 1;

	[SerializeField]
	private AnimationCurve m_DistanceCurve;

	[SerializeField]
	private Texture2D m_DebrisTexture;

	public DeviceQuality minimumQualitySetting = DeviceQuality.Low;

	private PostEffects m_PostEffects;

	private bool m_OnScreen;

	/// <summary>
	/// The gray value the mask is cleared to before the meshes are drawn.
	/// </summary>
	[SerializeField]
	private float m_SubtleStrength = 0.06f;

	/// <summary>
	/// This value is copied into each ProjectorMesh when it is created, so editing it later does
	/// not reach meshes that already exist.
	/// </summary>
	[Range(0f, 1f)]
	[SerializeField]
	private float m_ScreenFalloffPercentage = 0.5f;

	private Dictionary<LensDebrisProjectorStyle, ProjectorMesh> m_LensProjectors;

	private float[] m_DistanceCurveCache;

	private static Camera m_MaskCamera;

	private static RenderTexture m_DebrisMask;

	private Material m_Material;

	private CommandBuffer m_CommandBuffer;

	private static bool m_Initialized;

	private bool m_Dirty;

	public static DebrisCallback onInitialized;

	public static DebrisCallback onUninitialized;

	private static LensDebris m_Instance;

	/// <summary>
	/// m_Initialized is static, so constructing any instance clears the flag for the whole class.
	/// </summary>
	public LensDebris()
	{
		m_Initialized = false;
	}

	/// <summary>
	/// Runs only when device quality is at or below the minimum setting. The shader keyword is
	/// toggled even in edit mode, but everything else needs play mode. The mask and curve cache
	/// must exist before the command buffer records its draws, which target the mask. m_Initialized
	/// must be set before UpdateMaterial, which checks it. onInitialized fires last, so projectors
	/// register into a dictionary that is already built.
	/// </summary>
	public void Initialize(PostEffects postEffects, Material material)
	{
		if (DeviceLODManager.Quality <= minimumQualitySetting)
		{
			Shader.EnableKeyword("POSTEFFECTS_LENS_DEBRIS");
			if (!Application.isPlaying)
			{
				return;
			}
			m_Instance = this;
			SingletonList.Add(m_Instance);
			m_PostEffects = postEffects;
			m_LensProjectors = new Dictionary<LensDebrisProjectorStyle, ProjectorMesh>();
			m_MaskCamera = m_PostEffects.postEffectCamera;
			AllocateDebrisMask();
			CacheDistanceCurve();
			InitializeCommandBuffer();
			m_OnScreen = false;
			m_Dirty = true;
			m_Material = material;
			m_Initialized = true;
			UpdateMaterial();
			if (onInitialized != null)
			{
				onInitialized(this);
			}
		}
		else
		{
			Shader.DisableKeyword("POSTEFFECTS_LENS_DEBRIS");
		}
	}

	/// <summary>
	/// Only removes the instance from the singleton list; it frees no resources.
	/// </summary>
	public void Destroy()
	{
		SingletonList.Remove(m_Instance);
		m_Instance = null;
	}

	/// <summary>
	/// The command buffer is detached first, because that step also nulls the camera.
	/// onUninitialized fires after the dictionary has been nulled, so UnregisterProjector calls
	/// made from those callbacks return early.
	/// </summary>
	public void Uninitialize()
	{
		Destroy();
		if (m_Initialized)
		{
			UninitializeCommandBuffer();
			Dictionary<LensDebrisProjectorStyle, ProjectorMesh>.Enumerator enumerator = m_LensProjectors.GetEnumerator();
			while (enumerator.MoveNext())
			{
				KeyValuePair<LensDebrisProjectorStyle, ProjectorMesh> current = enumerator.Current;
				current.Value.Cleanup();
			}
			m_LensProjectors.Clear();
			m_LensProjectors = null;
			m_Material = null;
			m_PostEffects = null;
			DeallocateDebrisMask();
			m_Initialized = false;
			if (onUninitialized != null)
			{
				onUninitialized(this);
			}
		}
	}

	/// <summary>
	/// If the system is already initialized, only the newly passed init callback is invoked at
	/// once, so a late projector still registers. The rest of the chain does not fire again.
	/// </summary>
	public static void RegisterCallbacks(DebrisCallback onInitializedCallback, DebrisCallback onUninitializedCallback)
	{
		onInitialized = (DebrisCallback)Delegate.Combine(onInitialized, onInitializedCallback);
		onUninitialized = (DebrisCallback)Delegate.Combine(onUninitialized, onUninitializedCallback);
		if (m_Initialized)
		{
			onInitializedCallback(m_Instance);
		}
	}

	public static void UnregisterCallbacks(DebrisCallback onInitializedCallback, DebrisCallback onUninitializedCallback)
	{
		onInitialized = (DebrisCallback)Delegate.Remove(onInitialized, onInitializedCallback);
		onUninitialized = (DebrisCallback)Delegate.Remove(onUninitialized, onUninitializedCallback);
	}

	/// <summary>
	/// The style's mesh is created on first use. The command buffer is then re-recorded so that any
	/// new mesh is drawn. Calls made before Initialize are ignored because the dictionary is null.
	/// </summary>
	public void RegisterProjector(LensDebrisProjector projector)
	{
		if (m_LensProjectors != null)
		{
			if (!m_LensProjectors.ContainsKey(projector.style))
			{
				m_LensProjectors.Add(projector.style, new ProjectorMesh(projector.style, m_DistanceCurveCache, m_ScreenFalloffPercentage));
			}
			ProjectorMesh projectorMesh;
			if (m_LensProjectors.TryGetValue(projector.style, out projectorMesh))
			{
				projectorMesh.Add(projector);
			}
			UpdateCommandBuffer();
		}
	}

	/// <summary>
	/// Removing a projector leaves its style's mesh in the dictionary even when that mesh becomes
	/// empty.
	/// </summary>
	public void UnregisterProjector(LensDebrisProjector projector)
	{
		if (m_LensProjectors != null)
		{
			ProjectorMesh projectorMesh;
			if (m_LensProjectors.TryGetValue(projector.style, out projectorMesh))
			{
				projectorMesh.Remove(projector);
			}
			UpdateCommandBuffer();
		}
	}

	public void Update()
	{
		if (m_Initialized)
		{
			UpdateDebrisMask();
		}
	}

	private void UpdateMaterial()
	{
		if (m_Initialized)
		{
			m_Material.SetTexture("_DebrisMask", m_DebrisMask);
			m_Material.SetTexture("_DebrisTex", m_DebrisTexture);
			m_Material.SetFloat("_OnScreen", (!m_OnScreen) ? 0f : 1f);
		}
	}

	private void AllocateDebrisMask()
	{
		if (m_DebrisMask == null)
		{
			m_DebrisMask = new RenderTexture(Screen.width, Screen.height, 0, RenderTextureFormat.Default);
			m_DebrisMask.name = "Lens Debris Mask";
		}
	}

	private void DeallocateDebrisMask()
	{
		UnityHelper.SmartDestroy(ref m_DebrisMask);
	}

	/// <summary>
	/// Using |= instead of || means every mesh's UpdateMesh runs even after one of them reports on
	/// screen. The material is written only when the combined flag changes.
	/// </summary>
	private void UpdateDebrisMask()
	{
		bool anyOnScreen = false;
		Dictionary<LensDebrisProjectorStyle, ProjectorMesh>.Enumerator enumerator = m_LensProjectors.GetEnumerator();
		while (enumerator.MoveNext())
		{
			KeyValuePair<LensDebrisProjectorStyle, ProjectorMesh> current = enumerator.Current;
			anyOnScreen |= current.Value.UpdateMesh();
		}
		if (m_OnScreen != anyOnScreen)
		{
			m_OnScreen = anyOnScreen;
			m_Material.SetFloat("_OnScreen", (!m_OnScreen) ? 0f : 1f);
		}
	}

	/// <summary>
	/// Moves the command buffer to a new camera. Passing null falls back to the post-effect camera.
	/// </summary>
	public void SetMaskCamera(Camera newCamera = null)
	{
		if (m_Initialized)
		{
			UninitializeCommandBuffer();
			if (newCamera == null)
			{
				newCamera = m_PostEffects.postEffectCamera;
			}
			m_MaskCamera = newCamera;
			InitializeCommandBuffer();
		}
	}

	private void InitializeCommandBuffer()
	{
		m_CommandBuffer = new CommandBuffer();
		m_CommandBuffer.name = "LensDebris Mask command buffer";
		m_MaskCamera.AddCommandBuffer(CameraEvent.AfterImageEffects, m_CommandBuffer);
		UpdateCommandBuffer();
	}

	private void UninitializeCommandBuffer()
	{
		m_MaskCamera.RemoveCommandBuffer(CameraEvent.AfterImageEffects, m_CommandBuffer);
		m_MaskCamera = null;
		m_CommandBuffer.Clear();
		m_CommandBuffer = null;
	}

	/// <summary>
	/// Records a colour-only clear to the subtle strength value, then one draw per style with the
	/// identity matrix because the vertices are already in world space. Mesh contents change every
	/// frame without re-recording, since the buffer refers to the mesh objects.
	/// </summary>
	private void UpdateCommandBuffer()
	{
		if (m_CommandBuffer != null && m_LensProjectors != null)
		{
			m_CommandBuffer.Clear();
			m_CommandBuffer.SetRenderTarget(m_DebrisMask);
			m_CommandBuffer.ClearRenderTarget(false, true, new Color(m_SubtleStrength, m_SubtleStrength, m_SubtleStrength));
			Dictionary<LensDebrisProjectorStyle, ProjectorMesh>.Enumerator enumerator = m_LensProjectors.GetEnumerator();
			while (enumerator.MoveNext())
			{
				ProjectorMesh projectorMesh = enumerator.Current.Value;
				m_CommandBuffer.DrawMesh(projectorMesh.mesh, Matrix4x4.identity, projectorMesh.material);
			}
		}
	}

	/// <summary>
	/// Samples the curve at i/64, covering 0 to 63/64.
	/// </summary>
	private void CacheDistanceCurve()
	{
		m_DistanceCurveCache = new float[k_LookupTextureWidth];
		for (int i = 0; i < m_DistanceCurveCache.Length; i++)
		{
			float time = (float)i / (float)m_DistanceCurveCache.Length;
			m_DistanceCurveCache[i] = m_DistanceCurve.Evaluate(time);
		}
	}

	/// <summary>
	/// Calls to this method are compiled out unless HFX_DEBRIS_LOG is defined.
	/// </summary>
	[Conditional("HFX_DEBRIS_LOG")]
	public static void Log(LogType logType, string message)
	{
		message = "[LensDebris] " + message;
		switch (logType)
		{
		case LogType.Error:
		case LogType.Log:
		case LogType.Warning:
			break;
		}
	}
}
