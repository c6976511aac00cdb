/*
 * Fills a unit description dialog from a DescriptionDialogData and clears it again.
 * InitializeWithData picks one of two layouts: the effects panel when the data has at least one
 * effect, otherwise the base panel. Both layouts show a localized upper-case name, a localized
 * description, a pooled icon and an optional attack badge. Reset hides both panels and every
 * effect window and destroys the pooled icons parented under the placeholders, so the dialog can
 * be filled again. The extended accept button closes the dialog as accepted, and hiding it may
 * advance the tutorial.
 */
using UnityEngine;
using UnityEngine.UI;

using Text = UnityEngine.UI.Text;

using Game.Base;
using Game.Base.Confgis;

using Game.Behaviour;

using SmartLocalization;

namespace Game.UI.Dialogs
{
    using Base;

    public class DescriptionDialog : DialogBase<DescriptionDialogData>
    {
        [SerializeField]
        private Transform effectsPanel; 
        [SerializeField]
        private Transform basePanel;

        [SerializeField]
        private Text unitNameTextBase;
        [SerializeField]
        private Text unitDescriptionTextBase;
        [SerializeField]
        private Transform iconPlaceholderBase;

        [SerializeField]
        private Text unitNameTextExtended;
        [SerializeField]
        private Text unitDescriptionTextExtended;
        [SerializeField]
        private Transform iconPlaceholderExtended;

        /// <summary>
        /// Effect slots are matched by index, so effectsDescriptions, effectsDescriptionsBig and
        /// effectsIconsPlaceholders must each hold at least as many entries as effectWindows,
        /// because the fill loop checks only the windows' length.
        /// </summary>
        [SerializeField] 
        private GameObject[] effectWindows;
        [SerializeField]
        private Text[] effectsDescriptions;

        [SerializeField]
        private Text[] effectsDescriptionsBig;

        [SerializeField]
        private Transform[] effectsIconsPlaceholders;

        [SerializeField] 
        private Button acceptButtonExtendedWindow;

        /// <summary>
        /// Shared badge that is reused across fills; once positioned it is moved out of the icon
        /// placeholder, so Reset's child destruction leaves it in place.
        /// </summary>
        [SerializeField] 
        private tk2dSprite healthIcon;

        [SerializeField] 
        private tk2dTextMesh healthText;

        public override void InitializeWithData(DescriptionDialogData dialogData)
        {
            base.InitializeWithData(dialogData);

            // A null or empty effects array falls back to the base window, while a single effect
            // already selects the extended layout.
            if (dialogData.effects != null && dialogData.effects.Length > 0)
            {
                // has effect window
                effectsPanel.gameObject.SetActive(true);

                unitNameTextExtended.text = LanguageManager.Instance.GetTextValue(
                    dialogData.descriptionParams.descriptionNameKey).ToUpper();
                unitDescriptionTextExtended.text = LanguageManager.Instance.GetTextValue(
                    dialogData.descriptionParams.descriptionKey);

                var desctiptionIcon = GameObjectsPool.GetDescriptionIcon(dialogData.descriptionParams);
                if (desctiptionIcon != null)
                {
                    // Zero local position and unit scale center the pooled icon in the placeholder
                    // at the placeholder's size, and giving it the dialog's layer makes it render
                    // with the rest of the dialog.
                    desctiptionIcon.transform.parent = iconPlaceholderExtended;
                    desctiptionIcon.transform.localPosition = Vector3.zero;
                    desctiptionIcon.transform.localScale = Vector3.one;

                    desctiptionIcon.SetLayer(gameObject.layer);

                    // An attack value of zero hides the badge; any other value, negative ones
                    // included, is shown as its number.
                    if (dialogData.descriptionParams.attackValue != 0)
                    {
                        healthIcon.gameObject.SetActive(true);

                        healthIcon.SetSprite(dialogData.descriptionParams.healthIconSpriteCollection,
                            dialogData.descriptionParams.attackImageSpriteId);

                        // Parenting to the placeholder first makes attackImagePosition a position
                        // in the placeholder's space. Moving the badge up to the placeholder's
                        // parent keeps that world position, because Unity's parent setter
                        // preserves it, and takes the badge out of the children that Reset
                        // destroys.
                        healthIcon.transform.parent = iconPlaceholderExtended.transform;
                        healthIcon.transform.localPosition = dialogData.descriptionParams.attackImagePosition;
                        healthIcon.transform.parent = iconPlaceholderExtended.transform.parent;

                        healthText.text = dialogData.descriptionParams.attackValue.ToString();
                    }
                    else
                    {
                        healthIcon.gameObject.SetActive(false);
                    }
                }

                // Effects beyond the available windows are logged and dropped: with three windows
                // and five effects, the first three are shown and the last two are ignored.
                for (int i = 0; i < dialogData.effects.Length; ++i)
                {
                    if (i >= effectWindows.Length)
                    {
                        Debug.LogError("too much effects");
                        break;
                    }

                    effectWindows[i].SetActive(true);

                    // An effect with an icon uses the small text next to its icon. An effect
                    // without one uses the big text and hides the small one.
                    if (dialogData.effects[i].HasIcon())
                    {
                        effectsDescriptions[i].gameObject.SetActive(true);
                        effectsDescriptionsBig[i].gameObject.SetActive(false);
                        var effectDescriptionIcon = GameObjectsPool.GetDescriptionIcon(dialogData.effects[i]);
                        if (effectDescriptionIcon != null)
                        {
                            effectDescriptionIcon.transform.parent = effectsIconsPlaceholders[i];
                            effectDescriptionIcon.transform.localPosition = Vector3.zero;
                            effectDescriptionIcon.transform.localScale = Vector3.one;

                            effectDescriptionIcon.SetLayer(gameObject.layer);

                            effectsDescriptions[i].text = LanguageManager.Instance.GetTextValue(dialogData.effects[i].descriptionKey);
                        }
                    }
                    else
                    {
                        effectsDescriptionsBig[i].gameObject.SetActive(true);
                        effectsDescriptionsBig[i].text = LanguageManager.Instance.GetTextValue(dialogData.effects[i].descriptionKey);
                        effectsDescriptions[i].gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                // base window
                basePanel.gameObject.SetActive(true);

                unitNameTextBase.text = LanguageManager.Instance.GetTextValue(
                    dialogData.descriptionParams.descriptionNameKey).ToUpper();
                unitDescriptionTextBase.text = LanguageManager.Instance.GetTextValue(
                    dialogData.descriptionParams.descriptionKey);

                // Sets up the icon and badge the same way as the extended branch, but anchored to
                // the base placeholder.
                var desctiptionIcon = GameObjectsPool.GetDescriptionIcon(dialogData.descriptionParams);
                if (desctiptionIcon != null)
                {
                    desctiptionIcon.transform.parent = iconPlaceholderBase;
                    desctiptionIcon.transform.localPosition = Vector3.zero;
                    desctiptionIcon.transform.localScale = Vector3.one;

                    desctiptionIcon.SetLayer(gameObject.layer);

                    if (dialogData.descriptionParams.attackValue != 0)
                    {
                        healthIcon.gameObject.SetActive(true);

                        healthIcon.SetSprite(dialogData.descriptionParams.healthIconSpriteCollection,
                            dialogData.descriptionParams.attackImageSpriteId);

                        healthIcon.transform.parent = iconPlaceholderBase.transform;
                        healthIcon.transform.localPosition = dialogData.descriptionParams.attackImagePosition;
                        healthIcon.transform.parent = iconPlaceholderBase.transform.parent;

                        healthText.text = dialogData.descriptionParams.attackValue.ToString();
                    }
                    else
                    {
                        healthIcon.gameObject.SetActive(false);
                    }
                }
            }
        }

        protected override void Reset()
        {
            base.Reset();

            // Both panels are hidden so that the next InitializeWithData shows only the one it
            // selects.
            effectsPanel.gameObject.SetActive(false);
            basePanel.gameObject.SetActive(false);

            for (int i = 0; i < effectWindows.Length; ++i)
                effectWindows[i].SetActive(false);

            // Destroy takes effect at the end of the frame, so the children stay in place and
            // walking up to childCount visits each one.
            for(int i = 0; i < iconPlaceholderBase.childCount; ++i)
                Destroy(iconPlaceholderBase.GetChild(i).gameObject);
            for(int i = 0; i < iconPlaceholderExtended.childCount; ++i)
                Destroy(iconPlaceholderExtended.GetChild(i).gameObject);

            for (int i = 0; i < effectsIconsPlaceholders.Length; ++i)
            {
                for (int j = 0; j < effectsIconsPlaceholders[i].childCount; ++j)
                {
                    Destroy(effectsIconsPlaceholders[i].GetChild(j).gameObject);
                }
            }
        }

        protected override void FirstInitialize()
        {
            base.FirstInitialize();
            // Clicking the extended window's button closes the dialog as accepted.
            acceptButtonExtendedWindow.onClick.AddListener(AcceptExtendedButtonClicked);
        }

        private void AcceptExtendedButtonClicked()
        { 
            Close(true);
        }

        protected override void OnDialogHidden(bool accepted)
        {
            base.OnDialogHidden(accepted);

            // Hiding this dialog completes the current tutorial step only when the tutorial is at
            // step number 9, whether or not the dialog was accepted.
            if (TutorialMain.Instance.TutorialNumber == 9)
            {
                TutorialMain.Instance.CompleteStep();
            }
        }
    }
}
