/*
 * Runs the freeze booster tutorial in six steps. Four messages point at the enemy-watch button and
 * at enemy units, then highlights mark the FREEZE booster button and a target unit. The coroutine
 * needs enemy units at cells (0,0), (6,2), (3,0) and (3,2) and a BoosterButton of type FREEZE; if
 * any is missing, dereferencing its gameObject throws.
 */
using System.Collections;
using Game.Controllers;
using Game.Behaviour;
using UnityEngine;
using Game.UI.GameplayUI;
using Game.Base.Boosters;
using System;
using UnityEngine.EventSystems;
using DG.Tweening;
using Game.UI;
using Game.Base.Configs;

namespace Game.Base.Tutorial
{
	public class FreezeBoosterTutorialHandler : BoosterTutorialHandler
	{
		private string message1;
		private string message2;
		private string message3;
		private string message4;

		public FreezeBoosterTutorialHandler(BoosterType tutorialType, 
			Action completeCallback,
			SendEventTutorialMessageDelegate showTutorialMessageDelegate, 
			ShowArrowDelegate showArrowDelegate) : 
			base(tutorialType, completeCallback, showTutorialMessageDelegate, showArrowDelegate)
		{
			try
			{
				// Keys come from the shared template, e.g. step 2 of a FREEZE handler gives
				// tutorial_booster_FREEZE_message_step_2.
				message1 = string.Format(BOOSTER_TUTORIAL_MESSAGE_TEMPLATE, tutorialType, 1);
				message2 = string.Format(BOOSTER_TUTORIAL_MESSAGE_TEMPLATE, tutorialType, 2);
				message3 = string.Format(BOOSTER_TUTORIAL_MESSAGE_TEMPLATE, tutorialType, 3);
				message4 = string.Format(BOOSTER_TUTORIAL_MESSAGE_TEMPLATE, tutorialType, 4);
			}
			catch (System.IndexOutOfRangeException e)
			{
				Debug.LogError(e);
			}
		}

		public override IEnumerator RunTutorial()
		{
			EnemyFieldController enemyField = UnityEngine.Object.FindObjectOfType<EnemyFieldController>();
			NotifyTutorialStep(1);
			ShowMessageWithHiglight(new GameObject[] { GameObject.Find("WatchEnemyButton") }, message1, 
				true,
				delegate() { nextStep = true; },
				uiCamera, false);
			yield return WaitForStepComplete();
			NotifyTutorialStep(2);
			GameObject unit1 = enemyField.GetUnit(0, 0).gameObject;
			GameObject unit2 = enemyField.GetUnit(6, 2).gameObject;
			// unit2 is parented under unit1 only while the highlight call runs, and its old parent
			// is restored before waiting. This lets the request made for unit1 take in unit2
			// without leaving the hierarchy changed.
			Transform tmpParent = unit2.transform.parent;
			unit2.transform.parent = unit1.transform;
			// This first message on the enemy units waits a delay of 1 before showing and hides on
			// click.
			ShowMessageWithHiglight(new GameObject[] { unit1 }, message2,
				false,
				delegate() { nextStep = true; },
				cameraController.Camera, true, true, true);
			unit2.transform.parent = tmpParent;
			yield return WaitForStepComplete();
			NotifyTutorialStep(3);
			tmpParent = unit2.transform.parent;
			unit2.transform.parent = unit1.transform;
			// Steps 3 and 4 repeat the same pairing with no fade-in and no delay.
			ShowMessageWithHiglight(new GameObject[] { unit1 }, message3,
				false,
				delegate() { nextStep = true; },
				cameraController.Camera, true, false, false);
			unit2.transform.parent = tmpParent;
			yield return WaitForStepComplete();
			NotifyTutorialStep(4);
			tmpParent = unit2.transform.parent;
			unit2.transform.parent = unit1.transform;
			ShowMessageWithHiglight(new GameObject[] { unit1 }, message4,
				false,
				delegate() { nextStep = true; },
				cameraController.Camera, true, false, false);
			unit2.transform.parent = tmpParent;
			yield return WaitForStepComplete();
			BoosterButton[] boosterButtons = UnityEngine.Object.FindObjectsOfType<BoosterButton>();
			GameObject boosterButton = Array.Find(boosterButtons, item => item.BoosterButtonType == BoosterType.FREEZE).gameObject;
			NotifyTutorialStep(5);
			// Step 5 points an arrow at the booster button on the UI camera and does not hide on
			// click, so it advances only when the message system invokes the callback.
			HighlihtObject(new GameObject[] { boosterButton },
				delegate() { nextStep = true; },
				uiCamera, false, true, false, true);
			yield return WaitForStepComplete();
			NotifyTutorialStep(6);
			GameObject unit3 = enemyField.GetUnit(3, 0).gameObject;
			GameObject unit4 = enemyField.GetUnit(3, 2).gameObject;
			// The final step pairs units (3,0) and (3,2) in the same way, without an arrow, before
			// CompleteTutorial runs.
			Transform tmpParent2 = unit4.transform.parent;
			unit4.transform.parent = unit3.transform;
			GameObject[] units = new GameObject[] { unit3 };
			HighlihtObject(units,
				delegate() { nextStep = true; },
				cameraController.Camera, false, true, false, false);
			unit4.transform.parent = tmpParent2;
			yield return WaitForStepComplete();
			CompleteTutorial();
		}
	}
}
