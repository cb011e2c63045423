// Stand-in only (not a Unity API): makes the asset Resources or an AssetBundle asks for from a data file of the host — a TextAsset from text, a ScriptableObject filled from the JSON of its fields, a blank placeholder for art.
using System;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// An asset is a file named after it. A ".json" file holds a ScriptableObject's serialized fields (or an
    /// AssetBundleManifest); its "m_Script" member, when there, names the ScriptableObject class (full
    /// name), which is needed when the caller asks for a base type. Any file stands for a piece of art
    /// (Texture2D, Sprite, Material, GameObject prefab), which comes back blank.
    /// </summary>
    internal static class AssetFiles
    {
        internal const string k_ScriptMember = "m_Script";

        /// <summary>The asset of the wanted type made from the file's text; null when the file can't give one.</summary>
        internal static Object Make(string name, string fileName, Func<string> readText, Type type)
        {
            bool json = string.Equals(Path.GetExtension(fileName), ".json", StringComparison.OrdinalIgnoreCase);
            Object asset = null;
            if (json && (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object)))
            {
                string text = readText();
                asset = MakeScriptableObject(text, ScriptType(text, type));
                if ((object)asset == null && type == typeof(Object))
                {
                    asset = new TextAsset(text);
                }
            }
            else if (json && type == typeof(AssetBundleManifest))
            {
                asset = new AssetBundleManifest(readText());
            }
            else if (type == typeof(TextAsset) || type == typeof(Object))
            {
                asset = new TextAsset(readText());
            }
            else if (type == typeof(Texture2D) || type == typeof(Texture))
            {
                asset = new Texture2D(1, 1);
            }
            else if (type == typeof(Sprite))
            {
                asset = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
            }
            else if (type == typeof(Material))
            {
                asset = new Material(Shader.Find("Standard"));
            }
            else if (type == typeof(GameObject))
            {
                GameObject prefab = new GameObject(name);
                prefab.SetActive(false);
                Object.DontDestroyOnLoad(prefab);
                asset = prefab;
            }
            if ((object)asset != null)
            {
                asset.name = name;
            }
            return asset;
        }

        /// <summary>The class named by m_Script if it fits the wanted type, else the wanted type if it can be created; null otherwise.</summary>
        private static Type ScriptType(string json, Type wanted)
        {
            string script = null;
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                {
                    JsonElement member;
                    if (document.RootElement.ValueKind == JsonValueKind.Object && document.RootElement.TryGetProperty(k_ScriptMember, out member) && member.ValueKind == JsonValueKind.String)
                    {
                        script = member.GetString();
                    }
                }
            }
            catch (JsonException)
            {
                return null;
            }
            if (!string.IsNullOrEmpty(script))
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type type = assembly.GetType(script, false);
                    if (type != null && typeof(ScriptableObject).IsAssignableFrom(type) && wanted.IsAssignableFrom(type))
                    {
                        return type;
                    }
                }
                return null;
            }
            return typeof(ScriptableObject).IsAssignableFrom(wanted) && !wanted.IsAbstract && wanted != typeof(ScriptableObject) ? wanted : null;
        }

        /// <summary>Creates the object, fills its fields from the JSON, then sends Awake and OnEnable, as the engine's loader does.</summary>
        private static ScriptableObject MakeScriptableObject(string json, Type type)
        {
            if (type == null)
            {
                return null;
            }
            ScriptableObject asset = (ScriptableObject)Activator.CreateInstance(type, true);
            JsonUtility.FromJsonOverwrite(json, asset);
            SerializedFields.ApplyDefaults(asset);
            Lifecycle.StartScriptableObject(asset);
            return asset;
        }
    }
}
