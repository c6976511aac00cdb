/*
 * Empty data type that lets QuestsDialog use the generic dialog base.
 */
namespace Game.UI.Dialogs
{
    public class QuestsDialogData : IDialogData
    {
    }
}
