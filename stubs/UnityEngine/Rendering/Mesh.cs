// Stand-in for the Unity engine's Mesh, MeshFilter, MeshTopology, BoneWeight and CombineInstance: a mesh really keeps its vertex data and sub-mesh indices, computes its bounds and combines meshes; nothing is uploaded or drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum MeshTopology
    {
        Triangles = 0,
        Quads = 2
    }

    /// <summary>Up to four bones and weights skinning one vertex.</summary>
    public struct BoneWeight
    {
        public int boneIndex0;
        public int boneIndex1;
        public int boneIndex2;
        public int boneIndex3;
        public float weight0;
        public float weight1;
        public float weight2;
        public float weight3;
    }

    /// <summary>One mesh, with the matrix that places it, for Mesh.CombineMeshes.</summary>
    public struct CombineInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    /// <summary>Vertex data and sub-meshes; the getters hand out copies, as Unity's do.</summary>
    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector3[] m_Normals = new Vector3[0];
        private Vector4[] m_Tangents = new Vector4[0];
        private Vector2[] m_Uv = new Vector2[0];
        private Vector2[] m_Uv2 = new Vector2[0];
        private Color[] m_Colors = new Color[0];
        private BoneWeight[] m_BoneWeights = new BoneWeight[0];
        private Matrix4x4[] m_Bindposes = new Matrix4x4[0];
        private readonly List<int[]> m_SubMeshIndices = new List<int[]>();
        private readonly List<MeshTopology> m_SubMeshTopologies = new List<MeshTopology>();

        public Vector3[] vertices { get { return Copy(m_Vertices); } set { m_Vertices = Copy(value); } }
        public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
        public Vector4[] tangents { get { return Copy(m_Tangents); } set { m_Tangents = Copy(value); } }
        public Vector2[] uv { get { return Copy(m_Uv); } set { m_Uv = Copy(value); } }
        public Vector2[] uv2 { get { return Copy(m_Uv2); } set { m_Uv2 = Copy(value); } }
        public Color[] colors { get { return Copy(m_Colors); } set { m_Colors = Copy(value); } }
        public BoneWeight[] boneWeights { get { return Copy(m_BoneWeights); } set { m_BoneWeights = Copy(value); } }
        public Matrix4x4[] bindposes { get { return Copy(m_Bindposes); } set { m_Bindposes = Copy(value); } }

        public Color32[] colors32
        {
            get { return Array.ConvertAll(m_Colors, c => (Color32)c); }
            set { m_Colors = value == null ? new Color[0] : Array.ConvertAll(value, c => (Color)c); }
        }

        public int vertexCount { get { return m_Vertices.Length; } }
        public int subMeshCount { get { return m_SubMeshIndices.Count; } }
        public Bounds bounds { get; set; }

        /// <summary>The triangles of all sub-meshes; setting them makes one sub-mesh and recalculates the bounds.</summary>
        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                for (int i = 0; i < m_SubMeshIndices.Count; i++)
                {
                    all.AddRange(GetTriangles(i));
                }
                return all.ToArray();
            }
            set
            {
                m_SubMeshIndices.Clear();
                m_SubMeshTopologies.Clear();
                SetIndices(value, MeshTopology.Triangles, 0);
            }
        }

        /// <summary>Removes all vertex data and sub-meshes.</summary>
        public void Clear(bool keepVertexLayout = true)
        {
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_Tangents = new Vector4[0];
            m_Uv = new Vector2[0];
            m_Uv2 = new Vector2[0];
            m_Colors = new Color[0];
            m_BoneWeights = new BoneWeight[0];
            m_Bindposes = new Matrix4x4[0];
            m_SubMeshIndices.Clear();
            m_SubMeshTopologies.Clear();
            bounds = new Bounds();
        }

        /// <summary>A hint for frequent updates; changes nothing here.</summary>
        public void MarkDynamic()
        {
        }

        /// <summary>The axis-aligned box around all vertices.</summary>
        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            Vector3 min = m_Vertices[0];
            Vector3 max = m_Vertices[0];
            for (int i = 1; i < m_Vertices.Length; i++)
            {
                Vector3 v = m_Vertices[i];
                min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
                max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        /// <summary>Each vertex's normal: the normalized sum of the normals of the triangles that use it.</summary>
        public void RecalculateNormals()
        {
            Vector3[] sums = new Vector3[m_Vertices.Length];
            int[] all = triangles;
            for (int i = 0; i + 2 < all.Length; i += 3)
            {
                Vector3 face = Vector3.Cross(m_Vertices[all[i + 1]] - m_Vertices[all[i]], m_Vertices[all[i + 2]] - m_Vertices[all[i]]);
                sums[all[i]] += face;
                sums[all[i + 1]] += face;
                sums[all[i + 2]] += face;
            }
            for (int i = 0; i < sums.Length; i++)
            {
                sums[i] = sums[i].normalized;
            }
            m_Normals = sums;
        }

        public void SetVertices(List<Vector3> inVertices)
        {
            m_Vertices = inVertices.ToArray();
        }

        public void SetUVs(int channel, List<Vector2> uvs)
        {
            // Only channels 0 and 1 are stored, and any other channel is dropped without an error,
            // whereas Unity accepts channels 0 to 7.
            if (channel == 0)
            {
                m_Uv = uvs.ToArray();
            }
            else if (channel == 1)
            {
                m_Uv2 = uvs.ToArray();
            }
        }

        public void SetTriangles(List<int> inTriangles, int submesh)
        {
            SetIndices(inTriangles.ToArray(), MeshTopology.Triangles, submesh);
        }

        /// <summary>Sets one sub-mesh's indices (adding sub-meshes up to it) and recalculates the bounds.</summary>
        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            while (m_SubMeshIndices.Count <= submesh)
            {
                m_SubMeshIndices.Add(new int[0]);
                m_SubMeshTopologies.Add(MeshTopology.Triangles);
            }
            m_SubMeshIndices[submesh] = Copy(indices);
            m_SubMeshTopologies[submesh] = topology;
            RecalculateBounds();
        }

        /// <summary>A sub-mesh's triangles; quads are split into two triangles each.</summary>
        public int[] GetTriangles(int submesh)
        {
            // A sub-mesh index past the last one throws from the list indexer here, whereas Unity
            // logs an error and returns an empty array.
            int[] indices = m_SubMeshIndices[submesh];
            if (m_SubMeshTopologies[submesh] == MeshTopology.Triangles)
            {
                return Copy(indices);
            }
            int[] result = new int[indices.Length / 4 * 6];
            for (int quad = 0, t = 0; quad + 3 < indices.Length; quad += 4)
            {
                result[t++] = indices[quad];
                result[t++] = indices[quad + 1];
                result[t++] = indices[quad + 2];
                result[t++] = indices[quad];
                result[t++] = indices[quad + 2];
                result[t++] = indices[quad + 3];
            }
            return result;
        }

        /// <summary>
        /// Replaces this mesh with the given meshes placed by their matrices, merged into one sub-mesh: positions,
        /// normals, uvs and colours are concatenated (an attribute missing on some meshes gets default values)
        /// and the triangles are offset.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            // mergeSubMeshes is ignored, so every instance ends up in the single sub-mesh 0.
            // Unity, when it is false, keeps one sub-mesh per instance.
            List<Vector3> vertices = new List<Vector3>();
            List<Vector3> normals = new List<Vector3>();
            List<Vector2> uv = new List<Vector2>();
            List<Vector2> uv2 = new List<Vector2>();
            List<Color> colors = new List<Color>();
            List<int> triangles = new List<int>();
            bool hasNormals = false, hasUv = false, hasUv2 = false, hasColors = false;
            for (int i = 0; i < combine.Length; i++)
            {
                Mesh mesh = combine[i].mesh;
                if (mesh == null)
                {
                    continue;
                }
                Matrix4x4 matrix = useMatrices ? combine[i].transform : Matrix4x4.identity;
                int offset = vertices.Count;
                int count = mesh.m_Vertices.Length;
                for (int v = 0; v < count; v++)
                {
                    vertices.Add(matrix.MultiplyPoint3x4(mesh.m_Vertices[v]));
                    normals.Add(v < mesh.m_Normals.Length ? MultiplyVector(matrix, mesh.m_Normals[v]).normalized : Vector3.zero);
                    uv.Add(v < mesh.m_Uv.Length ? mesh.m_Uv[v] : Vector2.zero);
                    uv2.Add(v < mesh.m_Uv2.Length ? mesh.m_Uv2[v] : Vector2.zero);
                    colors.Add(v < mesh.m_Colors.Length ? mesh.m_Colors[v] : Color.white);
                }
                hasNormals |= mesh.m_Normals.Length > 0;
                hasUv |= mesh.m_Uv.Length > 0;
                hasUv2 |= mesh.m_Uv2.Length > 0;
                hasColors |= mesh.m_Colors.Length > 0;
                if (combine[i].subMeshIndex < mesh.subMeshCount)
                {
                    int[] source = mesh.GetTriangles(combine[i].subMeshIndex);
                    for (int t = 0; t < source.Length; t++)
                    {
                        triangles.Add(source[t] + offset);
                    }
                }
            }
            Clear();
            m_Vertices = vertices.ToArray();
            m_Normals = hasNormals ? normals.ToArray() : new Vector3[0];
            m_Uv = hasUv ? uv.ToArray() : new Vector2[0];
            m_Uv2 = hasUv2 ? uv2.ToArray() : new Vector2[0];
            m_Colors = hasColors ? colors.ToArray() : new Color[0];
            SetIndices(triangles.ToArray(), MeshTopology.Triangles, 0);
        }

        /// <summary>A full copy, for MeshFilter.mesh.</summary>
        internal Mesh Clone()
        {
            Mesh copy = new Mesh();
            copy.name = name + " Instance";
            copy.CopyFrom(this);
            return copy;
        }

        /// <summary>Replaces this mesh's data with a copy of the source's.</summary>
        internal void CopyFrom(Mesh source)
        {
            m_Vertices = Copy(source.m_Vertices);
            m_Normals = Copy(source.m_Normals);
            m_Tangents = Copy(source.m_Tangents);
            m_Uv = Copy(source.m_Uv);
            m_Uv2 = Copy(source.m_Uv2);
            m_Colors = Copy(source.m_Colors);
            m_BoneWeights = Copy(source.m_BoneWeights);
            m_Bindposes = Copy(source.m_Bindposes);
            m_SubMeshIndices.Clear();
            m_SubMeshTopologies.Clear();
            for (int i = 0; i < source.m_SubMeshIndices.Count; i++)
            {
                m_SubMeshIndices.Add(Copy(source.m_SubMeshIndices[i]));
                m_SubMeshTopologies.Add(source.m_SubMeshTopologies[i]);
            }
            bounds = source.bounds;
        }

        private static Vector3 MultiplyVector(Matrix4x4 m, Vector3 v)
        {
            return new Vector3(m.m00 * v.x + m.m01 * v.y + m.m02 * v.z, m.m10 * v.x + m.m11 * v.y + m.m12 * v.z, m.m20 * v.x + m.m21 * v.y + m.m22 * v.z);
        }

        private static T[] Copy<T>(T[] source)
        {
            return source == null ? new T[0] : (T[])source.Clone();
        }
    }

    /// <summary>Holds the mesh a MeshRenderer shows.</summary>
    public sealed class MeshFilter : Component
    {
        private Mesh m_OwnMesh;

        public Mesh sharedMesh { get; set; }

        /// <summary>This filter's own copy of the shared mesh, made on first access (a new empty mesh when there is none).</summary>
        public Mesh mesh
        {
            get
            {
                if (m_OwnMesh == null || sharedMesh != m_OwnMesh)
                {
                    m_OwnMesh = sharedMesh != null ? sharedMesh.Clone() : new Mesh();
                    sharedMesh = m_OwnMesh;
                }
                return m_OwnMesh;
            }
            set
            {
                sharedMesh = value;
                m_OwnMesh = value;
            }
        }
    }
}
