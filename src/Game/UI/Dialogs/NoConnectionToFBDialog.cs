/*
 * Prompts the player to log in to Facebook, keeping the close buttons disabled while the login
 * prompt is pending. On success it sends analytics events for the connection and the coin reward,
 * then closes as accepted, which opens the success dialog carrying the caller's LoginSuccessfull
 * callback. A login error opens the generic no-connection dialog with Login as the retry, while
 * other failed results leave this dialog open. It acts as its own analytics sender, registering
 * observers when first initialized.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Game.ExternalServices.Facebook;
using Game.Analytics;
using PM.Utils;

namespace Game.UI.Dialogs
{
    public class NoConnectionToFBDialog : DialogBase<NoConnectionToFBDialogData>, IAnalyticsEventSender
    {

        [SerializeField]
        private Button loginButton;

        NoConnectionToFBDialogData dialogData;

        List<IAnalyticsObserver> analyticsObservers = new List<IAnalyticsObserver>();

        public override void InitializeWithData(NoConnectionToFBDialogData dialogData) {
            base.InitializeWithData(dialogData);
            this.dialogData = dialogData;
        }

        protected override void FirstInitialize()
        {
            base.FirstInitialize();
            loginButton.onClick.AddListener(Login);
            ObserversRegisterer.RegisterAnalyticsEventSenders(this);
        }

        private void Login()
        {
            // The close buttons stay disabled until LoginComplete re-enables them, so the dialog
            // cannot be dismissed mid-prompt.
            SetCloseButtonsEnabled(false);
            FacebookManager.PromptForLogin(LoginComplete);
        }

        private void LoginComplete(FacebookManager.SEND_REQUEST_RESULT loginResult)
        {
            SetCloseButtonsEnabled(true);
            // Success is judged by the SDK's login state rather than by the result code.
            if (Facebook.Unity.FB.IsLoggedIn)
            {
                var ev1 = AnalyticsEvent.FACEBOOK_CONNECTED;
                var param1 = new Dictionary<AnalyticsEventParam, object>();
                param1.Add(AnalyticsEventParam.FB_ID, FacebookManager.UserID);
                // IDFA is sent empty, and the advertising id goes under the device id key.
                param1.Add(AnalyticsEventParam.IDFA, string.Empty);
                param1.Add(AnalyticsEventParam.FB_DEVICE_ID, PMNativeUtils.GetAdvertisingId());
                NotifyObservers(ev1, param1);

                var ev2 = AnalyticsEvent.REWARD_RECEIVED;
                var param2 = new Dictionary<AnalyticsEventParam, object>();
                param2.Add(AnalyticsEventParam.REWARD_TYPE, "coins");
                // Both reward source fields use the same fixed identifier; the amount is read from
                // the game settings config.
                param2.Add(AnalyticsEventParam.REWARD_AMOUNT, ConfigLoader.GetGameSettingsConfig().facebookReward);
                param2.Add(AnalyticsEventParam.REWARD_SOURCE, "coins_for_facebook_connect");
                param2.Add(AnalyticsEventParam.REWARD_SOURCE_ID, "coins_for_facebook_connect");
                param2.Add(AnalyticsEventParam.REWARD_NAME, "coins");
                NotifyObservers(ev2, param2);

                Close(true);
            }
            else if (loginResult == FacebookManager.SEND_REQUEST_RESULT.ERROR) {
                DialogsController.ShowNoConnectionDialog(Login);
            }
        }

        protected override void OnDialogHidden(bool accepted)
        {
            base.OnDialogHidden(accepted);

            // Only an accepted close, which LoginComplete makes after a successful login, chains
            // into the success dialog.
            if (accepted)
            {
                var facebookConnectionSuccessDialog = DialogsController.CreateFacebookConnectSuccessDialog();
                var facebookConnectSuccessDialogData = new FacebookConnectSuccessDialogData(dialogData.LoginSuccessfull);
                facebookConnectionSuccessDialog.InitializeWithData(facebookConnectSuccessDialogData);
                facebookConnectionSuccessDialog.Show();
            }
        }

        public void RegisterEventsObserver(IAnalyticsObserver observer)
        {
            analyticsObservers.Add(observer);     
        }

        /// <summary>
        /// Clears every observer at once; there is no way to remove a single one.
        /// </summary>
        public void RemoveEventsObserver()
        {
            analyticsObservers.Clear();
        }

        /// <summary>
        /// Observers are notified in registration order with the same parameter dictionary, which
        /// may be null.
        /// </summary>
        public void NotifyObservers(AnalyticsEvent eventType, Dictionary<AnalyticsEventParam, object> eventParams = null)
        {
            for (int i = 0; i < analyticsObservers.Count; i++)
            {
                analyticsObservers[i].OnNotify(eventType, eventParams);
            }
        }
    }

    public class NoConnectionToFBDialogData : IDialogData
    {
        public readonly Action LoginSuccessfull;

        public NoConnectionToFBDialogData(Action LoginSuccessfull)
        {
            this.LoginSuccessfull = LoginSuccessfull;
        }
    }
}
