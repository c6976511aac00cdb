/*
 * Immutable inputs for SettingsDialog: wave numbers for the label, a login flag, the exit
 * confirmation choice and an optional callback run on exit.
 */
using System;

namespace Game.UI.Dialogs
{
    public class SettingsDialogData : IDialogData
    {
        public readonly int waveNum;

        public readonly int totalWaveNum;

        public readonly bool loggedToFB;

        public readonly bool exitWithConfirmation;

        public readonly Action ExitLevelClickedCallback;

        public SettingsDialogData(int waveNum, int totalWaveNum, bool playerLoggedToFB, bool wasFirstAction, Action ExitLevelClickedCallback = null)
        {
            this.waveNum = waveNum;
            this.totalWaveNum = totalWaveNum;
            this.loggedToFB = playerLoggedToFB;
            // The wasFirstAction argument becomes the exit confirmation flag; true makes leaving
            // ask first.
            this.exitWithConfirmation = wasFirstAction;
            this.ExitLevelClickedCallback = ExitLevelClickedCallback;
        }
    }
}
