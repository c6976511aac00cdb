/*
 * A settings dialog for sound, music, push notifications, Facebook login and leaving the current
 * level. FirstInitialize wires the button listeners. During tutorial steps 2, 4 and 6 on levels 1,
 * 2 and 3 it disables exit and login instead of wiring them. InitializeWithData fills the wave
 * label, shows the matching button of each on/off pair, stores the exit options and subscribes to
 * the tutorial blackout so the dialog closes itself. Each toggle swaps which button of its pair is
 * visible and writes the new setting. Whether exitLevelButton is assigned selects between an
 * in-level layout and an out-of-level one.
 */
using System;
using Facebook.Unity;
using Game.Base;
using Game.Base.Configs;
using SmartLocalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Game.UI.Dialogs
{
    public class SettingsDialog : DialogBase<SettingsDialogData>
    {
        [SerializeField]
        private Text waveNumText;

        [SerializeField]
        private Button soundOnButton;

        [SerializeField]
        private Button soundOffButton;

        [SerializeField]
        private Button musicOnButton;

        [SerializeField]
        private Button musicOffButton;

        [SerializeField]
        private GreyedButton loginFBButton;

        [SerializeField]
        private Button logoutFBButton;

        [SerializeField]
        private GreyedButton exitLevelButton;

        [SerializeField]
        private Button allowPushButton;

        [SerializeField]
        private Button disablePushButton;

        [SerializeField]
        private Button unlockLevelsButton;

        [SerializeField]
        private GameObject probabilitySettingsWindow;

        [SerializeField]
        private Button closeProbabilitySettingsButton;

        [SerializeField]
        private Button saveProbabilitySettingsButton;

        [SerializeField]
        private Toggle enableRandomToggle;

        [SerializeField]
        private Toggle overrideDynamicDifficultyToggle;

        [SerializeField]
        private Dropdown difficultyDropdown;

        [SerializeField]
        private Button goToDebugScreenBtn;

        /// <summary>
        /// The label's original text, captured once, so later calls format from the template and
        /// not from an already filled label; for example, "Wave {0}/{1}" with 3 and 10 gives "Wave
        /// 3/10".
        /// </summary>
        private string waveNumTextTemplate;

        private const string EXIT_LEVEL_TEXT_KEY = "yes_no_dialog_exit_level";

        /// <summary>
        /// When true, leaving asks for confirmation and leaves the scene change to the callback.
        /// </summary>
        private bool exitWithConfirmation;

        private Action OnExitLevelClickedCallback;

        public override void InitializeWithData(SettingsDialogData dialogData)
        {
            base.InitializeWithData(dialogData);
            if (this.waveNumText != null)
            {
                if (this.waveNumTextTemplate == null)
                {
                    this.waveNumTextTemplate = this.waveNumText.text;
                }
                this.waveNumText.text = string.Format(this.waveNumTextTemplate, dialogData.waveNum, dialogData.totalWaveNum);
            }
            this.ShowButtons();
            this.exitWithConfirmation = dialogData.exitWithConfirmation;
            this.OnExitLevelClickedCallback = dialogData.ExitLevelClickedCallback;
            // The handler is removed again in OnAccept, OnDismiss, OnDestroy and ExitLevel.
            TutorialMain.Instance.BlackoutStarted += new Action(this.OnTutorialBlackoutStarted);
            // The "on" button is shown only while the setting is off, so the visible button always
            // switches the current state.
            this.musicOnButton.gameObject.SetActive(!PlayerParams.MusicEnabled);
            this.musicOffButton.gameObject.SetActive(PlayerParams.MusicEnabled);
            this.soundOnButton.gameObject.SetActive(!PlayerParams.SoundEnabled);
            this.soundOffButton.gameObject.SetActive(PlayerParams.SoundEnabled);
        }

        private void ShowButtons()
        {
            // With an exit button, the logout button is left as it is, and push toggles appear
            // only when logged in to Facebook.
            bool hasExitButton = this.exitLevelButton != null;
            if (hasExitButton)
            {
                if (FB.IsLoggedIn)
                {
                    this.loginFBButton.gameObject.SetActive(false);
                    this.allowPushButton.gameObject.SetActive(!PlayerParams.AllowPushes);
                    this.disablePushButton.gameObject.SetActive(PlayerParams.AllowPushes);
                }
                else
                {
                    this.loginFBButton.gameObject.SetActive(true);
                    this.allowPushButton.gameObject.SetActive(false);
                    this.disablePushButton.gameObject.SetActive(false);
                }
            }
            else
            {
                // Without an exit button, login and logout mirror the login state, and the push
                // toggles mirror the current push setting.
                this.loginFBButton.gameObject.SetActive(!FB.IsLoggedIn);
                this.logoutFBButton.gameObject.SetActive(FB.IsLoggedIn);
                this.allowPushButton.gameObject.SetActive(!PlayerParams.AllowPushes);
                this.disablePushButton.gameObject.SetActive(PlayerParams.AllowPushes);
            }
        }

        protected override void FirstInitialize()
        {
            base.FirstInitialize();
            if (this.exitLevelButton != null)
            {
                // In these three tutorial and level pairs, exit and login are disabled and get no
                // listeners.
                if (TutorialMain.Instance.TutorialNumber == 2 && PlayerParams.LastLoadedLevelNum == 1)
                {
                    this.exitLevelButton.SetDisabled(true);
                    if (this.loginFBButton != null)
                    {
                        this.loginFBButton.SetDisabled(true);
                    }
                }
                else
                {
                    if (TutorialMain.Instance.TutorialNumber == 4 && PlayerParams.LastLoadedLevelNum == 2)
                    {
                        this.exitLevelButton.SetDisabled(true);
                        if (this.loginFBButton != null)
                        {
                            this.loginFBButton.SetDisabled(true);
                        }
                    }
                    else
                    {
                        if (TutorialMain.Instance.TutorialNumber == 6 && PlayerParams.LastLoadedLevelNum == 3)
                        {
                            this.exitLevelButton.SetDisabled(true);
                            if (this.loginFBButton != null)
                            {
                                this.loginFBButton.SetDisabled(true);
                            }
                        }
                        else
                        {
                            if (this.loginFBButton != null)
                            {
                                this.loginFBButton.onClick.AddListener(new UnityAction(this.LoginToFB));
                            }
                            this.exitLevelButton.onClick.AddListener(new UnityAction(this.ExitLevelClicked));
                        }
                    }
                }
            }
            else
            {
                // Without an exit button, only the login button needs wiring.
                if (this.loginFBButton != null)
                {
                    this.loginFBButton.onClick.AddListener(new UnityAction(this.LoginToFB));
                }
            }
            // The disable button is expected to exist whenever the allow button does.
            if (this.allowPushButton != null)
            {
                this.allowPushButton.onClick.AddListener(new UnityAction(this.AllowPush));
                this.disablePushButton.onClick.AddListener(new UnityAction(this.DisablePush));
            }
            this.soundOnButton.onClick.AddListener(new UnityAction(this.SoundOn));
            this.soundOffButton.onClick.AddListener(new UnityAction(this.SoundOff));
            this.musicOnButton.onClick.AddListener(new UnityAction(this.MusicOn));
            this.musicOffButton.onClick.AddListener(new UnityAction(this.MusicOff));
            if (this.logoutFBButton != null)
            {
                this.logoutFBButton.onClick.AddListener(new UnityAction(this.LogoutFromFB));
            }
            // Any assigned unlock button is removed from the dialog here.
            if (this.unlockLevelsButton != null)
            {
                UnityEngine.Object.Destroy(this.unlockLevelsButton.gameObject);
            }
        }

        private void GoToDebugScreen()
        {
            ScenesNavigator.GoToDebugScreen();
        }

        private void UnlockLevelsButtonClicked()
        {
            // Sets the available level number to 9999, then opens the map.
            PlayerParams.AvailableLevelNum = 9999;
            ScenesNavigator.GoToMapScene();
        }

        private void OnTutorialBlackoutStarted()
        {
            // Closes the dialog as soon as a tutorial blackout begins.
            this.Close(false);
        }

        private void ExitLevelClicked()
        {
            if (this.exitWithConfirmation)
            {
                // Only the "no" action exits the level; "yes" has no action and keeps playing, and
                // the buttons are labelled with the continue and leave strings.
                YesNoDialog yesNoDialog = DialogsController.CreateExitLevelConfirmationDialog();
                string textValue = LanguageManager.Instance.GetTextValue("exit_level_confirm_dialog_text");
                Action onYesClicked = null;
                Action onNoClicked = new Action(this.ExitLevel);
                string textValue2 = LanguageManager.Instance.GetTextValue("exit_level_confirm_continue");
                yesNoDialog.InitializeWithData(new YesNoDialogData(textValue, onYesClicked, onNoClicked, true, textValue2, LanguageManager.Instance.GetTextValue("exit_level_confirm_leave"), null, true, false));
                yesNoDialog.Show();
            }
            else
            {
                this.ExitLevel();
            }
        }

        private void ExitLevel()
        {
            // The caller's callback runs before any tutorial reset or scene change.
            if (this.OnExitLevelClickedCallback != null)
            {
                this.OnExitLevelClickedCallback();
            }
            if (TutorialMain.Instance.StartupTutorialAvailable)
            {
                TutorialMain.Instance.Reset();
            }
            // With confirmation enabled, no energy is returned and no scene is loaded here, so the
            // callback has to handle leaving.
            if (!this.exitWithConfirmation)
            {
                // Returns the energy, then opens the map if the final level was loaded and the
                // menu otherwise.
                PlayerParams.ReturnEnergieForLevelWin();
                if (PlayerParams.FinalLevelLoaded)
                {
                    ScenesNavigator.GoToMapScene();
                }
                else
                {
                    ScenesNavigator.GoToMenuScene();
                }
            }
            TutorialMain.Instance.BlackoutStarted -= new Action(this.OnTutorialBlackoutStarted);
        }

        private void SoundOn()
        {
            this.soundOnButton.gameObject.SetActive(false);
            this.soundOffButton.gameObject.SetActive(true);
            AudioManager.Instance.EnableSound(true);
        }

        private void SoundOff()
        {
            this.soundOnButton.gameObject.SetActive(true);
            this.soundOffButton.gameObject.SetActive(false);
            AudioManager.Instance.EnableSound(false);
        }

        private void MusicOn()
        {
            this.musicOnButton.gameObject.SetActive(false);
            this.musicOffButton.gameObject.SetActive(true);
            AudioManager.Instance.EnableMusic(true);
        }

        private void MusicOff()
        {
            this.musicOnButton.gameObject.SetActive(true);
            this.musicOffButton.gameObject.SetActive(false);
            AudioManager.Instance.EnableMusic(false);
        }

        private void LoginToFB()
        {
            // The no-connection dialog's callback closes this dialog.
            NoConnectionToFBDialog noConnectionToFBDialog = DialogsController.CreateNoConnectionToFBDialog();
            noConnectionToFBDialog.InitializeWithData(new NoConnectionToFBDialogData(delegate
            {
                this.Close(false);
            }));
            noConnectionToFBDialog.Show();
        }

        private void LogoutFromFB()
        {
            // loginFBButton is used here without a null check, so both login buttons must be
            // assigned wherever logout is offered.
            Game.ExternalServices.Facebook.FacebookManager.Logout();
            this.loginFBButton.gameObject.SetActive(true);
            this.logoutFBButton.gameObject.SetActive(false);
        }

        private void AllowPush()
        {
            this.allowPushButton.gameObject.SetActive(false);
            this.disablePushButton.gameObject.SetActive(true);
            PlayerParams.AllowPushes = true;
        }

        private void DisablePush()
        {
            this.allowPushButton.gameObject.SetActive(true);
            this.disablePushButton.gameObject.SetActive(false);
            PlayerParams.AllowPushes = false;
        }

        protected override void OnAccept()
        {
            base.OnAccept();
            // Removing a handler that is not subscribed has no effect, so each of these exits can
            // unsubscribe safely.
            TutorialMain.Instance.BlackoutStarted -= new Action(this.OnTutorialBlackoutStarted);
        }

        protected override void OnDismiss()
        {
            base.OnDismiss();
            TutorialMain.Instance.BlackoutStarted -= new Action(this.OnTutorialBlackoutStarted);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            TutorialMain.Instance.BlackoutStarted -= new Action(this.OnTutorialBlackoutStarted);
        }

        private void DifficultyChanged(int value)
        {
        }

        private void ShowProbabilitySettings()
        {
        }

        /// <summary>
        /// Hides the probability settings window.
        /// </summary>
        private void HideProbabilitySettings()
        {
            this.probabilitySettingsWindow.SetActive(false);
        }

        private void SaveProbabilitySettings()
        {
        }
    }
}
