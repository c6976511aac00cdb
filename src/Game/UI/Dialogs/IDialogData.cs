namespace Game.UI.Dialogs
{
    /// <summary>
    /// Marks the data a dialog is initialized with; DialogBase<T> takes only such types.
    /// </summary>
    public interface IDialogData
    {
    }
}
