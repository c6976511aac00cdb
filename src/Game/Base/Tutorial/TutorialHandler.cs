/*
 * Dispatches tutorial progress along two chains of responsibility. Stage handlers are linked by
 * SetNextHandler and forward a call until one matches the stage number. The matching stage hands
 * the call to its own chain of step handlers, starting at firstStepHandler. A true result means
 * the stage finished.
 */
using UnityEngine;

namespace Game.Base.Tutorial {
    public abstract class TutorialHandler {
        protected TutorialHandler nextHandler;

        public void SetNextHandler(TutorialHandler handler) {
            nextHandler = handler;
        }

        public abstract bool HandleTutorial(int stageNum, int stepNum);
    }

    /// <summary>
    /// Handler of tutorial stages.
    /// </summary>
    public abstract class TutorialStageHandler : TutorialHandler {
        /// <summary>
        /// These counters are shared by all stage handlers: when a stage completes, the stage
        /// counter rises and the step resets to 1; otherwise the step advances.
        /// </summary>
        private static int currentTutorialStageNum;
        private static int currentTutorialStepNum;
        private protected TutorialStepHandler firstStepHandler;

        protected abstract int StageNum { get; }

        public override bool HandleTutorial(int stageNum, int stepNum) {
            bool success = false;

            if (StageNum == stageNum) {
                bool isTutorialStepComplete = firstStepHandler.HandleTutorial(stageNum, stepNum);
                if (isTutorialStepComplete) {
                    currentTutorialStageNum++;
                    currentTutorialStepNum = 1;
                    success = true;
                } else {
                    currentTutorialStepNum++;
                }
            } else {
                if (nextHandler != null) {
                    success = nextHandler.HandleTutorial(stageNum, stepNum);
                } else {
                    // No stage in the chain matched, and this is reported as done.
                    success = true;
                }
            }
            return success;
        }
    }

    internal abstract class TutorialStepHandler : TutorialHandler {

        protected abstract int StepNum { get; }

        public override bool HandleTutorial(int stageNum, int stepNum) {
            bool success = false;

            if (stepNum == StepNum) {
                ExecuteTutorial();
                // Only the last step in the chain ends the stage. With steps 1 and 2, a call for
                // step 1 runs it and returns false, and a call for step 2 runs it and returns
                // true.
                if (nextHandler == null) {
                    success = true;
                }
            } else {
                if (nextHandler != null) {
                    success = nextHandler.HandleTutorial(stageNum, stepNum);
                } else {
                    Debug.LogError("Next step " + stepNum + "unavailable");
                    success = true;
                }
            }

            return success;
        }

        protected abstract void ExecuteTutorial();
    }
}
