/*
 * Plays a four-step new-enemy tutorial whose last two steps highlight a reduced target set. Steps
 * 1 and 2 show the villain character (EVIL, then FUN) without highlights. Before step 3 the first
 * highlight object is made a child of the second, and the highlight list is replaced by the second
 * object alone. Steps 3 and 4 highlight that list, and the first object's original parent is
 * restored once step 4's message has been shown.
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
	public class NecromancerUnitTutorialHandler : EnemyUnitTutorialHandler
	{
		private string message1;
		private string message2;
		private string message3;
		private string message4;
		public NecromancerUnitTutorialHandler (UnityEngine.GameObject[] highlightObjects, string unitTypeName, CameraController cameraController, EnemyUnitTutorialHandler.SendEventTutorialMessageDelegate showTutorialMessageDelegate) : base (highlightObjects, unitTypeName, cameraController, showTutorialMessageDelegate)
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
			ShowEvilCharMessage (this.message1, false, TutorialMessageComponent.EvilCharEmotion.EVIL, (() => {
				this.nextStep = true;
			}), false);
			yield return WaitForStepComplete ();
			NotifyTutorialStep (2);
			ShowEvilCharMessage (this.message2, false, TutorialMessageComponent.EvilCharEmotion.FUN, (() => {
				this.nextStep = true;
			}), false);
			yield return WaitForStepComplete ();
			
			// Needs at least two highlight objects; with fewer, indexing throws before step 3 is
			// shown.
			Transform tmp = this.highlightObjects [0].transform.parent;
			GameObject unit = this.highlightObjects [0];
			GameObject unit2 = this.highlightObjects [1];
			this.highlightObjects [0].transform.parent = this.highlightObjects [1].transform;
			// This replacement is never undone, so highlightObjects holds only the second object
			// for the rest of the run.
			this.highlightObjects = new UnityEngine.GameObject[]{ unit2 };
			NotifyTutorialStep (3);
			ShowMessageWithHiglight (this.message3, false, (() => {
				this.nextStep = true;
			}), false, true);
			yield return WaitForStepComplete ();
			NotifyTutorialStep (4);
			ShowMessageWithHiglight (this.message4, false, (() => {
				this.nextStep = true;
			}), false);
			unit.transform.parent = tmp;
			yield return WaitForStepComplete ();
			CompleteTutorial ();
		}
	}
}
