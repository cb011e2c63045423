// Stand-in for the Unity engine's message dispatch: finds Awake, Start, Update, ... by reflection at any access level and sends them, logging what they throw.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The per-type lookup of message methods, cached.</summary>
    internal sealed class MessageTable
    {
        public MethodInfo Awake;
        public MethodInfo OnEnable;
        public MethodInfo OnDisable;
        public MethodInfo OnDestroy;
        public MethodInfo Start;
        public MethodInfo Update;
        public MethodInfo LateUpdate;
        public MethodInfo FixedUpdate;
    }

    internal static class Messages
    {
        private const BindingFlags k_Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<Type, MessageTable> s_Tables = new Dictionary<Type, MessageTable>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MessageTable Table(Type type)
        {
            MessageTable table;
            if (!s_Tables.TryGetValue(type, out table))
            {
                table = new MessageTable();
                table.Awake = Find(type, "Awake", 0);
                table.OnEnable = Find(type, "OnEnable", 0);
                table.OnDisable = Find(type, "OnDisable", 0);
                table.OnDestroy = Find(type, "OnDestroy", 0);
                table.Start = Find(type, "Start", 0);
                table.Update = Find(type, "Update", 0);
                table.LateUpdate = Find(type, "LateUpdate", 0);
                table.FixedUpdate = Find(type, "FixedUpdate", 0);
                s_Tables.Add(type, table);
            }
            return table;
        }

        /// <summary>
        /// The instance method of that name taking argCount parameters, searched from the type up to
        /// (not including) the engine's base classes. argCount -1 takes no or one parameter.
        /// </summary>
        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            MethodInfo found;
            if (s_Methods.TryGetValue(key, out found))
            {
                return found;
            }
            if (argCount < 0)
            {
                found = Find(type, name, 0) ?? Find(type, name, 1);
            }
            else
            {
                for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                {
                    foreach (MethodInfo method in t.GetMethods(k_Flags))
                    {
                        if (method.Name == name && !method.IsGenericMethodDefinition && method.GetParameters().Length == argCount)
                        {
                            found = method;
                            break;
                        }
                    }
                    if (found != null)
                    {
                        break;
                    }
                }
            }
            s_Methods[key] = found;
            return found;
        }

        private static bool IsEngineBase(Type t)
        {
            return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component)
                || t == typeof(ScriptableObject) || t == typeof(Object) || t == typeof(object);
        }

        /// <summary>Calls the method on the target; an exception is logged as Unity does and null returned.</summary>
        internal static object Call(MethodInfo method, Object target, object[] args = null)
        {
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e, target);
                return null;
            }
        }

        /// <summary>Sends a message by name (no parameters, or the given arguments).</summary>
        internal static void Send(Object target, string name, params object[] args)
        {
            int count = args == null ? 0 : args.Length;
            Call(Find(target.GetType(), name, count), target, count == 0 ? null : args);
        }
    }
}
