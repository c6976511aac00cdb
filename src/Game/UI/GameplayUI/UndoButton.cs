/*
 * Implements an undo button that slides into and out of view. After Set3MovesUndo it switches to
 * an "undo 3 moves" mode paid for by a rewarded video, and in that mode its availability follows
 * the video ad state. Update polls connectivity and the "MENU" ad: when offline it disables the
 * button and requests a recheck, and when online with no ad it issues a single caching request.
 * VideoCached then enables the button. The success, failure and cancel handlers report to
 * analytics observers and reset the flags so that Update checks again. SetEnabled acts only in ad
 * mode, so the plain undo button ignores ad state.
 */
using System.Collections.Generic;
using DG.Tweening;
using Game.Analytics;
using Game.Base;
using Game.Base.Configs;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SmartLocalization;

namespace Game.UI.GameplayUI
{
	public class UndoButton : Button, IAnalyticsEventSender
	{
		[SerializeField]
		private Sprite undo3MovesSpriteNormal;
		[SerializeField]
		private Sprite undo3MovesSpritePressed;
		[SerializeField]
		private Image adIcon;
		[SerializeField]
		private Sprite pressedAdIconSprite;
		[SerializeField]
		private Sprite normalAdIconSprite;
		[SerializeField]
		private Material spritesGrayscaleMaterial;
		[SerializeField]
		private Image iconImage;

		private bool undo3movesForVideoAd = false;
		/// <summary>
		/// Anchored position from Awake, treated as the hidden position; Show moves relative to it.
		/// </summary>
		private Vector3 startPosition;
		/// <summary>
		/// Lets Show ignore repeated calls with the same value.
		/// </summary>
		private bool visible;
		/// <summary>
		/// Asks Update to check ad availability on the next online frame.
		/// </summary>
		private bool needCheckVideo;
		/// <summary>
		/// Keeps Update from issuing another CacheVideo while one request is pending; reset when
		/// offline or after a video ends.
		/// </summary>
		private bool waitingVideoCaching;

		private const float UI_MOVE_TIME = 0.75f;

		protected override void Awake()
		{
			ObserversRegisterer.RegisterAnalyticsEventSenders(this);
			RectTransform rectTransform = GetComponent<RectTransform>();
			startPosition = rectTransform.anchoredPosition;
			// These subscriptions last until UnsubscribeFromVideoEvents, which OnDestroy calls.
			PluginManager.VideoWatchedWithSuccessEvent += VideoWatched;
			PluginManager.FailWhileWathchingVideoEvent += VideoWatchFailedOrCancelled;
			PluginManager.VideoWatchingCancelledEvent += VideoWatchFailedOrCancelled;
			PluginManager.VideoAvailableEvent += VideoCached;
			PluginManager.FailWhileWathchingVideoEvent += FailWhileWathchingVideoEvent;
		}
		
		private void FailWhileWathchingVideoEvent()
		{
			Debug.Log("fail watching video");
		}

		void Update()
		{
			if(! (Application.internetReachability == NetworkReachability.NotReachable) )
			{
				// Nothing happens outside ad mode or while no check has been requested.
				if(undo3movesForVideoAd && needCheckVideo)
				{
					if( ! PluginManager.IsAnyVideoAdAvaileable("MENU") )
					{
						
						Debug.Log("undo button no ads available");
						// Only the first frame without an ad starts caching; clearing
						// needCheckVideo stops further checks until an event requests one.
						if(!waitingVideoCaching)
						{
							Debug.Log("undo button start video caching");
							SetEnabled(false);
							PluginManager.CacheVideo("MENU");
							waitingVideoCaching = true;
							needCheckVideo = false;
						}
					}
					else
					{
						Debug.Log("undo button ads available");
						SetEnabled(true);
						needCheckVideo = false;
					}
				}
			}
			else
			{
				// Runs every offline frame; resetting both flags makes reconnection trigger a
				// fresh check and, if needed, a new cache request.
				SetEnabled(false);
				needCheckVideo = true;
				waitingVideoCaching = false;
			}
		}
		
		private void VideoCached(string adSource)
		{
			needCheckVideo = false;
			Debug.Log("undo button video cached");
			SetEnabled(true);

			// send analytics event
			SendVideoAdEvent("fill", 0, string.Empty, adSource);
		}
		
		private void VideoWatchFailedOrCancelled()
		{
			// send video event
			SendVideoAdEvent("declined", 1, "undo_3_moves");

			// Requests a recheck so the next online frame finds or caches another ad.
			needCheckVideo = true;
			waitingVideoCaching = false;
		}
		
		private void VideoWatched(int value)
		{
			// send video event
			SendVideoAdEvent("finished", 1, "undo_3_moves");
			
			needCheckVideo = true;
			waitingVideoCaching = false;
		}

		public override void OnPointerDown(PointerEventData eventData)
		{
			base.OnPointerDown(eventData);
			adIcon.sprite = pressedAdIconSprite;
		}

		public override void OnPointerUp(PointerEventData eventData)
		{
			base.OnPointerUp(eventData);
			adIcon.sprite = normalAdIconSprite;
		}

		public void Set3MovesUndo()
		{
			// Repeat calls do nothing once ad mode is on.
			if(undo3movesForVideoAd)
				return;
			
			needCheckVideo = true;
			Debug.Log("undo button set 3 moves true ");
			undo3movesForVideoAd = true;
			adIcon.enabled = true;
			((Image)targetGraphic).sprite = undo3MovesSpriteNormal;
			// SpriteState is a struct, so it is copied, changed and assigned back for the pressed
			// sprite to take effect.
			SpriteState spriteState = this.spriteState;
			spriteState.pressedSprite = undo3MovesSpritePressed;
			this.spriteState = spriteState;
		}

		public void Show(bool show)
		{
			if(visible == show)
				return;
			
			visible = show;

			// In ad mode, interactability is left to SetEnabled and the ad checks.
			if(! undo3movesForVideoAd)
				interactable = true;

			Debug.Log("undo button show " + show);
			
			// for tutorial
			if(TutorialMain.Instance.TutorialNumber == 8 && TutorialMain.Instance.TutorialStep == 5 && show == true)
				TutorialMain.Instance.CompleteStep();

			RectTransform rectTransform = GetComponent<RectTransform>();
			// The shown position is two button heights below the start, e.g. start y 100 with
			// height 80 moves to -60; OutBack overshoots slightly before settling.
			if(show)
				rectTransform.DOAnchorPosY(startPosition.y - rectTransform.sizeDelta.y * 2f, UI_MOVE_TIME).SetEase(Ease.OutBack);
			else
				rectTransform.DOAnchorPosY(startPosition.y, UI_MOVE_TIME).SetEase(Ease.OutBack);
		}

		private void SetEnabled(bool enabled)
		{
			// Outside ad mode this leaves the button unchanged.
			if(undo3movesForVideoAd)
			{
				Debug.Log("undo button set enabled " + enabled);
				interactable = enabled;
				if(interactable)
					iconImage.material = null;
				else
					iconImage.material = spritesGrayscaleMaterial;
			}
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

		public void UnsubscribeFromVideoEvents()
		{
			PluginManager.VideoWatchedWithSuccessEvent -= VideoWatched;
			PluginManager.FailWhileWathchingVideoEvent -= VideoWatchFailedOrCancelled;
			PluginManager.VideoWatchingCancelledEvent -= VideoWatchFailedOrCancelled;
			PluginManager.VideoAvailableEvent -= VideoCached;
		}

		private void SendVideoAdEvent(string action, int rewardAmount, string rewardType, string adSource = null)
		{
			AnalyticsEvent eventType = AnalyticsEvent.VIDEO_AD_WATCHED;
			Dictionary<AnalyticsEventParam, object> eventParams = new Dictionary<AnalyticsEventParam, object>();
			// Location is fixed to "gameplay_scene", unlike the startup booster button.
			eventParams.Add(AnalyticsEventParam.VIDEO_AD_LOCATION, "gameplay_scene");
			eventParams.Add(AnalyticsEventParam.VIDEO_AD_ACTION, action);
			eventParams.Add(AnalyticsEventParam.VIDEO_AD_REWARD_TYPE, rewardType);
			eventParams.Add(AnalyticsEventParam.VIDEO_AD_REWARD_AMOUNT, rewardAmount);
			eventParams.Add(AnalyticsEventParam.VIDEO_AD_TYPE, "reward video");
			eventParams.Add(AnalyticsEventParam.VIDEO_AD_SOURCE, adSource);
			NotifyObservers(eventType, eventParams);
		}

		protected override void OnDestroy()
		{
			UnsubscribeFromVideoEvents();
		}
	}
}
