/*
 * Empty data object; DailyRewardDialog reads its state from PlayerParams.
 */
namespace Game.UI.Dialogs
{
    public class DailyRewardDialogData : IDialogData
    {
        public DailyRewardDialogData(): base()
        {
            
        }
    }
}
