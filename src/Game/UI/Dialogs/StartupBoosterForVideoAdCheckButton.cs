/*
 * Implements a startup booster check button that, when the player owns none of the booster, lets
 * them earn it by watching a "MENU" rewarded video. Awake registers the button as an analytics
 * sender and listens for ad displays. OnEnable picks the start state: it pre-selects an owned
 * booster, or grays the button out and starts caching when no booster and no ad are ready. A click
 * either takes the base toggle path or starts the video. The watched and cancelled handlers then
 * mark the booster checked or reset it, and each ad stage is reported to the registered observers.
 */
using System.Collections.Generic;
using Game.Analytics;
using Game.Base;
using Game.Base.Boosters;
using Game.Base.Configs;
using UnityEngine;

namespace Game.UI.Dialogs
{
	class StartupBoosterForVideoAdCheckButton : StartupBoosterCheckButton, IAnalyticsEventSender
	{
		/// <summary>
		/// True from WatchVideoAd until the video succeeds or is cancelled; OnApplicationQuit reads
		/// it to report an "exit" for an ad still in progress.
		/// </summary>
		private bool videoAdPlayed;

		protected override void Awake()
		{
			base.Awake();
			ObserversRegisterer.RegisterAnalyticsEventSenders(this);
			// Held for the component's whole lifetime and removed in OnDestroy; each display
			// reports a "played" event carrying the ad source.
			PluginManager.VideoDisplayedEvent += VideoAdDisplayedEvent;
		}

		protected override void OnEnable()
		{
			// Once checked, re-enabling leaves the state untouched, so a booster selected or
			// earned earlier is not re-evaluated.
			if(Checked)
				return;
			
			base.OnEnable();
			// Auto-selects only when the player owns at least one, the button is unlocked, and the
			// startup additional moves booster tutorial is not available.
			if(boosterCount > 0 && !locked && !PlayerParams.IsBoosterTutorialAvailable(BoosterType.STARTUP_ADDITIONAL_MOVES))
			{
				boosterChecked = true;
				Toggle(true);
			}

			if(!locked)
			{
				PluginManager.VideoWatchingCancelledEvent += VideoCanceled;
				// With zero boosters and no cached "MENU" video there is nothing to offer, so the
				// button stays gray until VideoCached enables it.
				if(boosterCount == 0 && ( ! PluginManager.IsAnyVideoAdAvaileable("MENU")) )
				{
					PluginManager.VideoAvailableEvent += VideoCached;
					PluginManager.CacheVideo("MENU");
					SetEnabled(false);
				}
				else
					SetEnabled(true);
			}
		}

		private void VideoCanceled()
		{
			// Clears the pending-ad state and re-enables the button so the player can try again;
			// the success handler is removed so a later success event no longer marks this button.
			videoAdPlayed = false;
			boosterChecked = false;
			checkButton.enabled = true;
			PluginManager.VideoWatchedWithSuccessEvent -= VideoWatched;
			SendVideoAdEvent("declined", 1, "startup_booster_add_moves");
		}

		private void SetEnabled(bool enabled)
		{
			// A locked button keeps the grayscale material even when enabled is true; only the
			// button's enabled flag follows the argument in that case.
			if(enabled && ! locked)
			{
				boosterImage.material = null;
				checkButton.enabled = enabled;
			}
			else
			{
				boosterImage.material = grayscaleMaterial;
				checkButton.enabled = enabled;
			}
		}

		private void VideoCached(string value)
		{
			SetEnabled(true);
		}

		protected override void OnButtonClicked()
		{
			if(Checked)
				return;
			
			// Owned boosters or a locked button go through the base toggle; only an unlocked
			// button with zero boosters starts a video.
			if(boosterCount > 0 || locked)
			{
				base.OnButtonClicked();
				
				if(! locked)
				{
					checkButton.enabled = false;
					// for tutorial
					if(TutorialMain.Instance.BoosterTutorialActive)
						TutorialMain.Instance.CompleteStep();
				}
			}
			else
				WatchVideoAd();
		}
		
		private void WatchVideoAd()
		{
			checkButton.enabled = false;
			// The booster counts as checked while the ad plays; VideoCanceled clears this if the
			// player backs out.
			boosterChecked = true;
			PluginManager.ShowVideoForCoin("MENU");
			PluginManager.VideoWatchedWithSuccessEvent += VideoWatched;
			videoAdPlayed = true;
		}
		
		private void VideoWatched(int value)
		{
			videoAdPlayed = false;

			SendVideoAdEvent("finished", 1, "startup_booster_add_moves");
			PluginManager.VideoWatchedWithSuccessEvent -= VideoWatched;
			PluginManager.VideoAvailableEvent -= VideoCached;
			// Swaps the plus icon for the check mark and disables the button, so the earned
			// booster stays selected.
			plusImage.enabled = false;
			checkImage.enabled = true;
			checkButton.enabled = false;
			boosterChecked = true;
		}

		protected override void OnDestroy()
		{
			PluginManager.VideoAvailableEvent -= VideoCached;
			PluginManager.VideoWatchedWithSuccessEvent -= VideoWatched;
			PluginManager.VideoDisplayedEvent -= VideoAdDisplayedEvent;
			PluginManager.VideoWatchingCancelledEvent -= VideoCanceled;
			base.OnDestroy();
		}

		List<IAnalyticsObserver> analyticsObservers = new List<IAnalyticsObserver>();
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
			// Events raised while the object is inactive in the hierarchy are dropped, not queued.
			if(gameObject.activeInHierarchy)
				for(int i = 0; i < analyticsObservers.Count; i++)
					analyticsObservers[i].OnNotify(eventType, eventParams);
		}

		public void OnApplicationQuit()
		{
			if(videoAdPlayed)
				SendVideoAdEvent("exit", 1, "startup_booster_add_moves");
		}

		private void SendVideoAdEvent(string action, int rewardAmount, string rewardType, string adSource = null)
		{
			AnalyticsEvent eventType = AnalyticsEvent.VIDEO_AD_WATCHED;
			Dictionary<AnalyticsEventParam, object> eventParams = new Dictionary<AnalyticsEventParam, object>();
			// Location depends on whether the gameplay scene is current: "loose_dialog" there,
			// "open_level_dialog" otherwise.
			eventParams.Add(AnalyticsEventParam.VIDEO_AD_LOCATION, ScenesNavigator.GameplayScene ? "loose_dialog" : "open_level_dialog");
			eventParams.Add(AnalyticsEventParam.VIDEO_AD_ACTION, action);
			eventParams.Add(AnalyticsEventParam.VIDEO_AD_REWARD_TYPE, rewardType);
			eventParams.Add(AnalyticsEventParam.VIDEO_AD_REWARD_AMOUNT, rewardAmount);
			eventParams.Add(AnalyticsEventParam.VIDEO_AD_SOURCE, adSource);
			eventParams.Add(AnalyticsEventParam.VIDEO_AD_TYPE, "reward video");
			NotifyObservers(eventType, eventParams);
		}

		private void VideoAdDisplayedEvent(string adSource)
		{
			SendVideoAdEvent("played", 1, "startup_booster_add_moves", adSource);
		}
	}
}
