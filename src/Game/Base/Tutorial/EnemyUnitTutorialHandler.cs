/*
 * Base class for new-enemy tutorials. It holds the highlight targets, unit type name, camera
 * controller and a message delegate, and gives subclasses the steps their RunTutorial coroutines
 * chain together. A subclass reports a step with NotifyTutorialStep, shows a message through a
 * Show helper whose callback sets nextStep, yields WaitForStepComplete, and finishes with
 * CompleteTutorial. Each instance is also its own analytics sender and forwards step events to its
 * registered observers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Analytics;
using Game.Base;
using Game.Base.Configs;
using Game.Controllers;
using Game.UI;
using UnityEngine;

namespace Game.Base.Tutorial
{
	public abstract class EnemyUnitTutorialHandler : IAnalyticsEventSender, IEventSender<IAnalyticsObserver>
	{
		/// <summary>
		/// All Show helpers call this with hideOnClick true; the completeCallback they pass is what
		/// lets the coroutine advance.
		/// </summary>
		public delegate void SendEventTutorialMessageDelegate(UnityEngine.GameObject[] highlightObjects, string messageKey, System.Action completeCallback, Camera cam, bool showPointerArrow, bool hideOnClick, bool fadeIn = true, bool evilChar = false, Game.Base.TutorialComponents.TutorialMessageComponent.EvilCharEmotion evilCharEmotion = Game.Base.TutorialComponents.TutorialMessageComponent.EvilCharEmotion.EVIL, float delayBeforeMessage = 0f, bool flipTutorialCharacter = false);

		protected const string NEW_ENEMY_TUTORIAL_TEMPLATE_MESSAGE = "tutorial_new_enemy_{0}_message_step_{1}";



		protected string unitTypeName;
		/// <summary>
		/// Shared handshake between message callbacks and WaitForStepComplete: set to true when a
		/// message completes, reset to false when the wait consumes it.
		/// </summary>
		protected bool nextStep;
		protected UnityEngine.GameObject[] highlightObjects;
		private CameraController cameraController;
		private SendEventTutorialMessageDelegate showTutorialMessageDelegate;

		public EnemyUnitTutorialHandler (UnityEngine.GameObject[] highlightObjects, string unitTypeName, CameraController cameraController, SendEventTutorialMessageDelegate showTutorialMessageDelegate)
		{
			this.highlightObjects = highlightObjects;
			this.unitTypeName = unitTypeName;
			this.cameraController = cameraController;
			this.showTutorialMessageDelegate = showTutorialMessageDelegate;

			ObserversRegisterer.RegisterAnalyticsEventSenders (this);
		}

		public abstract IEnumerator RunTutorial ();

		protected void ShowMessageWithHiglight(string message, bool showArrow, System.Action completeCallback, bool fadeIn = true, bool pause = false)
		{
			float delay = 0f;
			// pause true passes a delay of 2 as delayBeforeMessage; false passes 0.
			if (pause) {
				delay = 2f;
			}
			showTutorialMessageDelegate (this.highlightObjects, message, completeCallback, cameraController.Camera, showArrow, true, fadeIn, false, Game.Base.TutorialComponents.TutorialMessageComponent.EvilCharEmotion.EVIL, delay);
		}

		protected void ShowEvilCharMessageWithHiglight(string message, bool showArrow, Game.Base.TutorialComponents.TutorialMessageComponent.EvilCharEmotion evilCharEmotion, System.Action completeCallback, bool fadeIn = true, bool pause = false)
		{
			float delay = 0f;
			if (pause) {
				delay = 2f;
			}
			this.showTutorialMessageDelegate (this.highlightObjects, message, completeCallback, cameraController.Camera, showArrow, true, fadeIn, true, evilCharEmotion, delay);
		}

		protected void ShowMessage(string message, bool showArrow, System.Action completeCallback, bool fadeIn = true)
		{
			// Unlike the highlight variants, this passes null for the highlight objects and leaves
			// the delay and flip at their defaults.
			this.showTutorialMessageDelegate (null, message, completeCallback, cameraController.Camera, showArrow, true, fadeIn, false);
		}

		protected void ShowEvilCharMessage(string message, bool showArrow, Game.Base.TutorialComponents.TutorialMessageComponent.EvilCharEmotion evilCharEmotion, System.Action completeCallback, bool fadeIn = true)
		{
			this.showTutorialMessageDelegate (null, message, completeCallback, cameraController.Camera, showArrow, true, fadeIn, true, evilCharEmotion);
		}

		protected IEnumerator WaitForStepComplete()
		{
			while (!this.nextStep) {
				yield return true;
			}
			// Without this reset the next step's wait would return at once, because the flag would
			// still be true from the previous message.
			this.nextStep = false;
		}

		protected void CompleteTutorial()
		{
			// Clears the global active flag and records this unit type as passed.
			TutorialMain.Instance.EnemyUnitTutorialActive = false;
			PlayerParams.SetUnitTutorialPassed(unitTypeName, true);
		}

		protected void NotifyTutorialStep(int stepNum)
		{

			var evenType = AnalyticsEvent.TUTORIAL_STEP;
			var eventParams = new Dictionary<Game.Analytics.AnalyticsEventParam, object>();
			// For unitTypeName "x" and step 3 the step name is "enemy_unit_x_3".
			eventParams.Add(AnalyticsEventParam.TUTORIAL_STEP_NAME, "enemy_unit_" + unitTypeName + "_" + stepNum);
			NotifyObservers(evenType, eventParams);
		}

		//Analytics Sender
		List<IAnalyticsObserver> analyticsObservers = new List<IAnalyticsObserver>();
		/// <summary>
		/// Adds without checking, so an observer registered twice is notified twice.
		/// </summary>
		public void RegisterEventsObserver(IAnalyticsObserver observer)
		{
			analyticsObservers.Add(observer);
		}

		public void RemoveEventsObserver()
		{
			analyticsObservers.Clear();
		}

		public void NotifyObservers(AnalyticsEvent eventType, Dictionary<AnalyticsEventParam, object> eventParams = null)
		{
			for (int i = 0; i < analyticsObservers.Count; i++)
			{
				analyticsObservers[i].OnNotify(eventType, eventParams);
			}
		}

	}
}
