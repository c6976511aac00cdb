/*
 * Plays a four-step new-enemy tutorial that temporarily reparents one highlight object. Step 1
 * fades in the villain character; afterwards the first highlight object becomes a child of the
 * second, and the highlight list is cut to the second alone. Step 2 shows the villain without
 * highlights, and step 3 shows it with that reduced highlight after a delay of 2. The first
 * object's old parent is restored once step 3's message is shown, and step 4 is a plain message
 * with no highlight.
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
	public class SkeletonUnitTutorialHandler : EnemyUnitTutorialHandler
	{
		private string message1;
		private string message2;
		private string message3;
		private string message4;
		public SkeletonUnitTutorialHandler (UnityEngine.GameObject[] highlightObjects, string unitTypeName, CameraController cameraController, EnemyUnitTutorialHandler.SendEventTutorialMessageDelegate showTutorialMessageDelegate) : base (highlightObjects, unitTypeName, cameraController, showTutorialMessageDelegate)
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
			ShowEvilCharMessage (this.message1, false, TutorialMessageComponent.EvilCharEmotion.STUNNED, (() => {
				this.nextStep = true;
			}), true);
			yield return WaitForStepComplete ();
			// Requires at least two highlight objects; indexing throws otherwise, after step 1 has
			// already completed.
			Transform tmp = this.highlightObjects [0].transform.parent;
			GameObject unit = this.highlightObjects [0];
			GameObject unit2 = this.highlightObjects [1];
			this.highlightObjects [0].transform.parent = this.highlightObjects [1].transform;
			// The narrowed array stays in highlightObjects for the remainder of the run.
			this.highlightObjects = new UnityEngine.GameObject[]{ unit2 };

			NotifyTutorialStep (2);
			ShowEvilCharMessage (this.message2, false, TutorialMessageComponent.EvilCharEmotion.FUN, (() => {
				this.nextStep = true;
			}), false);
			yield return WaitForStepComplete ();

			NotifyTutorialStep (3);
			ShowEvilCharMessageWithHiglight (this.message3, false, TutorialMessageComponent.EvilCharEmotion.EVIL, (() => {
				this.nextStep = true;
			}), false, true);
			unit.transform.parent = tmp;
			yield return WaitForStepComplete ();

			NotifyTutorialStep (4);
			ShowMessage (this.message4, false, (() => {
				this.nextStep = true;
			}), false);
			yield return WaitForStepComplete ();
			CompleteTutorial ();
		}
	}
}
