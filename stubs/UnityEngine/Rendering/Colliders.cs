// Stand-in for the Unity engine's Collider, BoxCollider and CanvasRenderer (UnityEngine): components with no
// physics or drawing, only the enabled flag the game switches.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
    }

    public class CanvasRenderer : Component
    {
    }
}
