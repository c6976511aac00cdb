/*
 * Runs a two-step chest reward tutorial as a coroutine: a first message, then the chest reward
 * dialog shown with the map chest hidden, then a second highlighted message. Each message callback
 * sets nextStep, and the coroutine waits on WaitForStepComplete before moving on. The reward is
 * granted only after CompleteTutorial.
 */
using System;
using System.Collections;
using Game.Base.Configs;
using Game.UI.Dialogs;
using Game.UI.Menu;
using UnityEngine;

namespace Game.Base.Tutorial {
    class ChestRewardTutorialHandler : GameplayElementTutorialHandler {

        private string message1;
        private string message2;

        /// <summary>
        /// Message texts come from the shared template filled with the tutorial type and step
        /// number 1 or 2. An IndexOutOfRangeException is only logged, leaving that message and any
        /// later one null.
        /// </summary>
        public ChestRewardTutorialHandler(GameObject[] highlightObjects, TutorialMain.PlayerTutorialEventType tutorialType, Camera cam, Action completeCallback, SendEventTutorialMessageDelegate showTutorialMessageDelegate)
                        : base(highlightObjects, tutorialType, cam, completeCallback, showTutorialMessageDelegate) {
            try {
                message1 = string.Format(CUSTOM_TUTORIAL_MESSAGE_TEMPLATE,
                    tutorialType, 1);
                message2 = string.Format(CUSTOM_TUTORIAL_MESSAGE_TEMPLATE,
                    tutorialType, 2);
            } catch (IndexOutOfRangeException e) {
                Debug.LogError(e);
            }
        }

        public override IEnumerator RunTutorial() {
            NotifyTutorialStep(1);
            ShowMessage(message1, false, () => {
                nextStep = true;
            }, true, false);
            
            yield return WaitForStepComplete();

            // Hides the map chest object while the dialog shows the reward at the player's current
            // chest reward index.
            MapChestItem blocker = UnityEngine.Object.FindObjectOfType<MapChestItem>();
            blocker.gameObject.SetActive(false);
            ChestReward reward = ConfigLoader.GetChestRewardConfig().GetRewardByIndex(PlayerParams.CurrentChestRewardIndex);
            ChestRewardDialog dialog = DialogsController.CreateChestRewardDialog();
            dialog.InitializeWithData(new ChestRewardDialogData(reward));
            dialog.Show();

            // Polls once per frame until the player closes the dialog.
            while (dialog.Visible) {
                yield return true;
            }

            NotifyTutorialStep(2);
            ShowMessageWithHiglight(message2, false, () => {
                nextStep = true;
            }, false, false, false);

            yield return WaitForStepComplete();
            CompleteTutorial();
            PlayerParams.ReceiveCurrentChestReward();
        }

    }
}
