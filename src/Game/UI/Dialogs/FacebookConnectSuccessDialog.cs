/*
 * Shows the result of connecting to Facebook. If the player was not marked as connected,
 * initialization marks them connected, adds the configured coin reward and shows its amount, and
 * hiding the dialog invokes the caller's close callback.
 */
using Game.Base;
using Game.Base.Configs;
using SmartLocalization;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Dialogs
{
    public class FacebookConnectSuccessDialog : DialogBase<FacebookConnectSuccessDialogData>
    {
        [SerializeField]
        private Text rewardCountText;   

        private FacebookConnectSuccessDialogData dialogData;

        public override void InitializeWithData(FacebookConnectSuccessDialogData dialogData)
        {
            base.InitializeWithData(dialogData);

            // Setting the flag here makes the reward run once. It also makes DialogsController
            // pick the plain prefab next time.
            if (!PlayerParams.FacebookWasConnected)
            {
                PlayerParams.FacebookWasConnected = true;
                // The text field may be unassigned on a prefab variant, so it is written only when
                // it is present.
                if (rewardCountText != null)
                {
                    rewardCountText.text = ConfigLoader.GetGameSettingsConfig().facebookReward.ToString();
                }
                PlayerParams.AddCoins(ConfigLoader.GetGameSettingsConfig().facebookReward);
            }

            // OnDialogHidden reads this value, so InitializeWithData must run before the dialog is
            // hidden.
            this.dialogData = dialogData;
        }

        public override void Show()
        {
            base.Show();
        }

        protected override void OnDialogHidden(bool accepted)
        {
            base.OnDialogHidden(accepted);

            if (dialogData.closeCallback != null)
                dialogData.closeCallback();
        }
    }

    public class FacebookConnectSuccessDialogData : IDialogData
    {
        public readonly Action closeCallback;

        public FacebookConnectSuccessDialogData(Action closeCallback)
        {
            this.closeCallback = closeCallback;
        }
    }
}
