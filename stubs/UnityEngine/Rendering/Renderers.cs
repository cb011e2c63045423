// Stand-in for the Unity engine's renderers and scene lights (Renderer, MeshRenderer, SkinnedMeshRenderer, LineRenderer, TrailRenderer, SpriteRenderer, ParticleSystemRenderer, Projector, Light, ReflectionProbe): they keep their materials and settings and draw nothing; bounds are computed from the mesh and the transform.
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>Base of everything that draws: materials, shadow settings, a property block and an enabled flag.</summary>
    public class Renderer : Component
    {
        private Material[] m_SharedMaterials = new Material[0];
        private Material[] m_InstanceMaterials;
        private MaterialPropertyBlock m_PropertyBlock;

        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;

        public Material sharedMaterial
        {
            get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null; }
            set { sharedMaterials = new Material[] { value }; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_SharedMaterials.Clone(); }
            set
            {
                m_SharedMaterials = value == null ? new Material[0] : (Material[])value.Clone();
                m_InstanceMaterials = null;
            }
        }

        /// <summary>This renderer's own copy of its first material, made on first access.</summary>
        public Material material
        {
            get
            {
                Material[] all = materials;
                return all.Length > 0 ? all[0] : null;
            }
            set
            {
                sharedMaterial = value;
                m_InstanceMaterials = (Material[])m_SharedMaterials.Clone();
            }
        }

        /// <summary>This renderer's own copies of its materials, made on first access.</summary>
        public Material[] materials
        {
            get
            {
                if (m_InstanceMaterials == null)
                {
                    m_InstanceMaterials = new Material[m_SharedMaterials.Length];
                    for (int i = 0; i < m_SharedMaterials.Length; i++)
                    {
                        if (m_SharedMaterials[i] != null)
                        {
                            m_InstanceMaterials[i] = new Material(m_SharedMaterials[i]);
                            m_InstanceMaterials[i].name = m_SharedMaterials[i].name + " (Instance)";
                        }
                    }
                    m_SharedMaterials = (Material[])m_InstanceMaterials.Clone();
                }
                return (Material[])m_InstanceMaterials.Clone();
            }
            set
            {
                sharedMaterials = value;
                m_InstanceMaterials = (Material[])m_SharedMaterials.Clone();
            }
        }

        /// <summary>The world-space box around the drawn mesh (a point at the transform when there is none).</summary>
        public Bounds bounds
        {
            get
            {
                Mesh mesh = BoundsMesh();
                if (mesh == null)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                Bounds local = mesh.bounds;
                Matrix4x4 toWorld = transform.localToWorldMatrix;
                Vector3 min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
                Vector3 max = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
                for (int corner = 0; corner < 8; corner++)
                {
                    Vector3 offset = new Vector3((corner & 1) == 0 ? -1f : 1f, (corner & 2) == 0 ? -1f : 1f, (corner & 4) == 0 ? -1f : 1f);
                    Vector3 p = toWorld.MultiplyPoint3x4(local.center + Vector3.Scale(local.extents, offset));
                    min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                    max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            m_PropertyBlock = properties;
        }

        /// <summary>The mesh whose bounds this renderer reports: the MeshFilter's beside it.</summary>
        internal virtual Mesh BoundsMesh()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            return filter != null ? filter.sharedMesh : null;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    /// <summary>A renderer of a skinned mesh with its bones; nothing is skinned, so a baked mesh is the bind pose.</summary>
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }

        /// <summary>Copies the mesh as it stands (no skinning happens here) into the given mesh.</summary>
        public void BakeMesh(Mesh mesh)
        {
            if (sharedMesh != null)
            {
                mesh.CopyFrom(sharedMesh);
            }
            else
            {
                mesh.Clear();
            }
        }

        internal override Mesh BoundsMesh()
        {
            return sharedMesh;
        }
    }

    /// <summary>A line through points; keeps its points, widths and colours.</summary>
    public class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = new Vector3[2];
        private float m_StartWidth = 1f;
        private float m_EndWidth = 1f;
        private Color m_StartColor = Color.white;
        private Color m_EndColor = Color.white;

        public void SetPosition(int index, Vector3 position)
        {
            m_Positions[index] = position;
        }

        public void SetWidth(float start, float end)
        {
            m_StartWidth = start;
            m_EndWidth = end;
        }

        public void SetColors(Color start, Color end)
        {
            m_StartColor = start;
            m_EndColor = end;
        }
    }

    public class TrailRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
    }

    /// <summary>Projects a material onto the scene; keeps the material and the layers it skips.</summary>
    public sealed class Projector : Behaviour
    {
        public Material material { get; set; }
        public int ignoreLayers { get; set; }
    }

    public sealed class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public sealed class ReflectionProbe : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }
}
