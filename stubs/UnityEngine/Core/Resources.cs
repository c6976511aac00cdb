// Stand-in for the Unity engine's Resources (UnityEngine): loads from <AppContext.BaseDirectory>/Resources by path
// without extension. .prefab -> template GameObject (PrefabReader; a component type gives that component of the
// root), .asset -> ScriptableObject of the requested type filled from JSON, .txt/.xml/.json/.bytes -> TextAsset,
// anything else (art: .png, .wav, .mat ...) -> a blank object of the requested type (or Texture2D/AudioClip/Material
// by extension for an untyped load). Missing file -> null. Loaded assets are cached per file until Engine.Reset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Load resolves the folder part of the path level by level, then tries each same-named file in
    /// ordinal order until one loads as the requested type; LoadAll gathers every file below a
    /// folder that loads as T. Both go through LoadFile and one cache, keyed by file, or by file
    /// and type for .asset and art files, that lives until ClearCache.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            string[] parts = path.Trim('/').Split('/');
            string dir = ResolveDirectory(parts, parts.Length - 1);
            if (dir == null) return null;
            string name = parts[parts.Length - 1];
            foreach (string file in Files(dir, false))
            {
                if (!string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase)) continue;
                Object asset = LoadFile(file, systemTypeInstance);
                if (asset != null) return asset;
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string[] parts = path.Trim('/').Split('/');
            string dir = ResolveDirectory(parts, path.Trim('/').Length == 0 ? 0 : parts.Length);
            var result = new List<T>();
            if (dir == null) return result.ToArray();
            foreach (string file in Files(dir, true))
                if (LoadFile(file, typeof(T)) is T asset) result.Add(asset);
            return result.ToArray();
        }

        internal static void ClearCache() => s_Cache.Clear();

        // Directory of the first `count` path parts, matched case-insensitively when no exact match exists.
        static string ResolveDirectory(string[] parts, int count)
        {
            string dir = Root;
            for (int i = 0; i < count; i++)
            {
                if (!Directory.Exists(dir)) return null;
                string exact = Path.Combine(dir, parts[i]);
                if (Directory.Exists(exact)) { dir = exact; continue; }
                dir = Array.Find(Directory.GetDirectories(dir), d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase));
                if (dir == null) return null;
            }
            return Directory.Exists(dir) ? dir : null;
        }

        static string[] Files(string dir, bool recursive)
        {
            string[] files = Directory.GetFiles(dir, "*", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
            files = Array.FindAll(files, f => !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase));
            Array.Sort(files, StringComparer.Ordinal);
            return files;
        }

        static Object LoadFile(string file, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".prefab":
                {
                    if (!(Cached(file, () => Named(PrefabReader.Parse(File.ReadAllText(file)), name)) is GameObject go)) return null;
                    if (type.IsInstanceOfType(go)) return go;
                    return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
                }
                case ".asset":
                {
                    // This stub builds the object as the requested ScriptableObject type whatever
                    // the file holds, and each requested type gets its own cached instance. Unity
                    // keeps one object per asset with its stored type, and returns null when the
                    // requested type does not match it.
                    if (!typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract) return null;
                    Object asset = Cached(file + "|" + type.FullName, () => Named(ReadAsset(file, type), name));
                    return asset;
                }
                case ".txt":
                case ".xml":
                case ".json":
                case ".bytes":
                    if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
                    return Cached(file, () => Named(new TextAsset(File.ReadAllBytes(file)), name));
                default:
                {
                    Type artType = type != typeof(Object) ? type : DefaultArtType(Path.GetExtension(file).ToLowerInvariant());
                    if (artType == null || artType.IsAbstract || typeof(GameObject).IsAssignableFrom(artType) || typeof(Component).IsAssignableFrom(artType)
                        || typeof(TextAsset).IsAssignableFrom(artType) || typeof(ScriptableObject).IsAssignableFrom(artType)) return null;
                    return Cached(file + "|" + artType.FullName, () => Named((Object)Activator.CreateInstance(artType, true), name));
                }
            }
        }

        static Type DefaultArtType(string extension)
        {
            switch (extension)
            {
                case ".png":
                case ".jpg":
                    return typeof(Texture2D);
                case ".wav":
                case ".mp3":
                case ".ogg":
                    return typeof(AudioClip);
                case ".mat":
                    return typeof(Material);
                default:
                    return null;
            }
        }

        static Object ReadAsset(string file, Type type)
        {
            var asset = (ScriptableObject)SerializedFields.CreateInstance(type);
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), PrefabReader.Options))
                new JsonFieldReader(null, true).Populate(asset, doc.RootElement);
            return asset;
        }

        static Object Named(Object asset, string name)
        {
            asset.name = name;
            return asset;
        }

        static Object Cached(string key, Func<Object> load)
        {
            if (s_Cache.TryGetValue(key, out Object asset)) return asset;
            asset = load();
            s_Cache[key] = asset;
            return asset;
        }
    }
}
