/*
 * Moves a hint arrow 50 local units right and back in a looping yoyo while the object is enabled,
 * and puts it back at its starting position when disabled.
 */
using DG.Tweening;
using UnityEngine;

namespace Game.UI
{
    public class ArrowHint : MonoBehaviour
    {
        private Tweener tweener;
        private Vector3 initialPosition;

		private void OnEnable()
		{
			initialPosition = transform.localPosition;
			tweener = transform.DOLocalMoveX(transform.localPosition.x + 50, 0.6f).SetLoops(1000, LoopType.Yoyo);
			// Dividing by Time.timeScale cancels the global time scale: at timeScale 0.5 the tween
			// runs at 2, so the arrow looks equally fast.
			tweener.timeScale = 1/Time.timeScale;
		}

		private void OnDisable()
		{
			if(tweener != null)
			{
				tweener.Kill();
			}
			transform.localPosition = initialPosition;
		}

        /// <summary>
        /// Reapplies the same compensation after Time.timeScale has changed.
        /// </summary>
        internal void UpdateSpeedToTimeScale()
		{
			if (tweener != null)
			{
				tweener.timeScale = 1/Time.timeScale;
			}
		}
    }
}
