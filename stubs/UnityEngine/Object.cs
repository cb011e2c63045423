// Stand-in for the Unity engine's Object: names, instance ids, null-on-destroy equality, Destroy, Instantiate and the Find functions.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Bit mask that controls object destruction, saving and visibility in inspectors.</summary>
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }

    /// <summary>Base class for every object the engine knows about.</summary>
    public class Object
    {
        private static int s_NextInstanceID;

        private int m_InstanceID;
        private string m_Name = "";
        private HideFlags m_HideFlags;

        /// <summary>Set once the object is really destroyed; from then on it compares equal to null.</summary>
        internal bool m_Destroyed;

        public Object()
        {
            m_InstanceID = ++s_NextInstanceID;
        }

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName()
        {
            return m_Name;
        }

        internal virtual void SetName(string value)
        {
            m_Name = value;
        }

        public HideFlags hideFlags
        {
            get { return m_HideFlags; }
            set { m_HideFlags = value; }
        }

        public int GetInstanceID()
        {
            return m_InstanceID;
        }

        public override bool Equals(object other)
        {
            Object obj = other as Object;
            if ((object)obj == null && other != null)
            {
                return false;
            }
            return this == obj;
        }

        public override int GetHashCode()
        {
            return m_InstanceID;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        internal static bool IsAlive(Object obj)
        {
            return (object)obj != null && !obj.m_Destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = !IsAlive(x);
            bool yNull = !IsAlive(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return IsAlive(exists);
        }

        #region Destruction

        /// <summary>Destroys the object at the end of the frame, or after t seconds of game time.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsAlive(obj))
            {
                EngineLoop.ScheduleDestroy(obj, t);
            }
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            // allowDestroyingAssets is ignored, so an asset is destroyed like any other object;
            // Unity refuses to destroy an asset unless that argument is true.
            Lifecycle.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            Component component = target as Component;
            if ((object)component != null)
            {
                go = component.gameObject;
            }
            if (IsAlive(go))
            {
                go.transform.root.gameObject.m_Scene = SceneManager.dontDestroyOnLoadScene;
            }
        }

        #endregion

        #region Instantiate

        public static Object Instantiate(Object original)
        {
            return Clone(original, null, false, null, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Clone(original, parent, false, null, null);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Clone(original, parent, instantiateInWorldSpace, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Clone(original, null, false, position, rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Clone(original, parent, false, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Clone(original, parent, worldPositionStays, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, null, false, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, false, position, rotation);
        }

        private static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!IsAlive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }

            GameObject sourceObject = original as GameObject;
            Component sourceComponent = original as Component;
            if ((object)sourceComponent != null)
            {
                sourceObject = sourceComponent.gameObject;
            }

            if ((object)sourceObject == null)
            {
                // Assets (materials, scriptable objects, ...): a field-for-field copy under a new id.
                Object copy = (Object)original.MemberwiseClone();
                copy.m_InstanceID = ++s_NextInstanceID;
                copy.m_Name = original.name + "(Clone)";
                ScriptableObject asset = copy as ScriptableObject;
                if ((object)asset != null)
                {
                    asset.m_Enabled = false;
                    Lifecycle.StartScriptableObject(asset);
                }
                return copy;
            }

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = SerializedFields.CloneHierarchy(sourceObject, map);
            clone.name = sourceObject.name + "(Clone)";

            Transform cloneTransform = clone.transform;
            if ((object)parent != null)
            {
                cloneTransform.AttachTo(parent, worldPositionStays);
            }
            if (position.HasValue)
            {
                cloneTransform.position = position.Value;
                cloneTransform.rotation = rotation.Value;
            }

            if (clone.activeInHierarchy)
            {
                Lifecycle.ActivateTree(clone);
            }

            if ((object)sourceComponent != null)
            {
                return (Object)map[sourceComponent];
            }
            return clone;
        }

        #endregion

        #region Find

        public static Object FindObjectOfType(Type type)
        {
            Object[] found = FindObjects(type, true);
            return found.Length > 0 ? found[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            Object[] found = FindObjects(typeof(T), true);
            return found.Length > 0 ? (T)found[0] : null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return FindObjects(type, false);
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            Object[] found = FindObjects(typeof(T), false);
            T[] result = new T[found.Length];
            Array.Copy(found, result, found.Length);
            return result;
        }

        /// <summary>Objects of the type on active GameObjects (components, GameObjects) and live ScriptableObjects.</summary>
        private static Object[] FindObjects(Type type, bool firstOnly)
        {
            List<Object> result = new List<Object>();
            if (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object))
            {
                foreach (ScriptableObject asset in ScriptableObject.s_Live)
                {
                    if (type.IsInstanceOfType(asset))
                    {
                        result.Add(asset);
                        if (firstOnly)
                        {
                            return result.ToArray();
                        }
                    }
                }
            }

            bool wantObjects = type.IsAssignableFrom(typeof(GameObject));
            bool wantComponents = typeof(Component).IsAssignableFrom(type) || type.IsAssignableFrom(typeof(Component));
            if (!wantObjects && !wantComponents)
            {
                return result.ToArray();
            }

            List<GameObject> all = GameObject.s_All;
            for (int i = 0; i < all.Count; i++)
            {
                GameObject go = all[i];
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                // When the type is a base of GameObject, such as Object itself, only the
                // GameObjects are added and their components are skipped, whereas Unity's
                // FindObjectsOfType(typeof(Object)) also returns components.
                if (wantObjects)
                {
                    result.Add(go);
                }
                else
                {
                    List<Component> components = go.m_Components;
                    for (int j = 0; j < components.Count; j++)
                    {
                        if (type.IsInstanceOfType(components[j]))
                        {
                            result.Add(components[j]);
                        }
                    }
                }
                if (firstOnly && result.Count > 0)
                {
                    break;
                }
            }
            return result.ToArray();
        }

        #endregion
    }
}
