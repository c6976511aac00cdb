/*
 * Runs the lightning booster tutorial in five steps. It shows the shared enemy-watch and
 * enemy-unit messages, pans the camera to the unit at cell (13,1), and shows a message on that
 * unit. It then highlights the LIGHTING booster button and finally the unit again. Input through
 * the EventSystem is switched off while the camera pans.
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
	public class LightingTutorialHandler : BoosterTutorialHandler
	{
		private string message1;
		private string message2;
		private string message3;

		public LightingTutorialHandler(BoosterType tutorialType, 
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
			// unit2 sits under unit1 only for the highlight call, so one request covers both; its
			// parent is restored before waiting.
			unit2.transform.parent = unit1.transform;
			ShowMessageWithHiglight(new GameObject[] { unit1 }, message2,
				false,
				delegate() { nextStep = true; },
				cameraController.Camera, true, true, true);
			unit2.transform.parent = tmpParent;
			yield return WaitForStepComplete();

			// Disabling the EventSystem blocks input until the DOTween camera move reports
			// completion, which the loop below polls once per frame.
			EventSystem evenSystem = UnityEngine.Object.FindObjectOfType<EventSystem>() as EventSystem;
			evenSystem.enabled = false;
			EnemyUnit necromancer = enemyField.GetUnit(13, 1);
			bool cameraMoveComplete = false;
			// The target is the unit's x minus 1000, reached over a duration of 1.
			cameraController.DoMoveX(necromancer.transform.position.x - 1000f, 1f, false).
				OnComplete(() => {cameraMoveComplete = true;});
			while (!cameraMoveComplete)
			{
				yield return true;
			}
			evenSystem.enabled = true;
			NotifyTutorialStep(3);
			ShowMessageWithHiglight(new GameObject[] { necromancer.gameObject }, message3,
				false,
				delegate() { nextStep = true; },
				cameraController.Camera, true, true, true);
			yield return WaitForStepComplete();
			BoosterButton[] boosterButtons = UnityEngine.Object.FindObjectsOfType<BoosterButton>();
			// If no button has type LIGHTING, Array.Find returns null and reading gameObject
			// throws.
			GameObject boosterButton = Array.Find(boosterButtons, item => item.BoosterButtonType == BoosterType.LIGHTING).gameObject;
			NotifyTutorialStep(4);
			HighlihtObject(new GameObject[] { boosterButton },
				delegate() { nextStep = true; },
				uiCamera, false, true, false, true);
			yield return WaitForStepComplete();
			NotifyTutorialStep(5);
			// The last highlight returns to the same unit with an arrow, and the tutorial
			// completes once its callback fires.
			HighlihtObject(new GameObject[] { necromancer.gameObject },
				delegate() { nextStep = true; },
				cameraController.Camera, false, true, false, true);
			yield return WaitForStepComplete();
			CompleteTutorial();
		}
	}
}
