// Stand-in for the Unity engine's Camera (UnityEngine): an orthographic camera mapping screen pixels to world units
// around its transform's position (rotation ignored).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float depth;
        public float orthographicSize = 5f;

        float aspect => Screen.height == 0 ? 1f : (float)Screen.width / Screen.height;

        public static Camera main
        {
            get
            {
                Camera best = null;
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (!camera.enabled || !camera.gameObject.activeInHierarchy) continue;
                    // A camera named "Main Camera" also qualifies here, while Unity picks
                    // Camera.main by the MainCamera tag alone.
                    if (camera.gameObject.tag != "MainCamera" && camera.name != "Main Camera") continue;
                    if (best == null) best = camera;
                }
                return best;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 origin = transform.position;
            float halfHeight = orthographicSize;
            float halfWidth = orthographicSize * aspect;
            float w = Screen.width == 0 ? 1f : Screen.width;
            float h = Screen.height == 0 ? 1f : Screen.height;
            return new Vector3(
                origin.x + (position.x / w * 2f - 1f) * halfWidth,
                origin.y + (position.y / h * 2f - 1f) * halfHeight,
                origin.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 origin = transform.position;
            float halfHeight = orthographicSize == 0f ? 1f : orthographicSize;
            float halfWidth = halfHeight * aspect;
            return new Vector3(
                ((position.x - origin.x) / halfWidth + 1f) / 2f * Screen.width,
                ((position.y - origin.y) / halfHeight + 1f) / 2f * Screen.height,
                position.z - origin.z);
        }
    }
}
