/*
 * Carries what the description dialog shows: the unit's description parameters and an optional
 * array of effect parameters.
 */
namespace Game.UI.Dialogs
{
    using Base.Confgis;

    public class DescriptionDialogData : IDialogData
    {
        public readonly DescriptionParams descriptionParams;
        /// <summary>
        /// Null unless passed in; null or empty selects the base window.
        /// </summary>
        public readonly DescriptionParams[] effects;

        public DescriptionDialogData(DescriptionParams description,
            DescriptionParams[] effects = null)
        {
            this.effects = effects;
            descriptionParams = description;
        }
    }
}
