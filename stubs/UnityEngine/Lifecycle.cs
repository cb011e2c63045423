// Stand-in for the Unity engine's object lifecycle: Awake/OnEnable on activation, OnDisable on deactivation, OnDestroy and the destruction of objects.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        /// <summary>A component on an active object: Awake once, then OnEnable if enabled.</summary>
        internal static void ActivateComponent(Component component)
        {
            if (!component.m_Awoken)
            {
                component.m_Awoken = true;
                if (component is MonoBehaviour)
                {
                    Messages.Call(Messages.Table(component.GetType()).Awake, component);
                }
            }
            Behaviour behaviour = component as Behaviour;
            if ((object)behaviour != null && !component.m_Destroyed && behaviour.enabledFlag
                && component.m_GameObject.activeInHierarchy)
            {
                EnableBehaviour(behaviour);
            }
        }

        internal static void EnableBehaviour(Behaviour behaviour)
        {
            if (behaviour.m_EnableSent)
            {
                return;
            }
            behaviour.m_EnableSent = true;
            MonoBehaviour script = behaviour as MonoBehaviour;
            if ((object)script == null)
            {
                return;
            }
            Messages.Call(Messages.Table(script.GetType()).OnEnable, script);
            if (!script.m_Started)
            {
                EngineLoop.QueueStart(script);
            }
        }

        internal static void DisableBehaviour(Behaviour behaviour)
        {
            if (!behaviour.m_EnableSent)
            {
                return;
            }
            behaviour.m_EnableSent = false;
            if (behaviour is MonoBehaviour)
            {
                Messages.Call(Messages.Table(behaviour.GetType()).OnDisable, behaviour);
            }
        }

        /// <summary>The object became active in the hierarchy: wake and enable its components and those below.</summary>
        internal static void ActivateTree(GameObject go)
        {
            Component[] components = go.m_Components.ToArray();
            foreach (Component component in components)
            {
                if (!component.m_Destroyed && go.activeInHierarchy)
                {
                    ActivateComponent(component);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf && go.activeInHierarchy)
                {
                    ActivateTree(child.m_GameObject);
                }
            }
        }

        /// <summary>The object became inactive in the hierarchy: disable its components and stop their coroutines.</summary>
        internal static void DeactivateTree(GameObject go)
        {
            Component[] components = go.m_Components.ToArray();
            foreach (Component component in components)
            {
                Behaviour behaviour = component as Behaviour;
                if ((object)behaviour != null)
                {
                    DisableBehaviour(behaviour);
                }
                MonoBehaviour script = component as MonoBehaviour;
                if ((object)script != null)
                {
                    script.StopAllCoroutines();
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf)
                {
                    DeactivateTree(child.m_GameObject);
                }
            }
        }

        /// <summary>Awake and OnEnable of a new ScriptableObject.</summary>
        internal static void StartScriptableObject(ScriptableObject asset)
        {
            ScriptableObject.s_Live.Add(asset);
            MessageTable table = Messages.Table(asset.GetType());
            Messages.Call(table.Awake, asset);
            if (!asset.m_Destroyed)
            {
                asset.m_Enabled = true;
                Messages.Call(table.OnEnable, asset);
            }
        }

        /// <summary>Destroys the object now: OnDisable, OnDestroy, then it compares equal to null.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj))
            {
                return;
            }

            GameObject go = obj as GameObject;
            if ((object)go != null)
            {
                if (go.activeInHierarchy)
                {
                    DeactivateTree(go);
                }
                DestroyTree(go);
                Transform transform = go.m_Transform;
                if ((object)transform.m_Parent != null)
                {
                    transform.m_Parent.m_Children.Remove(transform);
                    transform.m_Parent = null;
                }
                return;
            }

            Component component = obj as Component;
            if ((object)component != null)
            {
                if (component is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    return;
                }
                DestroyComponent(component);
                component.m_GameObject.m_Components.Remove(component);
                return;
            }

            ScriptableObject asset = obj as ScriptableObject;
            if ((object)asset != null)
            {
                MessageTable table = Messages.Table(asset.GetType());
                if (asset.m_Enabled)
                {
                    asset.m_Enabled = false;
                    Messages.Call(table.OnDisable, asset);
                }
                Messages.Call(table.OnDestroy, asset);
                ScriptableObject.s_Live.Remove(asset);
            }
            obj.m_Destroyed = true;
        }

        private static void DestroyTree(GameObject go)
        {
            if (go.m_Destroyed)
            {
                return;
            }
            foreach (Component component in go.m_Components.ToArray())
            {
                DestroyComponent(component);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                DestroyTree(child.m_GameObject);
            }
            go.m_Destroyed = true;
            go.Unregister();
        }

        private static void DestroyComponent(Component component)
        {
            if (component.m_Destroyed)
            {
                return;
            }
            Behaviour behaviour = component as Behaviour;
            if ((object)behaviour != null)
            {
                DisableBehaviour(behaviour);
            }
            MonoBehaviour script = component as MonoBehaviour;
            if ((object)script != null)
            {
                script.StopAllCoroutines();
                CoroutineScheduler.CancelInvokes(script, null);
                if (script.m_Awoken)
                {
                    Messages.Call(Messages.Table(script.GetType()).OnDestroy, script);
                }
            }
            component.m_Destroyed = true;
        }
    }
}
