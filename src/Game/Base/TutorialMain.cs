/*
 * Runs the game's guided tutorials from one persistent component. There is a numbered chain of
 * startup tutorials, advanced step by step, plus booster, enemy-unit, gameplay-element and wave
 * tutorials that run as coroutines or through handler objects. A step can show a localized message
 * and can dim the screen. It can also cut a rounded hole over a UI graphic or mesh object: the
 * object's bounds become a screen rect, which is painted into a downscaled black texture. A step
 * ends through stepCompleteCallback: clicking the dim layer or the hole calls CloseMessage, which
 * calls CompleteStep. CompleteStep runs the callback, advances tutorialStep and the tutorial
 * number, starts the next scene action and reports analytics steps to registered observers. Saved
 * progress lives in PlayerParams, and tutorialEnabled gates most public entry points.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Game.Analytics;
using Game.Base.Boosters;
using Game.Base.Configs;
using Game.Base.TutorialComponents;
using Game.Behaviour;
using Game.Controllers;
using Game.UI.Dialogs;
using Game.UI.GameplayUI;
using SmartLocalization;
using DG.Tweening;
using Game.Base.Tutorial;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.Base
{
	/// <summary>
	/// Besides driving the visuals, the class is an analytics sender: every observer added through
	/// RegisterEventsObserver receives each TUTORIAL_STEP event raised by the flows below.
	/// </summary>
	public class TutorialMain : MonoBehaviour, IAnalyticsEventSender, IEventSender<IAnalyticsObserver>
	{
		/// <summary>
		/// Converts arrow screen positions into world positions; BlackoutScreen copies the UI
		/// camera's orthographic size onto it first, so both cameras map the screen the same way.
		/// </summary>
		[SerializeField]
		private Camera tutorialCamera;

		/// <summary>
		/// Full-screen dimming button. Its targetGraphic is faded to 0.74 alpha, and its click
		/// listener closes steps that show only a message.
		/// </summary>
		[SerializeField]
		private UnityEngine.UI.Button blackoutImage;

		/// <summary>
		/// Displays blackSelectionTexture: a dim layer with transparent holes over the highlighted
		/// objects. Its RaycastHitAlphaTest component is switched on or off per step and receives
		/// scaleFactor from CreateAreaTexture.
		/// </summary>
		[SerializeField]
		private RawImage areaSelectionImage;

		/// <summary>
		/// Click target on the hole layer; CloseMessage is attached to it only when a step uses
		/// hideOnClick.
		/// </summary>
		[SerializeField]
		private UnityEngine.UI.Button areaSelectionButton;

		/// <summary>
		/// Shows a copy of the previous hole texture, so ShowArea can fade the old layout out while
		/// the new one fades in.
		/// </summary>
		[SerializeField]
		private RawImage duplicateAreaBlackoutImage;

		[SerializeField]
		private TutorialMessageComponent messageComponent;

		/// <summary>
		/// Looked up by name on the first BlackoutScreen call and cached afterwards.
		/// </summary>
		private Camera uiCamera;

		/// <summary>
		/// Screen pixels per texture pixel. It starts at 1 and is doubled by CreateAreaTexture
		/// until the texture fits within 2048 on each side.
		/// </summary>
		private int scaleFactor = 1;

		/// <summary>
		/// Created lazily by ShowRectArea; while it is null, EraseSelectionTexture does nothing.
		/// </summary>
		private Texture2D blackSelectionTexture;

		private Texture2D blackSelectionTextureDuplicate;

		/// <summary>
		/// Found lazily by the input-blocking helpers at the end of the class.
		/// </summary>
		private InputController inputController;

		/// <summary>
		/// Callback of the current step. Each Send… method overwrites it; CompleteStep and
		/// HideBoosterTutorial consume it.
		/// </summary>
		private Action stepCompleteCallback;

		/// <summary>
		/// Last arrow taken from GameObjectsPool; it is returned to the pool when a step completes
		/// or a booster tutorial hides.
		/// </summary>
		private GameObject arrowObject;

		/// <summary>
		/// Full-texture buffer of opaque black pixels, built on the first erase and reused to reset
		/// the hole texture.
		/// </summary>
		private Color32[] blackColors;

		/// <summary>
		/// Last rect passed through ShowArea. An equal rect is skipped there, and the Highlight
		/// methods reuse it when the same object is highlighted twice in a row.
		/// </summary>
		private Rect previousHighlightRect;

		/// <summary>
		/// Screen-space rect of the latest highlight. Arrow positions are read from it, so an arrow
		/// must be placed after the highlight call that fills it.
		/// </summary>
		private Rect screenHighlightRect;

		/// <summary>
		/// Set while a booster tutorial runs. It makes StartupTutorialAvailable false, which in
		/// turn makes TutorialNumber report int.MaxValue.
		/// </summary>
		private bool boosterTutorialActive;

		private bool enemyUnitTutorialAvailable;

		private const float BLACKOUT_GRAPHIC_TARGET_ALPHA = 0.74f;

		/// <summary>
		/// Raised each time the screen is dimmed or a highlight is drawn.
		/// </summary>
		public event Action BlackoutStarted;

		private static TutorialMain instance;

		/// <summary>
		/// Unity runs Awake while the component is added in the GameObject constructor, so instance
		/// is already set when the getter returns. The dummy object has none of the serialized
		/// references assigned.
		/// </summary>
		public static TutorialMain Instance
		{
			get
			{
				if (instance == null)
				{
					new GameObject("dummy_tutorial", new Type[]
					{
						typeof(TutorialMain)
					});
				}
				return instance;
			}
		}

		public bool BoosterTutorialActive
		{
			get
			{
				if (!tutorialEnabled)
				{
					return false;
				}
				return boosterTutorialActive;
			}
		}

		/// <summary>
		/// Outside the gameplay scene this is just tutorialEnabled. Inside it, the final level must
		/// be loaded and the last level number must be 6 or less. Example: in gameplay with level 7
		/// loaded it is false, so MoveAvailable allows every drag.
		/// </summary>
		public bool StartupTutorialAvailable
		{
			get
			{
				if (!tutorialEnabled)
				{
					return false;
				}
				bool flag = tutorialEnabled;
				if (ScenesNavigator.GameplayScene)
				{
					flag = (PlayerParams.FinalLevelLoaded && PlayerParams.LastLoadedLevelNum <= 6);
				}
				// An active booster tutorial suspends the startup sequence.
				flag &= !BoosterTutorialActive;
				return flag;
			}
		}

		/// <summary>
		/// Writes are ignored while the tutorial is disabled, and reads then return false.
		/// </summary>
		public bool EnemyUnitTutorialActive
		{
			get
			{
				if (!tutorialEnabled)
				{
					return false;
				}
				return enemyUnitTutorialAvailable;
			}
			set
			{
				if (tutorialEnabled)
				{
					enemyUnitTutorialAvailable = value;
				}
			}
		}

		/// <summary>
		/// Returns int.MaxValue when the startup tutorial is unavailable, so no tutorial-number
		/// comparison matches. The first read loads the stage from PlayerParams; -1 marks it as not
		/// loaded yet.
		/// </summary>
		public int TutorialNumber
		{
			get
			{
				if (!StartupTutorialAvailable)
				{
					return int.MaxValue;
				}
				if (tutorialStage == -1)
				{
					tutorialStage = PlayerParams.TutorialStage;
				}
				return tutorialStage;
			}
			// Only 3, 5, 7 through 11 and 100 are written to PlayerParams.TutorialStage. Other
			// values, such as 2, 4 and 6, change only the in-memory stage and trigger the
			// temporary step save. The whole setter does nothing while disabled.
			set
			{
				if (tutorialEnabled)
				{
					if (value == 3 || value == 5 || value == 7 || value == 8 || value == 9 || value == 10 || value == 11 || value == 100)
					{
						PlayerParams.TutorialStage = value;
					}
					tutorialStage = value;
					PlayerParams.SaveTemporaryTutorialStep();
				}
			}
		}

		/// <summary>
		/// Step within the current tutorial number, starting at 1. Only CompleteStep and Reset
		/// change it.
		/// </summary>
		public int TutorialStep
		{
			get
			{
				return tutorialStep;
			}
		}

		/// <summary>
		/// A second instance destroys its own GameObject, so the first one stays the singleton. A
		/// disabled tutorial stays bound to the scene and is not registered for analytics or given
		/// click sounds; Enable later only makes it persistent.
		/// </summary>
		private void Awake()
		{
			tutorialEnabled = PlayerParams.TutorialEnabled;
			if (instance != null)
			{
				UnityEngine.Object.Destroy(base.gameObject);
				return;
			}
			instance = this;
			if (!tutorialEnabled)
			{
				return;
			}
			UnityEngine.Object.DontDestroyOnLoad(instance.gameObject);
			ObserversRegisterer.RegisterAnalyticsEventSenders(this);
			// The true argument includes inactive child buttons, so every tutorial button gets the
			// click sound.
			UnityEngine.UI.Button[] componentsInChildren = base.GetComponentsInChildren<UnityEngine.UI.Button>(true);
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				componentsInChildren[i].onClick.AddListener(delegate()
				{
					AudioManager.Instance.Notify(AudioManager.SoundEvent.BUTTON_CLICK, false, false);
				});
			}
		}

		/// <summary>
		/// Clears only the flag; running coroutines and visuals on screen are left as they are.
		/// </summary>
		public void Disable()
		{
			tutorialEnabled = false;
		}

		public void Enable()
		{
			tutorialEnabled = true;
			UnityEngine.Object.DontDestroyOnLoad(instance.gameObject);
		}

		/// <summary>
		/// The listener removes itself on the first click and never calls CompleteStep, so the
		/// tutorial step and stepCompleteCallback stay untouched.
		/// </summary>
		public void ShowSingleMessage(string message)
		{
			messageComponent.ShowMessage(message, false, true);
			UnityAction onClick = null;
			onClick = delegate()
			{
				messageComponent.HideMessage();
				blackoutImage.onClick.RemoveListener(onClick);
				this.ClearBlackout();
			};
			blackoutImage.onClick.AddListener(onClick);
			BlackoutScreen();
		}

		/// <summary>
		/// When disabled, the callback runs at once so the caller's flow continues without a
		/// message.
		/// </summary>
		public void ShowBossInfoMessage(Action onMessageClose)
		{
			if (tutorialEnabled)
			{
				SendEventTutorialMessage(null, "boss_level_intro", onMessageClose, null, false, true, true, false, TutorialMessageComponent.EvilCharEmotion.EVIL, 0f, false);
			}
			else
			{
				onMessageClose();
			}
		}

		public void ShowMultipleBossesWarningMessage(Action onMessageClose)
		{
			if (tutorialEnabled)
			{
				SendEventTutorialMessage(null, "multuple_bosses_level_intro", onMessageClose, null, false, true, true, false, TutorialMessageComponent.EvilCharEmotion.EVIL, 0f, false);
			}
			else
			{
				onMessageClose();
			}
		}

		/// <summary>
		/// Looks up the first unlock entry for levelNum. The booster is kept only if it belongs to
		/// the four player boosters and PlayerParams still reports its tutorial as available;
		/// otherwise NONE is returned. The next two methods repeat this for the startup and enemy
		/// booster groups.
		/// </summary>
		public static BoosterType GetAvailablePlayerBoosterTutorial(int levelNum)
		{
			BoostersUnlockSettings boostersUnlockSettings = Settings.GetBoostersUnlockSettings();
			BoosterType boosterType = boostersUnlockSettings.unlockLevels.Find((BoosterUnlockLevel item) => item.levelNum == levelNum).boosterType;
			if (boosterType != BoosterType.NONE)
			{
				bool flag = boosterType == BoosterType.TRAINING || boosterType == BoosterType.COLORING || boosterType == BoosterType.UNION || boosterType == BoosterType.CLEANSE;
				flag &= PlayerParams.IsBoosterTutorialAvailable(boosterType);
				if (!flag)
				{
					boosterType = BoosterType.NONE;
				}
			}
			return boosterType;
		}

		/// <summary>
		/// Same lookup as above, limited to the three startup boosters.
		/// </summary>
		public static BoosterType GetAvailableStartupBoosterTutorial(int levelNum)
		{
			BoostersUnlockSettings boostersUnlockSettings = Settings.GetBoostersUnlockSettings();
			BoosterType boosterType = boostersUnlockSettings.unlockLevels.Find((BoosterUnlockLevel item) => item.levelNum == levelNum).boosterType;
			if (boosterType != BoosterType.NONE)
			{
				bool flag = boosterType == BoosterType.STARTUP_ADDITIONAL_MOVES || boosterType == BoosterType.STARTUP_ATTACK_AURA || boosterType == BoosterType.STARTUP_KILL_ENEMIES;
				flag &= PlayerParams.IsBoosterTutorialAvailable(boosterType);
				if (!flag)
				{
					boosterType = BoosterType.NONE;
				}
			}
			return boosterType;
		}

		/// <summary>
		/// Same lookup as above, limited to the four enemy boosters.
		/// </summary>
		public static BoosterType GetAvailableEnemyBoosterTutorial(int levelNum)
		{
			BoostersUnlockSettings boostersUnlockSettings = Settings.GetBoostersUnlockSettings();
			BoosterType boosterType = boostersUnlockSettings.unlockLevels.Find((BoosterUnlockLevel item) => item.levelNum == levelNum).boosterType;
			if (boosterType != BoosterType.NONE)
			{
				bool flag = boosterType == BoosterType.LIGHTING || boosterType == BoosterType.METEORS || boosterType == BoosterType.FREEZE || boosterType == BoosterType.STUN;
				flag &= PlayerParams.IsBoosterTutorialAvailable(boosterType);
				if (!flag)
				{
					boosterType = BoosterType.NONE;
				}
			}
			return boosterType;
		}

		public void PlayAdditionalWaveTutorial()
		{
			if (tutorialEnabled)
			{
				base.StartCoroutine(AdditionWaveTutorialCoroutine());
			}
		}

		/// <summary>
		/// Saves stepCompleteCallback and sets dontCompleteStartTutorial. The CompleteStep calls
		/// made by this coroutine's steps then run its own callbacks without advancing the startup
		/// tutorial. Both values are restored at the end. Each wait polls a captured flag once per
		/// frame.
		/// </summary>
		private IEnumerator AdditionWaveTutorialCoroutine()
		{
			Action tempCallback = stepCompleteCallback;
			stepCompleteCallback = null;
			dontCompleteStartTutorial = true;
			bool stepComplete = false;
			SendEventTutorialMessage(null, "tutorial_wave", delegate
			{
				stepComplete = true;
			}, GameObject.Find("DialogsCamera").GetComponent<Camera>(), false, true, true, false, TutorialMessageComponent.EvilCharEmotion.EVIL, 2f, false);
			while (!stepComplete)
			{
				yield return null;
			}
			stepComplete = false;
			GameObject button = GameObject.Find("PlayButton");
			SendEventHighlight(button, GameObject.Find("DialogsCamera").GetComponent<Camera>(), delegate()
			{
				this.ClearBlackout();
				if (this.arrowObject != null)
				{
					GameObjectsPool.ReturnObject(this.arrowObject);
				}
				stepComplete = true;
			}, default(Rect));
			// Puts the arrow at the right edge and vertical middle of the PlayButton rect, which
			// SendEventHighlight has just stored.
			Vector3 position = new Vector3(screenHighlightRect.max.x, screenHighlightRect.center.y);
			ShowArrow(position, 0f);
			while (!stepComplete)
			{
				yield return null;
			}
			dontCompleteStartTutorial = false;
			stepCompleteCallback = tempCallback;
			yield break;
		}

		/// <summary>
		/// Startup boosters keep other dialogs open; all other types close them first. Key example:
		/// COLORING gives tutorial_new_booster_available and tutorial_COLORING_booster, because
		/// ToString("g") yields the enum name.
		/// </summary>
		public void PlayBoosterTutorial(GameObject highlightBoosterObject, Camera cam, BoosterType boosterType, GameObject switchFieldArrow = null)
		{
			if (!tutorialEnabled)
			{
				return;
			}
			if (boosterType != BoosterType.STARTUP_ADDITIONAL_MOVES && boosterType != BoosterType.STARTUP_ATTACK_AURA && boosterType != BoosterType.STARTUP_KILL_ENEMIES)
			{
				DialogsController.HideOtherDialogs(null);
			}
			string str;
			if (boosterType == BoosterType.TRAINING)
			{
				str = "tutorial_first_booster_available";
			}
			else
			{
				str = "tutorial_new_booster_available";
			}
			string str2 = string.Format("tutorial_{0}_booster", boosterType.ToString("g"));
			BoosterTutorialHandler boosterTutorialHandler = null;
			// Only LIGHTING, STUN and FREEZE use dedicated handlers. Their finish callback hides
			// the tutorial and clears boosterTutorialActive, and the handler gets
			// SendEventTutorialMessage and ShowArrow to drive the visuals.
			if (boosterType == BoosterType.LIGHTING)
			{
				boosterTutorialHandler = new LightingTutorialHandler(BoosterType.LIGHTING, delegate()
				{
					HideBoosterTutorial();
					boosterTutorialActive = false;
				}, new BoosterTutorialHandler.SendEventTutorialMessageDelegate(SendEventTutorialMessage), new BoosterTutorialHandler.ShowArrowDelegate(ShowArrow));
			}
			else if (boosterType == BoosterType.STUN)
			{
				boosterTutorialHandler = new StunBoosterTutorialHandler(BoosterType.STUN, delegate()
				{
					HideBoosterTutorial();
					boosterTutorialActive = false;
				}, new BoosterTutorialHandler.SendEventTutorialMessageDelegate(SendEventTutorialMessage), new BoosterTutorialHandler.ShowArrowDelegate(ShowArrow));
			}
			else if (boosterType == BoosterType.FREEZE)
			{
				boosterTutorialHandler = new FreezeBoosterTutorialHandler(BoosterType.FREEZE, delegate()
				{
					HideBoosterTutorial();
					boosterTutorialActive = false;
				}, new BoosterTutorialHandler.SendEventTutorialMessageDelegate(SendEventTutorialMessage), new BoosterTutorialHandler.ShowArrowDelegate(ShowArrow));
			}
			if (boosterTutorialHandler != null)
			{
				boosterTutorialActive = true;
				EraseSelectionTexture();
				base.StartCoroutine(boosterTutorialHandler.RunTutorial());
				return;
			}
			// Any other non-training booster runs the generic three-step coroutine.
			if (boosterType != BoosterType.TRAINING)
			{
				base.StartCoroutine(BoosterTutorialCoroutine(highlightBoosterObject, str, str2, cam, boosterType, switchFieldArrow));
				return;
			}
			// For TRAINING the booster-specific key moves to the third message, and the second
			// message becomes tutorial_training_booster_step2.
			string message = str2;
			str2 = "tutorial_training_booster_step2";
			base.StartCoroutine(TrainingBoosterTutorialCoroutine(highlightBoosterObject, str, str2, message, cam, boosterType, switchFieldArrow));
		}

		/// <summary>
		/// Order of the training flow: intro message, click on the booster, a one-second input
		/// pause, then either a purchase-button branch or a message-only branch, and finally a
		/// click on the player field. Each stage sends a tutorial_booster_upgrade_N analytics step
		/// and waits by polling stepComplete every frame.
		/// </summary>
		private IEnumerator TrainingBoosterTutorialCoroutine(GameObject highlightBoosterObject, string message1, string message2, string message3, Camera cam, BoosterType boosterType, GameObject switchFieldArrow)
		{
			// Pads the highlight by 25 world units on every side: min -25 extends it left and
			// down, max +25 extends it right and up.
			Rect fixRect = default(Rect);
			fixRect.max = new Vector2(25f, 25f);
			fixRect.min = new Vector2(-25f, -25f);
			boosterTutorialActive = true;
			GameObject[] highlightObjects = null;
			// With a switch-field arrow, the first message highlights that arrow. Because
			// hideOnClick is switchFieldArrow == null, a click on the hole does not close it.
			if (switchFieldArrow != null)
			{
				highlightObjects = new GameObject[]
				{
					switchFieldArrow
				};
			}
			EraseSelectionTexture();
			Dictionary<AnalyticsEventParam, object> dictionary = new Dictionary<AnalyticsEventParam, object>();
			dictionary.Add(AnalyticsEventParam.TUTORIAL_STEP_NAME, "tutorial_booster_upgrade_1");
			NotifyObservers(AnalyticsEvent.TUTORIAL_STEP, dictionary);
			bool stepComplete = false;
			SendEventTutorialMessage(highlightObjects, message1, delegate()
			{
				stepComplete = true;
			}, cam, false, switchFieldArrow == null, true, false, TutorialMessageComponent.EvilCharEmotion.EVIL, 0f, true);
			while (!stepComplete)
			{
				yield return null;
			}
			dictionary = new Dictionary<AnalyticsEventParam, object>();
			dictionary.Add(AnalyticsEventParam.TUTORIAL_STEP_NAME, "tutorial_booster_upgrade_2");
			NotifyObservers(AnalyticsEvent.TUTORIAL_STEP, dictionary);
			stepComplete = false;
			SendEventHighlight(highlightBoosterObject, cam, delegate()
			{
				stepComplete = true;
			}, fixRect);
			// Places the arrow above the top centre of the booster rect, rotated 90 degrees.
			Vector3 position = new Vector3(screenHighlightRect.center.x, screenHighlightRect.max.y);
			ShowArrow(position, 90f);
			while (!stepComplete)
			{
				yield return null;
			}
			// Disables the EventSystem for one second after the booster click, so taps during that
			// second are ignored.
			EventSystem eventSystem = EventSystem.current;
			eventSystem.enabled = false;
			yield return new WaitForSeconds(1f);
			eventSystem.enabled = true;
			dictionary = new Dictionary<AnalyticsEventParam, object>();
			dictionary.Add(AnalyticsEventParam.TUTORIAL_STEP_NAME, "tutorial_booster_upgrade_3");
			NotifyObservers(AnalyticsEvent.TUTORIAL_STEP, dictionary);
			stepComplete = false;
			// The branch depends on whether a purchase button exists in the scene at this moment.
			GameObject button = GameObject.Find("Button_buy_first_pack");
			if (button != null)
			{
				SendEventHighlight(button, GameObject.Find("DialogsCamera").GetComponent<Camera>(), delegate()
				{
					stepComplete = true;
				}, default(Rect));
				position = new Vector3(screenHighlightRect.max.x, screenHighlightRect.center.y);
				ShowArrow(position, 0f);
				while (!stepComplete)
				{
					yield return null;
				}
				dictionary = new Dictionary<AnalyticsEventParam, object>();
				dictionary.Add(AnalyticsEventParam.TUTORIAL_STEP_NAME, "tutorial_booster_upgrade_4");
				NotifyObservers(AnalyticsEvent.TUTORIAL_STEP, dictionary);
				stepComplete = false;
				SendEventTutorialMessage(null, message2, delegate()
				{
					stepComplete = true;
				}, cam, false, switchFieldArrow == null, true, false, TutorialMessageComponent.EvilCharEmotion.EVIL, 0f, true);
				while (!stepComplete)
				{
					yield return null;
				}
				dictionary = new Dictionary<AnalyticsEventParam, object>();
				dictionary.Add(AnalyticsEventParam.TUTORIAL_STEP_NAME, "tutorial_booster_upgrade_5");
				NotifyObservers(AnalyticsEvent.TUTORIAL_STEP, dictionary);
				stepComplete = false;
				// Resets the hole texture so that only the booster is cut out for the final
				// message.
				EraseSelectionTexture();
				SendEventTutorialMessage(new GameObject[]
				{
					highlightBoosterObject
				}, message3, delegate()
				{
					stepComplete = true;
				}, cam, false, false, true, false, TutorialMessageComponent.EvilCharEmotion.EVIL, 0f, true);
				position = new Vector3(screenHighlightRect.max.x, screenHighlightRect.center.y);
				ShowArrow(position, 0f);
				while (!stepComplete)
				{
					yield return null;
				}
			}
			else
			{
				dictionary = new Dictionary<AnalyticsEventParam, object>();
				dictionary.Add(AnalyticsEventParam.TUTORIAL_STEP_NAME, "tutorial_booster_upgrade_4");
				NotifyObservers(AnalyticsEvent.TUTORIAL_STEP, dictionary);
				stepComplete = false;
				SendEventTutorialMessage(null, message2, delegate()
				{
					stepComplete = true;
				}, cam, false, switchFieldArrow == null, true, false, TutorialMessageComponent.EvilCharEmotion.EVIL, 0f, true);
				while (!stepComplete)
				{
					yield return null;
				}
				dictionary = new Dictionary<AnalyticsEventParam, object>();
				dictionary.Add(AnalyticsEventParam.TUTORIAL_STEP_NAME, "tutorial_booster_upgrade_5");
				NotifyObservers(AnalyticsEvent.TUTORIAL_STEP, dictionary);
				stepComplete = false;
				EraseSelectionTexture();
				SendEventTutorialMessage(null, message3, delegate()
				{
					stepComplete = true;
				}, cam, false, false, true, false, TutorialMessageComponent.EvilCharEmotion.EVIL, 0f, true);
				while (!stepComplete)
				{
					yield return null;
				}
			}
			// Final stage: close the message and highlight the player field. Its completion hides
			// the tutorial, marks the booster tutorial passed and clears the active flag.
			stepComplete = false;
			CloseMessage();
			SendEventHighlight(FindObjectOfType<PlayerFieldController>().gameObject, cam, delegate()
			{
				stepComplete = true;
			}, default(Rect));
			while (!stepComplete)
			{
				yield return null;
			}
			HideBoosterTutorial();
			PlayerParams.SetBoosterTutorialPassed(boosterType, true);
			boosterTutorialActive = false;
			yield break;
		}

		/// <summary>
		/// Three analytics steps named from the enum, for example tutorial_booster_METEORS_1 to _3:
		/// intro message, booster description, then a click on the padded booster highlight.
		/// Completing the last step marks the tutorial passed.
		/// </summary>
		private IEnumerator BoosterTutorialCoroutine(GameObject highlightBoosterObject, string message1, string message2, Camera cam, BoosterType boosterType, GameObject switchFieldArrow)
		{
			Rect fixRect = default(Rect);
			fixRect.max = new Vector2(25f, 25f);
			fixRect.min = new Vector2(-25f, -25f);
			boosterTutorialActive = true;
			GameObject[] highlightObjects = null;
			if (switchFieldArrow != null)
			{
				highlightObjects = new GameObject[]
				{
					switchFieldArrow
				};
			}
			EraseSelectionTexture();
			Dictionary<AnalyticsEventParam, object> dictionary = new Dictionary<AnalyticsEventParam, object>();
			dictionary.Add(AnalyticsEventParam.TUTORIAL_STEP_NAME, "tutorial_booster_" + boosterType + "_1");
			NotifyObservers(AnalyticsEvent.TUTORIAL_STEP, dictionary);
			bool stepComplete = false;
			SendEventTutorialMessage(highlightObjects, message1, delegate()
			{
				stepComplete = true;
			}, cam, false, switchFieldArrow == null, true, false, TutorialMessageComponent.EvilCharEmotion.EVIL, 0f, false);
			while (!stepComplete)
			{
				yield return null;
			}
			dictionary = new Dictionary<AnalyticsEventParam, object>();
			dictionary.Add(AnalyticsEventParam.TUTORIAL_STEP_NAME, "tutorial_booster_" + boosterType + "_2");
			NotifyObservers(AnalyticsEvent.TUTORIAL_STEP, dictionary);
			stepComplete = false;
			// The second message always closes on click, whatever the switch-field arrow.
			SendEventTutorialMessage(null, message2, delegate()
			{
				stepComplete = true;
			}, cam, false, true, true, false, TutorialMessageComponent.EvilCharEmotion.EVIL, 0f, false);
			while (!stepComplete)
			{
				yield return null;
			}
			dictionary = new Dictionary<AnalyticsEventParam, object>();
			dictionary.Add(AnalyticsEventParam.TUTORIAL_STEP_NAME, "tutorial_booster_" + boosterType + "_3");
			NotifyObservers(AnalyticsEvent.TUTORIAL_STEP, dictionary);
			stepComplete = false;
			SendEventHighlight(highlightBoosterObject, cam, delegate()
			{
				stepComplete = true;
			}, fixRect);
			Vector3 position = new Vector3(screenHighlightRect.center.x, screenHighlightRect.max.y);
			ShowArrow(position, 90f);
			while (!stepComplete)
			{
				yield return null;
			}
			PlayerParams.SetBoosterTutorialPassed(boosterType, true);
			boosterTutorialActive = false;
			yield break;
		}

		public void PlayCustomTutorial(PlayerTutorialEventType tutorialType, string message1Key, string message2Key, string message3Key, Camera cam, GameObject[] highlightObjects, Action completeCallback)
		{
			if (!tutorialEnabled)
			{
				return;
			}
			DialogsController.HideOtherDialogs(null);
			// Marks the gameplay tutorial passed before forwarding to the caller's callback, if
			// one was given.
			Action completeDelegate = delegate()
			{
				PlayerParams.SetGamplayTutorialPassed(tutorialType, true);
				if (completeCallback != null)
				{
					completeCallback.Invoke();
				}
			};
			EraseSelectionTexture();
			GameplayElementTutorialHandler gameplayElementTutorialHandler = null;
			if (tutorialType == PlayerTutorialEventType.TUTORIAL_PETRIFICATION)
			{
				// Handlers receive completeCallback itself, so SetGamplayTutorialPassed runs in
				// this method only on the message-chain path.
				gameplayElementTutorialHandler = new PetrificationTutorialHandler(highlightObjects, tutorialType, cam, completeCallback, new GameplayElementTutorialHandler.SendEventTutorialMessageDelegate(SendEventTutorialMessage));
			}
			else if (tutorialType == PlayerTutorialEventType.MOVE_BLOCKER_UNIT)
			{
				gameplayElementTutorialHandler = new MoveBlockerTutorialHandler(highlightObjects, tutorialType, cam, completeCallback, new GameplayElementTutorialHandler.SendEventTutorialMessageDelegate(SendEventTutorialMessage));
			}
			else if (tutorialType == PlayerTutorialEventType.TUTORIAL_CHEST)
			{
				gameplayElementTutorialHandler = new ChestRewardTutorialHandler(highlightObjects, tutorialType, cam, completeCallback, new GameplayElementTutorialHandler.SendEventTutorialMessageDelegate(SendEventTutorialMessage));
			}
			else if (tutorialType == PlayerTutorialEventType.TUTORIAL_QUESTS)
			{
				gameplayElementTutorialHandler = new QuestsTutorialHandler(highlightObjects, tutorialType, cam, completeCallback, new GameplayElementTutorialHandler.SendEventTutorialMessageDelegate(SendEventTutorialMessage));
			}
			else if (tutorialType == PlayerTutorialEventType.TUTORIAL_ENDLESS_ENERGIE)
			{
				gameplayElementTutorialHandler = new EndlessEnergieTutorialHandler(highlightObjects, tutorialType, cam, completeCallback, new GameplayElementTutorialHandler.SendEventTutorialMessageDelegate(SendEventTutorialMessage));
			}
			if (gameplayElementTutorialHandler != null)
			{
				base.StartCoroutine(gameplayElementTutorialHandler.RunTutorial());
				return;
			}
			// Other types chain up to three messages, each started from the previous one's
			// completion; a null message3Key ends the chain after two. Analytics names are the
			// enum name plus _1, _2 or _3, for example TUTORIAL_NIGHT_1. The later messages pass
			// fadeIn false, which drops the extra second only when objects are highlighted.
			Dictionary<AnalyticsEventParam, object> dictionary = new Dictionary<AnalyticsEventParam, object>();
			dictionary.Add(AnalyticsEventParam.TUTORIAL_STEP_NAME, tutorialType.ToString() + "_1");
			NotifyObservers(AnalyticsEvent.TUTORIAL_STEP, dictionary);
			SendEventTutorialMessage(highlightObjects, message1Key, delegate
			{
				Dictionary<AnalyticsEventParam, object> dictionary2 = new Dictionary<AnalyticsEventParam, object>();
				dictionary2.Add(AnalyticsEventParam.TUTORIAL_STEP_NAME, tutorialType.ToString() + "_2");
				NotifyObservers(AnalyticsEvent.TUTORIAL_STEP, dictionary2);
				SendEventTutorialMessage(highlightObjects, message2Key, delegate
				{
					if (message3Key == null)
					{
						completeDelegate.Invoke();
					}
					else
					{
						Dictionary<AnalyticsEventParam, object> dictionary3 = new Dictionary<AnalyticsEventParam, object>();
						dictionary3.Add(AnalyticsEventParam.TUTORIAL_STEP_NAME, tutorialType.ToString() + "_3");
						NotifyObservers(AnalyticsEvent.TUTORIAL_STEP, dictionary3);
						SendEventTutorialMessage(highlightObjects, message3Key, delegate
						{
							completeDelegate.Invoke();
						}, cam, false, true, false, false, TutorialMessageComponent.EvilCharEmotion.EVIL, 0f, false);
					}
				}, cam, false, true, false, false, TutorialMessageComponent.EvilCharEmotion.EVIL, 0f, false);
			}, cam, false, true, true, false, TutorialMessageComponent.EvilCharEmotion.EVIL, 0f, false);
		}

		public void PlayEnemyUnitTutorial(EnemyUnit newUnit, CameraController cameraController, GameObject[] highlightObjects)
		{
			if (!tutorialEnabled)
			{
				return;
			}
			DialogsController.HideOtherDialogs(null);
			// The camera is moved and the texture reset before the handler is chosen, so both
			// happen even when no handler matches.
			cameraController.MoveCameraToObject(newUnit.transform.position, cameraController);
			EraseSelectionTexture();
			EnemyUnitTutorialHandler enemyUnitTutorialHandler = null;
			// Order matters: SkeletonUnitBoss is excluded here so it falls through to its own
			// branch below. A unit matching none of the listed types gets no tutorial.
			if (newUnit is UndeadUnit && !(newUnit is SkeletonUnitBoss))
			{
				enemyUnitTutorialHandler = new SkeletonUnitTutorialHandler(highlightObjects, newUnit.GetType().Name, cameraController, new EnemyUnitTutorialHandler.SendEventTutorialMessageDelegate(SendEventTutorialMessage));
			}
			else if (newUnit is NecromancerUnit)
			{
				enemyUnitTutorialHandler = new NecromancerUnitTutorialHandler(highlightObjects, newUnit.GetType().Name, cameraController, new EnemyUnitTutorialHandler.SendEventTutorialMessageDelegate(SendEventTutorialMessage));
			}
			else if (newUnit is OrcBossUnit)
			{
				enemyUnitTutorialHandler = new OrcBossUnitTutorialHandler(highlightObjects, newUnit.GetType().Name, cameraController, new EnemyUnitTutorialHandler.SendEventTutorialMessageDelegate(SendEventTutorialMessage));
			}
			else if (newUnit is WallUnit)
			{
				enemyUnitTutorialHandler = new WallUnitTutorialHandler(highlightObjects, newUnit.GetType().Name, cameraController, new EnemyUnitTutorialHandler.SendEventTutorialMessageDelegate(SendEventTutorialMessage));
			}
			else if (newUnit is OgreBossUnit)
			{
				enemyUnitTutorialHandler = new OgreBossUnitTutorialHandler(highlightObjects, newUnit.GetType().Name, cameraController, new EnemyUnitTutorialHandler.SendEventTutorialMessageDelegate(SendEventTutorialMessage));
			}
			else if (newUnit is MightyEnemyUnit)
			{
				enemyUnitTutorialHandler = new ColorOgreUnitTutorialHandler(highlightObjects, newUnit.GetType().Name, cameraController, new EnemyUnitTutorialHandler.SendEventTutorialMessageDelegate(SendEventTutorialMessage));
			}
			else if (newUnit is SkeletonUnitBoss)
			{
				enemyUnitTutorialHandler = new SkeletonBossUnitTutorialHandler(highlightObjects, newUnit.GetType().Name, cameraController, new EnemyUnitTutorialHandler.SendEventTutorialMessageDelegate(SendEventTutorialMessage));
			}
			else if (newUnit is WizardUnit)
			{
				enemyUnitTutorialHandler = new WizarUnitTutorialHandler(highlightObjects, newUnit.GetType().Name, cameraController, new EnemyUnitTutorialHandler.SendEventTutorialMessageDelegate(SendEventTutorialMessage));
			}
			else if (newUnit is ColorWallUnit)
			{
				enemyUnitTutorialHandler = new ColorWallUnitTutorialHandler(highlightObjects, newUnit.GetType().Name, cameraController, new EnemyUnitTutorialHandler.SendEventTutorialMessageDelegate(SendEventTutorialMessage));
			}
			if (enemyUnitTutorialHandler != null)
			{
				base.StartCoroutine(enemyUnitTutorialHandler.RunTutorial());
			}
		}

		/// <summary>
		/// Maps each gameplay tutorial number to its level: 2→1, 4→2, 6→3, 8→4, 9→5, 10→6. Any
		/// other pair, including an unavailable tutorial reporting int.MaxValue, gives false.
		/// </summary>
		public bool LevelWithTutorial(int levelNum)
		{
			return (TutorialNumber == 2 && levelNum == 1) || (TutorialNumber == 4 && levelNum == 2) || (TutorialNumber == 6 && levelNum == 3) || (TutorialNumber == 8 && levelNum == 4) || (TutorialNumber == 9 && levelNum == 5) || (TutorialNumber == 10 && levelNum == 6);
		}

		/// <summary>
		/// Restarts the current tutorial at step 1 locally and in PlayerParams.
		/// </summary>
		public void Reset()
		{
			tutorialStep = 1;
			PlayerParams.ResetGlobalTutorialStep();
		}

		/// <summary>
		/// Limits drags during tutorials 2 and 4: only the listed direction and row or column pass,
		/// and every other step of those tutorials blocks all moves. Example: tutorial 2, step 5
		/// allows only a horizontal drag of row 1. Other tutorials allow every move.
		/// </summary>
		public bool MoveAvailable(FieldController.DragType dragMode, int col, int row)
		{
			if (!StartupTutorialAvailable)
			{
				return true;
			}
			bool result = true;
			if (TutorialNumber == 2)
			{
				if (TutorialStep == 5)
				{
					result = (dragMode == FieldController.DragType.HORIZONTAL && row == 1);
				}
				else if (TutorialStep == 8)
				{
					result = (dragMode == FieldController.DragType.VERTICAL && col == 4);
				}
				else if (TutorialStep == 9)
				{
					result = (dragMode == FieldController.DragType.VERTICAL && col == 4);
				}
				else
				{
					result = false;
				}
			}
			else if (TutorialNumber == 4)
			{
				if (TutorialStep == 3)
				{
					result = (dragMode == FieldController.DragType.VERTICAL && col == 1);
				}
				else if (TutorialStep == 4)
				{
					result = (dragMode == FieldController.DragType.HORIZONTAL && row == 0);
				}
				else
				{
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Stores the callback, picks the message for the current number and step, then makes the
		/// dim layer close the message on click and dims the screen. A number/step pair with no
		/// message still dims the screen and waits for a click.
		/// </summary>
		public void SendEventMessage(Action completeCallback = null)
		{
			stepCompleteCallback = completeCallback;
			if (TutorialNumber == 1)
			{
				int num = tutorialStep;
				if (num == 2)
				{
					messageComponent.ShowMessage(LanguageManager.Instance.GetTextValue("tutorial_1_2_message"), false, true);
				}
			}
			else if (TutorialNumber == 2)
			{
				switch (TutorialStep)
				{
				case 6:
					messageComponent.ShowMessage(LanguageManager.Instance.GetTextValue("tutorial_2_6_message"), false, true);
					break;
				case 7:
					messageComponent.ShowMessage(LanguageManager.Instance.GetTextValue("tutorial_2_7_message"), false, true);
					break;
				case 10:
					messageComponent.ShowMessage(LanguageManager.Instance.GetTextValue("tutorial_2_10_message"), false, true);
					break;
				}
			}
			else if (TutorialNumber == 3)
			{
				int num = TutorialStep;
				if (num == 1)
				{
					messageComponent.ShowMessage(LanguageManager.Instance.GetTextValue("tutorial_3_1_message"), false, true);
				}
			}
			else if (TutorialNumber == 4)
			{
				switch (TutorialStep)
				{
				case 1:
					messageComponent.ShowMessage(LanguageManager.Instance.GetTextValue("tutorial_4_1_message"), false, true);
					break;
				case 2:
					messageComponent.ShowMessage(LanguageManager.Instance.GetTextValue("tutorial_4_2_message"), false, true);
					break;
				case 5:
					messageComponent.ShowMessage(LanguageManager.Instance.GetTextValue("tutorial_4_5_message"), false, true);
					break;
				case 6:
					messageComponent.ShowMessage(LanguageManager.Instance.GetTextValue("tutorial_4_6_message"), false, true);
					break;
				}
			}
			else if (TutorialNumber == 5)
			{
				switch (TutorialStep)
				{
				case 1:
					messageComponent.ShowEvilCharMessage(LanguageManager.Instance.GetTextValue("tutorial_5_1_message"), TutorialMessageComponent.EvilCharEmotion.STUNNED, true);
					break;
				case 2:
					messageComponent.ShowEvilCharMessage(LanguageManager.Instance.GetTextValue("tutorial_5_2_message"), TutorialMessageComponent.EvilCharEmotion.EVIL, true);
					break;
				case 3:
					messageComponent.ShowMessage(LanguageManager.Instance.GetTextValue("tutorial_5_3_message"), false, true);
					break;
				case 4:
					messageComponent.ShowMessage(LanguageManager.Instance.GetTextValue("tutorial_5_4_message"), false, true);
					break;
				}
			}
			else if (TutorialNumber == 6)
			{
				switch (TutorialStep)
				{
				case 2:
					messageComponent.ShowMessage(LanguageManager.Instance.GetTextValue("tutorial_6_2_message"), false, true);
					break;
				case 4:
					messageComponent.ShowMessage(LanguageManager.Instance.GetTextValue("tutorial_6_4_message"), false, true);
					break;
				}
			}
			else if (TutorialNumber == 8)
			{
				switch (tutorialStep)
				{
				case 2:
					messageComponent.ShowMessage(LanguageManager.Instance.GetTextValue("tutorial_8_2_message"), false, true);
					break;
				case 4:
					messageComponent.ShowMessage(LanguageManager.Instance.GetTextValue("tutorial_8_4_message"), false, true);
					break;
				}
			}
			else if (TutorialNumber == 9)
			{
				switch (tutorialStep)
				{
				case 2:
					messageComponent.ShowEvilCharMessage(LanguageManager.Instance.GetTextValue("tutorial_9_2_message"), TutorialMessageComponent.EvilCharEmotion.FUN, true);
					break;
				case 3:
					messageComponent.ShowEvilCharMessage(LanguageManager.Instance.GetTextValue("tutorial_9_3_message"), TutorialMessageComponent.EvilCharEmotion.EVIL, true);
					break;
				// Step 7 of tutorial 9 shows the key numbered 9_6.
				case 7:
					messageComponent.ShowMessage(LanguageManager.Instance.GetTextValue("tutorial_9_6_message"), false, true);
					break;
				}
			}
			else if (TutorialNumber == 10)
			{
				switch (TutorialStep)
				{
				case 2:
					messageComponent.ShowMessage(LanguageManager.Instance.GetTextValue("tutorial_10_2_message"), false, true);
					break;
				case 3:
					messageComponent.ShowMessage(LanguageManager.Instance.GetTextValue("tutorial_10_3_message"), false, true);
					break;
				case 4:
					messageComponent.ShowMessage(LanguageManager.Instance.GetTextValue("tutorial_10_4_message"), false, true);
					break;
				case 6:
					messageComponent.ShowMessage(LanguageManager.Instance.GetTextValue("tutorial_10_6_message"), false, true);
					break;
				}
			}
			else if (TutorialNumber == 11)
			{
				switch (TutorialStep)
				{
				case 2:
					messageComponent.ShowMessage(LanguageManager.Instance.GetTextValue("tutorial_11_2_message"), false, true);
					break;
				case 4:
					messageComponent.ShowMessage(LanguageManager.Instance.GetTextValue("tutorial_11_4_message"), false, true);
					break;
				}
			}
			// CloseMessage removes all listeners from both buttons when it runs, so this listener
			// lasts one click.
			blackoutImage.onClick.AddListener(new UnityAction(CloseMessage));
			BlackoutScreen();
		}

		/// <summary>
		/// Takes the UI path when the object has any Graphic in its children, otherwise the mesh
		/// path. With neither, it logs an error and still takes the mesh path. This method adds no
		/// click listener, so the step ends only when something else calls CompleteStep.
		/// </summary>
		public void SendEventHighlight(GameObject objectToHighlight, Camera objectRendcerCam, Action completeCallback = null, Rect fixRect = default(Rect))
		{
			areaSelectionImage.GetComponent<RaycastHitAlphaTest>().enabled = true;
			stepCompleteCallback = completeCallback;
			Graphic componentInChildren = objectToHighlight.GetComponentInChildren<Graphic>();
			if (componentInChildren != null)
			{
				HighlightUIGraphics(objectToHighlight, objectRendcerCam, true, fixRect);
			}
			else
			{
				MeshRenderer componentInChildren2 = objectToHighlight.GetComponentInChildren<MeshRenderer>();
				if (componentInChildren2 == null)
				{
					UnityEngine.Debug.LogError("object doesn't contains meshrender or ui graphics");
				}
				HighlightMeshObject(objectToHighlight, objectRendcerCam, fixRect, true);
			}
			ShowArrowIfNeeded();
		}

		/// <summary>
		/// Only the first object decides between the UI and mesh paths. Holes accumulate because
		/// each object is drawn with clearPreviousSelection false; the mesh path erases the texture
		/// once up front, the UI path does not. The arrow is placed right after the first object,
		/// while screenHighlightRect still belongs to it.
		/// </summary>
		public void SendEventHighlightMultipleObjects(GameObject[] objectsToHighlight, Camera objectRendcerCam, Action completeCallback = null, Rect fixRect = default(Rect))
		{
			areaSelectionImage.GetComponent<RaycastHitAlphaTest>().enabled = true;
			stepCompleteCallback = completeCallback;
			Graphic componentInChildren = objectsToHighlight[0].GetComponentInChildren<Graphic>();
			if (componentInChildren != null)
			{
				for (int i = 0; i < objectsToHighlight.Length; i++)
				{
					HighlightUIGraphics(objectsToHighlight[i], objectRendcerCam, false, default(Rect));
					if (i == 0)
					{
						ShowArrowIfNeeded();
					}
				}
			}
			else
			{
				EraseSelectionTexture();
				MeshRenderer componentInChildren2 = objectsToHighlight[0].GetComponentInChildren<MeshRenderer>();
				if (componentInChildren2 == null)
				{
					UnityEngine.Debug.LogError("object doesn't contains meshrender or ui graphics");
				}
				for (int j = 0; j < objectsToHighlight.Length; j++)
				{
					HighlightMeshObject(objectsToHighlight[j], objectRendcerCam, fixRect, false);
					if (j == 0)
					{
						ShowArrowIfNeeded();
					}
				}
			}
		}

		/// <summary>
		/// The alpha raycast test stays off and running fades on the hole layer are stopped before
		/// the new highlight. The message key is picked from the tutorial number and step; for
		/// tutorial 10 the same key is used for every step.
		/// </summary>
		public void SendEventHighlightWithMessage(GameObject objectToHighlight, Camera objectRendcerCam, Action completeCallback = null, Rect fixRect = default(Rect), bool hideOnClick = true, float addDelayBeforeMessage = 0f)
		{
			stepCompleteCallback = completeCallback;
			Graphic componentInChildren = objectToHighlight.GetComponentInChildren<Graphic>();
			areaSelectionImage.GetComponent<RaycastHitAlphaTest>().enabled = false;
			areaSelectionImage.DOKill(false);
			if (componentInChildren != null)
			{
				HighlightUIGraphics(objectToHighlight, objectRendcerCam, true, default(Rect));
			}
			else
			{
				MeshRenderer componentInChildren2 = objectToHighlight.GetComponentInChildren<MeshRenderer>();
				if (componentInChildren2 == null)
				{
					UnityEngine.Debug.LogError("object doesn't contains meshrender or ui graphics");
				}
				HighlightMeshObject(objectToHighlight, objectRendcerCam, fixRect, true);
			}
			ShowArrowIfNeeded();
			messageComponent.SetTutorialCharActiveIfNeeded();
			string message = null;
			bool flip = false;
			if (TutorialNumber == 2)
			{
				switch (TutorialStep)
				{
				case 1:
					message = LanguageManager.Instance.GetTextValue("tutorial_2_1_message");
					break;
				case 3:
					message = LanguageManager.Instance.GetTextValue("tutorial_2_3_message");
					break;
				case 4:
					message = LanguageManager.Instance.GetTextValue("tutorial_2_4_message");
					break;
				case 6:
					message = LanguageManager.Instance.GetTextValue("tutorial_2_6_message");
					break;
				case 7:
					message = LanguageManager.Instance.GetTextValue("tutorial_2_7_message");
					break;
				}
			}
			else if (TutorialNumber == 4)
			{
				switch (TutorialStep)
				{
				case 8:
					message = LanguageManager.Instance.GetTextValue("tutorial_4_8_message");
					break;
				case 9:
					message = LanguageManager.Instance.GetTextValue("tutorial_4_9_message");
					break;
				case 10:
					message = LanguageManager.Instance.GetTextValue("tutorial_4_10_message");
					break;
				case 11:
					message = LanguageManager.Instance.GetTextValue("tutorial_4_11_message");
					flip = true;
					break;
				}
			}
			else if (TutorialNumber == 6)
			{
				switch (TutorialStep)
				{
				case 5:
					message = LanguageManager.Instance.GetTextValue("tutorial_6_5_message");
					break;
				case 6:
					message = LanguageManager.Instance.GetTextValue("tutorial_6_6_message");
					break;
				}
			}
			else if (TutorialNumber == 8)
			{
				switch (TutorialStep)
				{
				case 5:
					message = LanguageManager.Instance.GetTextValue("tutorial_8_5_message");
					break;
				case 7:
					message = LanguageManager.Instance.GetTextValue("tutorial_8_6_message");
					break;
				}
			}
			else if (TutorialNumber == 9)
			{
				int num = TutorialStep;
				if (num == 4)
				{
					message = LanguageManager.Instance.GetTextValue("tutorial_9_4_message");
				}
			}
			else if (TutorialNumber == 10)
			{
				message = LanguageManager.Instance.GetTextValue("tutorial_10_7_message");
			}
			// The message waits addDelayBeforeMessage, plus one second if the hole layer was
			// inactive. Example: a 2 second delay with the layer inactive gives 3 seconds.
			float interval = addDelayBeforeMessage + (areaSelectionImage.gameObject.activeSelf ? 0f : 1f);
			if (addDelayBeforeMessage != 0f)
			{
				messageComponent.HideMessage();
			}
			// Runs after the delay. With hideOnClick the hole button closes the message and ends
			// the step. Without it, the alpha test is enabled and the step waits for another
			// CompleteStep call.
			Helpers.Invoke(delegate()
			{
				this.areaSelectionImage.GetComponent<RaycastHitAlphaTest>().enabled = !hideOnClick;
				if (hideOnClick)
				{
					this.areaSelectionButton.onClick.AddListener(new UnityAction(this.CloseMessage));
				}
				this.messageComponent.ShowMessage(message, flip, hideOnClick);
			}, interval);
		}

		/// <summary>
		/// Central state machine. It returns the arrow and runs the step callback. Unless
		/// dontCompleteStartTutorial is set, it then increments tutorialStep and performs the
		/// action for the new number and step. Steps without a branch take no action and wait for
		/// an outside CompleteStep call.
		/// </summary>
		public void CompleteStep()
		{
			if (arrowObject != null)
			{
				GameObjectsPool.ReturnObject(arrowObject);
			}
			if (stepCompleteCallback != null)
			{
				// The field is cleared before the call, so a callback that starts the next step
				// can install its own callback without it being wiped.
				Action action = stepCompleteCallback;
				stepCompleteCallback = null;
				action();
			}
			if (dontCompleteStartTutorial)
			{
				return;
			}
			string nameForTutorialNumber = GetNameForTutorialNumber(TutorialNumber);
			// Step 1 is reported on leaving it, because nothing reports entering it; the new step
			// is reported next. Example: tutorial 3 moving from step 1 to 2 sends level2_intro_1,
			// then level2_intro_2.
			if (TutorialStep == 1 && !string.IsNullOrEmpty(nameForTutorialNumber))
			{
				Dictionary<AnalyticsEventParam, object> dictionary = new Dictionary<AnalyticsEventParam, object>();
				dictionary.Add(AnalyticsEventParam.TUTORIAL_STEP_NAME, nameForTutorialNumber + "_" + tutorialStep);
				NotifyObservers(AnalyticsEvent.TUTORIAL_STEP, dictionary);
			}
			tutorialStep++;
			nameForTutorialNumber = GetNameForTutorialNumber(TutorialNumber);
			if (!string.IsNullOrEmpty(nameForTutorialNumber))
			{
				Dictionary<AnalyticsEventParam, object> dictionary = new Dictionary<AnalyticsEventParam, object>();
				dictionary.Add(AnalyticsEventParam.TUTORIAL_STEP_NAME, nameForTutorialNumber + "_" + tutorialStep);
				NotifyObservers(AnalyticsEvent.TUTORIAL_STEP, dictionary);
			}
			// Captured after the increment, so the trailing report fires only when a branch
			// changes the step again.
			int previousStep = TutorialStep;
			int previousNumber = TutorialNumber;
			bool flag = false;
			if (TutorialNumber == 1)
			{
				if (tutorialStep == 3)
				{
					Rect fixRect = default(Rect);
					fixRect.min = new Vector2(-25f, -25f);
					fixRect.max = new Vector2(25f, 25f);
					// Highlights the first level button with 25 units of padding;
					// ShowArrowIfNeeded adds the arrow for tutorial 1, step 3.
					SendEventHighlight(GameObject.Find("LevelButton"), Camera.main, null, fixRect);
				}
				else if (tutorialStep == 4)
				{
					areaSelectionImage.enabled = false;
					TutorialNumber = 2;
					tutorialStep = 1;
				}
			}
			else if (TutorialNumber == 2 && PlayerParams.LastLoadedLevelNum == 1)
			{
				if (tutorialStep == 2)
				{
					// Step 2 jumps straight to 3. The trailing check sees the step differ from
					// previousStep and also sends level1_3.
					tutorialStep = 3;
				}
				else if (tutorialStep == 4)
				{
					SendEventHighlightWithMessage(FindObjectOfType<PlayerFieldController>().gameObject, Camera.main, null, default(Rect), true, 0f);
				}
				else if (tutorialStep == 5)
				{
					PlayerFieldController playerFieldController = FindObjectOfType<PlayerFieldController>();
					// PlayerFieldController receives the tutorial number and step and runs its own
					// part of the step.
					playerFieldController.TriggerTutorial(2, 5);
				}
				else if (tutorialStep == 6)
				{
					PlayerFieldController playerFieldController2 = FindObjectOfType<PlayerFieldController>();
					playerFieldController2.TriggerTutorial(2, 6);
				}
				else if (tutorialStep == 7)
				{
					SendEventMessage(null);
				}
				else if (tutorialStep == 8)
				{
					PlayerFieldController playerFieldController3 = FindObjectOfType<PlayerFieldController>();
					playerFieldController3.TriggerTutorial(2, 8);
				}
				else if (tutorialStep == 9)
				{
					PlayerFieldController playerFieldController4 = FindObjectOfType<PlayerFieldController>();
					playerFieldController4.TriggerTutorial(2, 9);
				}
				else if (TutorialStep == 10)
				{
					SendEventMessage(null);
				}
				else if (TutorialStep == 11)
				{
					Rect fixRect2 = default(Rect);
					fixRect2.min = new Vector2(-15f, -15f);
					fixRect2.max = new Vector2(15f, 15f);
					// Highlights the attack button with 15 units of padding and switches on the
					// attack-available UI state.
					SendEventHighlight(GameObject.Find("AttackButton"), GameObject.Find("UICamera").GetComponent<Camera>(), null, fixRect2);
					FindObjectOfType<UIController>().ShowAttackAvailable(true);
				}
				else if (TutorialStep == 12)
				{
					ClearBlackout();
				}
				else if (TutorialStep == 13)
				{
					// Step 13 hands over to tutorial 3 at step 1; this number is saved to
					// PlayerParams by the TutorialNumber setter.
					TutorialNumber = 3;
					tutorialStep = 1;
				}
			}
			else if (TutorialNumber == 3)
			{
				Rect fixRect3 = default(Rect);
				fixRect3.min = new Vector2(-25f, -25f);
				fixRect3.max = new Vector2(25f, 25f);
				if (tutorialStep == 2)
				{
					SendEventHighlight(GameObject.Find("LevelButton (1)"), Camera.main, null, fixRect3);
				}
				else if (tutorialStep == 3)
				{
					areaSelectionImage.enabled = false;
					TutorialNumber = 4;
					tutorialStep = 1;
					// Finishing tutorial 3 also turns off PlayerParams.ShowHelp.
					PlayerParams.ShowHelp = false;
				}
			}
			else if (TutorialNumber == 4 && PlayerParams.LastLoadedLevelNum == 2)
			{
				if (tutorialStep == 2)
				{
					SendEventMessage(null);
				}
				else if (tutorialStep == 3)
				{
					PlayerFieldController playerFieldController5 = FindObjectOfType<PlayerFieldController>();
					playerFieldController5.TriggerTutorial(4, 3);
				}
				else if (tutorialStep == 4)
				{
					PlayerFieldController playerFieldController6 = FindObjectOfType<PlayerFieldController>();
					playerFieldController6.TriggerTutorial(4, 4);
				}
				else if (tutorialStep == 5)
				{
					SendEventMessage(null);
				}
				else if (tutorialStep == 6)
				{
					SendEventMessage(null);
				}
				else if (tutorialStep == 7)
				{
					SendEventHighlight(GameObject.Find("HelpButton"), GameObject.Find("UICamera").GetComponent<Camera>(), null, default(Rect));
				}
				else if (tutorialStep == 8)
				{
					// Picks the first player unit whose attack value is 4. The fixRect moves only
					// the max corner, so the highlight loses 50 world units on the right and 100
					// on top while the min corner stays.
					PlayerUnit playerUnit = Array.Find<PlayerUnit>(FindObjectsOfType<PlayerUnit>(), (PlayerUnit item) => item.GetAttackValue() == 4);
					Rect fixRect5 = default(Rect);
					fixRect5.max = new Vector2(-50f, -100f);
					SendEventHighlightWithMessage(playerUnit.gameObject, Camera.main, null, fixRect5, true, 0f);
				}
				else if (tutorialStep == 9)
				{
					SendEventHighlightWithMessage(GameObject.Find("WatchEnemyButton"), GameObject.Find("UICamera").GetComponent<Camera>(), null, default(Rect), false, 0f);
				}
				else if (tutorialStep == 10)
				{
					Rect fixRect7 = default(Rect);
					// Widens the enemy field highlight by 1000 world units left and right; the
					// message then waits 2 seconds, or 3 if the hole layer is inactive.
					fixRect7.min = new Vector2(-1000f, 0f);
					fixRect7.max = new Vector2(1000f, 0f);
					SendEventHighlightWithMessage(FindObjectOfType<EnemyFieldController>().gameObject, Camera.main, null, fixRect7, true, 2f);
				}
				else if (tutorialStep == 11)
				{
					Rect fixRect8 = default(Rect);
					fixRect8.min = new Vector2(-15f, -15f);
					fixRect8.max = new Vector2(15f, 15f);
					SendEventHighlight(GameObject.Find("AttackButton"), GameObject.Find("UICamera").GetComponent<Camera>(), null, fixRect8);
					UIController uicontroller = FindObjectOfType<UIController>();
					// Sets the displayed move count to 0 while the attack button is highlighted.
					uicontroller.SetMovesCount(0, false);
				}
				else if (tutorialStep == 12)
				{
					ClearBlackout();
				}
				else if (TutorialStep == 13)
				{
					TutorialNumber = 5;
					tutorialStep = 1;
				}
			}
			else if (TutorialNumber == 5)
			{
				Rect fixRect9 = default(Rect);
				fixRect9.min = new Vector2(-25f, -25f);
				fixRect9.max = new Vector2(25f, 25f);
				if (tutorialStep == 2)
				{
					SendEventMessage(null);
				}
				else if (tutorialStep == 3)
				{
					SendEventMessage(null);
				}
				else if (tutorialStep == 4)
				{
					SendEventMessage(null);
				}
				else if (tutorialStep == 5)
				{
					SendEventHighlight(GameObject.Find("LevelButton (2)"), Camera.main, null, fixRect9);
				}
				else if (tutorialStep == 6)
				{
					areaSelectionImage.enabled = false;
					TutorialNumber = 6;
					tutorialStep = 1;
					// The texture reset after tutorial 5 makes the next highlight start from a
					// fully dim layer.
					EraseSelectionTexture();
				}
			}
			else if (TutorialNumber == 6 && PlayerParams.LastLoadedLevelNum == 3)
			{
				if (TutorialStep == 2)
				{
					SendEventMessage(null);
				}
				else if (TutorialStep == 3)
				{
					// Step 3 opens the matching help dialog; steps 5 to 7 take no action here.
					MatchingHelpDialog matchingHelpDialog = DialogsController.CreateMatchingHelpDialog();
					matchingHelpDialog.InitializeWithData(new MatchingHelpDialogData());
					matchingHelpDialog.Show();
				}
				else if (TutorialStep == 4)
				{
					SendEventMessage(null);
				}
				else if (TutorialStep == 8)
				{
					// The numbers jump from 6 to 8; there is no branch for tutorial 7.
					TutorialNumber = 8;
					tutorialStep = 1;
				}
			}
			else if (TutorialNumber == 8 && PlayerParams.LastLoadedLevelNum == 4)
			{
				if (tutorialStep == 2)
				{
					SendEventMessage(null);
				}
				else if (tutorialStep == 4)
				{
					SendEventMessage(null);
				}
				else if (tutorialStep == 5)
				{
					SendEventHighlightWithMessage(FindObjectOfType<UndoButton>().gameObject, GameObject.Find("UICamera").GetComponent<Camera>(), null, default(Rect), false, 0f);
				}
				else if (tutorialStep == 6)
				{
					// Step 6 removes the undo message and the dim layer so the player can act
					// freely.
					messageComponent.HideMessage();
					ClearBlackout();
				}
				else if (tutorialStep == 7)
				{
					SendEventHighlightWithMessage(GameObject.Find("MovesImage"), GameObject.Find("UICamera").GetComponent<Camera>(), null, default(Rect), true, 0f);
				}
				else if (tutorialStep == 8)
				{
					TutorialNumber = 9;
					tutorialStep = 1;
				}
			}
			else if (TutorialNumber == 9 && PlayerParams.LastLoadedLevelNum == 5)
			{
				if (TutorialStep == 2)
				{
					SendEventMessage(null);
				}
				else if (TutorialStep == 3)
				{
					SendEventMessage(null);
				}
				else if (TutorialStep == 4)
				{
					FindObjectOfType<EnemyFieldController>().TriggerTutorial();
				}
				else if (TutorialStep == 5)
				{
					CloseMessage();
					// Marks this step so the trailing analytics report is skipped.
					flag = true;
				}
				else if (TutorialStep == 7)
				{
					SendEventMessage(null);
				}
				else if (TutorialStep == 8)
				{
					FindObjectOfType<GameController>().TriggerTutorial();
				}
				else if (TutorialStep == 9)
				{
					TutorialNumber = 10;
					tutorialStep = 1;
				}
			}
			else if (TutorialNumber == 10 && PlayerParams.LastLoadedLevelNum == 6)
			{
				if (TutorialStep == 2)
				{
					SendEventMessage(null);
				}
				else if (TutorialStep == 3)
				{
					SendEventMessage(null);
				}
				else if (TutorialStep == 4)
				{
					SendEventMessage(null);
				}
				else if (TutorialStep == 6)
				{
					SendEventMessage(null);
				}
				else if (TutorialStep == 7)
				{
					SendEventHighlightWithMessage(GameObject.Find("WaveNumImage"), GameObject.Find("UICamera").GetComponent<Camera>(), null, default(Rect), true, 0f);
				}
				else if (TutorialStep == 9)
				{
					TutorialNumber = 11;
					tutorialStep = 1;
				}
			}
			else if (TutorialNumber == 11)
			{
				if (TutorialStep == 2)
				{
					SendEventMessage(null);
				}
				else if (TutorialStep == 4)
				{
					SendEventMessage(null);
				}
				else if (TutorialStep == 5)
				{
					// 100 has no branch and no analytics name, so later completions only increment
					// the step.
					TutorialNumber = 100;
					tutorialStep = 1;
				}
			}
			// Reports a step that a branch changed within the same tutorial, such as the 2→3 skip
			// above; numbers that changed are left to the next completion.
			if (!flag && TutorialNumber == previousNumber && TutorialStep != previousStep)
			{
				nameForTutorialNumber = GetNameForTutorialNumber(TutorialNumber);
				if (!string.IsNullOrEmpty(nameForTutorialNumber))
				{
					Dictionary<AnalyticsEventParam, object> dictionary = new Dictionary<AnalyticsEventParam, object>();
					dictionary.Add(AnalyticsEventParam.TUTORIAL_STEP_NAME, nameForTutorialNumber + "_" + TutorialStep);
					NotifyObservers(AnalyticsEvent.TUTORIAL_STEP, dictionary);
				}
			}
		}

		/// <summary>
		/// Returns an empty name for 7, 100 and any other number, which suppresses analytics for
		/// them.
		/// </summary>
		private string GetNameForTutorialNumber(int tutorialNum)
		{
			string result = string.Empty;
			switch (tutorialNum)
			{
			case 1:
				result = "level1_intro";
				break;
			case 2:
				result = "level1";
				break;
			case 3:
				result = "level2_intro";
				break;
			case 4:
				result = "level2";
				break;
			case 5:
				result = "level3_intro";
				break;
			case 6:
				result = "level3";
				break;
			case 8:
				result = "undo_move";
				break;
			case 9:
				result = "level_5_ogres";
				break;
			case 10:
				result = "level_6_more_waves";
				break;
			case 11:
				result = "daily_rewards";
				break;
			}
			return result;
		}

		/// <summary>
		/// Unlike CompleteStep, this runs the callback before clearing the field, so a callback set
		/// during that call is discarded. It neither advances tutorialStep nor sends analytics.
		/// </summary>
		public void HideBoosterTutorial()
		{
			ClearBlackout();
			if (arrowObject != null)
			{
				GameObjectsPool.ReturnObject(arrowObject);
			}
			if (stepCompleteCallback != null)
			{
				stepCompleteCallback();
				stepCompleteCallback = null;
			}
		}

		/// <summary>
		/// Two paths. With highlight objects, it cuts holes, hides the tutorial character and shows
		/// the message after the computed delay. Without them, it shows the message at once over
		/// the full dim layer, always closable by a click.
		/// </summary>
		private void SendEventTutorialMessage(GameObject[] highlightObjects, string messageKey, Action completeCallback, Camera cam, bool showPointerArrow, bool hideOnClick, bool fadeIn = true, bool evilChar = false, TutorialMessageComponent.EvilCharEmotion evilCharEmotion = TutorialMessageComponent.EvilCharEmotion.EVIL, float delayBeforeMessage = 0f, bool flipMessageCharacter = false)
		{
			stepCompleteCallback = completeCallback;
			if (highlightObjects != null)
			{
				for (int i = 0; i < highlightObjects.Length; i++)
				{
					GameObject gameObject = highlightObjects[i];
					Rect fixRect;
					fixRect = new Rect();
					// A highlighted Unit supplies its own padding through TutorialFixRect; other
					// objects get no padding.
					Unit component = gameObject.GetComponent<Unit>();
					if (component != null)
					{
						fixRect = component.TutorialFixRect;
					}
					Graphic componentInChildren = gameObject.GetComponentInChildren<Graphic>();
					areaSelectionImage.GetComponent<RaycastHitAlphaTest>().enabled = false;
					if (componentInChildren != null)
					{
						// A single object clears earlier holes; several objects add to one
						// another.
						HighlightUIGraphics(gameObject, cam, highlightObjects.Length == 1, default(Rect));
					}
					else
					{
						HighlightMeshObject(gameObject, cam, fixRect, highlightObjects.Length == 1);
					}
					if (showPointerArrow)
					{
						ShowArrowIfNeeded();
					}
				}
				messageComponent.DisableTutorialCharacter();
				Action showMessageAction = delegate()
				{
					this.areaSelectionImage.GetComponent<RaycastHitAlphaTest>().enabled = !hideOnClick;
					if (hideOnClick)
					{
						this.areaSelectionButton.onClick.AddListener(new UnityAction(this.CloseMessage));
					}
					if (!string.IsNullOrEmpty(messageKey))
					{
						if (evilChar)
						{
							this.messageComponent.ShowEvilCharMessage(LanguageManager.Instance.GetTextValue(messageKey), evilCharEmotion, hideOnClick);
						}
						else
						{
							this.messageComponent.ShowMessage(LanguageManager.Instance.GetTextValue(messageKey), flipMessageCharacter, hideOnClick);
						}
					}
					Vector3 position = Vector3.zero;
					position.x = screenHighlightRect.center.x;
					position.y = screenHighlightRect.max.y;
					if (showPointerArrow)
					{
						ShowArrow(position, 90f);
					}
				};
				// The delay is delayBeforeMessage plus one second when fadeIn is set. Example: a
				// delay of 2 with fadeIn gives 3 seconds; 0 without fadeIn shows the message
				// immediately.
				float num = delayBeforeMessage;
				if (fadeIn)
				{
					num += 1f;
				}
				if (num != 0f)
				{
					Helpers.Invoke(delegate()
					{
						showMessageAction();
					}, num);
				}
				else
				{
					showMessageAction();
				}
			}
			else
			{
				// The null-highlight branch ignores hideOnClick and always ends the step on a
				// click of the dim layer.
				areaSelectionImage.enabled = false;
				if (evilChar)
				{
					messageComponent.ShowEvilCharMessage(LanguageManager.Instance.GetTextValue(messageKey), evilCharEmotion, true);
				}
				else
				{
					messageComponent.ShowMessage(LanguageManager.Instance.GetTextValue(messageKey), flipMessageCharacter, true);
				}
				blackoutImage.onClick.AddListener(new UnityAction(CloseMessage));
				blackoutImage.targetGraphic.DOKill(false);
				BlackoutScreen();
			}
		}

		/// <summary>
		/// Takes an arrow from the pool and places it at the world point under screenPosition,
		/// keeping its own z. Rotate applies the angle relative to the arrow's current rotation.
		/// </summary>
		private void ShowArrow(Vector3 screenPosition, float rotation)
		{
			arrowObject = GameObjectsPool.GetTutorialArrowObject();
			Vector3 position = tutorialCamera.ScreenToWorldPoint(screenPosition);
			Vector3 position2 = arrowObject.transform.position;
			position2.x = position.x;
			position2.y = position.y;
			arrowObject.transform.position = position2;
			arrowObject.transform.Rotate(Vector3.forward, rotation);
			SpriteRenderer componentInChildren = arrowObject.GetComponentInChildren<SpriteRenderer>();
			// Bobs the sprite 50 units along its local x for 0.6 seconds per leg, in 1000 yoyo
			// loops.
			componentInChildren.transform.DOLocalMoveX(componentInChildren.transform.localPosition.x + 50f, 0.6f, false).SetLoops(1000, LoopType.Yoyo);
		}

		/// <summary>
		/// Unions the world rects of all active, enabled Graphics under the parent and pads them by
		/// fixRect. It then projects the top-left and bottom-right corners with cam into
		/// screenHighlightRect and cuts the hole through ShowArea.
		/// </summary>
		private void HighlightUIGraphics(GameObject uiGraphicsParent, Camera cam, bool clearPreviousSelection = true, Rect fixRect = default(Rect))
		{
			if (this.BlackoutStarted != null)
			{
				this.BlackoutStarted();
			}
			if (clearPreviousSelection)
			{
				EraseSelectionTexture();
			}
			if (previousHighlightObject != uiGraphicsParent)
			{
				Graphic[] componentsInChildren = uiGraphicsParent.GetComponentsInChildren<Graphic>();
				Vector3[] array = new Vector3[4];
				// Assumes at least one Graphic; callers choose this path only after finding one.
				componentsInChildren[0].rectTransform.GetWorldCorners(array);
				// Start values are float.MaxValue and its negative, so the first active graphic
				// sets all four bounds.
				float num = 3.40282347E+38f;
				float num2 = -3.40282347E+38f;
				float num3 = -3.40282347E+38f;
				float num4 = 3.40282347E+38f;
				for (int i = 0; i < componentsInChildren.Length; i++)
				{
					if (componentsInChildren[i].gameObject.activeSelf && componentsInChildren[i].enabled)
					{
						componentsInChildren[i].rectTransform.GetWorldCorners(array);
						// GetWorldCorners lists corners clockwise from bottom-left: 0 gives min x
						// and min y, 1 gives max y, 2 gives max x.
						if (array[0].x < num)
						{
							num = array[0].x;
						}
						if (array[1].y > num2)
						{
							num2 = array[1].y;
						}
						if (array[2].x > num3)
						{
							num3 = array[2].x;
						}
						if (array[0].y < num4)
						{
							num4 = array[0].y;
						}
					}
				}
				screenHighlightRect = default(Rect);
				// Padding is added in world units: a negative min pushes the left and bottom edges
				// out, a positive max pushes the right and top edges out.
				num += fixRect.min.x;
				num4 += fixRect.min.y;
				num3 += fixRect.max.x;
				num2 += fixRect.max.y;
				// Screen y grows upward, so the top-left point gives xMin and yMax, and the
				// bottom-right point gives xMax and yMin.
				Vector2 vector = cam.WorldToScreenPoint(new Vector2(num, num2));
				Vector2 vector2 = cam.WorldToScreenPoint(new Vector2(num3, num4));
				screenHighlightRect.xMin = vector.x;
				screenHighlightRect.xMax = vector2.x;
				screenHighlightRect.yMin = vector2.y;
				screenHighlightRect.yMax = vector.y;
			}
			else
			{
				screenHighlightRect = previousHighlightRect;
			}
			ShowArea(screenHighlightRect, clearPreviousSelection);
			previousHighlightObject = uiGraphicsParent;
		}

		/// <summary>
		/// Same union-pad-project steps as HighlightUIGraphics, using MeshRenderer bounds instead
		/// of rect corners. With no active renderer the bounds stay at the float extremes.
		/// </summary>
		private void HighlightMeshObject(GameObject meshRenderersParent, Camera cam, Rect fixRect = default(Rect), bool clearPreviousSelection = true)
		{
			if (this.BlackoutStarted != null)
			{
				this.BlackoutStarted();
			}
			if (clearPreviousSelection)
			{
				EraseSelectionTexture();
			}
			if (previousHighlightObject != meshRenderersParent)
			{
				MeshRenderer[] componentsInChildren = meshRenderersParent.GetComponentsInChildren<MeshRenderer>();
				float num = 3.40282347E+38f;
				float num2 = -3.40282347E+38f;
				float num3 = -3.40282347E+38f;
				float num4 = 3.40282347E+38f;
				for (int i = 0; i < componentsInChildren.Length; i++)
				{
					if (componentsInChildren[i].gameObject.activeSelf && componentsInChildren[i].enabled)
					{
						if (componentsInChildren[i].bounds.min.x < num)
						{
							num = componentsInChildren[i].bounds.min.x;
						}
						if (componentsInChildren[i].bounds.min.y < num4)
						{
							num4 = componentsInChildren[i].bounds.min.y;
						}
						if (componentsInChildren[i].bounds.max.x > num3)
						{
							num3 = componentsInChildren[i].bounds.max.x;
						}
						if (componentsInChildren[i].bounds.max.y > num2)
						{
							num2 = componentsInChildren[i].bounds.max.y;
						}
					}
				}
				screenHighlightRect = default(Rect);
				num += fixRect.min.x;
				num4 += fixRect.min.y;
				num3 += fixRect.max.x;
				num2 += fixRect.max.y;
				Vector2 vector = cam.WorldToScreenPoint(new Vector2(num, num2));
				Vector2 vector2 = cam.WorldToScreenPoint(new Vector2(num3, num4));
				screenHighlightRect.xMin = vector.x;
				screenHighlightRect.xMax = vector2.x;
				screenHighlightRect.yMin = vector2.y;
				screenHighlightRect.yMax = vector.y;
			}
			else
			{
				screenHighlightRect = previousHighlightRect;
			}
			ShowArea(screenHighlightRect, clearPreviousSelection);
			previousHighlightObject = meshRenderersParent;
		}

		/// <summary>
		/// Dismisses the current message and both click routes, clears the dim layer, then advances
		/// through CompleteStep. Every message closed by a click therefore moves the tutorial
		/// forward.
		/// </summary>
		private void CloseMessage()
		{
			messageComponent.HideMessage();
			blackoutImage.onClick.RemoveAllListeners();
			areaSelectionButton.onClick.RemoveAllListeners();
			ClearBlackout();
			CompleteStep();
		}

		/// <summary>
		/// Cancels running fades and fades the full dim layer to 0.74 over 0.5 seconds after 0.1
		/// seconds. A visible hole layer is faded out at the same time; its alpha is reset to 1
		/// after it is disabled.
		/// </summary>
		private void BlackoutScreen()
		{
			if (this.BlackoutStarted != null)
			{
				this.BlackoutStarted();
			}
			if (uiCamera == null)
			{
				uiCamera = GameObject.Find("UICamera").GetComponent<Camera>();
			}
			blackoutImage.targetGraphic.DOKill(false);
			tutorialCamera.orthographicSize = uiCamera.orthographicSize;
			blackoutImage.targetGraphic.enabled = true;
			blackoutImage.targetGraphic.DOFade(0.74f, 0.5f).SetDelay(0.1f).SetEase(Ease.Linear);
			if (areaSelectionImage.enabled)
			{
				areaSelectionImage.DOFade(0f, 0.5f).SetDelay(0.1f).SetEase(Ease.Linear).OnComplete(delegate
				{
					this.areaSelectionImage.enabled = false;
					Color color = this.areaSelectionImage.color;
					color.a = 1f;
					this.areaSelectionImage.color = color;
				});
			}
		}

		/// <summary>
		/// If the full dim layer is on, it is faded and any hole layer is hidden at once. Otherwise
		/// the hole layer is faded. The faded graphic is disabled after 0.5 seconds.
		/// </summary>
		private void ClearBlackout()
		{
			Graphic image = null;
			if (blackoutImage.targetGraphic.enabled)
			{
				image = blackoutImage.targetGraphic;
				if (areaSelectionImage.enabled)
				{
					areaSelectionImage.enabled = false;
				}
			}
			else if (areaSelectionImage.enabled)
			{
				image = areaSelectionImage;
			}
			image.DOFade(0f, 0.5f).OnComplete(delegate
			{
				image.enabled = false;
			}).SetDelay(0.1f);
		}

		/// <summary>
		/// Copies the current holes into the duplicate texture for cross-fading, then refills the
		/// main texture with opaque black.
		/// </summary>
		private void EraseSelectionTexture()
		{
			if (blackSelectionTexture == null)
			{
				return;
			}
			if (blackSelectionTextureDuplicate == null)
			{
				blackSelectionTextureDuplicate = new Texture2D(blackSelectionTexture.width, blackSelectionTexture.height);
				if (duplicateAreaBlackoutImage.texture == null)
				{
					duplicateAreaBlackoutImage.texture = blackSelectionTextureDuplicate;
				}
			}
			blackSelectionTextureDuplicate.SetPixels32(blackSelectionTexture.GetPixels32());
			blackSelectionTextureDuplicate.Apply();
			if (blackColors == null)
			{
				blackColors = new Color32[blackSelectionTexture.width * blackSelectionTexture.height];
				Helpers.ArrayFill<Color32>(blackColors, new Color32(0, 0, 0, byte.MaxValue));
			}
			// Apply is not called here; the next ShowRectArea uploads the pixels.
			blackSelectionTexture.SetPixels32(blackColors);
		}

		/// <summary>
		/// Stops running fades and skips a rect equal to the last one. With the hole layer visible,
		/// the old holes, kept on the duplicate layer, fade out while the new ones fade in.
		/// Otherwise the full dim layer fades out as the hole layer fades in.
		/// </summary>
		private void ShowArea(Rect screenRect, bool overwrite)
		{
			areaSelectionImage.DOKill(false);
			duplicateAreaBlackoutImage.DOKill(false);
			if (screenRect == previousHighlightRect)
			{
				return;
			}
			previousHighlightRect = screenRect;
			if (areaSelectionImage.enabled)
			{
				ShowRectArea(screenRect, overwrite);
				duplicateAreaBlackoutImage.enabled = true;
				Color color = duplicateAreaBlackoutImage.color;
				color.a = 0.74f;
				duplicateAreaBlackoutImage.color = color;
				// The OnUpdate keeps the two alphas summing to 0.74. Example: with the duplicate
				// at 0.5, the hole layer is set to 0.24.
				duplicateAreaBlackoutImage.DOFade(0f, 1f).OnUpdate(delegate()
				{
					Color color2 = this.areaSelectionImage.color;
					color2.a = 0.74f - this.duplicateAreaBlackoutImage.color.a;
					this.areaSelectionImage.color = color2;
				}).OnComplete(delegate()
				{
					this.duplicateAreaBlackoutImage.enabled = false;
				});
			}
			else
			{
				// Starting from alpha 0 lets the 0.74 fade in ShowRectArea be the only visible
				// change.
				Color color2 = areaSelectionImage.color;
				color2.a = 0f;
				areaSelectionImage.color = color2;
				if (blackoutImage.targetGraphic.enabled)
				{
					blackoutImage.targetGraphic.DOFade(0f, 0.5f).OnComplete(delegate()
					{
						this.blackoutImage.targetGraphic.enabled = false;
					}).SetEase(Ease.Linear);
					ShowRectArea(screenRect, overwrite);
				}
				else
				{
					ShowRectArea(screenRect, overwrite);
				}
			}
		}

		/// <summary>
		/// Paints one rounded rect into the texture, working in texture pixels. Negative origin
		/// coordinates are clamped to 0 and negative sizes replaced before scaling, and the block
		/// is cut to fit the texture.
		/// </summary>
		private void ShowRectArea(Rect screenRect, bool overwritePixeles = true)
		{
			if (blackSelectionTexture == null)
			{
				CreateAreaTexture();
			}
			if (screenRect.x < 0f)
			{
				screenRect.x = 0f;
			}
			if (screenRect.y < 0f)
			{
				screenRect.y = 0f;
			}
			if (screenRect.width < 0f)
			{
				screenRect.width = 1f;
			}
			if (screenRect.height < 0f)
			{
				screenRect.height = 0f;
			}
			// Screen values are divided by scaleFactor. Example: with scaleFactor 2, a rect at x
			// 400 that is 300 wide becomes offset 200 and width 150.
			int num = (int)screenRect.width;
			int num2 = (int)screenRect.height;
			num /= scaleFactor;
			num2 /= scaleFactor;
			int xOffset = (int)(screenRect.x / (float)scaleFactor);
			int yOffset = (int)(screenRect.y / (float)scaleFactor);
			Color32[] array = new Color32[num * num2];
			bool[] array2 = new bool[array.Length];
			// Fills one flag per pixel of the block; flagged pixels stay opaque black, the rest
			// become transparent.
			ScreenAreaSelection.CreateRoundedRect(num, num2, array2);
			Color32[] array3 = null;
			if (!overwritePixeles)
			{
				array3 = blackSelectionTexture.GetPixels32();
			}
			for (int i = 0; i < array.Length; i++)
			{
				Color32 color = array[i];
				color.a = 0;
				if (!array2[i])
				{
					array[i] = new Color32(0, 0, 0, 0);
				}
				else
				{
					array[i] = new Color32(0, 0, 0, byte.MaxValue);
				}
			}
			if (xOffset < 0)
			{
				xOffset = 0;
			}
			if (yOffset < 0)
			{
				yOffset = 0;
			}
			// Shrinks the block so it ends at the texture edge, never below zero.
			if (xOffset + num > blackSelectionTexture.width)
			{
				num = Mathf.Clamp(blackSelectionTexture.width - xOffset, 0, num);
			}
			if (yOffset + num2 > blackSelectionTexture.height)
			{
				num2 = Mathf.Clamp(blackSelectionTexture.height - yOffset, 0, num2);
			}
			blackSelectionTexture.SetPixels32(xOffset, yOffset, num, num2, array);
			// When merging, the new alpha is ANDed with the old, so any pixel that was a hole
			// stays one. Example: an old hole of 0 with a new 255 gives 0, and two opaque pixels
			// of 255 give 255.
			if (!overwritePixeles)
			{
				Color32[] pixels = blackSelectionTexture.GetPixels32();
				for (int j = 0; j < array3.Length; j++)
				{
					Color32 color2 = array3[j];
					Color32 color3 = pixels[j];
					color3.a = (byte)((int)color2.a & (int)color3.a);
					pixels[j] = color3;
				}
				blackSelectionTexture.SetPixels32(pixels);
			}
			if (areaSelectionImage.texture == null)
			{
				areaSelectionImage.texture = blackSelectionTexture;
			}
			blackSelectionTexture.Apply();
			areaSelectionImage.enabled = true;
			// Fades the hole layer in to the same 0.74 alpha as the full dim layer.
			areaSelectionImage.DOFade(0.74f, 0.5f).SetEase(Ease.Linear);
		}

		/// <summary>
		/// Places the pointer arrow for the startup steps that need one, always relative to
		/// screenHighlightRect. It must therefore run after that step's highlight.
		/// </summary>
		private void ShowArrowIfNeeded()
		{
			if (TutorialNumber == 1 && tutorialStep == 3)
			{
				Vector3 position = Vector3.zero;
				position.x = screenHighlightRect.max.x;
				position.y = screenHighlightRect.min.y;
				ShowArrow(position, -45f);
			}
			else if (TutorialNumber == 2 && tutorialStep == 5)
			{
				Vector3 position2 = Vector3.zero;
				position2.x = screenHighlightRect.max.x - 100f;
				position2.y = screenHighlightRect.max.y;
				ShowArrow(position2, 90f);
			}
			else if (TutorialNumber == 2 && tutorialStep == 11)
			{
				Vector3 position3 = Vector3.zero;
				position3.x = screenHighlightRect.center.x;
				position3.y = screenHighlightRect.max.y;
				ShowArrow(position3, 90f);
			}
			else if (TutorialNumber == 3 && tutorialStep == 2)
			{
				Vector3 position4 = Vector3.zero;
				position4.x = screenHighlightRect.max.x;
				position4.y = screenHighlightRect.min.y;
				ShowArrow(position4, -45f);
			}
			else if (TutorialNumber == 4 && tutorialStep == 3)
			{
				Vector3 position5 = Vector3.zero;
				position5.x = screenHighlightRect.max.x;
				position5.y = screenHighlightRect.max.y - 100f;
				ShowArrow(position5, 360f);
			}
			else if (TutorialNumber == 4 && tutorialStep == 7)
			{
				Vector3 position6 = Vector3.zero;
				position6.x = screenHighlightRect.min.x;
				position6.y = screenHighlightRect.min.y;
				ShowArrow(position6, -135f);
			}
			else if (TutorialNumber == 4 && tutorialStep == 9)
			{
				Vector3 position7 = Vector3.zero;
				position7.x = screenHighlightRect.center.x;
				position7.y = screenHighlightRect.max.y;
				ShowArrow(position7, 90f);
			}
			else if (TutorialNumber == 4 && tutorialStep == 11)
			{
				Vector3 position8 = Vector3.zero;
				position8.x = screenHighlightRect.center.x;
				position8.y = screenHighlightRect.max.y;
				ShowArrow(position8, 90f);
			}
			else if (TutorialNumber == 5 && tutorialStep == 5)
			{
				Vector3 position9 = Vector3.zero;
				position9.x = screenHighlightRect.center.x;
				position9.y = screenHighlightRect.max.y;
				ShowArrow(position9, 90f);
			}
			else if (TutorialNumber == 6 && tutorialStep == 8)
			{
				Vector3 position10 = Vector3.zero;
				position10.x = screenHighlightRect.max.x;
				position10.y = screenHighlightRect.min.y;
				ShowArrow(position10, -45f);
			}
			else if (TutorialNumber == 8 && tutorialStep == 5)
			{
				Vector3 position11 = Vector3.zero;
				position11.x = screenHighlightRect.min.x;
				position11.y = screenHighlightRect.center.y;
				ShowArrow(position11, 180f);
			}
			else if (TutorialNumber == 8 && tutorialStep == 7)
			{
				Vector3 position12 = Vector3.zero;
				position12.x = screenHighlightRect.max.x;
				position12.y = screenHighlightRect.center.y;
				ShowArrow(position12, 0f);
			}
			else if (TutorialNumber == 9 && TutorialStep == 4)
			{
				Vector3 position13 = Vector3.zero;
				position13.x = screenHighlightRect.min.x;
				// The y position is raised by a quarter of the rect's width, not its height.
				position13.y = screenHighlightRect.center.y + screenHighlightRect.width / 4f;
				ShowArrow(position13, 180f);
			}
			else if (TutorialNumber == 10 && TutorialStep == 7)
			{
				Vector3 position14 = Vector3.zero;
				position14.x = screenHighlightRect.center.x;
				position14.y = screenHighlightRect.center.y - screenHighlightRect.height / 2f;
				ShowArrow(position14, -90f);
			}
		}

		/// <summary>
		/// Creates the opaque black base texture at screen size, halved until both sides are 2048
		/// or less. Example: 4096x2160 becomes 2048x1080 with scaleFactor 2. The factor is passed
		/// to the alpha raycast test so it can map screen points back to texture pixels.
		/// </summary>
		private void CreateAreaTexture()
		{
			int num = Screen.width;
			int num2 = Screen.height;
			while (num > 2048 || num2 > 2048)
			{
				num /= 2;
				num2 /= 2;
				scaleFactor *= 2;
			}
			Color32[] array = new Color32[num * num2];
			for (int i = 0; i < num * num2; i++)
			{
				array[i] = new Color32(0, 0, 0, byte.MaxValue);
			}
			blackSelectionTexture = new Texture2D(num, num2);
			blackSelectionTexture.SetPixels32(array);
			blackSelectionTexture.Apply();
			areaSelectionImage.GetComponent<RaycastHitAlphaTest>().scaleFactor = scaleFactor;
		}

		/// <summary>
		/// Finds and caches the InputController on first use; with none in the scene it logs an
		/// error and blocks nothing.
		/// </summary>
		private void BlockHorizontalInput()
		{
			if (inputController == null)
			{
				inputController = FindObjectOfType<InputController>();
				if (inputController == null)
				{
					UnityEngine.Debug.LogError("no input controller on scene");
					return;
				}
			}
			inputController.BlockHorizontalDrag(true);
		}

		private void BlockVerticalInput()
		{
			if (inputController == null)
			{
				inputController = FindObjectOfType<InputController>();
				if (inputController == null)
				{
					UnityEngine.Debug.LogError("no input controller on scene");
					return;
				}
			}
			inputController.BlockVerticalDrag(true);
		}

		/// <summary>
		/// Duplicates are not checked, so an observer registered twice is notified twice.
		/// </summary>
		public void RegisterEventsObserver(IAnalyticsObserver observer)
		{
			analyticsObservers.Add(observer);
		}

		/// <summary>
		/// Removes every observer, not a single one.
		/// </summary>
		public void RemoveEventsObserver()
		{
			analyticsObservers.Clear();
		}

		/// <summary>
		/// Observers are called in registration order with the same parameter dictionary.
		/// </summary>
		public void NotifyObservers(AnalyticsEvent eventType, Dictionary<AnalyticsEventParam, object> eventParams = null)
		{
			for (int i = 0; i < analyticsObservers.Count; i++)
			{
				analyticsObservers[i].OnNotify(eventType, eventParams);
			}
		}

		/// <summary>
		/// Tutorial numbers compared against TutorialNumber; 100 is the value set after tutorial
		/// 11.
		/// </summary>
		public const int TUTORIAL_NUMBER_1 = 1;

		public const int TUTORIAL_NUMBER_2 = 2;

		public const int TUTORIAL_NUMBER_3 = 3;

		public const int TUTORIAL_NUMBER_4 = 4;

		public const int TUTORIAL_NUMBER_5 = 5;

		public const int TUTORIAL_NUMBER_6 = 6;

		public const int TUTORIAL_NUMBER_7 = 7;

		public const int TUTORIAL_NUMBER_8 = 8;

		public const int TUTORIAL_NUMBER_9 = 9;

		public const int TUTORIAL_NUMBER_10 = 10;

		public const int TUTORIAL_NUMBER_11 = 11;

		public const int TUTORIAL_NUMBER_100 = 100;

		/// <summary>
		/// Message keys; the methods above pass the same strings as literals.
		/// </summary>
		private const string STEP_1_2_MESSAGE = "tutorial_1_2_message";

		private const string STEP_2_1_MESSAGE = "tutorial_2_1_message";

		private const string STEP_2_3_MESSAGE = "tutorial_2_3_message";

		private const string STEP_2_4_MESSAGE = "tutorial_2_4_message";

		private const string STEP_2_6_MESSAGE = "tutorial_2_6_message";

		private const string STEP_2_7_MESSAGE = "tutorial_2_7_message";

		private const string STEP_2_10_MESSAGE = "tutorial_2_10_message";

		private const string STEP_3_1_MESSAGE = "tutorial_3_1_message";

		private const string STEP_4_1_MESSAGE = "tutorial_4_1_message";

		private const string STEP_4_2_MESSAGE = "tutorial_4_2_message";

		private const string STEP_4_5_MESSAGE = "tutorial_4_5_message";

		private const string STEP_4_6_MESSAGE = "tutorial_4_6_message";

		private const string STEP_4_8_MESSAGE = "tutorial_4_8_message";

		private const string STEP_4_9_MESSAGE = "tutorial_4_9_message";

		private const string STEP_4_10_MESSAGE = "tutorial_4_10_message";

		private const string STEP_4_11_MESSAGE = "tutorial_4_11_message";

		private const string STEP_5_1_MESSAGE = "tutorial_5_1_message";

		private const string STEP_5_2_MESSAGE = "tutorial_5_2_message";

		private const string STEP_5_3_MESSAGE = "tutorial_5_3_message";

		private const string STEP_5_4_MESSAGE = "tutorial_5_4_message";

		private const string STEP_6_2_MESSAGE = "tutorial_6_2_message";

		private const string STEP_6_4_MESSAGE = "tutorial_6_4_message";

		private const string STEP_6_5_MESSAGE = "tutorial_6_5_message";

		private const string STEP_6_6_MESSAGE = "tutorial_6_6_message";

		private const string STEP_8_2_MESSAGE = "tutorial_8_2_message";

		private const string STEP_8_4_MESSAGE = "tutorial_8_4_message";

		private const string STEP_8_5_MESSAGE = "tutorial_8_5_message";

		private const string STEP_8_7_MESSAGE = "tutorial_8_6_message";

		private const string STEP_9_2_MESSAGE = "tutorial_9_2_message";

		private const string STEP_9_3_MESSAGE = "tutorial_9_3_message";

		private const string STEP_9_4_MESSAGE = "tutorial_9_4_message";

		private const string STEP_9_7_MESSAGE = "tutorial_9_6_message";

		private const string STEP_10_2_MESSAGE = "tutorial_10_2_message";

		private const string STEP_10_3_MESSAGE = "tutorial_10_3_message";

		private const string STEP_10_4_MESSAGE = "tutorial_10_4_message";

		private const string STEP_10_6_MESSAGE = "tutorial_10_6_message";

		private const string STEP_10_7_MESSAGE = "tutorial_10_7_message";

		private const string STEP_11_2_MESSAGE = "tutorial_11_2_message";

		private const string STEP_11_4_MESSAGE = "tutorial_11_4_message";

		private const string BOOSTER_TUTORIAL_MESSAGE_KEY_TEMPLATE = "tutorial_{0}_booster";

		private const string FIRST_BOOSTER_TUTORIAL_MESSAGE = "tutorial_first_booster_available";

		private const string NEW_BOOSTER_TUTORIAL_MESSAGE = "tutorial_new_booster_available";

		private const string NEW_ENEMY_TUTORIAL_MESSAGE = "tutorial_new_enemy";

		private const string NEW_ENEMY_TUTORIAL_TEMPLATE_MESSAGE = "tutorial_new_enemy_{0}_description";

		private const string NEW_ENEMY_TUTORIAL_TEMPLATE_MESSAGE2 = "tutorial_new_enemy_{0}_description2";

		private const string NEW_PALYER_UNIT_TUTORIAL_MESSAGE = "tutorial_new_player_unit";

		private const string NEW_BOSS_TUTORIAL_MESSAGE = "tutorial_new_boss";

		private const string TRAINING_BOOSTER_MESSAGE_2 = "tutorial_training_booster_step2";

		private const string WAVE_TUTORIAL_MESSAGE = "tutorial_wave";

		private const string MULTIPLE_BOSSES_LEVEL_INTRO = "multuple_bosses_level_intro";

		private const string BOSS_LEVEL_INTRO = "boss_level_intro";

		/// <summary>
		/// -1 means not yet loaded from PlayerParams; the TutorialNumber getter fills it on first
		/// read.
		/// </summary>
		private int tutorialStage = -1;

		/// <summary>
		/// Copied from PlayerParams in Awake and changed only through Enable and Disable.
		/// </summary>
		private bool tutorialEnabled;

		/// <summary>
		/// Index of the step within the current tutorial number; reset to 1 whenever the number
		/// changes in CompleteStep.
		/// </summary>
		private int tutorialStep = 1;

		/// <summary>
		/// PETRIFICATION, MOVE_BLOCKER_UNIT, CHEST, QUESTS and ENDLESS_ENERGIE run through handlers
		/// in PlayCustomTutorial; the other values use its message chain.
		/// </summary>
		public enum PlayerTutorialEventType
		{
			TUTORIAL_NIGHT,
			MOVE_BLOCKER_UNIT,
			TUTORIAL_PETRIFICATION,
			TUTORIAL_PAYWALL,
			TUTORIAL_MIST,
			TUTORIAL_CHEST,
			TUTORIAL_QUESTS,
			TUTORIAL_ENDLESS_ENERGIE
		}

		/// <summary>
		/// While set, CompleteStep runs step callbacks but leaves tutorialStep and the startup
		/// analytics alone.
		/// </summary>
		private bool dontCompleteStartTutorial;

		/// <summary>
		/// Filled through RegisterEventsObserver and read by NotifyObservers.
		/// </summary>
		private List<IAnalyticsObserver> analyticsObservers = new List<IAnalyticsObserver>();

		/// <summary>
		/// Object of the last highlight; highlighting it again reuses previousHighlightRect instead
		/// of measuring it again.
		/// </summary>
		private GameObject previousHighlightObject;
	}
}
