/*
 * Runs a two-step move blocker tutorial as a coroutine. Each step reports its number and shows a
 * highlighted message whose callback sets nextStep, then waits on WaitForStepComplete before going
 * on. CompleteTutorial is called after the second step.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Game.Base.Tutorial {
    public class MoveBlockerTutorialHandler : GameplayElementTutorialHandler {

        private string message1;
        private string message2;

        /// <summary>
        /// Both messages are built from the shared template with the tutorial type and step numbers
        /// 1 and 2. If formatting throws IndexOutOfRangeException, it is logged and the messages
        /// not yet set stay null.
        /// </summary>
        public MoveBlockerTutorialHandler(GameObject[] highlightObjects, TutorialMain.PlayerTutorialEventType tutorialType, Camera cam, Action completeCallback, SendEventTutorialMessageDelegate showTutorialMessageDelegate)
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
            ShowMessageWithHiglight(message1, false, () => {
                nextStep = true;
            }, false, true, true);
            yield return WaitForStepComplete();

            NotifyTutorialStep(2);
            ShowMessageWithHiglight(message2, false, () => {
                nextStep = true;
            }, false, false, true);
            yield return WaitForStepComplete();
            CompleteTutorial();
        }

    }
}
