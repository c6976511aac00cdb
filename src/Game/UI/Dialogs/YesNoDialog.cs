/*
 * Implements a configurable confirmation dialog. InitializeWithData applies a YesNoDialogData to
 * the dialog: text, an optional cancel button, button labels and sprites, and which button comes
 * first. It keeps the data in a field so that OnDialogHidden can run the apply callback when the
 * dialog was accepted, or the cancel callback otherwise. InitializeWithData therefore has to run
 * before the dialog is hidden.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

namespace Game.UI.Dialogs
{
	public class YesNoDialog : DialogBase<YesNoDialogData>
	{
		[SerializeField]
		private Text dialogText;
		[SerializeField]
		private Text yesButtonText;
		[SerializeField]
		private Button cancelButton;
		[SerializeField]
		private Sprite yesButtonSpriteNormal;
		[SerializeField]
		private Image yesButtonImage;
		[SerializeField]
		private string yesButtonTextKey;

		[SerializeField]
		private Sprite buttonAlternateSprite;

		private YesNoDialogData dialogData;

		public override void InitializeWithData(YesNoDialogData dialogData)
		{
			base.InitializeWithData(dialogData);
			dialogText.text = dialogData.dialogText;
			this.dialogData = dialogData;
			if(! dialogData.showCancelButton)
				cancelButton.gameObject.SetActive(false);
			else
			{
				cancelButton.gameObject.SetActive(true);
				// A null override keeps the label the cancel button already has.
				if(dialogData.noButtonText != null)
					cancelButton.GetComponentInChildren<Text>(true).text = dialogData.noButtonText;
			}

			// An explicit label wins; otherwise the localized text for the serialized key is used.
			if(dialogData.yesButtonText != null)
				yesButtonText.text = dialogData.yesButtonText;
			else
				yesButtonText.text = LanguageManager.Instance.GetTextValue(yesButtonTextKey);

			// As last sibling the dialog is drawn above the other children of the same parent.
			transform.SetSiblingIndex(transform.parent.childCount - 1); // fix bug on back button pressed

			if(dialogData.overrideYesButtonSprite != null)
				yesButtonImage.sprite = dialogData.overrideYesButtonSprite;
			else
				yesButtonImage.sprite = yesButtonSpriteNormal;

			// The cancel button reuses the normal yes sprite unless noButtonRedColor selects the
			// alternate sprite; the cast expects the target graphic to be an Image.
			if(dialogData.noButtonRedColor)
				((Image)cancelButton.targetGraphic).sprite = buttonAlternateSprite;
			else
				((Image)cancelButton.targetGraphic).sprite = yesButtonSpriteNormal;

			// Whichever button is moved to first sibling comes before the other among the shared
			// parent's children.
			if(dialogData.changeButtonsOrder)
				cancelButton.transform.SetAsFirstSibling();
			else
				acceptButton.transform.SetAsFirstSibling();
		}

		protected override void OnDialogHidden(bool accepted)
		{
			base.OnDialogHidden(accepted);
			if(accepted)
			{
				// Null callbacks are skipped, so either outcome may have no action.
				if(dialogData.OnApplyCallback != null)
					dialogData.OnApplyCallback();
			}
			else
			{
				if(dialogData.OnCancelCallback != null)
					dialogData.OnCancelCallback();
			}
		}
	}

	public class YesNoDialogData : IDialogData
	{
		public readonly string dialogText;
		public readonly Action OnApplyCallback;
		public readonly Action OnCancelCallback;
		public readonly bool showCancelButton;
		public readonly string yesButtonText;
		public readonly string noButtonText;
		public readonly Sprite overrideYesButtonSprite;
		public readonly bool noButtonRedColor;
		public readonly bool changeButtonsOrder;
		
		/// <summary>
		/// Only the text and apply callback are required; the label override parameters are stored
		/// in yesButtonText and noButtonText.
		/// </summary>
		public YesNoDialogData(string dialogText, Action OnApplyCallback, Action OnCancelCallback = null, 
		                       bool showCancelButton = true, string yesButtonTextOverride = null, string noButtonTextOverride = null, 
		                       Sprite overrideYesButtonSprite = null, bool noButtonRedColor = false, bool changeButtonsOrder = false)
		{
			this.OnCancelCallback = OnCancelCallback;
			this.dialogText = dialogText;
			this.OnApplyCallback = OnApplyCallback;
			this.showCancelButton = showCancelButton;
			this.yesButtonText = yesButtonTextOverride;
			this.noButtonText = noButtonTextOverride;
			this.overrideYesButtonSprite = overrideYesButtonSprite;
			this.noButtonRedColor = noButtonRedColor;
			this.changeButtonsOrder = changeButtonsOrder;
		}
	}
}
