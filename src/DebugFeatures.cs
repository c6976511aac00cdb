/*
 * Counts mouse presses inside a 200-pixel square at the screen's top-left corner and calls
 * ToggleUI once three land within tapTime seconds of the first. The static ShowUI flag is shared
 * by every instance.
 */
using UnityEngine;

public class DebugFeatures : MonoBehaviour {

    static bool showUI = true;
    int tapCount;
    float tapStartTime;
    [SerializeField]
    float tapTime = 1.0f;
    static DebugFeatures instance;

    public static bool ShowUI {
        get { return DebugFeatures.showUI; }
        set { DebugFeatures.showUI = value; }
    }

    void Awake() {

        Destroy(this.gameObject);
    }

    void Update () {
        bool isTap = false;
        if (Input.GetMouseButtonDown(0)) {
            if (Input.mousePosition.x <= 200) {
                if (Input.mousePosition.y >= Screen.height - 200) {
                    isTap = true;
                }
            }
        }
        
        // The window is timed from the first tap. With tapTime 1, taps at 0, 0.5 and 1.2 seconds
        // reset the count first, leaving it at 1.
        if (Time.time - tapStartTime > tapTime) {
            tapCount = 0;
        }

        if (isTap)
        {
            tapCount +=1;
        }

        if ( isTap && tapCount == 1 ) {
            tapStartTime = Time.time;
        }

        if ( tapCount >= 3) {
            ToggleUI();
            // Reset
            tapCount = 0;
            tapStartTime = -1;
        }
    }

    void ToggleUI() {
    }

}
