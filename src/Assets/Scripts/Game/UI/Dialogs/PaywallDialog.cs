/*
 * Shows the paywall with helper-friend avatars, a countdown to the paywall end and a coin unlock
 * button. FirstInitialize wires the buttons and captures the timer label's authored text as a
 * format template. It also subscribes to the active paywall's help event, so the avatars refresh
 * when help arrives; InitializeWithData refreshes them again on each open. Asking friends goes
 * straight to the friend picker when Facebook is logged in, and otherwise goes through the
 * no-connection dialog, which gets the picker as its login-success callback. Update rewrites the
 * countdown every frame.
 */
using Game.Base;
using Game.Base.Configs;
using Game.UI.Dialogs;
using Game.UI.Menu;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Dialogs
{
    public class PaywallDialog : DialogBase<PaywallDialogData>
    {
        [SerializeField]
        private Button askFriendsButton;

        [SerializeField]
        private FacebookUserIcon[] friendsIcons;

        [SerializeField]
        private Text timerText;

        [SerializeField]
        private Button buyUnlockButton;

        [SerializeField]
        private Text unlockPriceText;

        [SerializeField]
        private Sprite defaultPicture;

        string timerString;


        public override void InitializeWithData(PaywallDialogData dialogData)
        {
            base.InitializeWithData(dialogData);
            LoadIcons();
        }

        /// <summary>
        /// Fills avatar slots in order from the paywall's HelpFriends list. Slots that already
        /// loaded an icon are skipped, and the loop stops at the first remaining slot with no
        /// matching friend, so with 5 empty slots and 2 friends only slots 0 and 1 are set.
        /// </summary>
        void LoadIcons()
        {
            for (int i = 0; i < friendsIcons.Length; i++)
            {
                if (friendsIcons[i].IconLoaded)
                {
                    continue;
                }
                if (i >= global::Game.Base.Paywall.ActivePaywal.HelpFriends.Length)
                {
                    break;
                }

                // The default picture is applied first, so the slot has a picture before the user
                // ID is set.
                friendsIcons[i].SetDefaultPicture();

                var userID = global::Game.Base.Paywall.ActivePaywal.HelpFriends[i];
                friendsIcons[i].SetUserID(userID);
            }
        }
        protected override void FirstInitialize()
        {
            base.FirstInitialize();
            askFriendsButton.onClick.AddListener(AskFriendsButtonClicked);
            // The label's design-time text is the format template used by Update, so it has to be
            // read before Update overwrites the label.
            timerString = timerText.text;
            global::Game.Base.Paywall.ActivePaywal.HelpFromFriendReceived += LoadIcons;

            // The paywall is completed and the dialog closed only when the coin purchase reports
            // success.
            buyUnlockButton.onClick.AddListener(() => {
                if(ShopManager.Instance.BuyPaywallUnlock()) {
                    global::Game.Base.Paywall.ActivePaywal.CompleteByCoins();
                    Close(true);
                }
            });

            unlockPriceText.text = ShopManager.Instance.PaywallUnlockPrice.ToString();
        }

        protected override void OnAccept() {
            base.OnAccept();
            if (global::Game.Base.Paywall.ActivePaywal != null) {
                global::Game.Base.Paywall.ActivePaywal.CompleteByCoins();
            }
        }

        private void AskFriendsButtonClicked()
        {
            if (Facebook.Unity.FB.IsLoggedIn)
            {
                ShowFriendsSelectDialog();
            }
            else {
                var noConnectionToFBDialog = DialogsController.CreateNoConnectionToFBDialog();
                var noConnectionToFBDialogData = new NoConnectionToFBDialogData(ShowFriendsSelectDialog);
                noConnectionToFBDialog.InitializeWithData(noConnectionToFBDialogData);
                noConnectionToFBDialog.Show();
            }
        }

        private void ShowFriendsSelectDialog()
        {
            var friendsSelectDialog = DialogsController.CreatePaywallHelpDialog();
            friendsSelectDialog.InitializeWithData(new PaywallHelpListDialogData(true, global::Game.Base.Paywall.ActivePaywal.HelpFriends));
            friendsSelectDialog.Show();
        }

        void Update()
        {
            if (PlayerParams.PaywallEndTime > DateTime.Now)
            {
                var timeSpan = PlayerParams.PaywallEndTime - DateTime.Now;
                // Hours are taken from TotalHours so long waits do not wrap at 24: with 26 h 5 min
                // left, {0} is 26 and {1} is 5.
                timerText.text = string.Format(timerString, ((int)timeSpan.TotalHours).ToString(), timeSpan.Minutes);
            }
        }
    }

    public class PaywallDialogData : IDialogData
    {
    }
}
