// Stand-in for the Unity engine's Object.Instantiate (UnityEngine): deep-clones a GameObject tree (names, active
// flags, tags, layers, transform values) and creates every component anew with its serialized fields copied (rules in
// SerializedFields: for engine types, all their instance fields, so engine components need no copy hook). References
// to objects inside the cloned tree are remapped to the clones, also inside arrays, lists and nested [Serializable]
// objects, which are copied by value as Unity does. Awake/OnEnable run on the clones that are active in the hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class Cloner
    {
        static readonly object Skip = new object();

        readonly Dictionary<Object, Object> m_Map = new Dictionary<Object, Object>();
        readonly Dictionary<object, object> m_Copies = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        readonly List<(Component source, Component clone)> m_Components = new List<(Component, Component)>();
        readonly List<GameObject> m_Clones = new List<GameObject>();

        internal static Object Instantiate(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var cloner = new Cloner();
            if (original is GameObject go) return cloner.CloneRoot(go);
            if (original is Component component)
            {
                cloner.CloneRoot(component.gameObject);
                return cloner.m_Map[component];
            }
            var copy = (Object)SerializedFields.CreateInstance(original.GetType());
            copy.name = original.name + "(Clone)";
            cloner.m_Map[original] = copy;
            cloner.CopyFields(original, copy);
            return copy;
        }

        GameObject CloneRoot(GameObject source)
        {
            GameObject root = CloneTree(source, null);
            root.name = source.name + "(Clone)";
            foreach ((Component source, Component clone) pair in m_Components)
            {
                CopyFields(pair.source, pair.clone);
                if (pair.source is Behaviour b) ((Behaviour)pair.clone).m_Enabled = b.m_Enabled;
            }
            foreach (GameObject go in m_Clones)
            {
                go.m_IsTemplate = false;
                Engine.Register(go);
            }
            if (root.activeInHierarchy) Engine.Activate(root);
            return root;
        }

        GameObject CloneTree(GameObject source, GameObject parent)
        {
            var go = new GameObject(source.name, true);
            m_Clones.Add(go);
            go.m_ActiveSelf = source.m_ActiveSelf;
            go.tag = source.tag;
            go.layer = source.layer;
            go.hideFlags = source.hideFlags;
            if (source.m_Transform.GetType() != typeof(Transform)) go.CreateComponent(source.m_Transform.GetType());
            go.m_Transform.CopyTransform(source.m_Transform);
            if (parent != null)
            {
                go.m_Transform.m_Parent = parent.m_Transform;
                parent.m_Transform.m_Children.Add(go.m_Transform);
            }
            m_Map[source] = go;
            m_Map[source.m_Transform] = go.m_Transform;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component clone = go.CreateComponent(c.GetType());
                m_Map[c] = clone;
                m_Components.Add((c, clone));
            }
            foreach (Transform child in source.m_Transform.m_Children) CloneTree(child.gameObject, go);
            return go;
        }

        void CopyFields(object source, object target)
        {
            foreach (FieldInfo f in SerializedFields.Of(source.GetType()))
            {
                object value = Copy(f.GetValue(source), SerializedFields.IsEngineType(f.DeclaringType));
                if (value != Skip) f.SetValue(target, value);
            }
        }

        object Copy(object value, bool engineField)
        {
            if (value == null) return null;
            if (value is Object o) return m_Map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type type = value.GetType();
            // The game's own structs without [Serializable] are copied whole in this stub, where
            // Unity does not serialize them and leaves them at default in the clone.
            if (value is string || type.IsPrimitive || type.IsEnum || (type.IsValueType && !type.IsDefined(typeof(SerializableAttribute), false))) return value;
            if (value is Delegate) return Skip;
            if (m_Copies.TryGetValue(value, out object done)) return done;
            if (value is Array array)
            {
                if (array.Rank != 1) return engineField ? value : Skip;
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                m_Copies[value] = copy;
                for (int i = 0; i < array.Length; i++)
                {
                    object element = Copy(array.GetValue(i), engineField);
                    copy.SetValue(element == Skip ? null : element, i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                m_Copies[value] = copy;
                foreach (object item in (IList)value)
                {
                    object element = Copy(item, engineField);
                    copy.Add(element == Skip ? null : element);
                }
                return copy;
            }
            if (SerializedFields.IsSerializableValue(type))
            {
                object copy = SerializedFields.CreateInstance(type);
                m_Copies[value] = copy;
                CopyFields(value, copy);
                return copy;
            }
            return engineField ? value : Skip;
        }
    }
}
