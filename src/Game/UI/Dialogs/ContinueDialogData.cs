/*
 * Empty data object; ContinueDialog needs no input.
 */
namespace Game.UI.Dialogs
{
    public class ContinueDialogData : IDialogData
    {
        public ContinueDialogData()
            : base()
        {

        }
    }
}
