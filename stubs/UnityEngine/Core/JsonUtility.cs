// Stand-in for the Unity engine's JsonUtility (UnityEngine): fills a new object's serialized fields from JSON with
// the same rules as the prefab reader; unknown keys are ignored, as Unity does.
using System;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            object result = SerializedFields.CreateInstance(type);
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json, PrefabReader.Options))
                    new JsonFieldReader(null, false).Populate(result, doc.RootElement);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            return result;
        }
    }
}
