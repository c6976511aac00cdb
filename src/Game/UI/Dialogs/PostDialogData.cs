/*
 * Carries no data; PostDialog builds its content from FacebookManager's request lists.
 */
namespace Game.UI.Dialogs
{
	public class PostDialogData: IDialogData
	{
		public PostDialogData()
		{
		}
	}
}
