/*
 * Adapts the canvas to wide screens when it is enabled. At an aspect ratio of 1.9 or more, it sets
 * the scaler's width/height match and insets the indent panel from the sides and bottom.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    /// <summary>Handles game screen resolution change, so it fits different aspect ratios.</summary>
    public class UICanvasVariant : MonoBehaviour
    {
        [SerializeField] private CanvasScaler canvasScaler;
        [SerializeField] private RectTransform indentPanel;
        [SerializeField] private int sideIndentValue;
        [SerializeField] private int bottomIndentValue;
        [SerializeField, Range(0, 1)] private float ultraWideScreenMatchWidth;
        /// <summary>
        /// Makes the inset happen once per component, so later OnEnable calls do not push the panel
        /// in further.
        /// </summary>
        private bool indentApplied;

        private void OnEnable()
        {
            float gameScreenAspectRatio = (float)Screen.width / (float)Screen.height;

            // Example: 2340×1080 gives 2.17 and counts as ultra-wide, while 1920×1080 gives 1.78
            // and leaves the scaler unchanged.
            if (gameScreenAspectRatio >= 1.9f) //If ultra wide screen
            {
                canvasScaler.matchWidthOrHeight = ultraWideScreenMatchWidth;

                if (indentPanel != null && !indentApplied)
                {
                    Vector2 tmpMin = indentPanel.offsetMin;
                    tmpMin.x += sideIndentValue;
                    // The left and bottom edges move inward, and the right edge below moves in by
                    // the same side amount; the top edge is not changed.
                    tmpMin.y += bottomIndentValue;
                    indentPanel.offsetMin = tmpMin;

                    Vector2 tmpMax = indentPanel.offsetMax;
                    tmpMax.x -= sideIndentValue;
                    indentPanel.offsetMax = tmpMax;
                    indentApplied = true;
                }
            }
        }
    }
}
