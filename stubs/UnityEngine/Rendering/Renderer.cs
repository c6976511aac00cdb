// Stand-in for the Unity engine's Renderer, MeshRenderer and SpriteRenderer (UnityEngine): keep the material, the
// property block, the colour and sprite the game sets; bounds are a box around the transform's position.
namespace UnityEngine
{
    public class Renderer : Component
    {
        MaterialPropertyBlock m_PropertyBlock = new MaterialPropertyBlock();
        Vector3 m_Size;

        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }

        public Bounds bounds
        {
            get => new Bounds(transform.position, m_Size);
            set => m_Size = value.size;
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties) => properties.CopyFrom(m_PropertyBlock);
        public void SetPropertyBlock(MaterialPropertyBlock properties) => m_PropertyBlock.CopyFrom(properties);
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }
}
