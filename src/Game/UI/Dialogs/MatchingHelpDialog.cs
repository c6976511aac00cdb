/*
 * Tutorial dialog for matching help: accepting it advances the tutorial to its next step.
 */
using Game.Base;

namespace Game.UI.Dialogs
{
    public class MatchingHelpDialog : DialogBase<MatchingHelpDialogData>
    {
        protected override void OnAccept()
        {
            base.OnAccept();
            TutorialMain.Instance.CompleteStep();
        }
    }

    public class MatchingHelpDialogData : IDialogData
    {
    }
}
