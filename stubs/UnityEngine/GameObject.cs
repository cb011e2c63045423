// Stand-in for the Unity engine's GameObject: active flags, components, tags, layers, scene membership and the Find functions.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Base class for all entities in scenes.</summary>
    public sealed class GameObject : Object
    {
        /// <summary>Every live GameObject, in a stable order (swap-removal keeps it deterministic).</summary>
        internal static readonly List<GameObject> s_All = new List<GameObject>();

        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal SceneData m_Scene;
        private int m_RegistryIndex = -1;
        private string m_Tag = "Untagged";
        private int m_Layer;
        private bool m_IsStatic;

        public GameObject()
            : this("New Game Object", false)
        {
        }

        public GameObject(string name)
            : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components)
            : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            foreach (Type type in components)
            {
                if (type != typeof(RectTransform) && type != typeof(Transform))
                {
                    AddComponent(type);
                }
            }
        }

        internal GameObject(string name, bool rectTransform)
        {
            this.name = name;
            m_Transform = rectTransform ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            m_Scene = SceneManager.sceneForNewObjects;
            m_RegistryIndex = s_All.Count;
            s_All.Add(this);
        }

        internal void Unregister()
        {
            if (m_RegistryIndex < 0)
            {
                return;
            }
            GameObject last = s_All[s_All.Count - 1];
            s_All[m_RegistryIndex] = last;
            last.m_RegistryIndex = m_RegistryIndex;
            s_All.RemoveAt(s_All.Count - 1);
            m_RegistryIndex = -1;
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Destroyed)
            {
                throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            }
            if (m_ActiveSelf == value)
            {
                return;
            }
            Transform parent = m_Transform.m_Parent;
            bool parentActive = (object)parent == null || parent.m_GameObject.activeInHierarchy;
            m_ActiveSelf = value;
            if (!parentActive)
            {
                return;
            }
            if (value)
            {
                Lifecycle.ActivateTree(this);
            }
            else
            {
                Lifecycle.DeactivateTree(this);
            }
        }

        public string tag
        {
            get { return m_Tag; }
            // Any string is accepted here, while Unity throws a UnityException when the tag is not
            // defined in the tag manager.
            set { m_Tag = value; }
        }

        public int layer
        {
            get { return m_Layer; }
            set { m_Layer = value; }
        }

        public bool isStatic
        {
            get { return m_IsStatic; }
            set { m_IsStatic = value; }
        }

        public Scene scene
        {
            get { return new Scene(m_Transform.root.m_GameObject.m_Scene); }
        }

        #region Components

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            foreach (object attribute in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (System.Reflection.FieldInfo field in attribute.GetType().GetFields())
                {
                    Type required = field.GetValue(attribute) as Type;
                    if (required != null && GetComponent(required) == null)
                    {
                        AddComponent(required);
                    }
                }
            }

            if (componentType == typeof(RectTransform))
            {
                return m_Transform as RectTransform ?? m_Transform.ReplaceWithRectTransform();
            }

            Component component = (Component)Activator.CreateInstance(componentType, true);
            Attach(component);
            SerializedFields.ApplyDefaults(component);
            if (activeInHierarchy)
            {
                Lifecycle.ActivateComponent(component);
            }
            return component;
        }

        /// <summary>Puts a newly created component on this object without sending messages.</summary>
        internal void Attach(Component component)
        {
            component.m_GameObject = this;
            m_Components.Add(component);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if ((object)behaviour != null)
            {
                EngineLoop.Register(behaviour);
            }
        }

        public T GetComponent<T>()
        {
            List<Component> components = m_Components;
            for (int i = 0; i < components.Count; i++)
            {
                if (components[i] is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            List<Component> components = m_Components;
            for (int i = 0; i < components.Count; i++)
            {
                if (type.IsInstanceOfType(components[i]))
                {
                    return components[i];
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            CollectComponents(result, false);
            return result.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return default(T);
            }
            return FindInChildren<T>(includeInactive);
        }

        private T FindInChildren<T>(bool includeInactive)
        {
            T found = GetComponent<T>();
            if (found != null)
            {
                return found;
            }
            List<Transform> children = m_Transform.m_Children;
            for (int i = 0; i < children.Count; i++)
            {
                GameObject child = children[i].m_GameObject;
                if (includeInactive || child.m_ActiveSelf)
                {
                    found = child.FindInChildren<T>(includeInactive);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> result = new List<T>();
            GetComponentsInChildren(includeInactive, result);
            return result.ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            GetComponentsInChildren(false, results);
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            if (includeInactive || activeInHierarchy)
            {
                CollectComponents(results, true, includeInactive);
            }
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> result = new List<Component>();
            GetComponentsInChildren(includeInactive, result);
            result.RemoveAll(c => !type.IsInstanceOfType(c));
            Array typed = Array.CreateInstance(type.IsSubclassOf(typeof(Component)) ? type : typeof(Component), result.Count);
            for (int i = 0; i < result.Count; i++)
            {
                typed.SetValue(result[i], i);
            }
            return (Component[])typed;
        }

        private void CollectComponents<T>(List<T> results, bool recurse, bool includeInactive = false)
        {
            List<Component> components = m_Components;
            for (int i = 0; i < components.Count; i++)
            {
                if (components[i] is T found)
                {
                    results.Add(found);
                }
            }
            if (!recurse)
            {
                return;
            }
            List<Transform> children = m_Transform.m_Children;
            for (int i = 0; i < children.Count; i++)
            {
                GameObject child = children[i].m_GameObject;
                if (includeInactive || child.m_ActiveSelf)
                {
                    child.CollectComponents(results, true, includeInactive);
                }
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
            {
                GameObject go = t.m_GameObject;
                if (go.activeInHierarchy)
                {
                    T found = go.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default(T);
        }

        #endregion

        #region Find

        /// <summary>Finds an active GameObject by name, or by a path such as "Root/Child".</summary>
        /// <summary>Calls the method of that name on every MonoBehaviour of this object.</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            foreach (Component component in m_Components.ToArray())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                System.Reflection.MethodInfo method = (object)behaviour == null ? null
                    : Messages.Find(behaviour.GetType(), methodName, value == null ? 0 : 1)
                        ?? Messages.Find(behaviour.GetType(), methodName, 0);
                if (method != null)
                {
                    Messages.Call(method, behaviour, method.GetParameters().Length == 0 ? null : new object[] { value });
                }
                else if (options == SendMessageOptions.RequireReceiver && (object)behaviour != null)
                {
                    Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
                }
            }
        }

        public static GameObject Find(string name)
        {
            int slash = name.IndexOf('/');
            string first = slash < 0 ? name : name.Substring(0, slash);
            for (int i = 0; i < s_All.Count; i++)
            {
                GameObject go = s_All[i];
                if (go.name != first || !go.activeInHierarchy)
                {
                    continue;
                }
                if (slash < 0)
                {
                    return go;
                }
                // Only a root object may start a path here, and a leading slash leaves the first
                // segment empty, so nothing matches. In Unity, a path without a leading slash may
                // start at a nested object, and a leading slash requires the first object to be a
                // root.
                if ((object)go.m_Transform.m_Parent == null)
                {
                    Transform found = go.m_Transform.Find(name.Substring(slash + 1));
                    if ((object)found != null && found.m_GameObject.activeInHierarchy)
                    {
                        return found.m_GameObject;
                    }
                }
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] found = FindGameObjectsWithTag(tag);
            return found.Length > 0 ? found[0] : null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // An undefined tag gives an empty array here, unlike Unity, which throws a
            // UnityException for a tag not defined in the tag manager.
            List<GameObject> result = new List<GameObject>();
            for (int i = 0; i < s_All.Count; i++)
            {
                if (s_All[i].m_Tag == tag && s_All[i].activeInHierarchy)
                {
                    result.Add(s_All[i]);
                }
            }
            return result.ToArray();
        }

        #endregion
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }
}
