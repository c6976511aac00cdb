/*
 * Holds the request kind and the friend IDs that the friend-list dialog leaves out.
 */
namespace Game.UI.Dialogs
{
	public class PaywallHelpListDialogData: IDialogData
	{
		public readonly bool askForPaywallHelp;

		/// <summary>
		/// Must not be null, since Array.Exists throws on a null array.
		/// </summary>
		public readonly string[] excludeIDs;

		public PaywallHelpListDialogData(bool askForPaywallHelp, string[] excludeIDs)
		{
			this.askForPaywallHelp = askForPaywallHelp;
			this.excludeIDs = excludeIDs;
		}
	}
}
