/*
 * Base for booster tutorials. A subclass's RunTutorial coroutine shows a sequence of messages and
 * highlights through the delegates the caller supplies. After each one it yields
 * WaitForStepComplete until that step's callback sets nextStep. Each step is reported to the
 * registered analytics observers, and CompleteTutorial records the booster tutorial as passed
 * before invoking the completion callback. The constructor looks up the scene's CameraController
 * and the Camera on the object named UICamera, so both must exist when a handler is created.
 */
using Game.Analytics;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game.Controllers;
using Game.Base.TutorialComponents;
using Game.Behaviour;
using Game.UI.GameplayUI;
using Game.Base.Boosters;
using Game.Base.Configs;

namespace Game.Base.Tutorial
{
	public abstract class BoosterTutorialHandler : IAnalyticsEventSender
	{
		public delegate void SendEventTutorialMessageDelegate(GameObject[] highlightObjects, string messageKey,
			Action completeCallback, Camera cam, bool showPointerArrow, bool hideOnClick, bool fadeIn = true,
			bool evilChar = false,
			TutorialMessageComponent.EvilCharEmotion evilCharEmotion = TutorialMessageComponent.EvilCharEmotion.EVIL,
			float delayBeforeMessage = 0f,
			bool flipTutorialCharacter = false);

		public delegate void ShowArrowDelegate(Vector3 screenPosition, float rotation);

		public BoosterTutorialHandler(BoosterType boosterType, Action completeCallback, 
			SendEventTutorialMessageDelegate showTutorialMessageDelegate,
			ShowArrowDelegate showArrowDelegate)
		{
			this.tutorialType = boosterType;
			this.completeCallback = completeCallback;
			this.showTutorialMessageDelegate = showTutorialMessageDelegate;
			this.showArrowDelegate = showArrowDelegate;
			cameraController = UnityEngine.Object.FindObjectOfType<CameraController>();
			uiCamera = GameObject.Find("UICamera").GetComponent<Camera>();
			ObserversRegisterer.RegisterAnalyticsEventSenders(this);
		}

		public abstract IEnumerator RunTutorial();

		private List<IAnalyticsObserver> analyticsObservers = new List<IAnalyticsObserver>();

		protected bool nextStep;

		protected CameraController cameraController;

		protected Camera uiCamera;

		private BoosterType tutorialType;

		private Action completeCallback;

		private SendEventTutorialMessageDelegate showTutorialMessageDelegate;

		private ShowArrowDelegate showArrowDelegate;
		/// <summary>
		/// Formatted with the booster type and a step number to build a message key.
		/// </summary>
		protected const string BOOSTER_TUTORIAL_MESSAGE_TEMPLATE = "tutorial_booster_{0}_message_step_{1}";

		protected void CompleteTutorial()
		{
			PlayerParams.SetBoosterTutorialPassed(tutorialType, true);
			if (completeCallback != null)
			{
				completeCallback();
			}
		}

		protected void ShowMessage(string message, bool showArrow,
			Action completeCallback, Camera camera, 
			bool fadeIn = true)
		{
			showTutorialMessageDelegate(null, message,
				completeCallback, camera, showArrow, true, fadeIn);
		}

		/// <summary>
		/// Setting pause passes a delay of 1 to the message delegate. The evil character and the
		/// character flip are always left off.
		/// </summary>
		protected void ShowMessageWithHiglight(GameObject[] highlightObjects, string message, bool showArrow,
			Action completeCallback, Camera camera, bool hideOnClick,
			bool fadeIn = true, bool pause = false)
		{
			float delay = 0f;
			if (pause)
				delay = 1f;
			showTutorialMessageDelegate(highlightObjects, message,
				completeCallback, camera, showArrow, hideOnClick, fadeIn,
				false, TutorialMessageComponent.EvilCharEmotion.EVIL, delay , false);
		}

		/// <summary>
		/// Works like ShowMessageWithHiglight but passes a null message key, so only the highlight
		/// and an optional arrow are requested.
		/// </summary>
		protected void HighlihtObject(GameObject[] highlightObjects,
			Action completeCallback, Camera camera, bool hideOnClick,
			bool fadeIn = true, bool pause = false, bool showArrow = false)
		{
			float delay = 0f;
			if (pause)
				delay = 1f;
			showTutorialMessageDelegate(highlightObjects, null, completeCallback, camera, showArrow, hideOnClick, fadeIn, false, 
				TutorialMessageComponent.EvilCharEmotion.EVIL, delay, false);
		}

		public void RegisterEventsObserver(IAnalyticsObserver observer)
		{
			analyticsObservers.Add(observer);
		}

		/// <summary>
		/// The step name joins the booster type's name and the step number, e.g.
		/// tutorial_booster_FREEZE_3 for a FREEZE handler at step 3.
		/// </summary>
		protected void NotifyTutorialStep(int stepNum)
		{
			AnalyticsEvent eventType = AnalyticsEvent.TUTORIAL_STEP;	
			var eventParams = new Dictionary<AnalyticsEventParam, object>();
			eventParams.Add(AnalyticsEventParam.TUTORIAL_STEP_NAME, "tutorial_booster_" + tutorialType + "_" + stepNum);
			NotifyObservers(eventType, eventParams);
		}

		protected void ShowArrow(Vector3 screenPosition, float rotation)
		{
			showArrowDelegate(screenPosition, rotation);
		}

		/// <summary>
		/// Polls once per frame while nextStep is false, then clears it so the next step waits
		/// again. A callback that fired before this wait began lets the wait end at once.
		/// </summary>
		protected IEnumerator WaitForStepComplete()
		{
			while (!nextStep)
				yield return true;
			nextStep = false;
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
