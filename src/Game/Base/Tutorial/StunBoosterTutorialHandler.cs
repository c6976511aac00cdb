/*
 * Runs the stun booster tutorial in five steps. It shows the shared enemy-watch and enemy-unit
 * messages, then pans the camera to the units at cells (15,0) and (15,2) and shows a message on
 * them. It then highlights the STUN booster button and finally the two units again. Input through
 * the EventSystem is off while the camera moves, and every named cell must hold a unit or the
 * coroutine throws.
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
	public class StunBoosterTutorialHandler : BoosterTutorialHandler
	{
		private string message1;
		private string message2;
		private string message3;

		public StunBoosterTutorialHandler(BoosterType tutorialType, 
			Action completeCallback,
			SendEventTutorialMessageDelegate showTutorialMessageDelegate, 
			ShowArrowDelegate showArrowDelegate) : 
			base(tutorialType, completeCallback, showTutorialMessageDelegate, showArrowDelegate)
		{
			try
			{
				message1 = string.Format(BOOSTER_TUTORIAL_MESSAGE_TEMPLATE, tutorialType, 1);
				message2 = string.Format(BOOSTER_TUTORIAL_MESSAGE_TEMPLATE, tutorialType, 2);
				message3 = string.Format(BOOSTER_TUTORIAL_MESSAGE_TEMPLATE, tutorialType, 3);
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
			Transform tmpParent = unit2.transform.parent;
			unit2.transform.parent = unit1.transform;
			ShowMessageWithHiglight(new GameObject[] { unit1 }, message2,
				false,
				delegate() { nextStep = true; },
				cameraController.Camera, true, true, true);
			unit2.transform.parent = tmpParent;
			yield return WaitForStepComplete();

			// Disabling the EventSystem blocks input until the DOTween move's OnComplete sets the
			// flag that the loop below polls each frame.
			EventSystem evenSystem = UnityEngine.Object.FindObjectOfType<EventSystem>() as EventSystem;
			evenSystem.enabled = false;
			EnemyUnit necromancer1 = enemyField.GetUnit(15, 0);
			EnemyUnit necromancer2 = enemyField.GetUnit(15, 2);
			bool cameraMoveComplete = false;
			// The camera moves to the first unit's x with no offset, over a duration of 1.
			cameraController.DoMoveX(necromancer1.transform.position.x, 1f, false).
				OnComplete(() => {cameraMoveComplete = true;});
			while (!cameraMoveComplete)
			{
				yield return true;
			}
			evenSystem.enabled = true;
			NotifyTutorialStep(3);
			// necromancer2 is parented under necromancer1 only during the call, so one highlight
			// request for necromancer1 covers both; the original parent is put back before
			// waiting.
			tmpParent = necromancer2.transform.parent;
			necromancer2.transform.parent = necromancer1.transform;
			ShowMessageWithHiglight(new GameObject[] { necromancer1.gameObject }, message3,
				false,
				delegate() { nextStep = true; },
				cameraController.Camera, true, true, true);
			necromancer2.transform.parent = tmpParent;
			yield return WaitForStepComplete();
			BoosterButton[] boosterButtons = UnityEngine.Object.FindObjectsOfType<BoosterButton>();
			// If no button has type STUN, Array.Find returns null and reading gameObject throws.
			GameObject boosterButton = Array.Find(boosterButtons, item => item.BoosterButtonType == BoosterType.STUN).gameObject;
			NotifyTutorialStep(4);
			HighlihtObject(new GameObject[] { boosterButton },
				delegate() { nextStep = true; },
				uiCamera, false, true, false, true);
			yield return WaitForStepComplete();
			NotifyTutorialStep(5);
			// Step 5 repeats the pairing for the final highlight, without an arrow, and
			// CompleteTutorial runs after its callback.
			tmpParent = necromancer2.transform.parent;
			necromancer2.transform.parent = necromancer1.transform;
			HighlihtObject(new GameObject[] { necromancer1.gameObject },
				delegate() { nextStep = true; },
				cameraController.Camera, false, true, false, false);
			necromancer2.transform.parent = tmpParent;
			yield return WaitForStepComplete();
			CompleteTutorial();
		}
	}
}
