// Stand-in only (not a Unity API): makes the asset Resources or an AssetBundle asks for from a data file of the host — a TextAsset from text, a ScriptableObject filled from the JSON of its fields, a blank placeholder for art.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// An asset is a file named after it. A ".json" file holds a ScriptableObject's serialized fields (or an
    /// AssetBundleManifest); its "m_Script" member, when there, names the ScriptableObject class (full
    /// name), which is needed when the caller asks for a base type. A field referring to another
    /// ScriptableObject (alone, in an array or list, or inside [Serializable] classes) holds that asset
    /// inline, as the JSON of its own fields, with its name in "m_Name"; a field referring to a piece of art holds only its
    /// "m_Name", and gets a blank one of that name. Any file stands for a piece of art (Texture2D, Sprite,
    /// Material, GameObject prefab), which comes back blank.
    /// </summary>
    internal static class AssetFiles
    {
        internal const string k_ScriptMember = "m_Script";
        private const string k_NameMember = "m_Name";
        private const int k_MaxDepth = 10;
        private const BindingFlags k_Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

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
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                MakeReferencedAssets(document.RootElement, asset, 0);
                JsonElement name;
                if (document.RootElement.TryGetProperty(k_NameMember, out name) && name.ValueKind == JsonValueKind.String)
                {
                    asset.name = name.GetString();
                }
            }
            SerializedFields.ApplyDefaults(asset);
            Lifecycle.StartScriptableObject(asset);
            return asset;
        }
   
        /// <summary>Sets the target's fields that refer to other assets from the assets written inline in the JSON; JsonUtility skips them.</summary>
        private static void MakeReferencedAssets(JsonElement element, object target, int depth)
        {
            if (element.ValueKind != JsonValueKind.Object || target == null || depth >= k_MaxDepth)
            {
                return;
            }
            for (Type t = target.GetType(); t != null && t != typeof(object) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(k_Flags))
                {
                    JsonElement value;
                    if (field.IsDefined(typeof(NonSerializedAttribute), false) || !(field.IsPublic || field.IsDefined(typeof(SerializeField), false))
                        || !element.TryGetProperty(field.Name, out value))
                    {
                        continue;
                    }
                    object current = field.GetValue(target);
                    if (typeof(ScriptableObject).IsAssignableFrom(field.FieldType))
                    {
                        if (value.ValueKind == JsonValueKind.Object)
                        {
                            field.SetValue(target, MakeScriptableObject(value.GetRawText(), ScriptType(value.GetRawText(), field.FieldType)));
                        }
                    }
                    else if (typeof(Object).IsAssignableFrom(field.FieldType))
                    {
                        JsonElement name;
                        if (value.ValueKind == JsonValueKind.Object && value.TryGetProperty(k_NameMember, out name) && name.ValueKind == JsonValueKind.String)
                        {
                            field.SetValue(target, Make(name.GetString(), name.GetString(), () => string.Empty, field.FieldType));
                        }
                    }
                    else if ((field.FieldType.IsArray || field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                        && value.ValueKind == JsonValueKind.Array)
                    {
                        Type elementType = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType.GetGenericArguments()[0];
                        bool assets = typeof(ScriptableObject).IsAssignableFrom(elementType);
                        IList list = (IList)current;
                        if (assets)
                        {
                            // JsonUtility left the field alone: it is made here from the inline assets.
                            list = field.FieldType.IsArray ? Array.CreateInstance(elementType, value.GetArrayLength()) : (IList)Activator.CreateInstance(field.FieldType);
                            field.SetValue(target, list);
                        }
                        int i = 0;
                        foreach (JsonElement item in value.EnumerateArray())
                        {
                            if (assets)
                            {
                                ScriptableObject asset = item.ValueKind == JsonValueKind.Object ? MakeScriptableObject(item.GetRawText(), ScriptType(item.GetRawText(), elementType)) : null;
                                if (field.FieldType.IsArray)
                                {
                                    list[i] = asset;
                                }
                                else
                                {
                                    list.Add(asset);
                                }
                            }
                            else if (list != null && i < list.Count)
                            {
                                // Boxed, so a struct element is written back.
                                object entry = list[i];
                                MakeReferencedAssets(item, entry, depth + 1);
                                list[i] = entry;
                            }
                            i++;
                        }
                    }
                    else if (current != null && !(current is string) && !(current is Object))
                    {
                        MakeReferencedAssets(value, current, depth + 1);
                        if (field.FieldType.IsValueType)
                        {
                            field.SetValue(target, current);
                        }
                    }
                }
            }
        }
    }
}
