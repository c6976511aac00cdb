// Stand-in for the Unity engine's LayerMask (UnityEngine): layer names of a project with the built-in layers.
namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        public static int NameToLayer(string layerName) => System.Array.IndexOf(s_Names, layerName);
    }
}
