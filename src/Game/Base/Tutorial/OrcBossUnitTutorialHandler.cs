/*
 * Plays a three-step new-enemy tutorial. The constructor builds one message key per step from the
 * base template, and RunTutorial shows them in order. Each step is reported to analytics first,
 * then the coroutine blocks in WaitForStepComplete until the message's completion lambda sets
 * nextStep. Only step 1 uses the villain character; steps 2 and 3 highlight the base class's
 * objects, step 2 after a delay of 2.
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
	public class OrcBossUnitTutorialHandler : EnemyUnitTutorialHandler
	{
		private string message1;
		private string message2;
		private string message3;

		public OrcBossUnitTutorialHandler (UnityEngine.GameObject[] highlightObjects, string unitTypeName, CameraController cameraController, EnemyUnitTutorialHandler.SendEventTutorialMessageDelegate showTutorialMessageDelegate) : base (highlightObjects, unitTypeName, cameraController, showTutorialMessageDelegate)
		{
			this.message1 = string.Format (NEW_ENEMY_TUTORIAL_TEMPLATE_MESSAGE, unitTypeName, 1);
			this.message2 = string.Format (NEW_ENEMY_TUTORIAL_TEMPLATE_MESSAGE, unitTypeName, 2);
			this.message3 = string.Format (NEW_ENEMY_TUTORIAL_TEMPLATE_MESSAGE, unitTypeName, 3);
		}

		public override IEnumerator RunTutorial()
		{
			//Unit tutorial
			NotifyTutorialStep (1);
			ShowEvilCharMessage (this.message1, false, TutorialMessageComponent.EvilCharEmotion.EVIL, (() => {
				this.nextStep = true;
			}), false);
			yield return WaitForStepComplete ();

			NotifyTutorialStep (2);
			ShowMessageWithHiglight (this.message2, false, (() => {
				this.nextStep = true;
			}), false, true);
			yield return WaitForStepComplete ();

			NotifyTutorialStep (3);
			ShowMessageWithHiglight (this.message3, false, (() => {
				this.nextStep = true;
			}), false);
			yield return WaitForStepComplete ();
			// Reached only after the third message completes; an unfinished message leaves the
			// coroutine waiting.
			CompleteTutorial ();
		}
	}
}
