/*
 * Moves an aura particle system onto one of three anchor transforms, chosen by level.
 */
using UnityEngine;

namespace Game.Behaviour
{
    public class AttackAura : MonoBehaviour
    {
        [SerializeField]
        private ParticleSystem auraObject;

        [SerializeField]
        private Transform level1Position;

        [SerializeField]
        private Transform level2Position;

        [SerializeField]
        private Transform level3Position;

        /// <summary>
        /// Levels 1 and 2 pick their own anchors; any other number, including 0 or 4, falls to the
        /// level-3 anchor.
        /// </summary>
        public void SetupForLevel(int levelNum)
        {
            Transform levelPosition = null;

            if (levelNum == 1)
            {
                levelPosition = level1Position;
            } else if (levelNum == 2) {
                levelPosition = level2Position;
            } else {
                levelPosition = level3Position;
            }

            // After reparenting, local position and rotation are zeroed so the aura sits exactly
            // on the anchor.
            auraObject.gameObject.transform.parent = levelPosition;
            auraObject.gameObject.transform.localPosition = Vector3.zero;
            auraObject.gameObject.transform.localRotation = Quaternion.identity;
        }
    }
}
