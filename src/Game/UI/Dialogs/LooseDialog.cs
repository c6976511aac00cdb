/*
 * Runs the level-lost dialog: it shows the level name, offers up to three startup boosters for a
 * retry and hands control back through callbacks in its data. Accepting calls the restart callback
 * and sends the player to the map when energy is out. Otherwise it loads the level config
 * (final-level or regular), spends each checked booster once and opens gameplay with them.
 * Dismissing calls the exit callback and returns to the menu, resetting the startup tutorial when
 * it is available.
 */
using Game.Base;
using Game.Base.Boosters;
using Game.Base.Configs;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Dialogs
{
    public class LooseDialog : DialogBase<LooseDialogData> {

        [SerializeField]
        private StartupBoosterCheckButton[] boosterButtons;
        [SerializeField]
        private Text levelName;

        [SerializeField]
        private GameObject tutorialFreeBoosterChar;

        [SerializeField]
        private Image heartImage;

        [SerializeField]
        private Sprite endlessHeartSprite;

        LooseDialogData dialogData;

        public LooseDialog() : base()
        {

        }

        public override void Show()
        {
            DialogsController.HideOtherDialogs(this);
            base.Show();
        }

        /// <summary>
        /// dialogData is stored before the base call because FirstInitialize and the accept and
        /// dismiss handlers read it. On boss levels the third button, which maps to the
        /// kill-enemies booster, is hidden.
        /// </summary>
        public override void InitializeWithData(LooseDialogData dialogData) {
            this.dialogData = dialogData;
            base.InitializeWithData(dialogData);
            if (dialogData.bossLevel) {
                boosterButtons[2].gameObject.SetActive(false);
            }
        }

        protected override void FirstInitialize() {
            base.FirstInitialize();

            // The label's authored text is the format template, with the level number as {0}.
            levelName.text = string.Format(levelName.text, dialogData.levelNum);

            bool showAdditionalMovesBooster = false;
            
            // The helper character appears once the player's available level reaches the unlock
            // level of the additional-moves booster; for example, unlock level 8 with available
            // level 9 shows it.
            var additionalMovesBoosterTutorial = Settings.GetBoostersUnlockSettings().unlockLevels.Find(item => {
                return item.boosterType == BoosterType.STARTUP_ADDITIONAL_MOVES;
            });
            int availableLevel = PlayerParams.AvailableLevelNum;
            if (availableLevel >= additionalMovesBoosterTutorial.levelNum)
            {
                showAdditionalMovesBooster = true;
            }
            if (showAdditionalMovesBooster)
            {
                tutorialFreeBoosterChar.SetActive(true);

                // Passing true includes inactive children, and every graphic's alpha is forced to
                // 1 so the character is fully visible.
                var graphicsObjects = tutorialFreeBoosterChar.GetComponentsInChildren<Graphic>(true);
                for (int i = 0; i < graphicsObjects.Length; i++)
                {
                    var color = graphicsObjects[i].color;
                    color.a = 1;
                    graphicsObjects[i].color = color;
                }
            }

            if (PlayerParams.IsEndlessEnergie) {
                heartImage.sprite = endlessHeartSprite;
            }
        }

        protected override void PlayAppearenceSound() {
            AudioManager.Instance.Notify(AudioManager.MusicEvent.LEVEL_LOSE);
        }

        protected override void OnAccept() {
            base.OnAccept();
            if(dialogData.onLevelRestart!= null) {
                dialogData.onLevelRestart();
            }
            LevelConfig levelConfig = null;

            // Both branches send the player to the map with the not-enough-energy flag when energy
            // is 0 or less, skipping booster spending and the gameplay scene.
            if (PlayerParams.FinalLevelLoaded) {

                if(PlayerParams.Energie <= 0) {
                    PlayerParams.NotEnoughEnergie = true;
                    ScenesNavigator.GoToMapScene();
                    return;
                }
                else {
                    levelConfig = ConfigLoader.LoadFinalLevelConfig(dialogData.levelNum);
                    // The final-level config is set here without boosters and set again below with
                    // the chosen ones.
                    LevelData.SetCurrent(levelConfig, null);
                }
            }
            else {
                if (PlayerParams.Energie <= 0) {
                    PlayerParams.NotEnoughEnergie = true;
                    ScenesNavigator.GoToMapScene();
                    return;
                }
                levelConfig = ConfigLoader.LoadLevelConfig(dialogData.levelNum);
            }

            // Boosters are counted first to size the array, then written in the fixed order
            // additional moves, attack aura, kill enemies, each spending one from the player's
            // stock. With buttons 0 and 2 checked, the array is [ADDITIONAL_MOVES, KILL_ENEMIES].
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
            // Gameplay is opened only while energy remains.
            if (PlayerParams.Energie > 0) {
                ScenesNavigator.GoToGameplayeScene();
            }
        }

        protected override void OnDismiss()
        {
            base.OnDismiss();
            if (TutorialMain.Instance.StartupTutorialAvailable)
            {
                TutorialMain.Instance.Reset();
            }
            // onLevelExit holds the constructor's onExitToMap argument; it runs before the switch
            // to the menu scene.
            if (dialogData.onLevelExit != null) {
                dialogData.onLevelExit();
            }
            ScenesNavigator.GoToMenuScene();
        }
    }

    /// <summary>
    /// Immutable inputs for the lose dialog; levelNum is a string because it feeds both the level
    /// label and the config loaders.
    /// </summary>
    public class LooseDialogData : IDialogData {
        public readonly string levelNum;
        public readonly bool bossLevel;
        public readonly Action onLevelExit;
        public readonly Action onLevelRestart;

        public LooseDialogData(string levelNum, bool bossLevel, Action onExitToMap, Action OnLevelRestart) {
            this.levelNum = levelNum;
            this.bossLevel = bossLevel;
            this.onLevelExit = onExitToMap;
            this.onLevelRestart = OnLevelRestart;
        }
    }
}
