/*
 * Plays a three-step new-enemy tutorial through an internal class. The constructor builds one
 * message key per step from the base template. RunTutorial reports each step to analytics, shows
 * its message, and waits in WaitForStepComplete until the message's completion lambda sets
 * nextStep. Steps 1 and 2 show the villain character (FUN, then EVIL) without highlights; step 3
 * highlights the base class's objects after a delay of 2.
 */
using System.Collections;
using System.Collections.Generic;
using Game.Analytics;
using Game.Base;
using Game.Base.Configs;
using Game.Base.TutorialComponents;
using Game.Controllers;
using Game.UI;
using UnityEngine;

namespace Game.Base.Tutorial
{
	internal class SkeletonBossUnitTutorialHandler : EnemyUnitTutorialHandler
	{
		private string message1;
		private string message2;
		private string message3;
		public SkeletonBossUnitTutorialHandler (UnityEngine.GameObject[] highlightObjects, string unitTypeName, CameraController cameraController, EnemyUnitTutorialHandler.SendEventTutorialMessageDelegate showTutorialMessageDelegate) : base (highlightObjects, unitTypeName, cameraController, showTutorialMessageDelegate)
		{
			this.message1 = string.Format (NEW_ENEMY_TUTORIAL_TEMPLATE_MESSAGE, unitTypeName, 1);
			this.message2 = string.Format (NEW_ENEMY_TUTORIAL_TEMPLATE_MESSAGE, unitTypeName, 2);
			this.message3 = string.Format (NEW_ENEMY_TUTORIAL_TEMPLATE_MESSAGE, unitTypeName, 3);
		}

		public override IEnumerator RunTutorial()
		{
			//Unit tutorial
			NotifyTutorialStep (1);
			ShowEvilCharMessage (this.message1, false, TutorialMessageComponent.EvilCharEmotion.FUN, (() => {
				this.nextStep = true;
			}), false);
			yield return WaitForStepComplete ();

			NotifyTutorialStep (2);
			ShowEvilCharMessage (this.message2, false, TutorialMessageComponent.EvilCharEmotion.EVIL, (() => {
				this.nextStep = true;
			}), false);
			yield return WaitForStepComplete ();
			NotifyTutorialStep (3);
			ShowMessageWithHiglight (this.message3, false, (() => {
				this.nextStep = true;
			}), false, true);
			yield return WaitForStepComplete ();
			// Runs only after the step 3 message completes, clearing the active flag and recording
			// the pass.
			CompleteTutorial ();
		}
	}
}
