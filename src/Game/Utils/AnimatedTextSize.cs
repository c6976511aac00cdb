/*
 * Copies the float size to the text's font size every frame, in edit mode as well, so that an
 * animation can drive it as a float. The value is truncated, so 14.7 becomes 14.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Utils
{
    [ExecuteInEditMode]
    public class AnimatedTextSize : MonoBehaviour
    {
        [SerializeField]
        private Text text;

        [SerializeField]
        public float size;

        private void Update()
        {
            if (text.fontSize != size)
            {
                text.fontSize = (int)size;
            }
        }
    }
}
