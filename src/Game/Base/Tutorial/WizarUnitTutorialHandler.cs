/*
 * Plays a four-step new-enemy tutorial. Steps 1 and 2 show the villain character (FUN, then EVIL)
 * without highlights; steps 3 and 4 highlight the base class's objects, step 3 after a delay of 2.
 * Around step 3 the first highlight object is briefly made a child of the second, but unlike the
 * other reparenting tutorials the highlight list itself is left unchanged.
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
	public class WizarUnitTutorialHandler : EnemyUnitTutorialHandler
	{
		private string message1;
		private string message2;
		private string message3;
		private string message4;
		public WizarUnitTutorialHandler (UnityEngine.GameObject[] highlightObjects, string unitTypeName, CameraController cameraController, EnemyUnitTutorialHandler.SendEventTutorialMessageDelegate showTutorialMessageDelegate) : base (highlightObjects, unitTypeName, cameraController, showTutorialMessageDelegate)
		{
			this.message1 = string.Format (NEW_ENEMY_TUTORIAL_TEMPLATE_MESSAGE, unitTypeName, 1);
			this.message2 = string.Format (NEW_ENEMY_TUTORIAL_TEMPLATE_MESSAGE, unitTypeName, 2);
			this.message3 = string.Format (NEW_ENEMY_TUTORIAL_TEMPLATE_MESSAGE, unitTypeName, 3);
			this.message4 = string.Format (NEW_ENEMY_TUTORIAL_TEMPLATE_MESSAGE, unitTypeName, 4);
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
			// Needs at least two highlight objects; with fewer, indexing throws before step 3's
			// message is shown.
			GameObject object1 = this.highlightObjects [0];
			GameObject object2 = this.highlightObjects [1];
			Transform tmp = object1.transform.parent;
			object1.transform.parent = object2.transform;
			ShowMessageWithHiglight (this.message3, false, (() => {
				this.nextStep = true;
			}), false, true);
			// The old parent is restored as soon as ShowMessageWithHiglight returns, before the
			// step's wait, so the child relation holds only during that call.
			object1.transform.parent = tmp;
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
