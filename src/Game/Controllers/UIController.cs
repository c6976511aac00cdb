/*
 * Drives the in-level HUD: it turns button clicks into events and callbacks for the gameplay
 * controller, and animates the HUD panels with DOTween. Awake wires the listeners and parks the
 * lower panel above its layout position. After that, a wave intro (SetWaveNumber, then
 * ShowWaveNumber) locks input, slides a banner across and then brings the lower panel back in. The
 * lower panel and the speed buttons move in opposite directions, and a flag tracks which state the
 * speed buttons are in. Booster toggles are kept so that at most one stays checked. Other
 * components learn about booster changes through BoosterButtonChecked and BoosterButtonUnchecked.
 */
using System;
using DG.Tweening;
using Facebook.Unity;
using Game.Base;
using Game.Base.Boosters;
using Game.Base.Configs;
using Game.UI;
using Game.UI.Dialogs;
using Game.UI.GameplayUI;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Controllers
{
    public class UIController : MonoBehaviour
    {
        /// <summary>
        /// Raised on every help-button press, including the one Start triggers when help was left
        /// on.
        /// </summary>
        public event Action HelpTriggered;
        public event Action AttackButtonClicked;
        /// <summary>
        /// Raised with the booster type when a booster is selected and the player owns at least one
        /// of it.
        /// </summary>
        public event BoosterPressedDelegate BoosterButtonChecked;
        /// <summary>
        /// Raised when a booster selection is cleared, whether by the player, by picking another
        /// booster or by switching fields.
        /// </summary>
        public event Action BoosterButtonUnchecked;
        /// <summary>
        /// Plain delegate fields assigned by the owner rather than events; ShowLoseScreen passes
        /// them to the lose dialog only when the player cancelled the level.
        /// </summary>
        public Action OnLevelCancelCallback;
        public Action OnLevelRestartCallback;
        /// <summary>
        /// Invoked before the field switch on both watch-army buttons, so the owner cannot tell the
        /// two directions apart from this call.
        /// </summary>
        public Action watchArmyButtonClicked;

        [SerializeField] private Button helpButton;

        [SerializeField] private Button attackButton;

        [SerializeField] private Button watchEnemyArmyButton;
        [SerializeField] private Button watchPlayerArmyButton;

        [SerializeField] private GameObject winScreen;
        [SerializeField] private Text movesCountText;
        [SerializeField] private Text movesBlinkText;

        [SerializeField] private Button settingsButton;
        [SerializeField] private UndoButton undoButton;
        /// <summary>
        /// Booster toggles shared by both fields; the click logic below keeps at most one of them
        /// checked.
        /// </summary>
        [SerializeField] private BoosterButton[] boosterButtons;
        [SerializeField] private CanvasRenderer enemyBoostersPanel;
        [SerializeField] private CanvasRenderer playerBoostersPanel;

        [SerializeField] private ProgressBar ProgressBarFiller;
        [SerializeField] private Image waveImage;
        [SerializeField] private Text waveText;
        [SerializeField] private CanvasGroup lowerUI;
        [SerializeField] private InputController inputController;
        [SerializeField] private Image boosterDescriptionObject;

        [SerializeField] private Button x2SpeedButton;
        [SerializeField] private Image speedHintObject;
        [SerializeField] private RectTransform speedButtonsParent;
        [SerializeField] private Text waveNumText;
        [SerializeField] private ArrowHint speedArrowHint;

        /// <summary>
        /// True once the speed panel has been sent into view; lets show and hide ignore repeated
        /// calls, because their moves are relative.
        /// </summary>
        private bool speedButtonsVisible;

        private Animator animator;

        /// <summary>
        /// Off-screen x of the wave banner captured in Awake; the banner enters from here and
        /// leaves to the mirrored position -x.
        /// </summary>
        private float waveImageStartPosition;

        private int waveNum;
        private int totalWavesCount;

        private const float UI_MOVE_TIME = 0.5f;

        private const string WAVE_NUM_TEXT = "wave_num";

        /// <summary>
        /// Local copy of the help toggle state, flipped on each help press and persisted to
        /// PlayerParams.ShowHelp.
        /// </summary>
        private bool showHealth;

        private const string ATTACK_ANIMATION_PARAM_NAME = "readyForAttack";
        /// <summary>
        /// Cleared by DisableEnemyBoosters so that switching to the enemy field never shows the
        /// enemy booster panel.
        /// </summary>
        private bool showEnemyBoosters = true;
        private const string UNLOCK_BOOSTER_TEXT = "booster_locked_hint";
        private const string SPEED_HINT_TEXT = "speed_change_hint";

        /// <summary>
        /// Set by the owner; SettingsButtonClicked uses it to choose between a plain cancel and the
        /// lose-screen restart flow.
        /// </summary>
        public bool FirstActionDone { get; set; }

        private void Awake()
        {
            // Deactivating and then reactivating the canvas camera's GameObject runs its OnDisable
            // and OnEnable handlers again.
            GetComponent<Canvas>().worldCamera.gameObject.SetActive(false);
            GetComponent<Canvas>().worldCamera.gameObject.SetActive(true);

            attackButton.onClick.AddListener(OnAttackButtonClicked);
            watchEnemyArmyButton.onClick.AddListener(WatchEnemyArmyButtonClicked);
            watchPlayerArmyButton.onClick.AddListener(WatchPlayerArmyButtonClicked);
            helpButton.onClick.AddListener(HelpButtonClicked);
            settingsButton.onClick.AddListener(SettingsButtonClicked);
            for (int i = 0; i < boosterButtons.Length; i++)
            {
                BoosterButton button = boosterButtons[i];
                button.Clicked += BoosterButtonClicked;
            }

            enemyBoostersPanel.gameObject.SetActive(false);
            // Starts on the player field, which also hides the watch-player button and clears any
            // checked booster.
            ShowPlayerFieldButtons();
            waveImageStartPosition = waveImage.rectTransform.anchoredPosition.x;
            animator = GetComponent<Animator>();
            
            // Shifts the lower panel up by its own height. ShowLowerUI(true) subtracts that height
            // again, so show and hide must alternate to land back on the layout position.
            var rt = lowerUI.GetComponent<RectTransform>();
            var s = rt.sizeDelta;
            rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, rt.anchoredPosition.y + s.y);
            
           

            // The true argument includes inactive children, so buttons that are hidden at startup
            // get the click sound too.
            var buttons = GetComponentsInChildren<Button>(true);
            
            for (int i = 0; i < buttons.Length; i++)
            {
                // The two watch-army buttons play FIELD_SWITCH in their own handlers, and the
                // attack button is also left out of the generic click sound.
                if (buttons[i] != attackButton && buttons[i] != watchEnemyArmyButton && buttons[i] != watchPlayerArmyButton)
                {
                    buttons[i].onClick.AddListener(() =>
                    {
                        AudioManager.Instance.Notify(AudioManager.SoundEvent.BUTTON_CLICK);
                    });
                }
            }
        }

        private void Start()
        {
            // Help is persisted as on, so a simulated press restores it and flips showHealth to
            // true to match.
            if (PlayerParams.ShowHelp)
            {
                HelpButtonClicked();
            }
        }

        public void SetUndoButtonCallback(UnityEngine.Events.UnityAction callback)
        {
            undoButton.onClick.AddListener(callback);
        }

        public void SetX2SpeedButtonCallback(UnityEngine.Events.UnityAction callback)
        {
            x2SpeedButton.onClick.AddListener(callback);
            // Added after the caller's listener. The UnityEvent then runs the caller first, so
            // ShowSpeedTextHint reads the already changed Time.timeScale.
            x2SpeedButton.onClick.AddListener(ShowSpeedTextHint);
        }
        
        public void ShowLoseScreen(bool cancelByPlayer)
        {
            // Detaches the undo button from video events before the lose dialog opens.
            undoButton.UnsubscribeFromVideoEvents();
            LooseDialog dialog = DialogsController.CreateLooseLevelDialog();
            // The cancel and restart callbacks go in only for a player cancel; a lose by running
            // out of moves gets nulls for both.
            LooseDialogData data = new LooseDialogData(ConfigLoader.loadedLevelName,
                ConfigLoader.LastLoadedLevelConfig.bossLevel,
                cancelByPlayer ? OnLevelCancelCallback : null,
                cancelByPlayer ? OnLevelRestartCallback : null);
            dialog.InitializeWithData(data);
            dialog.Show();
            
        }

        public void ShowWinScreen(int scores, int stars, int starsForDailyReward, int addCoins)
        {
            WinDialog dialog = DialogsController.CreateWinDialog();
            WinDialogData data = new WinDialogData(scores,
                stars,
                ConfigLoader.loadedLevelName,
                starsForDailyReward,
                addCoins);
            dialog.InitializeWithData(data);
            dialog.Show();
        }

        public void SetMovesCount(int movesLeft, bool bonusMoves = false)
        {
            movesCountText.text = movesLeft.ToString();
            // The attack prompt animates only when the moves run out and the tutorial counter is
            // past 2; in every other case it is switched off.
            if (movesLeft == 0 && TutorialMain.Instance.TutorialNumber > 2)
            {
                ShowAttackAvailable(true);
            }
            else
            {
                ShowAttackAvailable(false);
            }

            // A bonus-move update keeps the green colour that AddBonusMoves set; any normal update
            // resets it to white.
            if (!bonusMoves)
            {
                movesCountText.color = Color.white;
            }

            // Blinking starts at five moves or fewer once the player has unlocked level 3, so
            // movesLeft 5 blinks and 6 does not; the blink label mirrors the moves text.
            if (PlayerParams.AvailableLevelNum > 2 && movesLeft <= 5)
            {
                animator.SetBool("movesBlink", true);
                movesBlinkText.text = movesCountText.text;
            }
            else
            {
                animator.SetBool("movesBlink", false);
            }
        }

        public void ShowAttackAvailable(bool available)
        {
            animator.SetBool(ATTACK_ANIMATION_PARAM_NAME, available);
        }

        public void AddBonusMoves(int count)
        {
            movesCountText.color = Color.green;
            movesCountText.text = count.ToString();
            // Passing true completes any running scale tween first, so repeated bonuses start from
            // the finished scale instead of stacking.
            movesCountText.rectTransform.DOKill(true);
            // Two yoyo loops give one pulse up to 1.3 and back, 0.2 seconds in total.
            movesCountText.rectTransform.DOScale(1.3f, 0.1f).SetLoops(2, LoopType.Yoyo);
        }

        public void SetStarsValues(int value1, int value2, int value3)
        {
            ProgressBarFiller.SetStarsValues(value1, value2, value3);
        }

        public void ShowPlayerFieldButtons()
        {
            enemyBoostersPanel.gameObject.SetActive(false);
            playerBoostersPanel.gameObject.SetActive(true);
            watchPlayerArmyButton.gameObject.SetActive(false);
            watchEnemyArmyButton.gameObject.SetActive(true);
            ResetBoosterButtons();
        }

        /// <summary>
        /// The enemy booster panel appears only if it was not disabled, but the player panel is
        /// hidden either way.
        /// </summary>
        public void ShowEnemyFieldButtons()
        {
            if (showEnemyBoosters)
            {
                enemyBoostersPanel.gameObject.SetActive(true);
            }

            playerBoostersPanel.gameObject.SetActive(false);
            watchEnemyArmyButton.gameObject.SetActive(false);
            watchPlayerArmyButton.gameObject.SetActive(true);
            ResetBoosterButtons();
        }

        /// <summary>
        /// Showing slides the panel down by its height and re-enables its controls only when the
        /// slide finishes. Hiding disables the controls at once and then slides the panel up. The
        /// speed panel always takes the opposite state.
        /// </summary>
        public void ShowLowerUI(bool show, Action tweenCompleteCallback = null)
        {
            var rt = lowerUI.GetComponent<RectTransform>();
            var s = rt.sizeDelta;
            if (show)
            {
                rt.DOAnchorPosY(rt.anchoredPosition.y - s.y, UI_MOVE_TIME).SetEase(Ease.OutBack).OnComplete(() =>
                {
                    if (tweenCompleteCallback != null)
                    {
                        tweenCompleteCallback();
                    }
                    // Captured show is true here, so this re-enables every selectable in the
                    // panel, inactive ones included.
                    foreach (var s1 in lowerUI.GetComponentsInChildren<Selectable>(true))
                    {
                        s1.interactable = show;
                    }
                });
                if (speedButtonsVisible)
                {
                    HideSpeedControlButtons();
                }
            }
            else
            {
                foreach (var s1 in lowerUI.GetComponentsInChildren<Selectable>(true))
                {
                    s1.interactable = show;
                }
                rt.DOAnchorPosY(rt.anchoredPosition.y + s.y, UI_MOVE_TIME).SetEase(Ease.InBack);
                ShowSpeedControlButtons();
            }
            ShowAttackAvailable(false);
        }

        public void ShowUndoButton(bool show, bool show3Moves)
        {
            // Undo stays hidden until tutorial 8 is reached; before that, both the visibility
            // change and the 3-moves mode are ignored.
            if (TutorialMain.Instance.TutorialNumber < 8)
            {
                return;
            }
            undoButton.Show(show);

            if (show3Moves)
            {
                undoButton.Set3MovesUndo();
            }
        }

        private void ShowSpeedControlButtons()
        {
            if (!speedButtonsVisible)
            {
                // Slides the speed panel up by its own height. The flag below is set at once
                // rather than on completion, so a second call during the tween does not add
                // another offset.
                speedButtonsParent.DOAnchorPosY(speedButtonsParent.anchoredPosition.y + speedButtonsParent.sizeDelta.y, UI_MOVE_TIME)
                    .SetEase(Ease.InBack)
                    .OnComplete(() =>
                {
                    // The x2 button accepts clicks only after the slide-in completes; the arrow
                    // hint shows only on early levels (up to 3) while below the 2.5 time scale.
                    x2SpeedButton.enabled = true;
                    if (PlayerParams.AvailableLevelNum <= 3 && Time.timeScale < 2.5f)
                    {
                        speedArrowHint.gameObject.SetActive(true);
                    }
                    
                });
                speedButtonsVisible = true;
            }
        }

        public void HideSpeedControlButtons()
        {
            if (speedButtonsVisible)
            {
                speedArrowHint.gameObject.SetActive(false);
                x2SpeedButton.enabled = false;
                // Mirrors the show move by sliding down by the same height, and also hides the
                // arrow hint and the speed text hint.
                speedButtonsParent.DOAnchorPosY(speedButtonsParent.anchoredPosition.y - speedButtonsParent.sizeDelta.y, UI_MOVE_TIME).SetEase(Ease.InBack);
                speedButtonsVisible = false;
                speedHintObject.gameObject.SetActive(false);
            }
        }

        public void ResetBoostersUI()
        {
            // Unchecks only the first checked booster, which is enough while the click logic keeps
            // at most one checked. Unlike ResetBoosterButtons, it does not raise
            // BoosterButtonUnchecked.
            for (int i = 0; i < boosterButtons.Length; i++)
            {
                if (boosterButtons[i].Checked)
                {
                    boosterButtons[i].Uncheck();
                    break;
                }
            }

            boosterDescriptionObject.gameObject.SetActive(false);
        }

        public void SetWaveNumber(int waveNumber, int totalWavesCount)
        {
            this.totalWavesCount = totalWavesCount;
            waveNum = waveNumber;
            // For example, SetWaveNumber(2, 5) shows "2/5"; the values are stored for the banner
            // text and for the last-wave check in OnWaveNumberShown.
            waveNumText.text = String.Format("{0}/{1}", waveNum, totalWavesCount);
        }

        public void ShowWaveNumber()
        {
            // Input stays locked for the whole intro and is re-enabled only after the lower panel
            // has slid back in.
            SetGameUIEnabled(false);
            waveImage.gameObject.SetActive(true);
            // The banner slides to x = 0 in 0.8 s, holds for 0.7 s, then exits to the mirrored
            // off-screen x in 0.8 s. That is 2.3 s in total before OnWaveNumberShown runs.
            Sequence sequence = DOTween.Sequence();
            Tweener tween = waveImage.rectTransform.DOAnchorPosX(0.0f, 0.8f).SetEase(Ease.OutBack);
            sequence.Append(tween);
            sequence.AppendInterval(0.7f);
            tween = waveImage.rectTransform.DOAnchorPosX(-waveImageStartPosition, 0.8f).SetEase(Ease.InBack);
            sequence.Append(tween);
            tween.OnComplete(OnWaveNumberShown);

            string templateText = SmartLocalization.LanguageManager.Instance.GetTextValue(WAVE_NUM_TEXT);
            // The localized template receives the current wave as {0} and the total as {1}.
            templateText = String.Format(templateText, waveNum, totalWavesCount);
            waveText.text = templateText;
        }

        public void ShowBoosterLockedHint(BoosterUnlockLevel unlockSettings)
        {
            // Kills any fade still running on the panel, so a new hint starts fully opaque instead
            // of continuing an old fade-out.
            DOTween.Kill(boosterDescriptionObject);
            boosterDescriptionObject.gameObject.SetActive(true);
            Text descriptionText = boosterDescriptionObject.GetComponentInChildren<Text>();
            descriptionText.text =
                String.Format(SmartLocalization.LanguageManager.Instance.GetTextValue(UNLOCK_BOOSTER_TEXT),
                    unlockSettings.levelNum);
            
            // Both the panel and its text are reset to alpha 1. The panel then fades to alpha 0
            // over 0.5 s after a 2 s delay.
            Color newColor = boosterDescriptionObject.color;
            newColor.a = 1.0f;
            boosterDescriptionObject.color = newColor;
            Color newColorText = descriptionText.color;
            newColorText.a = 1.0f;
            descriptionText.color = newColorText;
            newColor.a = 0.0f;
            // The image tween drives the text too: each update copies the panel's whole colour,
            // not just its alpha, onto the text.
            boosterDescriptionObject.DOColor(newColor, 0.5f).SetEase(Ease.Linear).SetDelay(2.0f).OnUpdate((() =>
            {
                descriptionText.color = boosterDescriptionObject.color;
            }));
        }
        

        /// <summary>
        /// Uses the same show-then-fade sequence as ShowBoosterLockedHint, but with caller-supplied
        /// text.
        /// </summary>
        public void ShowBoosterDescription(string text)
        {
            DOTween.Kill(boosterDescriptionObject);
            boosterDescriptionObject.gameObject.SetActive(true);
            Text descriptionText = boosterDescriptionObject.GetComponentInChildren<Text>();
            descriptionText.text = text;
            
            Color newColor = boosterDescriptionObject.color;
            newColor.a = 1.0f;
            boosterDescriptionObject.color = newColor;
            Color newColorText = descriptionText.color;
            newColorText.a = 1.0f;
            descriptionText.color = newColorText;
            newColor.a = 0.0f;
            boosterDescriptionObject.DOColor(newColor, 0.5f).SetEase(Ease.Linear).SetDelay(2.0f).OnUpdate((() =>
            {
                descriptionText.color = boosterDescriptionObject.color;
            }));
        }

        public void SetGameUIEnabled(bool enabled)
        {
            lowerUI.interactable = enabled;
            // Locks or unlocks both the lower panel and board input together.
            inputController.Enabled = enabled;
        }

        public void DisableEnemyBoosters()
        {
            showEnemyBoosters = false;
        }

        private void ShowSpeedTextHint()
        {
            // At the top speed (time scale 2.5 or above) the arrow hint is hidden. Below it, the
            // hint is shown up to level 6 and its display is synced to the current time scale.
            if (Time.timeScale >= 2.5f)
            {
                speedArrowHint.gameObject.SetActive(false);
            }
            else
            {
                if (PlayerParams.AvailableLevelNum <= 6)
                {
                    speedArrowHint.gameObject.SetActive(true);
                }
                speedArrowHint.UpdateSpeedToTimeScale();
            }

            DOTween.Kill(speedHintObject);
            speedHintObject.gameObject.SetActive(true);
            Text descriptionText = speedHintObject.GetComponentInChildren<Text>();
            // Maps the time scale to a speed number: 1.5 gives 2, 2.5 gives 3, and any other value
            // gives 1.
            int speedNum = 1;
            if (Time.timeScale == 1.5f)
            {
                speedNum = 2;
            }
            else if (Time.timeScale == 2.5f)
            {
                speedNum = 3;
            }
            descriptionText.text =
                String.Format(SmartLocalization.LanguageManager.Instance.GetTextValue(SPEED_HINT_TEXT),
                    speedNum);
            Color newColor = speedHintObject.color;
            newColor.a = 1.0f;
            speedHintObject.color = newColor;
            Color newColorText = descriptionText.color;
            newColorText.a = 1.0f;
            descriptionText.color = newColorText;
            newColor.a = 0.0f;
            // Fades like the booster hint: full opacity for 2 s, then the panel alpha goes to 0
            // over 0.5 s, with the text following its colour.
            speedHintObject.DOColor(newColor, 0.5f).SetEase(Ease.Linear).SetDelay(2.0f).OnUpdate((() =>
            {
                descriptionText.color = speedHintObject.color;
            }));
        }

        private void OnWaveNumberShown()
        {
            waveImage.gameObject.SetActive(false);
            // Returns the banner to its starting x so the next ShowWaveNumber slides in from the
            // same side.
            waveImage.rectTransform.anchoredPosition = new Vector2(waveImageStartPosition,
                waveImage.rectTransform.anchoredPosition.y);
            // Once the panel has slid in, this advances tutorial 8 step 1, unlocks input and tries
            // the startup booster tutorial, in that order.
            ShowLowerUI(true, () =>
            {
                if (TutorialMain.Instance.TutorialNumber == 8 && TutorialMain.Instance.TutorialStep == 1)
                {
                    TutorialMain.Instance.CompleteStep();
                }
                SetGameUIEnabled(true);
                PlayStartupTutorialIfAvailable();
            });
            // On the last wave the freeze booster button is hidden once the player's level has
            // reached freeze's unlock level. For example, wave 3 of 3 with freeze unlocking at 10
            // and the player on 12 hides it.
            if (waveNum >= totalWavesCount)
            {
                BoostersUnlockSettings unlockSettings = Settings.GetBoostersUnlockSettings();
                BoosterUnlockLevel freezeUnlockLevel = unlockSettings.unlockLevels.Find(
                    (item) => { return item.boosterType == BoosterType.FREEZE; });
                int levelNum = PlayerParams.AvailableLevelNum;
                if (levelNum >= freezeUnlockLevel.levelNum)
                {
                    BoosterButton freezeButton = Array.Find(boosterButtons,
                        (item) => { return item.BoosterButtonType == BoosterType.FREEZE; });
                    if (freezeButton != null)
                    {
                        freezeButton.gameObject.SetActive(false);
                    }
                }
            }
        }

        private void PlayStartupTutorialIfAvailable()
        {
            // A player booster tutorial takes priority; the enemy one is used only when the player
            // one returns NONE.
            BoosterType availableTutorial = TutorialMain.GetAvailablePlayerBoosterTutorial(PlayerParams.LastLoadedLevelNum);
            bool enemyBoosterTutorial = false;
            if (availableTutorial == BoosterType.NONE)
            {
                availableTutorial = TutorialMain.GetAvailableEnemyBoosterTutorial(PlayerParams.LastLoadedLevelNum);
                enemyBoosterTutorial = true;
            }

            if (availableTutorial != BoosterType.NONE)
            {
                BoosterButton button = null;
                for (int i = 0; i < boosterButtons.Length; i++)
                {
                    if (boosterButtons[i].BoosterButtonType == availableTutorial)
                    {
                        button = boosterButtons[i];
                        break;
                    }
                }

                // Looks the UI camera up by object name on each call; the tutorial gets it
                // together with the booster button to point at.
                Camera UICamera = GameObject.Find("UICamera").GetComponent<Camera>();
                // For an enemy-booster tutorial, the watch-enemy button is passed as well, since
                // that booster sits on the other field.
                TutorialMain.Instance.PlayBoosterTutorial(button.gameObject,
                    UICamera, availableTutorial, (enemyBoosterTutorial) ? watchEnemyArmyButton.gameObject : null);
            }
        }

        /// <summary>
        /// Runs after the toggle has changed state, so Checked is the new state. Picking a booster
        /// unchecks any other checked one, and clearing it raises BoosterButtonUnchecked. A
        /// selected booster with no stock opens the shop instead of raising BoosterButtonChecked.
        /// </summary>
        private void BoosterButtonClicked(ToggleButton boosterButton)
        {
            bool returnForced = false;
            BoosterButton button = (BoosterButton) boosterButton;
            // On the final level, a booster whose unlock level has not been reached is refused:
            // the hint shows and the toggle is reverted.
            if (PlayerParams.FinalLevelLoaded)
            {
                BoostersUnlockSettings unlockSettings = Settings.GetBoostersUnlockSettings();
                BoosterUnlockLevel boosterUnlockLevel = unlockSettings.unlockLevels.Find(
                    (item) => { return item.boosterType == button.BoosterButtonType; });
                int levelNum = PlayerParams.AvailableLevelNum;
                if (levelNum < boosterUnlockLevel.levelNum)
                {
                    ShowBoosterLockedHint(boosterUnlockLevel);
                    boosterButton.Uncheck();
                    returnForced = true;
                }
            }

            if (returnForced)
            {
                return;
            }

            bool buttonShouldBeChecked = false;
            bool otherButtonWasChecked = false;
            // Example with boosters [A, B], A checked and B just clicked on: A is unchecked at i =
            // 0, so Unchecked fires and then Checked(B) fires. If B had been clicked off instead,
            // the loop stops at B.
            for (int i = 0; i < boosterButtons.Length; i++)
            {
                if (button == boosterButtons[i])
                {
                    if (!button.Checked)
                    {
                        buttonShouldBeChecked = true;
                        break;
                    }
                }
                else if (boosterButtons[i] != button && boosterButtons[i].Checked)
                {
                    otherButtonWasChecked = true;
                    boosterButtons[i].Uncheck();
                }
            }

            // The description is hidden and Unchecked is raised both when the selection was
            // cleared and when another booster was replaced.
            if (buttonShouldBeChecked || otherButtonWasChecked)
            {
                boosterDescriptionObject.gameObject.SetActive(false);
                if (BoosterButtonUnchecked != null)
                {
                    BoosterButtonUnchecked();
                }
            }

            if (!buttonShouldBeChecked)
            {
                // Instant boosters do not stay selected, so their toggle is cleared before the
                // stock check.
                if (button.InstantBooster)
                {
                    button.Uncheck();
                }

                // With zero stock, the shop for this booster type opens and the toggle is cleared,
                // so no Checked event is raised.
                if (PlayerParams.GetBoosterCount(button.BoosterButtonType) <= 0)
                {
                    BoosterShopDialog dialog = DialogsController.CreateBoosterShopDialog();
                    dialog.InitializeWithData(new BoosterShopDialogData(button.BoosterButtonType,
                        ShopManager.Instance.GetBoosterPacks(button.BoosterButtonType)));
                    dialog.Show();
                    button.Uncheck();
                }
                else if (BoosterButtonChecked != null)
                {
                    BoosterButtonChecked(button.BoosterButtonType);
                }
            }

            // Any booster click dismisses an active booster tutorial, even a click that was
            // refused.
            if (TutorialMain.Instance.BoosterTutorialActive)
            {
                TutorialMain.Instance.HideBoosterTutorial();
            } 
        }

        private void WatchEnemyArmyButtonClicked()
        {
            if (watchArmyButtonClicked != null)
            {
                watchArmyButtonClicked();
            }
            ShowEnemyFieldButtons();
            AudioManager.Instance.Notify(AudioManager.SoundEvent.FIELD_SWITCH);
        }

        private void WatchPlayerArmyButtonClicked()
        {
            if (watchArmyButtonClicked != null)
            {
                watchArmyButtonClicked();
            }
            ShowPlayerFieldButtons();
            AudioManager.Instance.Notify(AudioManager.SoundEvent.FIELD_SWITCH);
        }

        private void OnAttackButtonClicked()
        {
            if (AttackButtonClicked != null)
            {
                AttackButtonClicked();
            }
        }

        private void HelpButtonClicked()
        {
            if (HelpTriggered != null)
            {
                HelpTriggered();
            }

            // Toggles state on every press and writes to PlayerParams only when the persisted
            // value differs.
            showHealth = !showHealth;
            // Completes tutorial 4 step 7 on this press.
            if (TutorialMain.Instance.TutorialNumber == 4 && TutorialMain.Instance.TutorialStep == 7)
            {
                TutorialMain.Instance.CompleteStep();
            }
            if (PlayerParams.ShowHelp != showHealth)
            {
                PlayerParams.ShowHelp = showHealth;
            }
        }

        private void SettingsButtonClicked()
        {
            SettingsDialog settingsDialog = DialogsController.CreateSettingsLevelDialog();
            Action restartCallback = () =>
            {
                ShowLoseScreen(true);
            };
            // Before the player's first action, the dialog's restart path cancels the level. After
            // it, the path opens the player-cancelled lose screen, which carries the cancel and
            // restart callbacks.
            settingsDialog.InitializeWithData(new SettingsDialogData(waveNum, totalWavesCount, FB.IsLoggedIn, FirstActionDone, FirstActionDone ? restartCallback:OnLevelCancelCallback));
            settingsDialog.Show();
        }

        /// <summary>
        /// Unchecks all checked boosters, raises BoosterButtonUnchecked at most once, and always
        /// hides the description panel.
        /// </summary>
        private void ResetBoosterButtons()
        {
            bool boosterWasChecked = false;
            for (int i = 0; i < boosterButtons.Length; i++)
            {
                if (boosterButtons[i].Checked)
                {
                    boosterButtons[i].Uncheck();
                    boosterWasChecked = true;
                }
            }
            if (boosterWasChecked && BoosterButtonUnchecked != null)
            {
                BoosterButtonUnchecked();
            }
            boosterDescriptionObject.gameObject.SetActive(false);
        }

        public void ResetScoresBarAfterUndo()
        {
            ProgressBarFiller.ResetBarAfterUndo();
        }

        /// <summary>
        /// Runs the end-of-level count-down: the moves label counts from its current value to zero,
        /// spawning an FX at each whole step, while the label pulses in scale.
        /// </summary>
        public void CreateFXForScores()
        {
            animator.SetBool("movesBlink", false);
            // Parses the displayed moves text, so the label must hold a plain integer at this
            // point.
            int movesLeft = Int32.Parse(movesCountText.text);
            if (movesLeft > 0)
            {
                Tweener scaleTween =
                    movesCountText.rectTransform.DOScale(1.4f, 10.0f).SetSpeedBased().SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
                int previousValue = Int32.Parse(movesCountText.text);
                // Speed-based at 5 units per second, so 10 moves take 2 s. Truncation means the
                // first step fires as soon as the value drops below the start, for example 9.8
                // becomes 9.
                DOVirtual.Float(movesLeft, 0, 5.0f,
                    (float val) =>
                    {
                        int val2Int = (int) val;
                        if (previousValue != val2Int)
                        {
                            ScoresFXManager.CreateFXForMoves(movesCountText.transform.position);
                            movesCountText.text = ((int) val).ToString();
                            // At zero, the scale is reset before the pulse is killed, so the label
                            // does not stay mid-pulse.
                            if (val2Int == 0)
                            {
                                movesCountText.transform.localScale = Vector3.one;
                                scaleTween.Kill();
                            }
                            previousValue = val2Int;
                        }
                    }).SetSpeedBased().SetEase(Ease.Linear);
            }
        }
        /// <summary>
        /// Signature of BoosterButtonChecked, carrying the selected booster's type.
        /// </summary>
        public delegate void BoosterPressedDelegate(BoosterType boosterType);
    }
}
