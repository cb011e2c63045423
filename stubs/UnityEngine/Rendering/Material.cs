// Stand-in for the Unity engine's Material, MaterialPropertyBlock, Shader and ShaderVariantCollection: they keep the shader, properties, keywords and global values set on them, and compile or draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A shader, known by name only; every name is found.</summary>
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, float> s_GlobalFloats = new Dictionary<string, float>();
        private static readonly Dictionary<string, Vector4> s_GlobalVectors = new Dictionary<string, Vector4>();
        private static readonly Dictionary<string, Texture> s_GlobalTextures = new Dictionary<string, Texture>();
        private static readonly HashSet<string> s_GlobalKeywords = new HashSet<string>();

        /// <summary>The shader LOD limit for all shaders.</summary>
        public static int globalMaximumLOD { get; set; } = int.MaxValue;

        /// <summary>The one shader of that name (made on first use).</summary>
        public static Shader Find(string name)
        {
            Shader shader;
            // Unlike Unity's Shader.Find, which returns null for a name no shader has, this stub
            // makes and caches a new shader for any name. Code that checks for a missing shader
            // never gets null here.
            if (!s_Shaders.TryGetValue(name, out shader) || shader == null)
            {
                shader = new Shader();
                shader.name = name;
                s_Shaders[name] = shader;
            }
            return shader;
        }

        public static void SetGlobalFloat(string name, float value)
        {
            s_GlobalFloats[name] = value;
        }

        public static void SetGlobalVector(string name, Vector4 value)
        {
            s_GlobalVectors[name] = value;
        }

        public static void SetGlobalColor(string name, Color value)
        {
            s_GlobalVectors[name] = value;
        }

        public static void SetGlobalTexture(string name, Texture value)
        {
            s_GlobalTextures[name] = value;
        }

        public static void EnableKeyword(string keyword)
        {
            s_GlobalKeywords.Add(keyword);
        }

        public static void DisableKeyword(string keyword)
        {
            s_GlobalKeywords.Remove(keyword);
        }
    }

    /// <summary>Shader variants to load ahead of use; warming up does nothing here.</summary>
    public sealed class ShaderVariantCollection : Object
    {
        /// <summary>One shader with a set of keywords.</summary>
        public struct ShaderVariant
        {
            public Shader shader;
        }

        private readonly List<ShaderVariant> m_Variants = new List<ShaderVariant>();

        /// <summary>Adds the variant; false when it is already there.</summary>
        public bool Add(ShaderVariant variant)
        {
            // The struct holds only the shader, while Unity's variant also carries a pass type and
            // keywords, so Contains compares by shader alone. A second variant of the same shader
            // counts as already present and Add returns false for it.
            if (m_Variants.Contains(variant))
            {
                return false;
            }
            m_Variants.Add(variant);
            return true;
        }

        public void WarmUp()
        {
        }
    }

    /// <summary>A shader with its property values, kept by name.</summary>
    public class Material : Object
    {
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        private readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Matrix4x4> m_Matrices = new Dictionary<string, Matrix4x4>();
        private readonly Dictionary<string, Vector2> m_TextureOffsets = new Dictionary<string, Vector2>();
        private readonly Dictionary<string, Vector2> m_TextureScales = new Dictionary<string, Vector2>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        /// <summary>A copy of the source's shader and property values.</summary>
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            Copy(source.m_Floats, m_Floats);
            Copy(source.m_Vectors, m_Vectors);
            Copy(source.m_Textures, m_Textures);
            Copy(source.m_Matrices, m_Matrices);
            Copy(source.m_TextureOffsets, m_TextureOffsets);
            Copy(source.m_TextureScales, m_TextureScales);
        }

        public Shader shader { get; set; }

        /// <summary>True when a value of that name has been set on the material.</summary>
        public bool HasProperty(string name)
        {
            // Unity answers from the properties the shader declares, but this stub knows no shader
            // properties. It is true only for a name set through SetFloat, SetInt, SetColor,
            // SetVector, SetTexture or SetMatrix; a texture offset or scale alone does not count.
            return m_Floats.ContainsKey(name) || m_Vectors.ContainsKey(name) || m_Textures.ContainsKey(name) || m_Matrices.ContainsKey(name);
        }

        public void SetFloat(string name, float value)
        {
            m_Floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            return m_Floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void SetInt(string name, int value)
        {
            m_Floats[name] = value;
        }

        public void SetColor(string name, Color value)
        {
            m_Vectors[name] = value;
        }

        public Color GetColor(string name)
        {
            Vector4 value;
            return m_Vectors.TryGetValue(name, out value) ? (Color)value : new Color(0f, 0f, 0f, 0f);
        }

        public void SetVector(string name, Vector4 value)
        {
            m_Vectors[name] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            m_Textures[name] = value;
        }

        public void SetMatrix(string name, Matrix4x4 value)
        {
            m_Matrices[name] = value;
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            m_TextureOffsets[name] = value;
        }

        public void SetTextureScale(string name, Vector2 value)
        {
            m_TextureScales[name] = value;
        }

        private static void Copy<T>(Dictionary<string, T> from, Dictionary<string, T> to)
        {
            foreach (KeyValuePair<string, T> pair in from)
            {
                to[pair.Key] = pair.Value;
            }
        }
    }

    /// <summary>Per-renderer property overrides, kept by name.</summary>
    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();

        public void SetFloat(string name, float value)
        {
            m_Floats[name] = value;
        }

        public void SetColor(string name, Color value)
        {
            m_Vectors[name] = value;
        }

        public void SetVector(string name, Vector4 value)
        {
            m_Vectors[name] = value;
        }

        public void Clear()
        {
            m_Floats.Clear();
            m_Vectors.Clear();
        }
    }
}
