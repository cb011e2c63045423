// Stand-in for the Unity engine's ScriptableObject: CreateInstance with serialized-field defaults and Awake/OnEnable sent.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A data object that is not attached to a GameObject.</summary>
    public class ScriptableObject : Object
    {
        /// <summary>Every live ScriptableObject, for FindObjectsOfType.</summary>
        internal static readonly List<ScriptableObject> s_Live = new List<ScriptableObject>();

        /// <summary>OnEnable has been sent and OnDisable not yet.</summary>
        internal bool m_Enabled;

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject asset = (ScriptableObject)Activator.CreateInstance(type, true);
            SerializedFields.ApplyDefaults(asset);
            Lifecycle.StartScriptableObject(asset);
            return asset;
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }
    }
}
