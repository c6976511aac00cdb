/*
 * An enemy boss that relocates. Move optionally pans the camera to the boss and plays one cycle of
 * the win animation. It then tweens the boss and the camera to the new position while raising the
 * MoveStart and MoveComplete events.
 */
using System;
using System.Collections;

using UnityEngine;

using Spine;
using Game.Base;
using Game.Base.Units;
using Game.Controllers;
using DG.Tweening;
using Spine.Unity;
using Game.Base.Confgis;

namespace Game.Behaviour
{
	public class OrcBossUnit : EnemyUnit
	{
		private CameraController cameraController;
		/// <summary>
		/// Assumes the data is OrcBossUnitData, and the cast throws for any other type.
		/// </summary>
		public int RunCols { get { return ((global::Game.Base.Units.OrcBossUnitData)unitData).runCols; } }

        private const string DESCRIPTION_KEY = "orc_boss_description";
        private const string NAME_KEY = "orc_boss_name";

        protected override string UnitNameKey { get { return NAME_KEY; } }
        protected override string DescriptionKey { get { return DESCRIPTION_KEY; } }

        public event Action MoveStart;
        public event Action MoveComplete;

		public void Move (Vector3 newPosition, float moveTime)
		{
			if (cameraController != null) {
				cameraController.DoMoveX (transform.position.x, 2000f, true).OnComplete (() => {
					StartCoroutine (MoveUnit (newPosition, moveTime));
				});
			} else {
				StartCoroutine (MoveUnit (newPosition, moveTime));
			}
		}

		IEnumerator MoveUnit(Vector3 newPosition, float moveTime)
		{
			animationComponent.state.SetAnimation (0, winAnimationName, true);
			// Waits one full length of the looping win animation before going back to idle.
			yield return new WaitForSeconds (animationComponent.state.Data.SkeletonData.FindAnimation (winAnimationName).Duration);
			animationComponent.state.SetAnimation (0, idleAnimationName, true);

			if (cameraController != null) {
				cameraController.DoMoveX (newPosition.x, moveTime, false);
			}

			transform.DOMove (newPosition, moveTime)
				.OnStart (() => {
					if (MoveStart != null) {
						MoveStart ();
					}
				})
				.OnComplete (() => {
					// MoveComplete fires 0.5 s after the tween ends, not immediately.
					Helpers.Invoke (
					() => {
						if (MoveComplete != null) {
							MoveComplete ();
						}
					},
					0.5f);
				});
		}

		/// <summary>
		/// Without a camera, Move skips both pans and only the boss moves.
		/// </summary>
		public void SetCamera(CameraController cameraController)
		{
			this.cameraController = cameraController;
		}
	}
}
