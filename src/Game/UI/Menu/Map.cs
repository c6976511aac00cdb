/*
 * Builds one page of the level map and runs what happens when the map opens. Initialize lays out
 * the level buttons from the player's progress, places the player icon, the evil character and the
 * paywall marker, aims the camera and starts loading friend scores. Start then runs as a
 * coroutine, showing the queued dialogs, the unlock animation and tutorials, and may open the next
 * level by itself. Level taps arrive through the static MapLevelItem.LevelSelected event and lead
 * to an open-level dialog or, for tutorial levels, straight to gameplay. Static fields keep the
 * icon position and the paywall-dialog flag across map visits.
 */
using Assets.Scripts.Game.UI.Dialogs;
using DG.Tweening;
using Game.Analytics;
using Game.Base;
using Game.Base.Configs;
using Game.Base.Quests;
using Game.ExternalServices.Facebook;
using Game.UI.Dialogs;
using SmartLocalization;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UI.Menu;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.UI.Menu
{
    public class Map : MonoBehaviour, IAnalyticsEventSender
    {
        const string PLAYER_ICON_PREFAB_PATH = "Prefabs/UI/Map/PlayerIcon";
        const string FRIEND_ICON_PREFAB_PATH = "Prefabs/UI/Map/FriendIcon";
        const string PAYWALL_REMOVED_TEXT_KEY = "paywall_block_removed";
        const string YES_NO_DIALOG_CONTINUE = "yes_no_dialog_continue";
        const string PAYWALL_TUTORIAL_MESSAGE_KEY1 = "paywall_tutorial1";
        const string PAYWALL_TUTORIAL_MESSAGE_KEY2 = "paywall_tutorial2";
		const string EVIL_CHAR_PATH = "Prefabs/UI/Map/EvilCharParent";

        /// <summary>
        /// Static so it outlives this scene: Start saves the icon's final position here, and on the
        /// next unlock the icon starts from it and slides to its new spot.
        /// </summary>
        static Vector3 previousPlayerIconPosition = Vector3.zero;
        /// <summary>
        /// Static flag, so the paywall dialog opens on the first map visit and after that only when
        /// loadNextLevel is set.
        /// </summary>
        static bool paywallDialogShowed = false;

        public float MapMaxX
        {
            get
            {
                // Walks every MeshRenderer under the map and returns an x built from a renderer's
                // position plus its bounds extent; Initialize passes it to MapCameraController as
                // the map size. With no renderers the result stays float.MinValue.
                var prites = GetComponentsInChildren<MeshRenderer>();
                float max = float.MinValue;
                for (int i = 0; i < prites.Length; i++)
                {
                    if (prites[i].transform.position.x + prites[i].bounds.size.x > max)
                    {
                        max = prites[i].transform.position.x + prites[i].bounds.extents.x;
                    }
                }
                return max;
            }
        }

        [SerializeField]
        MapLevelItem[] levelButtons;
        [SerializeField]
        PaywallMapItem paywallMapItem;
        /// <summary>
        /// Highest level number unlocked on this page; it stays 1 if no button is unlocked.
        /// </summary>
        int maxLevelAvailable = 1;

        int selectedLevel;
        List<ParamPair> levels;
        int startLevelNum;

        bool loadNextLevel;
        FacebookUserIcon playerIcon;
        MapLevelItem levelPointToUnlock;
        Tweener evilCharMoveTweener;

		/// <summary>
		/// Absolute level numbers where the evil character can stand; Initialize picks the first
		/// one at or after the player's frontier.
		/// </summary>
		readonly int[] EVIL_CHAR_LEVELVS = new int[] { 12, 20, 23, 31, 40, 53, 65, 81, 96 };

		/// <summary>
		/// Local offsets from a level button; the icon is parented to the button, offset, then
		/// detached, so it keeps the world position.
		/// </summary>
		readonly Vector3 playerIconPosition = new Vector3(4, 113, -10);
        readonly Vector3 friendIconPosition = new Vector3(148, 29, -1);

        public void Initialize(List<ParamPair> levels, int startLevelNum)
        {
            // Reads the one-shot flag and clears it at once, so only this map load sees it.
            this.loadNextLevel = PlayerParams.LoadNextLevel; 
            PlayerParams.LoadNextLevel = false;
            this.startLevelNum = startLevelNum;
            this.levels = levels;

            int currentLevelNum = startLevelNum;
            int availableCount = PlayerParams.AvailableLevelNum;
            // Turns availableCount into a button index when the frontier falls on this page.
            // Example: startLevelNum 21, 20 buttons, AvailableLevelNum 25 gives 25 <= 40, so
            // availableCount 4 and buttons 0 to 4 (levels 21 to 25) are open. With
            // AvailableLevelNum 50 it stays 50, so every button is open.
            if (availableCount <= (startLevelNum + levelButtons.Length - 1))
            {
                availableCount -= startLevelNum;
            }

            maxLevelAvailable = 1;
            playerIcon = null;

            // Stays true only if no button on the page gets blocked.
            bool hasLockedLevels = true;
            for (int i = 0; i < levelButtons.Length; i++)
            {
                LevelParams currLevelParams = levels.Find(item => item.Key == currentLevelNum.ToString()).Value;
                levelButtons[i].SetLevel(currentLevelNum);
                if (i > availableCount || i >= levels.Count)
                {
                    levelButtons[i].SetBlocked();
                    hasLockedLevels = false;
				}
				else
				{
                    maxLevelAvailable = currentLevelNum;
                    levelButtons[i].SetNormal();

                    // The button at index availableCount holds the newest open level and gets the
                    // player icon.
                    if (i < availableCount + 1)
                    {
                        levelButtons[i].SetStars(PlayerParams.GetStarsForLevel(currentLevelNum));
                    }

                    if (currLevelParams.levelType == LevelParams.LevelType.NIGHT)
                    {
                        levelButtons[i].SetNight();
                    }
                    else if (currLevelParams.levelType == LevelParams.LevelType.CAPTAINS)
                    {
                        levelButtons[i].SetCaptainsMode();
                    }

                    if (availableCount == i)
                    {
                        playerIcon = Instantiate(Resources.Load<FacebookUserIcon>(PLAYER_ICON_PREFAB_PATH));
                        playerIcon.SetCurrentUser();
                        playerIcon.transform.parent = levelButtons[i].transform;
                        playerIcon.transform.localPosition = playerIconPosition;
                        // Setting parent to null keeps the world position, so the icon sits over
                        // the button without moving with it.
                        playerIcon.transform.parent = null;
                        if (PlayerParams.NewLevelOpened)
                        {
                            // Remembered so Start can play the unlock explosion at this button.
                            levelPointToUnlock = levelButtons[i];
                        }
                    }
                }
                currentLevelNum++;
            }

			// If a paywall is active and the frontier level is on this page, the player icon is
			// moved onto the paywall marker.
			if (Paywall.ActivePaywal != null && maxLevelAvailable == PlayerParams.AvailableLevelNum)
			{
                playerIcon.transform.parent = paywallMapItem.transform;
                playerIcon.transform.localPosition = playerIconPosition;
                playerIcon.transform.parent = null;
            }
			else if (hasLockedLevels && maxLevelAvailable < PlayerParams.AvailableLevelNum)
			{
                paywallMapItem.SetCleared();
            }

            // After the loop currentLevelNum is startLevelNum plus the button count. From 120 on,
            // the paywall marker shows as cleared when the player is past level 120 and is hidden
            // otherwise.
            if (currentLevelNum >= 120)
            {
                if (PlayerParams.AvailableLevelNum > 120)
                {
                    paywallMapItem.SetCleared();
                }
                else
                {
                    paywallMapItem.gameObject.SetActive(false);
                }
            }

            // Subscribed here and removed in OnDestroy, because a static event keeps a reference
            // to this instance.
            MapLevelItem.LevelSelected += OnLevelSelected;
            DialogsController.PreloadMapDialogs();
            MapCameraController.Instance.SetMapSize(MapMaxX);
            // Camera target: the button of the last played level, else the last button when
            // progress runs past this page, else the frontier level's button.
            if (PlayerParams.LastLoadedLevelNum > 0)
            {
                MapLevelItem item = Array.Find(levelButtons, item2 => item2.Level == PlayerParams.LastLoadedLevelNum);
                MapCameraController.Instance.SetXPosition(item.transform.position.x);
            }
            else if (PlayerParams.AvailableLevelNum > maxLevelAvailable)
            {
                MapCameraController.Instance.SetXPosition(levelButtons[levelButtons.Length - 1].transform.position.x);
            }
            else
            {
                MapLevelItem item = Array.Find(levelButtons, item2 => item2.Level == PlayerParams.AvailableLevelNum);
                MapCameraController.Instance.SetXPosition(item.transform.position.x);
            }
            StartCoroutine(WaitForFriendsScores());
            AudioManager.Instance.Notify(AudioManager.MusicEvent.MAP_OPEN);			

            int levelToSearch = PlayerParams.AvailableLevelNum;
            if (Paywall.ActivePaywal != null)
            {
                // With a paywall active, the evil character is looked for one level past the
                // frontier.
                levelToSearch++;
            }
            // Array.Find returns 0 when no entry matches, so 0 means there is no evil-character
            // level left. Example: frontier 21 with no paywall selects 23.
            int nextLevel = Array.Find(EVIL_CHAR_LEVELVS, item2 => item2 >= levelToSearch);
            if (nextLevel != 0)
            {
                int evilCharButtonIndex = Array.FindIndex(levelButtons, item2 => item2.Level == nextLevel);
                if (evilCharButtonIndex != -1)
                {
                    GameObject evilChar = Instantiate(Resources.Load<GameObject>(EVIL_CHAR_PATH));
                    // If the character's level is the frontier itself, it stands in that button's
                    // placeholder; otherwise it stands on the button.
                    if (nextLevel == PlayerParams.AvailableLevelNum)
                    {
                        evilChar.transform.parent = levelButtons[evilCharButtonIndex].EvilCharPlaceholder;
                        evilChar.transform.localPosition = Vector3.zero;
                    }
                    else
                    {
                        evilChar.transform.parent = levelButtons[evilCharButtonIndex].transform;
                        // Just after the player beat an evil-character level, it starts at that
                        // level's placeholder and walks to its next level. The tween is paused
                        // until Start plays it.
                        if (PlayerParams.NewLevelOpened && Array.Exists(EVIL_CHAR_LEVELVS, item2 => item2 == PlayerParams.LastLoadedLevelNum))
                        {
                            int previousButtonIndex = Array.FindIndex(levelButtons, item2 => item2.Level == PlayerParams.LastLoadedLevelNum);
                            evilChar.transform.position = levelButtons[previousButtonIndex].EvilCharPlaceholder.position;
                            // SetSpeedBased makes 500 a speed in units per second, not a duration.
                            evilCharMoveTweener = evilChar.transform.DOMove(levelButtons[evilCharButtonIndex].transform.position, 500f)
                                .SetSpeedBased()
                                .SetDelay(.6f)
                                .SetEase(Ease.OutQuad)
                                .Pause();
                        }
                        else
                        {
                            evilChar.transform.position = levelButtons[evilCharButtonIndex].transform.position;
                        }
                    }
                }
            }

			// Asks the plugin to cache a video for the menu placement when none is ready.
			// VideoCached is called when one becomes available.
			if(!PluginManager.IsAnyVideoAdAvaileable("MENU"))
			{
				PluginManager.CacheVideo("MENU");
            }
            PluginManager.VideoAvailableEvent += VideoCached;
        }

        void VideoCached(string adSource)
		{            
            // Reports a filled video ad on the map as an analytics event with an empty reward and
            // zero amount.
            AnalyticsEvent eventPar = AnalyticsEvent.VIDEO_AD_WATCHED;
            var param = new Dictionary<AnalyticsEventParam, object>();            
            param.Add(AnalyticsEventParam.VIDEO_AD_LOCATION, "map");
            param.Add(AnalyticsEventParam.VIDEO_AD_ACTION, "fill");
            param.Add(AnalyticsEventParam.VIDEO_AD_REWARD_TYPE, string.Empty);
            param.Add(AnalyticsEventParam.VIDEO_AD_REWARD_AMOUNT, 0);
            param.Add(AnalyticsEventParam.VIDEO_AD_SOURCE, adSource);
            param.Add(AnalyticsEventParam.VIDEO_AD_TYPE, "reward video");

            NotifyObservers(eventPar, param);
        }

		IEnumerator PlayNewLevelUnlockExplosion(GameObject unlockExplosion)
		{
			// Waits 0.3s, activates the Spine explosion, which can start inactive (hence
			// includeInactive true), then after 0.6s hides the tk2d sprite under it.
			yield return new WaitForSeconds(0.3f);
			SkeletonAnimation explosiveAnimation = unlockExplosion.GetComponentInChildren<SkeletonAnimation>(true);
			explosiveAnimation.gameObject.SetActive(true);
			explosiveAnimation.timeScale = 1f;
            yield return new WaitForSeconds(0.6f);
			unlockExplosion.GetComponentInChildren<tk2dSprite>().gameObject.SetActive(false);
		}

		/// <summary>
		/// Reads playerIcon, levelPointToUnlock and evilCharMoveTweener, which Initialize sets, so
		/// Initialize must run first. Each "yield return true" waits one frame.
		/// </summary>
		IEnumerator Start()
        {
            GameObject unlockExplosion = null;
            Vector3 targetMovePosition = Vector3.zero;
            // The unlock animation plays only when a new level opened and the frontier lies on
            // this page.
            bool showUnlock = PlayerParams.NewLevelOpened && !(PlayerParams.AvailableLevelNum > maxLevelAvailable);
            bool showFirstChestReward = (PlayerParams.AvailableLevelNum == 10 && !PlayerParams.GetCustomTutorialEventPassed(TutorialMain.PlayerTutorialEventType.TUTORIAL_CHEST));
            bool showQuestsTutorial = PlayerParams.AvailableLevelNum == 8 && PlayerParams.QuestsTutorialAvailable;

            if (showUnlock)
            {
                PlayerParams.NewLevelOpened = false;
                targetMovePosition = playerIcon.transform.localPosition;
                // Sets the icon back to where it stood on the last map visit; the move later in
                // Start brings it to targetMovePosition. With no parent, local and world positions
                // are the same.
                playerIcon.transform.localPosition = previousPlayerIconPosition;
                // The explosion is left out when the chest reward or quests tutorial will run.
                if (!showFirstChestReward && !showQuestsTutorial)
                {
                    unlockExplosion = Instantiate(Resources.Load<GameObject>("Prefabs/UI/Map/LevelUnlockExplosion"));
                    unlockExplosion.transform.position = levelPointToUnlock.transform.position;
                }
            }

            // During tutorial 11 with a daily reward pending, this waits until the tutorial leaves
            // step 2 before opening the reward dialog.
            if (TutorialMain.Instance.TutorialNumber == 11 && PlayerParams.DailyRewardAvailable)
            {
                while (TutorialMain.Instance.TutorialStep == 2)
                {
                    yield return true;
                }
            }

            if (PlayerParams.DailyRewardAvailable)
            {
                var dialog = DialogsController.CreateDailyRewardDialog();
                var data = new DailyRewardDialogData();
                dialog.InitializeWithData(data);
                dialog.Show();

                while (dialog.Visible)
                {
                    yield return true;
                }
            }

            if (!showQuestsTutorial)
            {
                // Opens the quests dialog when any active quest has reached its target, unless the
                // quests tutorial is about to run.
                if (Array.Exists(QuestEventsObserver.ActiveQuests, item => item.CurrentValue >= item.CompleteValue))
                {
                    var dialog1 = DialogsController.CreateQuestsDialog();
                    var data1 = new QuestsDialogData();
                    dialog1.InitializeWithData(data1);
                    dialog1.Show();

                    while (dialog1.Visible)
                    {
                        yield return true;
                    }
                }
            }

            EventSystem eventSystem = FindObjectOfType<EventSystem>();
            // Turns off UI input while the unlock animation plays; it is found again and turned
            // back on afterward.
            eventSystem.enabled = false;
            ObserversRegisterer.RegisterAnalyticsEventSenders(this);

            if (showUnlock)
            {
                // The evil character walks first, and the player icon waits until it stops.
                if (evilCharMoveTweener != null)
                {
                    evilCharMoveTweener.Play();
                    while (evilCharMoveTweener.IsPlaying())
                    {
                        yield return true;
                    }
                }
                if (levelPointToUnlock != null && unlockExplosion != null)
                {
                    StartCoroutine(PlayNewLevelUnlockExplosion(unlockExplosion));
                }

                bool end = false;
                yield return new WaitForSeconds(0.5f);
                var particles = playerIcon.GetComponentInChildren<ParticleSystem>();
                particles.Play();
                // The completion callback sets end, which ends the wait loop below.
                playerIcon.transform.DOMove(targetMovePosition, 1.5f).SetEase(Ease.OutCubic).OnComplete(() =>
                {
                    particles.Stop();
                    end = true;
                });
                while (!end)
                {
                    yield return null;
                }
                yield return new WaitForSeconds(0.5f);
            }

            eventSystem = FindObjectOfType<EventSystem>();
            eventSystem.enabled = true;
            if (showFirstChestReward)
            {
                bool tutorialPassed = false;
                // Each tutorial branch waits until the tutorial's callback sets tutorialPassed.
                TutorialMain.Instance.PlayCustomTutorial(TutorialMain.PlayerTutorialEventType.TUTORIAL_CHEST, null, null, null, GameObject.Find("UICamera").GetComponent<Camera>(), new GameObject[] { GameObject.Find("ScoresBarBg") }, () =>
                {
                    tutorialPassed = true;
                });
                while (!tutorialPassed)
                {
                    yield return true;
                }
            }
            else if (showQuestsTutorial)
            {
                bool tutorialPassed = false;
                TutorialMain.Instance.PlayCustomTutorial(TutorialMain.PlayerTutorialEventType.TUTORIAL_QUESTS, null, null, null, Camera.main, null, () =>
                {
                    tutorialPassed = true;
                });
                while (!tutorialPassed)
                {
                    yield return true;
                }
            }

            if(playerIcon != null)
            {
                // Saved into the static field for the next unlock animation.
                previousPlayerIconPosition = playerIcon.transform.localPosition;
            }

            if ((Paywall.ActivePaywal == null && loadNextLevel) || PlayerParams.NotEnoughEnergie)
            {
                // Opens the level after the last one played, capped at maxLevelAvailable. Example:
                // last played 25, max 25 gives 26, then 25, and loadNextLevel becomes false, so
                // only the not-enough-energy path opens level 25.
                int startLoadLevel = PlayerParams.LastLoadedLevelNum + 1;
                if (startLoadLevel > maxLevelAvailable)
                {
                    startLoadLevel = maxLevelAvailable;
                    loadNextLevel = false;
                }
                // Not opened during tutorial 11 or when the chest tutorial ran. With no energy,
                // OnLevelSelected shows the ask-lives dialog.
                if ((loadNextLevel && TutorialMain.Instance.TutorialNumber != 11) || PlayerParams.NotEnoughEnergie)
                {
                    if (!showFirstChestReward)
                    {
                        OnLevelSelected(startLoadLevel);
                    }
                }
                PlayerParams.NotEnoughEnergie = false;
            }

            // Moves the tutorials that wait on the map to their next step; these match the
            // tutorial levels handled in OnLevelSelected.
            if (TutorialMain.Instance.TutorialNumber == 1 && TutorialMain.Instance.TutorialStep == 2)
            {
                TutorialMain.Instance.SendEventMessage(null);
            }
            else if (TutorialMain.Instance.TutorialNumber == 3 && TutorialMain.Instance.TutorialStep == 1)
            {
                TutorialMain.Instance.SendEventMessage(null);
            }
            else if (TutorialMain.Instance.TutorialNumber == 5 && TutorialMain.Instance.TutorialStep == 1)
            {
                TutorialMain.Instance.SendEventMessage(null);
            }

            if (Paywall.ActivePaywal != null)
            {
                if (loadNextLevel ||!paywallDialogShowed)
                {
                    Action showDialog = () =>
                    {
                        var dialog = DialogsController.CreatePaywallDialog();
                        var data = new PaywallDialogData();
                        dialog.InitializeWithData(data);
                        dialog.Show();
                        paywallDialogShowed = true;
                    };

                    // The paywall tutorial runs first if it hasn't been passed, and opens the
                    // dialog when it finishes.
                    if (!PlayerParams.GetCustomTutorialEventPassed(TutorialMain.PlayerTutorialEventType.TUTORIAL_PAYWALL))
                    {
                        TutorialMain.Instance.PlayCustomTutorial(TutorialMain.PlayerTutorialEventType.TUTORIAL_PAYWALL, PAYWALL_TUTORIAL_MESSAGE_KEY1, PAYWALL_TUTORIAL_MESSAGE_KEY2, null, Camera.main, new GameObject[] { paywallMapItem.gameObject }, showDialog);
                    }
                    else
                    {
                        showDialog();
                    }
                }
                // Polls the paywall every second, and OnPaywallPassed reacts once it is passed.
                StartCoroutine(PaywallTimer());
                Paywall.ActivePaywal.Passed += OnPaywallPassed;
            }
        }

        void OnLevelSelected(int levelNum)
        {
            selectedLevel = levelNum;
            // Stores the level, then ignores -1.
            if (levelNum != -1)
            {
                // With no energy the ask-lives dialog opens and this stays subscribed, so the
                // player can tap again.
                if (PlayerParams.Energie <= 0)
                {
                    var dialog = DialogsController.CreateAskLivesDialog();
                    var data = new AskLivesDialogData();
                    dialog.InitializeWithData(data);
                    dialog.Show();
                    return;
                }

                // Tutorial levels (1, 2, 3 during tutorials 1, 3, 5) skip the dialog and load
                // straight into gameplay.
                if ((levelNum == 1 && TutorialMain.Instance.TutorialNumber == 1) || (levelNum == 2 && TutorialMain.Instance.TutorialNumber == 3) || (levelNum == 3 && TutorialMain.Instance.TutorialNumber == 5))
                {
                    TutorialMain.Instance.CompleteStep();
                    TutorialLevelSelected();
                    MapLevelItem.LevelSelected -= OnLevelSelected;
                    return;
                }

                // Unsubscribed while the dialog is open, so other map taps are ignored;
                // OnSelectLevelDialogClosed subscribes again.
                MapLevelItem.LevelSelected -= OnLevelSelected;
                var currLevelParams = levels.Find(item => item.Key == levelNum.ToString()).Value;
                var data2 = new OpenLevelDialogData(PlayerParams.GetStarsForLevel(levelNum), PlayerParams.GetScores(levelNum), levelNum, currLevelParams.roundsCount, currLevelParams.levelType == LevelParams.LevelType.CAPTAINS);
                var dialog2 = DialogsController.CreateOpenLevelDialog();
                dialog2.InitializeWithData(data2);
                dialog2.Show();
                dialog2.LevelSelected += OnLevelSelected;
                dialog2.DialogClosed += OnSelectLevelDialogClosed;
                Preloader.Instance.SetNight(currLevelParams.levelType == LevelParams.LevelType.NIGHT);
            }
        }

        void OnSelectLevelDialogClosed()
        {
            MapLevelItem.LevelSelected += OnLevelSelected;
        }

        void TutorialLevelSelected()
        {
            MapLevelItem.LevelSelected -= OnLevelSelected;
            PlayerParams.FinalLevelLoaded = true;
            PlayerParams.LastLoadedLevelNum = selectedLevel;
            // Loads the level config, makes it the current level and changes scene.
            LevelConfig levelConfig = ConfigLoader.LoadFinalLevelConfig(selectedLevel.ToString());
            LevelData.SetCurrent(levelConfig, null);
            ScenesNavigator.GoToGameplayeScene();
        }

        /// <summary>
        /// Records the chosen level as the last one loaded and stops listening to map taps.
        /// </summary>
        void OnLevelSelected()
        {
            MapLevelItem.LevelSelected -= OnLevelSelected;
            PlayerParams.FinalLevelLoaded = true;
            PlayerParams.LastLoadedLevelNum = selectedLevel;
        }

        IEnumerator WaitForFriendsScores()
        {
            // Waits each frame until the friend list exists.
            while (FacebookManager.InGameFriends == null)
            {
                yield return true;
            }

            var levelsWithFriends = new List<int>();
            for (int i = 0; i < FacebookManager.InGameFriends.Count; i++)
            {
                var friendData = FacebookManager.InGameFriends[i];
                FacebookManager.LoadScores(friendData.id, (score) =>
                {
                    // A friend's score is treated as a level number. Only the first friend whose
                    // score arrives gets an icon on that level, and scores of zero or less are
                    // ignored.
                    if (score > 0 && !levelsWithFriends.Contains(score))
                    {
                        levelsWithFriends.Add(score);
                        ShowFriend(friendData.id, score);
                    }
                });
            }
        }

        void ShowFriend(string friendID, int levelNum)
        {
            // Turns an absolute level into a button index. Example: startLevelNum 21 and level 25
            // give index 4; levels off this page are skipped.
            levelNum -= startLevelNum;
            if (levelNum < 0 || levelNum >= levelButtons.Length)
            {
                return;
            }
            var icon = Instantiate(Resources.Load<FacebookUserIcon>(FRIEND_ICON_PREFAB_PATH));
            icon.SetUserID(friendID);
            icon.transform.parent = levelButtons[levelNum].transform;
            icon.transform.localPosition = friendIconPosition;
            icon.transform.parent = null;
        }

        IEnumerator PaywallTimer()
        {
            // Ends by itself once the paywall is cleared.
            while (Paywall.ActivePaywal != null)
            {
                if (Paywall.ActivePaywal == null)
                {
                    break;
                }
                Paywall.ActivePaywal.CheckCompletion();
                yield return new WaitForSeconds(1f);
            }
        }

        void OnPaywallPassed()
        {
            // Unsubscribes first, so the dialog opens once. Confirming it reloads the map scene.
            Paywall.ActivePaywal.Passed -= OnPaywallPassed;
            var dialog = DialogsController.CreateYesNoDialog(false);
            dialog.InitializeWithData(new YesNoDialogData(SmartLocalization.LanguageManager.Instance.GetTextValue(PAYWALL_REMOVED_TEXT_KEY), ScenesNavigator.GoToMapScene, null, false, SmartLocalization.LanguageManager.Instance.GetTextValue(YES_NO_DIALOG_CONTINUE)));
            dialog.Show();
        }

        void OnDestroy()
        {
            if (Paywall.ActivePaywal != null)
            {
                // Removes every static subscription so no event calls back into this destroyed
                // map.
                Paywall.ActivePaywal.Passed -= OnPaywallPassed;
            }
            MapLevelItem.LevelSelected -= OnLevelSelected;
            PluginManager.VideoAvailableEvent -= VideoCached;
        }


        #region ANALYTIC STUFF
        List<IAnalyticsObserver> analyticsObservers = new List<IAnalyticsObserver>();

        public void RegisterEventsObserver(IAnalyticsObserver observer)
        {
            analyticsObservers.Add(observer);
        }

        public void RemoveEventsObserver()
        {
            // Removes all observers at once.
            analyticsObservers.Clear();
        }

        public void NotifyObservers(AnalyticsEvent eventType, Dictionary<AnalyticsEventParam, object> eventParams = null)
        {
            // Observers are called in the order they registered.
            for (int i = 0; i < analyticsObservers.Count; i++)
            {
                analyticsObservers[i].OnNotify(eventType, eventParams);
            }
        }
        #endregion
    }
}
