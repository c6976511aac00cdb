/*
 * Declares a dialog and its empty data type; all behaviour comes from DialogBase.
 */
using Game.Base.Configs;
using UnityEngine.UI;

namespace Game.UI.Dialogs
{
    public class AllLevelsCompleteDialog : DialogBase<AllLevelsCompleteDialogDialogData>
    {
    }

    public class AllLevelsCompleteDialogDialogData : IDialogData
    {
    }
}
