// Stand-in for the Unity engine's prefab and serialized-asset loading (UnityEngine): reads the project's prefab JSON
// ({"name","active","tag","layer","components":[{"type","enabled","fields"}],"children":[...]}) into an inactive
// template GameObject tree (no Awake; Instantiate clones it into the scene), and fills serialized fields from JSON for
// prefabs, .asset files and JsonUtility. Values: numbers, strings, enums by name or number, [x,y(,z(,w))] for vectors
// and colours, arrays/List<T>, nested [Serializable] objects, {"ref":"A/B"(,"type":"T")} for an object of the same
// prefab by path from its root, {"res":"path"(,"type":"T")} for Resources.Load(path, T or the field's type). Engine
// types also take their public settable properties (e.g. Text.text, Graphic.color), also when a game class derives
// from them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class PrefabReader
    {
        internal static readonly JsonDocumentOptions Options = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip
        };

        public static GameObject Parse(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json, Options))
            {
                var pending = new List<(Component, JsonElement)>();
                GameObject root = Build(doc.RootElement, null, pending);
                var reader = new JsonFieldReader(root, true);
                foreach ((Component component, JsonElement fields) in pending) reader.Populate(component, fields);
                return root;
            }
        }

        static GameObject Build(JsonElement e, GameObject parent, List<(Component, JsonElement)> pending)
        {
            var go = new GameObject(e.TryGetProperty("name", out JsonElement n) ? n.GetString() : "GameObject", true);
            if (e.TryGetProperty("active", out JsonElement active)) go.m_ActiveSelf = active.GetBoolean();
            if (e.TryGetProperty("tag", out JsonElement tag)) go.tag = tag.GetString();
            if (e.TryGetProperty("layer", out JsonElement layer)) go.layer = layer.GetInt32();
            if (parent != null)
            {
                go.m_Transform.m_Parent = parent.m_Transform;
                parent.m_Transform.m_Children.Add(go.m_Transform);
            }
            if (e.TryGetProperty("components", out JsonElement components))
            {
                foreach (JsonElement c in components.EnumerateArray())
                {
                    string typeName = c.GetProperty("type").GetString();
                    Type type = SerializedFields.FindType(typeName);
                    if (type == null || !typeof(Component).IsAssignableFrom(type))
                    {
                        Debug.LogError("Prefab '" + go.name + "': no component type '" + typeName + "'");
                        continue;
                    }
                    Component component = go.CreateComponent(type);
                    if (c.TryGetProperty("enabled", out JsonElement enabled))
                    {
                        if (component is Behaviour b) b.m_Enabled = enabled.GetBoolean();
                        else type.GetProperty("enabled")?.SetValue(component, enabled.GetBoolean());
                    }
                    if (c.TryGetProperty("fields", out JsonElement fields)) pending.Add((component, fields));
                }
            }
            if (e.TryGetProperty("children", out JsonElement children))
                foreach (JsonElement child in children.EnumerateArray()) Build(child, go, pending);
            return go;
        }
    }

    internal sealed class JsonFieldReader
    {
        readonly GameObject m_Root;
        readonly bool m_WarnUnknown;

        internal JsonFieldReader(GameObject root, bool warnUnknown)
        {
            m_Root = root;
            m_WarnUnknown = warnUnknown;
        }

        internal void Populate(object target, JsonElement fields)
        {
            Type type = target.GetType();
            foreach (JsonProperty p in fields.EnumerateObject())
            {
                FieldInfo f = SerializedFields.Find(type, p.Name);
                if (f != null)
                {
                    f.SetValue(target, Read(p.Value, f.FieldType));
                    continue;
                }
                PropertyInfo property = type.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public);
                // Unity's serializer fills fields only and never calls property setters, so
                // setting public properties of engine types is behaviour only this stub has.
                if (property != null && property.CanWrite && SerializedFields.IsEngineType(property.DeclaringType))
                {
                    property.SetValue(target, Read(p.Value, property.PropertyType));
                    continue;
                }
                if (m_WarnUnknown) Debug.LogWarning("No serialized field '" + p.Name + "' in " + type.FullName);
            }
        }

        internal object Read(JsonElement e, Type type)
        {
            if (e.ValueKind == JsonValueKind.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (type == typeof(bool)) return e.ValueKind == JsonValueKind.Number ? e.GetDouble() != 0 : e.GetBoolean();
            if (type.IsEnum)
                return e.ValueKind == JsonValueKind.String ? Enum.Parse(type, e.GetString()) : Enum.ToObject(type, e.GetInt64());
            if (type.IsPrimitive || type == typeof(decimal)) return Number(e, type);
            if (typeof(Object).IsAssignableFrom(type)) return ReadObjectReference(e, type);
            if (type.IsArray)
            {
                Type elementType = type.GetElementType();
                var items = new List<object>();
                foreach (JsonElement item in e.EnumerateArray()) items.Add(Read(item, elementType));
                Array array = Array.CreateInstance(elementType, items.Count);
                for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type elementType = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement item in e.EnumerateArray()) list.Add(Read(item, elementType));
                return list;
            }
            if (e.ValueKind == JsonValueKind.Array) return Construct(e, type);
            if (e.ValueKind == JsonValueKind.Object)
            {
                object instance = SerializedFields.CreateInstance(type);
                Populate(instance, e);
                return instance;
            }
            throw new FormatException("Cannot read " + e.GetRawText() + " as " + type.FullName);
        }

        static object Number(JsonElement e, Type type)
        {
            double d = e.ValueKind == JsonValueKind.String ? double.Parse(e.GetString(), CultureInfo.InvariantCulture) : e.GetDouble();
            return Convert.ChangeType(d, type, CultureInfo.InvariantCulture);
        }

        // Vectors, colours, quaternions, rects: [a, b, ...] given to the constructor with as many number parameters.
        static object Construct(JsonElement e, Type type)
        {
            int count = e.GetArrayLength();
            foreach (ConstructorInfo ctor in type.GetConstructors())
            {
                ParameterInfo[] parameters = ctor.GetParameters();
                if (parameters.Length != count || !Array.TrueForAll(parameters, p => p.ParameterType.IsPrimitive)) continue;
                var args = new object[count];
                int i = 0;
                foreach (JsonElement item in e.EnumerateArray())
                {
                    args[i] = Number(item, parameters[i].ParameterType);
                    i++;
                }
                return ctor.Invoke(args);
            }
            throw new FormatException("Cannot read " + e.GetRawText() + " as " + type.FullName);
        }

        object ReadObjectReference(JsonElement e, Type type)
        {
            if (e.TryGetProperty("res", out JsonElement res))
                return Resources.Load(res.GetString(), e.TryGetProperty("type", out JsonElement resType) ? SerializedFields.FindType(resType.GetString()) : type);
            if (!e.TryGetProperty("ref", out JsonElement path)) throw new FormatException("Expected {\"ref\"} or {\"res\"}: " + e.GetRawText());
            if (m_Root == null)
            {
                Debug.LogWarning("A {\"ref\"} outside a prefab is ignored: " + e.GetRawText());
                return null;
            }
            Transform target = m_Root.m_Transform.FindPath(path.GetString());
            if (target == null)
            {
                Debug.LogError("Prefab '" + m_Root.name + "': no object at '" + path.GetString() + "'");
                return null;
            }
            Type wanted = e.TryGetProperty("type", out JsonElement t) ? SerializedFields.FindType(t.GetString()) : type;
            if (wanted == null || wanted == typeof(GameObject) || wanted == typeof(Object)) return target.gameObject;
            Component component = target.gameObject.GetComponent(wanted);
            if (component == null) Debug.LogError("Prefab '" + m_Root.name + "': no " + wanted.Name + " at '" + path.GetString() + "'");
            return component;
        }
    }
}
