// Stand-in for the Unity engine's Component and Behaviour: the link to the GameObject, GetComponent forwarding and the enabled flag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base class for everything attached to GameObjects.</summary>
    public class Component : Object
    {
        internal GameObject m_GameObject;

        /// <summary>Awake has been sent (or, for engine components, the object has been active once).</summary>
        internal bool m_Awoken;

        public Transform transform
        {
            get { return (object)m_GameObject == null ? null : m_GameObject.m_Transform; }
        }

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public string tag
        {
            get { return m_GameObject.tag; }
            // Setting forwards to GameObject.tag, which accepts any string in this stub, whereas
            // Unity rejects an undefined tag with a UnityException.
            set { m_GameObject.tag = value; }
        }

        internal override string GetName()
        {
            return (object)m_GameObject == null ? base.GetName() : m_GameObject.name;
        }

        internal override void SetName(string value)
        {
            if ((object)m_GameObject == null)
            {
                base.SetName(value);
            }
            else
            {
                m_GameObject.name = value;
            }
        }

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return m_GameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return m_GameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return m_GameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return m_GameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            m_GameObject.GetComponentsInChildren(false, results);
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            m_GameObject.GetComponentsInChildren(includeInactive, results);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return m_GameObject.GetComponentsInChildren(type, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return m_GameObject.GetComponentInParent<T>();
        }
    }

    /// <summary>A component that can be enabled or disabled.</summary>
    public class Behaviour : Component
    {
        private bool m_Enabled = true;

        /// <summary>OnEnable has been sent and OnDisable not yet.</summary>
        internal bool m_EnableSent;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                if (m_Awoken && (object)m_GameObject != null && m_GameObject.activeInHierarchy)
                {
                    if (value)
                    {
                        Lifecycle.EnableBehaviour(this);
                    }
                    else
                    {
                        Lifecycle.DisableBehaviour(this);
                    }
                }
            }
        }

        internal bool enabledFlag
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && (object)m_GameObject != null && m_GameObject.activeInHierarchy; }
        }
    }
}
