// Stand-in for the Unity engine's ScriptableObject and TextAsset (UnityEngine): plain data objects; a TextAsset holds
// the bytes of a file and decodes them as text (UTF-8, byte-order mark removed).
using System;
using System.IO;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)SerializedFields.CreateInstance(typeof(T));
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public byte[] bytes => m_Bytes;

        public string text
        {
            get
            {
                using (var reader = new StreamReader(new MemoryStream(m_Bytes), true))
                    return reader.ReadToEnd();
            }
        }
    }
}
