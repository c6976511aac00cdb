/*
 * Plays a one-step gameplay-element tutorial. It refreshes the scene's HeartsTimer, reports step 1
 * to analytics, shows a highlighted message and waits until the message's completion lambda sets
 * nextStep. It then marks the tutorial passed and fires the base class's completion callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Analytics;
using Game.Base;
using Game.Base.Configs;
using Game.Controllers;
using Game.UI;
using Game.UI.Menu;
using UnityEngine;

namespace Game.Base.Tutorial
{
	public class EndlessEnergieTutorialHandler : GameplayElementTutorialHandler
	{
		private string message1;

		public EndlessEnergieTutorialHandler (UnityEngine.GameObject[] highlightObjects, TutorialMain.PlayerTutorialEventType tutorialType, UnityEngine.Camera cam, System.Action completeCallback, GameplayElementTutorialHandler.SendEventTutorialMessageDelegate showTutorialMessageDelegate) : base (highlightObjects, tutorialType, cam, completeCallback, showTutorialMessageDelegate)
		{
			// An IndexOutOfRangeException here is logged instead of thrown, leaving message1 null
			// for RunTutorial.
			try {
				this.message1 = string.Format (GameplayElementTutorialHandler.CUSTOM_TUTORIAL_MESSAGE_TEMPLATE, tutorialType, 1);
			} catch (IndexOutOfRangeException ex) {
				UnityEngine.Debug.LogError (ex);
			}
		}

		public override IEnumerator RunTutorial ()
		{
			UnityEngine.Object.FindObjectOfType<HeartsTimer> ().UpdateTimer ();
			NotifyTutorialStep (1);
			ShowMessageWithHiglight (this.message1, false, (() => {
				this.nextStep = true;
			}), false);
			yield return WaitForStepComplete ();
			CompleteTutorial ();
		}
	}
}
