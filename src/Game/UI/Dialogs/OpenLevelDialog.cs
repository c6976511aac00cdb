/*
 * Shows the level-start dialog: star rating, best score, mission, three startup booster toggles
 * and free-booster tutorial hints. FirstInitialize captures the label templates and the stars'
 * initial sprites, and InitializeWithData refreshes the labels and stars for each level. Accepting
 * loads the level through the final-level config loader, spends the checked boosters, opens
 * gameplay and then raises LevelSelected. Dismissing raises DialogClosed and fades out the helper
 * character. Reset drops subscribers to both events, so each opening needs fresh subscriptions.
 */
using DG.Tweening;
using Game.Base.Boosters;
using Game.Base.Configs;
using Game.UI.Dialogs;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Dialogs
{
    public class OpenLevelDialog : DialogBase<OpenLevelDialogData>
    {
        /// <summary>
        /// DialogClosed fires on dismiss or reset, and LevelSelected fires after gameplay is
        /// requested; Reset clears both.
        /// </summary>
        public event Action DialogClosed;
        public event Action LevelSelected;

        [SerializeField]
        private Image[] stars;
        [SerializeField]
        private Sprite starFullSprite;
        [SerializeField]
        private Text bestScoresText;

        [SerializeField]
        private StartupBoosterCheckButton[] boosterButtons;

        [SerializeField]
        private GameObject tutorialFreeBoosterChar;

        [SerializeField]
        private ArrowHint arrowHint;

        [SerializeField]
        private Text levelText;

        [SerializeField]
        private Text missionText;

        OpenLevelDialogData dialogData;
        Sprite[] starEmptySprites;
        string scoresString;
        string missionString;
        string levelString;
        /// <summary>
        /// Set in FirstInitialize and read by Show to bring the helper character back after a
        /// dismiss fade has hidden it.
        /// </summary>
        bool showAdditonalMovesBoosterHit;
        const string DEFEAT_BOSS_MISSION_TEXT_KEY = "open_level_dialog_defeat_boss";

        public override void InitializeWithData(OpenLevelDialogData dialogData)
        {
            base.InitializeWithData(dialogData);

            for (int i = 0; i < stars.Length; i++) {
                // Stars below starsCount get the full sprite and the rest keep their original
                // sprite, so starsCount 2 with three stars fills stars 0 and 1.
                stars[i].sprite = i < dialogData.starsCount ? starFullSprite : starEmptySprites[i];
            }

            bestScoresText.text = string.Format(scoresString, dialogData.bestScores);
            missionText.text = missionString;
            levelText.text = string.Format(levelString, dialogData.levelSelected);

            this.dialogData = dialogData;

            if (dialogData.bossLevel)
            {
                boosterButtons[2].gameObject.SetActive(false);
                // Boss levels hide the kill-enemies toggle and replace the mission text with a
                // localized defeat-boss string.
                missionText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(DEFEAT_BOSS_MISSION_TEXT_KEY);
            }
            else
            {
                // The toggle is re-enabled for regular levels, since a boss level shown earlier
                // may have hidden it.
                boosterButtons[2].gameObject.SetActive(true);
            }
        }

        public override void Show()
        {
            base.Show();
            // OnDismiss fades the character to zero alpha and deactivates it, so reopening must
            // reactivate it and restore alpha 1 on every graphic, inactive children included.
            if (showAdditonalMovesBoosterHit)
            {
                tutorialFreeBoosterChar.gameObject.SetActive(true);
                var graphicsObjects = tutorialFreeBoosterChar.GetComponentsInChildren<Graphic>(true);
                for (int i = 0; i < graphicsObjects.Length; i++)
                {
                    var color = graphicsObjects[i].color;
                    color.a = 1;
                    graphicsObjects[i].color = color;
                }
            }
        }

        protected override void FirstInitialize()
        {
            base.FirstInitialize();

            levelString = levelText.text;
            missionString = missionText.text;
            scoresString = bestScoresText.text;
            // Each star's sprite at this point is taken as its empty sprite, one per slot.
            starEmptySprites = Array.ConvertAll(stars, star => star.sprite);

            showAdditonalMovesBoosterHit = false;

            // The hint requires the available level to have reached the additional-moves unlock
            // level and PlayerParams to report the booster tutorial as unavailable.
            var additionalMovesBoosterTutorial = Settings.GetBoostersUnlockSettings().unlockLevels.Find(item => {
                return item.boosterType == Base.Boosters.BoosterType.STARTUP_ADDITIONAL_MOVES;
            });
            int availableLevel = PlayerParams.AvailableLevelNum;
            if (availableLevel >= additionalMovesBoosterTutorial.levelNum)
            {
                if (!PlayerParams.IsBoosterTutorialAvailable(Base.Boosters.BoosterType.STARTUP_ADDITIONAL_MOVES)) {
                    showAdditonalMovesBoosterHit = true;
                }
            }
            if (showAdditonalMovesBoosterHit)
            {
                tutorialFreeBoosterChar.SetActive(true);
            }
        }

        protected override void Reset()
        {
            // DialogClosed fires here too, and then both events are cleared so earlier subscribers
            // are not called by a later use of this dialog.
            base.Reset();
            if (DialogClosed != null)
            {
                DialogClosed();
            }
            LevelSelected = null;
            DialogClosed = null;
        }

        protected override void OnAccept() {
            base.OnAccept();
            // Every level is loaded through the final-level config loader, keyed by the level
            // number as a string.
            var levelConfig = ConfigLoader.LoadFinalLevelConfig(dialogData.levelSelected.ToString());

            // The array is sized by a first count, then filled in the order additional moves,
            // attack aura, kill enemies, spending one of each checked booster.
            bool[] selectedBoosters = { boosterButtons[0].Checked, boosterButtons[1].Checked, boosterButtons[2].Checked };

            int boostersCount = 0;

            if (selectedBoosters[0])
            {
                boostersCount++;
            }
            if (selectedBoosters[1])
            {
                boostersCount++;
            }
            if (selectedBoosters[2])
            {
                boostersCount++;
            }

            BoosterType[] boostersToUse = new BoosterType[boostersCount];
            int currentBooster = 0;

            if (selectedBoosters[0])
            {
                boostersToUse[currentBooster] = BoosterType.STARTUP_ADDITIONAL_MOVES;
                PlayerParams.SubstractBooster(BoosterType.STARTUP_ADDITIONAL_MOVES, 1);
                currentBooster++;

            }
            if (selectedBoosters[1])
            {
                boostersToUse[currentBooster] = BoosterType.STARTUP_ATTACK_AURA;
                PlayerParams.SubstractBooster(BoosterType.STARTUP_ATTACK_AURA, 1);
                currentBooster++;
            }
            if (selectedBoosters[2])
            {
                boostersToUse[currentBooster] = BoosterType.STARTUP_KILL_ENEMIES;
                PlayerParams.SubstractBooster(BoosterType.STARTUP_KILL_ENEMIES, 1);
                currentBooster++;
            }

            LevelData.SetCurrent(levelConfig, boostersToUse);
            ScenesNavigator.GoToGameplayeScene();
            // LevelSelected fires after the scene change has been requested, and the music stop
            // comes after it.
            if (LevelSelected != null)
            {
                LevelSelected();
            }

            Base.AudioManager.Instance.Notify(Base.AudioManager.MusicEvent.MUSIC_STOP);
        }

        protected override void OnShown()
        {
            base.OnShown();
            // When a startup booster tutorial is due for this level, the matching toggle is found
            // by booster type (the last match wins). The tutorial is then played on it using the
            // camera of the object named DialogsCamera.
            var freeBooster = Base.TutorialMain.GetAvailableStartupBoosterTutorial(dialogData.levelSelected);
            // NONE here means no free booster tutorial is available.
            if (freeBooster != Base.Boosters.BoosterType.NONE) {
                StartupBoosterCheckButton button = null;
                for (int i = 0; i < boosterButtons.Length; i++)
                {
                    if (boosterButtons[i].BoosterType == freeBooster)
                    {
                        button = boosterButtons[i];
                    }
                }
                Base.TutorialMain.Instance.PlayBoosterTutorial(button.gameObject, UnityEngine.GameObject.Find("DialogsCamera").GetComponent<Camera>(), freeBooster);
            }

            // The arrow hint appears only while the available level is 6 or less.
            if (PlayerParams.AvailableLevelNum <= 6)
            {
                arrowHint.gameObject.SetActive(true);
            }
        }

        protected override void OnDismiss()
        {
            base.OnDismiss();
            // DialogClosed fires at most once per dismiss and is cleared afterwards.
            if (DialogClosed != null)
            {
                DialogClosed();
                DialogClosed = null;
            }
            if (tutorialFreeBoosterChar.activeSelf)
            {
                // Without the includeInactive flag only active graphics are returned. The first
                // one is tweened to zero alpha over SHOWHIDE_DURATION, each update copies its
                // alpha to the others, and completion deactivates the character.
                var graphicsObjects = tutorialFreeBoosterChar.GetComponentsInChildren<Graphic>();
                graphicsObjects[0].DOFade(0, SHOWHIDE_DURATION).OnComplete(() =>
                {
                    tutorialFreeBoosterChar.SetActive(false);
                }).OnUpdate(() =>
                    {
                        for (int i = 1; i < graphicsObjects.Length; i++)
                        {
                            var color = graphicsObjects[i].color;
                            color.a = graphicsObjects[0].color.a;
                            graphicsObjects[i].color = color;
                        }
                    });
            }
        }
    }

    /// <summary>
    /// Immutable per-level inputs: star count, best score, level number and boss flag drive the
    /// display and the level loading.
    /// </summary>
    public class OpenLevelDialogData : IDialogData
    {
        public readonly int starsCount;
        public readonly int bestScores;
        public readonly int levelSelected;
        public readonly int roundsCount;
        public readonly bool bossLevel;

        public OpenLevelDialogData(int starsCount, int bestScores, int levelSelected, int roundsCount, bool bossLevel)
        {
            this.bossLevel = bossLevel;
            this.roundsCount = roundsCount;
            this.starsCount = starsCount;
            this.bestScores = bestScores;
            this.levelSelected = levelSelected;
        }
    }
}
