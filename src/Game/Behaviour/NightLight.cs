/*
 * On Show, fades a tk2d sprite in along with its particles. On Hide, stops the particles, fades
 * the sprite out and returns the object to the pool.
 */
using DG.Tweening;
using UnityEngine;


namespace Game.Behaviour
{
	public class NightLight : MonoBehaviour
	{
		[SerializeField]
		private ParticleSystem particles;
		[SerializeField]
		private tk2dSprite spriteImage;
		[SerializeField]
		private float appearenceTime = 0.3f;

		public void Show()
		{
			particles.Play (true);

			Color color = spriteImage.color;
			color.a = 0;
			spriteImage.color = color;

			DOVirtual.Float (0, 1, appearenceTime, value => {
				color.a = value;
				spriteImage.color = color;
			});
		}

		public void Hide()
		{
			particles.Stop (true);

			Color color = spriteImage.color;
			// The fade always starts from alpha 1, whatever the current alpha is.
			DOVirtual.Float (1, 0, appearenceTime, value => {
				color.a = value;
				spriteImage.color = color;
			}).OnComplete (() => {
				GameObjectsPool.ReturnObject(gameObject);
			});
		}
	}
}
