// Stand-in for the Unity engine's serializer: the defaults a freshly loaded component gets, and the field copy Instantiate makes of a hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        /// <summary>
        /// Nesting is followed at most 7 levels here, fewer than Unity's serializer, which goes 10
        /// levels deep and warns when that limit is passed. Deeper [Serializable] class fields stay
        /// null, and deeper references stay shared with the source in clones.
        /// </summary>
        private const int k_MaxDepth = 7;
        private const BindingFlags k_Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;
        private static readonly Dictionary<Type, FieldInfo[]> s_Serialized = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, FieldInfo[]> s_Copied = new Dictionary<Type, FieldInfo[]>();

        private static bool IsCoreType(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(object);
        }

        /// <summary>The fields Unity would serialize: public or [SerializeField], not [NonSerialized], static or readonly.</summary>
        private static FieldInfo[] SerializedOf(Type type)
        {
            FieldInfo[] fields;
            if (s_Serialized.TryGetValue(type, out fields))
            {
                return fields;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsCoreType(t); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(k_Flags))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField), false))
                    {
                        list.Add(field);
                    }
                }
            }
            fields = list.ToArray();
            s_Serialized.Add(type, fields);
            return fields;
        }

        /// <summary>
        /// The fields a clone receives: the serialized ones of a script type; all of an engine stand-in
        /// type, whose state the engine would serialize natively.
        /// </summary>
        private static FieldInfo[] CopiedOf(Type type)
        {
            FieldInfo[] fields;
            if (s_Copied.TryGetValue(type, out fields))
            {
                return fields;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsCoreType(t); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(k_Flags))
                {
                    if (t.Assembly == s_EngineAssembly ? !field.IsLiteral : Array.IndexOf(SerializedOf(type), field) >= 0)
                    {
                        list.Add(field);
                    }
                }
            }
            fields = list.ToArray();
            s_Copied.Add(type, fields);
            return fields;
        }

        private static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && !typeof(Object).IsAssignableFrom(type) && type != typeof(string)
                && !typeof(Delegate).IsAssignableFrom(type) && !type.IsArray
                && (type.IsDefined(typeof(SerializableAttribute), false) || type.Assembly == s_EngineAssembly)
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        private static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        /// <summary>Null serialized fields get "", an empty array or list, or a new [Serializable] instance.</summary>
        internal static void ApplyDefaults(object target)
        {
            ApplyDefaults(target, 0);
        }

        private static void ApplyDefaults(object target, int depth)
        {
            foreach (FieldInfo field in SerializedOf(target.GetType()))
            {
                Type type = field.FieldType;
                object value = field.GetValue(target);
                if (value != null)
                {
                    if (depth < k_MaxDepth && type.IsClass && IsSerializableClass(type) && !IsList(type))
                    {
                        ApplyDefaults(value, depth + 1);
                    }
                    else if (depth < k_MaxDepth && (type.IsArray || IsList(type)) && IsSerializableClass(type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0]))
                    {
                        // The elements of a list of [Serializable] classes get their defaults too.
                        foreach (object element in (IList)value)
                        {
                            if (element != null)
                            {
                                ApplyDefaults(element, depth + 1);
                            }
                        }
                    }
                    continue;
                }
                if (type == typeof(string))
                {
                    field.SetValue(target, "");
                }
                else if (type.IsArray && type.GetArrayRank() == 1)
                {
                    field.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                }
                else if (IsList(type))
                {
                    field.SetValue(target, Activator.CreateInstance(type));
                }
                else if (depth < k_MaxDepth && IsSerializableClass(type))
                {
                    value = Activator.CreateInstance(type, true);
                    ApplyDefaults(value, depth + 1);
                    field.SetValue(target, value);
                }
            }
        }

        /// <summary>Copies a GameObject hierarchy: objects, transforms, components and their fields (no messages sent).</summary>
        internal static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map)
        {
            List<Component> sources = new List<Component>();
            GameObject clone = CloneObjects(source, null, map, sources);
            foreach (Component component in sources)
            {
                Component copy = (Component)map[component];
                CopyFields(component, copy, map, 0);
                SerializedFields.ApplyDefaults(copy);
            }
            return clone;
        }

        private static GameObject CloneObjects(GameObject source, Transform parent, Dictionary<object, object> map, List<Component> sources)
        {
            Transform sourceTransform = source.m_Transform;
            GameObject clone = new GameObject(source.name, sourceTransform is RectTransform);
            clone.m_ActiveSelf = source.m_ActiveSelf;
            clone.tag = source.tag;
            clone.layer = source.layer;
            clone.isStatic = source.isStatic;
            clone.hideFlags = source.hideFlags;
            Transform transform = clone.m_Transform;
            transform.CopyLocalFrom(sourceTransform);
            if ((object)parent != null)
            {
                transform.m_Parent = parent;
                parent.m_Children.Add(transform);
            }
            map[source] = clone;
            map[sourceTransform] = transform;

            foreach (Component component in source.m_Components)
            {
                if (component is Transform || component.m_Destroyed)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(component.GetType(), true);
                Behaviour behaviour = copy as Behaviour;
                if ((object)behaviour != null)
                {
                    behaviour.enabledFlag = ((Behaviour)component).enabledFlag;
                }
                clone.Attach(copy);
                map[component] = copy;
                sources.Add(component);
            }

            foreach (Transform child in sourceTransform.m_Children)
            {
                CloneObjects(child.m_GameObject, transform, map, sources);
            }
            return clone;
        }

        private static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo field in CopiedOf(source.GetType()))
            {
                field.SetValue(target, CloneValue(field.GetValue(source), map, depth));
            }
        }

        private static object CloneValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            Type type = value.GetType();
            if (type.IsValueType || value is string || value is Delegate)
            {
                return value;
            }
            object mapped;
            if (map.TryGetValue(value, out mapped))
            {
                return mapped;
            }
            if (value is Object || depth >= k_MaxDepth)
            {
                // References outside the cloned hierarchy (prefabs, assets, other objects) stay as they are.
                return value;
            }

            if (type.IsArray && type.GetArrayRank() == 1)
            {
                Array source = (Array)value;
                Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
                map[value] = copy;
                for (int i = 0; i < source.Length; i++)
                {
                    copy.SetValue(CloneValue(source.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (IsList(type))
            {
                IList source = (IList)value;
                IList copy = (IList)Activator.CreateInstance(type, source.Count);
                map[value] = copy;
                for (int i = 0; i < source.Count; i++)
                {
                    copy.Add(CloneValue(source[i], map, depth + 1));
                }
                return copy;
            }
            // A dictionary is copied entry by entry here: the keys are kept as they are and the
            // values are cloned. Unity's serializer does not serialize Dictionary fields, so
            // Unity's Instantiate leaves such a field as the clone's own constructor made it.
            if (value is IDictionary && type.GetConstructor(Type.EmptyTypes) != null)
            {
                IDictionary source = (IDictionary)value;
                IDictionary copy = (IDictionary)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (DictionaryEntry entry in source)
                {
                    copy[entry.Key] = CloneValue(entry.Value, map, depth + 1);
                }
                return copy;
            }
            if (IsSerializableClass(type))
            {
                object copy = Activator.CreateInstance(type, true);
                map[value] = copy;
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            // Any other class that is not [Serializable] stays shared between the source and the
            // clone here. Unity's Instantiate does not copy such a field, so the clone keeps the
            // value its constructor gave it.
            return value;
        }
    }
}
