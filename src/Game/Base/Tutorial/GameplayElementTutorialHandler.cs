/*
 * Base class for gameplay-element tutorials, parallel to the enemy-unit one but keyed by a
 * TutorialMain.PlayerTutorialEventType and holding a raw Camera plus a completion callback.
 * Subclass coroutines report a step with NotifyTutorialStep and show a message through a Show
 * helper whose callback sets nextStep. They then yield WaitForStepComplete and end with
 * CompleteTutorial, which records the pass and then fires the callback. The instance registers
 * itself as an analytics sender on construction and forwards step events to its observers.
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
	public abstract class GameplayElementTutorialHandler : IAnalyticsEventSender, IEventSender<IAnalyticsObserver>
	{
		/// <summary>
		/// Declared separately from the enemy handler's identical delegate; the two are distinct
		/// types, though one method or lambda converts to either.
		/// </summary>
		public delegate void SendEventTutorialMessageDelegate(UnityEngine.GameObject[] highlightObjects, string messageKey, System.Action completeCallback, Camera cam, bool showPointerArrow, bool hideOnClick, bool fadeIn = true, bool evilChar = false, Game.Base.TutorialComponents.TutorialMessageComponent.EvilCharEmotion evilCharEmotion = Game.Base.TutorialComponents.TutorialMessageComponent.EvilCharEmotion.EVIL, float delayBeforeMessage = 0f, bool flipTutorialCharacter = false);

		protected const string CUSTOM_TUTORIAL_MESSAGE_TEMPLATE = "tutorial_gameplay_element_{0}_message_step_{1}";
		protected bool nextStep;
		/// <summary>
		/// Private, unlike the enemy base, so subclasses cannot swap the highlight targets
		/// mid-tutorial.
		/// </summary>
		private GameObject[] highlightObjects;
		private TutorialMain.PlayerTutorialEventType tutorialType;
		private Camera camera;
		private Action completeCallback;
		private SendEventTutorialMessageDelegate showTutorialMessageDelegate;

		public GameplayElementTutorialHandler (UnityEngine.GameObject[] highlightObjects, TutorialMain.PlayerTutorialEventType tutorialType, UnityEngine.Camera cam, System.Action completeCallback, SendEventTutorialMessageDelegate showTutorialMessageDelegate) 
		{
			this.highlightObjects = highlightObjects;
			this.tutorialType = tutorialType;
			this.completeCallback = completeCallback;
			this.showTutorialMessageDelegate = showTutorialMessageDelegate;
			this.camera = cam;

			ObserversRegisterer.RegisterAnalyticsEventSenders (this);
		}

		protected void CompleteTutorial()
		{
			// The pass is recorded before the callback runs; a null callback is skipped.
			PlayerParams.SetGamplayTutorialPassed (tutorialType, true);
			if(completeCallback != null)
				completeCallback();
		}

		protected void ShowMessage(string message, bool showArrow, System.Action completeCallback, bool fadeIn = true, bool flipCharacter = false)
		{
			// The explicit EVIL and 0 are there only to reach flipCharacter; no highlight objects
			// are passed.
			showTutorialMessageDelegate (null, message, completeCallback, camera, showArrow, true, fadeIn, false, Game.Base.TutorialComponents.TutorialMessageComponent.EvilCharEmotion.EVIL, 0f, flipCharacter);
		}

		protected void ShowMessageWithHiglight(string message, bool showArrow, System.Action completeCallback, bool fadeIn = true, bool pause = false, bool flipCharacter = false)
		{
			float delay = 0f;
			// pause true gives a delay of 2; false gives 0.
			if (pause) {
				delay = 2f;
			}
			showTutorialMessageDelegate (this.highlightObjects, message, completeCallback, camera, showArrow, true, fadeIn, false, Game.Base.TutorialComponents.TutorialMessageComponent.EvilCharEmotion.EVIL, delay, flipCharacter);
		}

		protected void ShowEvilCharMessageWithHiglight(string message, bool showArrow, Game.Base.TutorialComponents.TutorialMessageComponent.EvilCharEmotion evilCharEmotion, System.Action completeCallback, bool fadeIn = true, float pause = 0f)
		{
			// Here pause is a float passed straight through as the delay, not a flag.
			showTutorialMessageDelegate (this.highlightObjects, message, completeCallback, camera, showArrow, true, fadeIn, true, evilCharEmotion, pause);
		}

		//Analytics Sender
		List<IAnalyticsObserver> analyticsObservers = new List<IAnalyticsObserver>();
		public void RegisterEventsObserver(IAnalyticsObserver observer)
		{
			analyticsObservers.Add(observer);
		}

		protected void NotifyTutorialStep(int stepNum)
		{

			var evenType = AnalyticsEvent.TUTORIAL_STEP;
			var eventParams = new Dictionary<AnalyticsEventParam, object>();
			// tutorialType.ToString() gives the enum member's name, so step 1 reads as that name
			// followed by "_1".
			eventParams.Add(AnalyticsEventParam.TUTORIAL_STEP_NAME, tutorialType.ToString() + "_" + stepNum);
			NotifyObservers(evenType, eventParams);
		}

		protected IEnumerator WaitForStepComplete()
		{
			while (!nextStep) {
				yield return true;
			}
			// Resetting the flag makes the next wait block until a new message completes, instead
			// of passing at once.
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


		public abstract IEnumerator RunTutorial ();
	}
}
