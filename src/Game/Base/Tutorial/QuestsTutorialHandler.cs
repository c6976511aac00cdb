/*
 * Runs a two-step quests tutorial as a coroutine: a first message, then the quests dialog, then a
 * second message. Each message callback sets nextStep, and the coroutine waits on
 * WaitForStepComplete. After completion, the quests tutorial flag in PlayerParams is cleared.
 */
using System;
using System.Collections;
using Game.Base.Configs;
using Game.UI.Dialogs;
using UnityEngine;

namespace Game.Base.Tutorial {
    public class QuestsTutorialHandler : GameplayElementTutorialHandler {

        private string message1;
        private string message2;

        /// <summary>
        /// Message texts come from the shared template with the tutorial type and step numbers 1
        /// and 2. An IndexOutOfRangeException is logged and leaves them null.
        /// </summary>
        public QuestsTutorialHandler(GameObject[] highlightObjects, TutorialMain.PlayerTutorialEventType tutorialType, Camera cam, Action completeCallback, SendEventTutorialMessageDelegate showTutorialMessageDelegate)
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

            QuestsDialog dialog = DialogsController.CreateQuestsDialog();
            dialog.InitializeWithData(new QuestsDialogData());
            dialog.Show();

            // Yields each frame until the dialog is closed, so step two starts only after the
            // player leaves it.
            while (dialog.Visible) {
                yield return true;
            }

            NotifyTutorialStep(2);
            ShowMessage(message2, false, () => {
                nextStep = true;
            }, true, false);
            yield return WaitForStepComplete();

            CompleteTutorial();
            PlayerParams.QuestsTutorialAvailable = false;
        }

    }
}
