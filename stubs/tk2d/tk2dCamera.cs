// Stand-in for 2D Toolkit's tk2dCamera (global namespace): ScreenExtents, the visible area in camera space, from the
// orthographic size of the Camera on the same object and the screen's aspect (the screen in pixels without one).
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
    public Rect ScreenExtents
    {
        get
        {
            Camera cam = GetComponent<Camera>();
            float aspect = Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;
            float height = cam != null ? cam.orthographicSize * 2f : Screen.height;
            float width = cam != null ? height * aspect : Screen.width;
            return new Rect(-width / 2f, -height / 2f, width, height);
        }
    }
}
