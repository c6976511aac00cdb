// Stand-in for the Unity engine's serialization rules (UnityEngine), shared by the prefab reader, .asset files,
// JsonUtility and Instantiate: a game type's serialized fields are its public and [SerializeField] instance fields
// (base classes' included; not [NonSerialized], static, readonly or const). For engine-declared types (from this Stubs
// assembly, e.g. Text, Image) every instance field counts, public or private, except delegates and [NonSerialized]
// ones; the engine's core classes (Object, Component, Behaviour, MonoBehaviour, Transform, ScriptableObject) keep
// their own state outside this.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Cache = new Dictionary<Type, FieldInfo[]>();
        static readonly HashSet<Type> s_CoreTypes = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform),
            typeof(RectTransform), typeof(ScriptableObject), typeof(GameObject), typeof(object), typeof(ValueType)
        };

        internal static bool IsEngineType(Type type) => type.Assembly == typeof(Object).Assembly;

        internal static FieldInfo[] Of(Type type)
        {
            if (s_Cache.TryGetValue(type, out FieldInfo[] fields)) return fields;
            var list = new List<FieldInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && !s_CoreTypes.Contains(t); t = t.BaseType)
            {
                bool engine = IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), true)) list.Add(f);
                }
            }
            fields = list.ToArray();
            s_Cache[type] = fields;
            return fields;
        }

        internal static FieldInfo Find(Type type, string name)
        {
            foreach (FieldInfo f in Of(type))
                if (f.Name == name) return f;
            return null;
        }

        // Game classes and structs Unity would serialize by value: [Serializable] and not from the .NET library.
        internal static bool IsSerializableValue(Type type)
        {
            if (IsEngineType(type)) return true;
            if (!type.IsDefined(typeof(SerializableAttribute), false)) return false;
            string ns = type.Namespace ?? "";
            return ns != "System" && !ns.StartsWith("System.");
        }

        internal static object CreateInstance(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(type, true);
            return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
        }

        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        static bool s_ReferencesLoaded;

        internal static Type FindType(string name)
        {
            if (s_Types.TryGetValue(name, out Type found)) return found;
            found = FindLoadedType(name);
            if (found == null && !s_ReferencesLoaded)
            {
                s_ReferencesLoaded = true;
                LoadAssembliesBesideBuild();
                found = FindLoadedType(name);
            }
            if (found != null) s_Types[name] = found;
            return found;
        }

        // The game's assembly may not be loaded yet when a prefab names its types: load the assemblies beside the build.
        static void LoadAssembliesBesideBuild()
        {
            var loaded = new HashSet<string>();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) loaded.Add(assembly.GetName().Name);
            foreach (string file in System.IO.Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                if (loaded.Contains(System.IO.Path.GetFileNameWithoutExtension(file))) continue;
                try { Assembly.LoadFrom(file); }
                catch (BadImageFormatException) { }
            }
        }

        static Type FindLoadedType(string name)
        {
            Type found = null;
            string candidate = name;
            while (found == null)
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    found = assembly.GetType(candidate);
                    if (found != null) break;
                }
                int dot = candidate.LastIndexOf('.');
                if (found != null || dot < 0) break;
                candidate = candidate.Substring(0, dot) + "+" + candidate.Substring(dot + 1);
            }
            return found;
        }
    }
}
