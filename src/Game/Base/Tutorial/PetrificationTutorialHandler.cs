/*
 * Runs a three-step petrification tutorial as a coroutine: the first step uses the evil character
 * message with the FUN emotion, and the next two use plain highlighted messages. Each callback
 * sets nextStep, and the coroutine waits on WaitForStepComplete between steps before calling
 * CompleteTutorial.
 */
using System;
using System.Collections;
using Game.Base.TutorialComponents;
using UnityEngine;

namespace Game.Base.Tutorial {
    public class PetrificationTutorialHandler : GameplayElementTutorialHandler {

        private string message1;
        private string message2;
        private string message3;

        /// <summary>
        /// Formats three messages from the shared template with step numbers 1 to 3. An
        /// IndexOutOfRangeException is only logged, so any message not yet formatted stays null.
        /// </summary>
        public PetrificationTutorialHandler(GameObject[] highlightObjects, TutorialMain.PlayerTutorialEventType tutorialType, Camera cam, Action completeCallback, SendEventTutorialMessageDelegate showTutorialMessageDelegate)
                        : base(highlightObjects, tutorialType, cam, completeCallback, showTutorialMessageDelegate) {
            try {
                message1 = string.Format(CUSTOM_TUTORIAL_MESSAGE_TEMPLATE,
                    tutorialType, 1);
                message2 = string.Format(CUSTOM_TUTORIAL_MESSAGE_TEMPLATE,
                    tutorialType, 2);
                message3 = string.Format(CUSTOM_TUTORIAL_MESSAGE_TEMPLATE,
                    tutorialType, 3);
            } catch (IndexOutOfRangeException e) {
                Debug.LogError(e);
            }
        }

        public override IEnumerator RunTutorial() {
            NotifyTutorialStep(1);
            ShowEvilCharMessageWithHiglight(message1, false, TutorialMessageComponent.EvilCharEmotion.FUN, () => {
                nextStep = true;
            }, false, 0f);
            yield return WaitForStepComplete();

            NotifyTutorialStep(2);
            ShowMessageWithHiglight(message2, false, () => {
                nextStep = true;
            }, false, false, false);
            yield return WaitForStepComplete();

            // Steps two and three use the same call shape and differ only in their text.
            NotifyTutorialStep(3);
            ShowMessageWithHiglight(message3, false, () => {
                nextStep = true;
            }, false, false, false);
            yield return WaitForStepComplete();

            CompleteTutorial();
        }

    }
}
