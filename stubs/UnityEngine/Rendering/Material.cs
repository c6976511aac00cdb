// Stand-in for the Unity engine's Material, Shader and MaterialPropertyBlock (UnityEngine): named colour
// properties and a main texture, kept in memory.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        Shader() { }

        /// <summary>
        /// Any name gives a shader here, made on first request and reused; Unity's Shader.Find
        /// returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!s_Shaders.TryGetValue(name, out Shader shader))
                s_Shaders[name] = shader = new Shader { name = name };
            return shader;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }

        Material() { }
        public Material(Shader shader) { this.shader = shader; }

        public void SetColor(string name, Color value) => m_Colors[name] = value;
    }

    public class MaterialPropertyBlock
    {
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

        public void SetColor(string name, Color value) => m_Colors[name] = value;

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            m_Colors.Clear();
            foreach (var pair in other.m_Colors) m_Colors[pair.Key] = pair.Value;
        }
    }
}
