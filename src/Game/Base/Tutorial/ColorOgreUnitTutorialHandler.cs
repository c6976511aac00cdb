/*
 * Plays a four-step new-enemy tutorial. The constructor turns the base key template into one
 * message key per step, and RunTutorial shows the keys in order. Each step reports its number to
 * analytics, shows a message whose completion lambda sets nextStep, and waits for that flag. Steps
 * 1 and 2 use the villain character without highlights; steps 3 and 4 highlight the base class's
 * objects.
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
	public class ColorOgreUnitTutorialHandler : EnemyUnitTutorialHandler
	{
		private string message1;
		private string message2;
		private string message3;
		private string message4;
		public ColorOgreUnitTutorialHandler (UnityEngine.GameObject[] highlightObjects, string unitTypeName, CameraController cameraController, EnemyUnitTutorialHandler.SendEventTutorialMessageDelegate showTutorialMessageDelegate) : base (highlightObjects, unitTypeName, cameraController, showTutorialMessageDelegate)
		{
			// With unitTypeName "x" this yields "tutorial_new_enemy_x_message_step_1"; the other
			// keys differ only in the final number.
			this.message1 = string.Format (NEW_ENEMY_TUTORIAL_TEMPLATE_MESSAGE, unitTypeName, 1);
			this.message2 = string.Format (NEW_ENEMY_TUTORIAL_TEMPLATE_MESSAGE, unitTypeName, 2);
			this.message3 = string.Format (NEW_ENEMY_TUTORIAL_TEMPLATE_MESSAGE, unitTypeName, 3);
			this.message4 = string.Format (NEW_ENEMY_TUTORIAL_TEMPLATE_MESSAGE, unitTypeName, 4);
		}

		public override IEnumerator RunTutorial()
		{
			//Unit tutorial
			NotifyTutorialStep (1);
			ShowEvilCharMessage (this.message1, false, TutorialMessageComponent.EvilCharEmotion.STUNNED, (() => {
				this.nextStep = true;
			}), false);
			yield return WaitForStepComplete ();
			NotifyTutorialStep (2);
			ShowEvilCharMessage (this.message2, false, TutorialMessageComponent.EvilCharEmotion.EVIL, (() => {
				this.nextStep = true;
			}), false);
			yield return WaitForStepComplete ();
			NotifyTutorialStep (3);
			// The trailing true is pause, which delays this message by 2 instead of 0.
			ShowMessageWithHiglight (this.message3, false, (() => {
				this.nextStep = true;
			}), false, true);
			yield return WaitForStepComplete ();
			NotifyTutorialStep (4);
			ShowMessageWithHiglight (this.message4, false, (() => {
				this.nextStep = true;
			}), false);
			yield return WaitForStepComplete ();
			CompleteTutorial ();
		}
	}
}
