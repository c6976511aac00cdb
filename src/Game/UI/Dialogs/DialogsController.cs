/*
 * Creates dialogs from prefabs loaded through Resources, parents them under one of two shared
 * canvases that are themselves instantiated on first need, and returns each one moved to the last
 * sibling slot so that the most recently requested dialog draws above the rest. Most dialog kinds
 * are cached in static fields and reused on later calls, while the chest reward and matching help
 * dialogs are instantiated fresh on each call. The preload methods build the map or level dialogs
 * once, lower the dialog camera's depth, and restore it at the end of the frame through a
 * coroutine. HideOtherDialogs walks both canvases and hides every active dialog except the one it
 * is given.
 */
using Game.ExternalServices.Facebook;
using PM;
using SmartLocalization;
using System;
using System.Collections;
using DG.Tweening;
using Game.Base;
using Game.Base.Configs;
using System.Collections.Generic;
using Assets.Scripts.Game.UI.Dialogs;
using UnityEngine;

namespace Game.UI.Dialogs
{
    public static class DialogsController
    {
        /// <summary>
        /// The two shared canvases are created by SetToCanvas the first time they are needed. The
        /// first holds most dialogs, and the second holds the shop, the quests dialog and, on
        /// request, the yes/no dialog.
        /// </summary>
        private static Canvas dialogsCanvas;
        private static Canvas dialogsCanvasForWideDialogs;
        /// <summary>
        /// Each dialog kind has one cached instance that is reused across calls. Unity's == null is
        /// also true for a destroyed object, so a dialog that has been destroyed is rebuilt on the
        /// next request.
        /// </summary>
        private static LooseDialog looseDialog;
        private static OpenLevelDialog openLevelDialog;
        private static WinDialog winDialog;
        private static ContinueDialog continueDialog;
        private static AskLivesDialog askLivesDialog;
        private static PostDialog postDialog;
        private static PaywallDialog paywallDialog;
        private static PaywallHelpListDialog paywallHelpDialog;
        private static DescriptionDialog descriptionDialog;
        private static ShopDialog shopDialog;
        private static BoosterShopDialog boosterShopDialog;
        private static NavigationDialog navigationDialog;
        private static DailyRewardDialog dailyRewardsDialog;
        private static SettingsDialog settingsLevelDialog;
        private static SettingsDialog settingsMapDialog;
        private static YesNoDialog yesNoDialog;
        private static NoConnectionToFBDialog noFbDialog;
        private static FacebookConnectSuccessDialog facebookConnectSuccessDialog;
        private static AllLevelsCompleteDialog allLevelsCompleteDialog;
        private static YesNoDialog confirmExitDialog;
        private static QuestsDialog questsDialog;

        /// <summary>
        /// These are the Resources paths of the two canvas prefabs. SetToCanvas takes the first
        /// Canvas found under each prefab's root, and the preload code finds a Camera under the
        /// default canvas's parent.
        /// </summary>
        private const string CANVAS_PREFAB = "Prefabs/UI/Dialogs/DialogsCanvas";
        private const string MATCH_WIDTH_CANVAS_PREFAB = "Prefabs/UI/Dialogs/DialogsCanvasWide";

        /// <summary>
        /// These are the Resources.Load paths of the dialog prefabs. The chest reward and matching
        /// help prefabs are loaded and instantiated on every call because their dialogs are not
        /// cached.
        /// </summary>
        private const string OPEN_LEVEL_DIALOG_PATH = "Prefabs/UI/Dialogs/OpenLevelDialog";
        private const string LOSE_LEVEL_DIALOG_PATH = "Prefabs/UI/Dialogs/LoseDialog";
        private const string WIN_DIALOG_PATH = "Prefabs/UI/Dialogs/WinDialog";
        private const string CONTINUE_DIALOG_PATH = "Prefabs/UI/Dialogs/ContinueDialog";
        private const string DESCRIPTION_DIALOG_PATH = "Prefabs/UI/Dialogs/DescriptionDialog";
        private const string ASK_LIFES_DIALOG_PATH = "Prefabs/UI/Dialogs/AskLivesDialog";
        private const string POST_DIALOG_PATH = "Prefabs/UI/Dialogs/PostDialog";
        private const string PAYWALL_DIALOG_PATH = "Prefabs/UI/Dialogs/BlockHelpDialog";
        private const string PAYWALL_HELP_DIALOG_PATH = "Prefabs/UI/Dialogs/PaywallHelpListDialog";
        private const string SHOP_DIALOG_PATH = "Prefabs/UI/Dialogs/ShopDialog";
        private const string BOOSTER_SHOP_DIALOG_PATH = "Prefabs/UI/Dialogs/BoosterShopDialog";
        private const string NAVIGATION_DIALOG_PATH = "Prefabs/UI/Dialogs/NavigationDialog";
        private const string DAILY_REWARD_DIALOG_PATH = "Prefabs/UI/Dialogs/DailyRewardDialog";
        private const string CHEST_REWARD_DIALOG_PATH = "Prefabs/UI/Dialogs/ChestRewardDialog";
        private const string SETTINGS_MAP_DIALOG_PATH = "Prefabs/UI/Dialogs/SettingsDialogMap";
        private const string SETTINGS_LEVEL_DIALOG_PATH = "Prefabs/UI/Dialogs/SettingsDialogLevel";
        private const string YES_NO_DIALOG_PATH = "Prefabs/UI/Dialogs/YesNoDialog";
        private const string NO_FB_DIALOG_PATH = "Prefabs/UI/Dialogs/NoConnectionToFBDialog";
        private const string FACEBOOK_CONNECT_SUCCESS_DIALOG_PATH = "Prefabs/UI/Dialogs/FacebookConnectSuccessDialog";
        private const string FACEBOOK_CONNECT_SUCCESS_WITH_REWARD_DIALOG_PATH = "Prefabs/UI/Dialogs/FacebookConnectSuccessWithRewardDialog";
        private const string ALL_COMPLETE_DIALOG_PATH = "Prefabs/UI/Dialogs/AllLevelsCompleteDialog";
        private const string EXIT_LEVEL_CONFIRMATION_DIALOG_PATH = "Prefabs/UI/Dialogs/ConfirmExitDialog";
        private const string MATCHING_HELP_DIALOG_PATH = "Prefabs/UI/Dialogs/MatchingHelpDialog";
        private const string QUESTS_DIALOG_PATH = "Prefabs/UI/Dialogs/QuestsDialog";

        /// <summary>
        /// These localization keys supply the message and the two button labels for
        /// ShowNoConnectionDialog.
        /// </summary>
        private const string NO_CONNECTION_TO_FB_TEXT_KEY = "no_connection_to_fb_text";
        private const string NO_CONNECTION_TO_FB_RETRY_TEXT_KEY = "yes_no_dialog_retry";
        private const string NO_CONNECTION_TO_FB_CANCEL_TEXT_KEY = "yes_no_dialog_cancel";

        /// <summary>
        /// These flags make each preload method run its body only once while these statics live.
        /// The last flag records that the reward variant of the Facebook connect dialog has been
        /// created.
        /// </summary>
        private static bool mapPreloaded;
        private static bool levelPreloaded;
        private static bool facebookRewardDialogWasShown;

        public static void PreloadMapDialogs()
        {
            if (!mapPreloaded)
            {
                // The dialog is created before the camera lookup because creating it also builds
                // the default canvas, and the lookup reaches the camera through that canvas.
                openLevelDialog = CreateOpenLevelDialog();
                var m_camera = dialogsCanvas.transform.parent.GetComponentInChildren<Camera>();
                // A camera with lower depth renders before cameras with higher depth, so the
                // dialog camera draws beneath them for the preload frame. EnableCamera sets the
                // depth back to 1 at the end of the frame.
                m_camera.depth = -10;
                openLevelDialog.Preload();
                mapPreloaded = true;
                Helpers.StartCoroutine(EnableCamera());
            }
        }

        public static void PreloadLevelDialogs()
        {
            if (!levelPreloaded)
            {
                // As in PreloadMapDialogs, this first Create call must come before the camera
                // lookup, because it is what creates the default canvas.
                CreateLooseLevelDialog().Preload();
                var m_camera = dialogsCanvas.transform.parent.GetComponentInChildren<Camera>();
                m_camera.depth = -10;
                CreateWinDialog().Preload();
                levelPreloaded = true;
                Helpers.StartCoroutine(EnableCamera());
            }
        }

        public static LooseDialog CreateLooseLevelDialog()
        {
            // When a cached dialog exists, this step is skipped and the dialog is only moved to
            // the top below.
            if (looseDialog == null)
            {
                looseDialog = UnityEngine.Object.Instantiate(Resources.Load<LooseDialog>(LOSE_LEVEL_DIALOG_PATH));
                SetToCanvas(looseDialog.transform);
            }

            // Moving the dialog to the last child makes it draw above its siblings; with 4
            // children the index becomes 3. The canvas is never null here, because SetToCanvas
            // created it whenever this dialog was instantiated.
            looseDialog.transform.SetSiblingIndex(dialogsCanvas.transform.childCount - 1);

            return looseDialog;
        }

        public static OpenLevelDialog CreateOpenLevelDialog()
        {
            if (openLevelDialog == null)
            {
                openLevelDialog = UnityEngine.Object.Instantiate(Resources.Load<OpenLevelDialog>(OPEN_LEVEL_DIALOG_PATH));
                SetToCanvas(openLevelDialog.transform);
            }

            openLevelDialog.transform.SetSiblingIndex(dialogsCanvas.transform.childCount - 1);

            return openLevelDialog;
        }

        public static WinDialog CreateWinDialog()
        {
            if (winDialog == null)
            {
                winDialog = UnityEngine.Object.Instantiate(Resources.Load<WinDialog>(WIN_DIALOG_PATH));
                SetToCanvas(winDialog.transform);
            }

            winDialog.transform.SetSiblingIndex(dialogsCanvas.transform.childCount - 1);

            return winDialog;
        }

        public static ContinueDialog CreateContinueDialog()
        {
            if (continueDialog == null)
            {
                continueDialog = UnityEngine.Object.Instantiate(Resources.Load<ContinueDialog>(CONTINUE_DIALOG_PATH));
                SetToCanvas(continueDialog.transform);
            }

            continueDialog.transform.SetSiblingIndex(dialogsCanvas.transform.childCount - 1);

            return continueDialog;
        }

        public static DescriptionDialog CreateDescriptionDialog()
        {
            if (descriptionDialog == null)
            {
                descriptionDialog = UnityEngine.Object.Instantiate(Resources.Load<DescriptionDialog>(DESCRIPTION_DIALOG_PATH));
                SetToCanvas(descriptionDialog.transform);
            }

            descriptionDialog.transform.SetSiblingIndex(dialogsCanvas.transform.childCount - 1);

            return descriptionDialog;
        }

        public static AskLivesDialog CreateAskLivesDialog()
        {
            if (askLivesDialog == null)
            {
                askLivesDialog = UnityEngine.Object.Instantiate(Resources.Load<AskLivesDialog>(ASK_LIFES_DIALOG_PATH));
                SetToCanvas(askLivesDialog.transform);
            }

            askLivesDialog.transform.SetSiblingIndex(dialogsCanvas.transform.childCount - 1);

            return askLivesDialog;
        }

        public static PostDialog CreatePostDialog()
        {
            if (postDialog == null)
            {
                postDialog = UnityEngine.Object.Instantiate(Resources.Load<PostDialog>(POST_DIALOG_PATH));
                SetToCanvas(postDialog.transform);
            }

            postDialog.transform.SetSiblingIndex(dialogsCanvas.transform.childCount - 1);

            return postDialog;
        }

        public static PaywallDialog CreatePaywallDialog() {
			if (paywallDialog == null) {
				paywallDialog = UnityEngine.Object.Instantiate (Resources.Load<PaywallDialog> (PAYWALL_DIALOG_PATH));
				SetToCanvas (paywallDialog.transform);
			}

			paywallDialog.transform.SetSiblingIndex (dialogsCanvas.transform.childCount - 1);

			return paywallDialog;
		}

        public static PaywallHelpListDialog CreatePaywallHelpDialog()
        {
            if (paywallHelpDialog == null)
            {
                paywallHelpDialog = UnityEngine.Object.Instantiate(Resources.Load<PaywallHelpListDialog>(PAYWALL_HELP_DIALOG_PATH));
                SetToCanvas(paywallHelpDialog.transform);
            }

            paywallHelpDialog.transform.SetSiblingIndex(dialogsCanvas.transform.childCount - 1);

            return paywallHelpDialog;
        }

        public static ShopDialog CreateShopDialog()
        {
            if (shopDialog == null)
            {
                shopDialog = UnityEngine.Object.Instantiate(Resources.Load<ShopDialog>(SHOP_DIALOG_PATH));
                // The shop goes on the wide canvas, so the index for its top slot must come from
                // that canvas's child count, not the default one.
                SetToCanvas(shopDialog.transform, true);
            }

            shopDialog.transform.SetSiblingIndex(dialogsCanvasForWideDialogs.transform.childCount - 1);

            return shopDialog;
        }

        public static BoosterShopDialog CreateBoosterShopDialog()
        {
            if (boosterShopDialog == null)
            {
                boosterShopDialog = UnityEngine.Object.Instantiate(Resources.Load<BoosterShopDialog>(BOOSTER_SHOP_DIALOG_PATH));
                SetToCanvas(boosterShopDialog.transform);
            }

            boosterShopDialog.transform.SetSiblingIndex(dialogsCanvas.transform.childCount - 1);

            return boosterShopDialog;
        }

        public static NavigationDialog CreateNavigationDialog()
        {
            if (navigationDialog == null)
            {
                navigationDialog = UnityEngine.Object.Instantiate(Resources.Load<NavigationDialog>(NAVIGATION_DIALOG_PATH));
                SetToCanvas(navigationDialog.transform);
            }

            navigationDialog.transform.SetSiblingIndex(dialogsCanvas.transform.childCount - 1);

            return navigationDialog;
        }

        public static DailyRewardDialog CreateDailyRewardDialog()
        {
            if (dailyRewardsDialog == null)
            {
                dailyRewardsDialog = UnityEngine.Object.Instantiate(Resources.Load<DailyRewardDialog>(DAILY_REWARD_DIALOG_PATH));
                SetToCanvas(dailyRewardsDialog.transform);
            }

            // A reused daily reward dialog keeps its current sibling position. Only on creation
            // does SetToCanvas place it last.
            return dailyRewardsDialog;
        }

        public static ChestRewardDialog CreateChestRewardDialog()
        {
            // This dialog is not cached, so each call instantiates, parents and returns a new
            // dialog, and earlier ones stay on the canvas unless something else removes them.
            var dialog = UnityEngine.Object.Instantiate(Resources.Load<ChestRewardDialog>(CHEST_REWARD_DIALOG_PATH));
            SetToCanvas(dialog.transform);

            return dialog;
        }

        public static MatchingHelpDialog CreateMatchingHelpDialog()
        {
            // As with the chest reward dialog, every call creates a separate new instance.
            var dialog = UnityEngine.Object.Instantiate(Resources.Load<MatchingHelpDialog>(MATCHING_HELP_DIALOG_PATH));
            SetToCanvas(dialog.transform);

            return dialog;
        }

        /// <summary>
        /// The map and level settings dialogs share the SettingsDialog type but come from different
        /// prefabs and have separate cached instances.
        /// </summary>
        public static SettingsDialog CreateSettingsMapDialog()
        {
            if (settingsMapDialog == null)
            {
                settingsMapDialog = UnityEngine.Object.Instantiate(Resources.Load<SettingsDialog>(SETTINGS_MAP_DIALOG_PATH));
                SetToCanvas(settingsMapDialog.transform);
            }

            settingsMapDialog.transform.SetSiblingIndex(dialogsCanvas.transform.childCount - 1);

            return settingsMapDialog;
        }

        public static SettingsDialog CreateSettingsLevelDialog()
        {
            if (settingsLevelDialog == null)
            {
                settingsLevelDialog = UnityEngine.Object.Instantiate(Resources.Load<SettingsDialog>(SETTINGS_LEVEL_DIALOG_PATH));
                SetToCanvas(settingsLevelDialog.transform);
            }

            settingsLevelDialog.transform.SetSiblingIndex(dialogsCanvas.transform.childCount - 1);

            return settingsLevelDialog;
        }

        /// <summary>
        /// The canvas flag picks the canvas the dialog is parented to. A later call with a
        /// different flag moves the existing dialog to the requested canvas.
        /// </summary>
        public static YesNoDialog CreateYesNoDialog(bool showOnMatchWidthCAnvas = false)
        {
            if (yesNoDialog == null)
            {
                yesNoDialog = UnityEngine.Object.Instantiate(Resources.Load<YesNoDialog>(YES_NO_DIALOG_PATH));
                SetToCanvas(yesNoDialog.transform, showOnMatchWidthCAnvas);
            }
            else
            {
                var requestedCanvas = showOnMatchWidthCAnvas ? dialogsCanvasForWideDialogs : dialogsCanvas;
                // If the requested canvas has not been created yet, SetToCanvas creates it while
                // reparenting the dialog.
                if (requestedCanvas == null || yesNoDialog.transform.parent != requestedCanvas.transform)
                {
                    SetToCanvas(yesNoDialog.transform, showOnMatchWidthCAnvas);
                }
            }

            // The index for the top slot must come from whichever canvas the dialog now sits on.
            if (showOnMatchWidthCAnvas)
            {
                yesNoDialog.transform.SetSiblingIndex(dialogsCanvasForWideDialogs.transform.childCount - 1);
            }
            else
            {
                yesNoDialog.transform.SetSiblingIndex(dialogsCanvas.transform.childCount - 1);
            }

            return yesNoDialog;
        }

        public static YesNoDialog CreateExitLevelConfirmationDialog()
        {
            if (confirmExitDialog == null)
            {
                // This uses the YesNoDialog type from a different prefab with its own cache field,
                // so it never shares an instance with CreateYesNoDialog.
                confirmExitDialog = UnityEngine.Object.Instantiate(Resources.Load<YesNoDialog>(EXIT_LEVEL_CONFIRMATION_DIALOG_PATH));
                SetToCanvas(confirmExitDialog.transform);
            }

            confirmExitDialog.transform.SetSiblingIndex(dialogsCanvas.transform.childCount - 1);

            return confirmExitDialog;
        }

        public static AllLevelsCompleteDialog CreateAllLevelsCompleteDialog()
        {
            if (allLevelsCompleteDialog == null)
            {
                allLevelsCompleteDialog = UnityEngine.Object.Instantiate(Resources.Load<AllLevelsCompleteDialog>(ALL_COMPLETE_DIALOG_PATH));
                SetToCanvas(allLevelsCompleteDialog.transform);
            }

            allLevelsCompleteDialog.transform.SetSiblingIndex(dialogsCanvas.transform.childCount - 1);

            return allLevelsCompleteDialog;
        }

        public static NoConnectionToFBDialog CreateNoConnectionToFBDialog()
        {
            if (noFbDialog == null)
            {
                noFbDialog = UnityEngine.Object.Instantiate(Resources.Load<NoConnectionToFBDialog>(NO_FB_DIALOG_PATH));
                SetToCanvas(noFbDialog.transform);
            }

            noFbDialog.transform.SetSiblingIndex(dialogsCanvas.transform.childCount - 1);

            return noFbDialog;
        }

        public static FacebookConnectSuccessDialog CreateFacebookConnectSuccessDialog()
        {
            // When the player is already connected, the plain prefab is used. It is rebuilt if
            // none is cached, or if the reward variant was created earlier, so the reward variant
            // is not handed out again. While that flag is set, every call in this branch
            // instantiates a new plain dialog.
            if (PlayerParams.FacebookWasConnected)
            {
                if (facebookConnectSuccessDialog == null || facebookRewardDialogWasShown)
                {
                    facebookConnectSuccessDialog = UnityEngine.Object.Instantiate(Resources.Load<FacebookConnectSuccessDialog>(FACEBOOK_CONNECT_SUCCESS_DIALOG_PATH));
                    SetToCanvas(facebookConnectSuccessDialog.transform);
                }
            }
            else
            {
                // When the player is not connected yet, the reward variant is created once. Its
                // InitializeWithData then sets FacebookWasConnected, so the next call takes the
                // branch above and switches to the plain prefab.
                if (facebookConnectSuccessDialog == null)
                {
                    facebookConnectSuccessDialog = UnityEngine.Object.Instantiate(Resources.Load<FacebookConnectSuccessDialog>(FACEBOOK_CONNECT_SUCCESS_WITH_REWARD_DIALOG_PATH));
                    SetToCanvas(facebookConnectSuccessDialog.transform);
                    facebookRewardDialogWasShown = true;
                }
            }

            facebookConnectSuccessDialog.transform.SetSiblingIndex(dialogsCanvas.transform.childCount - 1);

            return facebookConnectSuccessDialog;
        }

        public static void ShowNoConnectionDialog(Action retryCallback, Action cancelCallback = null)
        {
            // This reuses the shared yes/no dialog on the default canvas. Retry is wired to the
            // apply callback, and the optional cancel callback may stay null.
            var dialog = CreateYesNoDialog();

            // All three strings are looked up through LanguageManager in the current language when
            // this is called.
            var dialogData = new YesNoDialogData(
                dialogText: LanguageManager.Instance.GetTextValue(NO_CONNECTION_TO_FB_TEXT_KEY),
                OnApplyCallback: retryCallback,
                OnCancelCallback: cancelCallback,
                yesButtonTextOverride: LanguageManager.Instance.GetTextValue(NO_CONNECTION_TO_FB_RETRY_TEXT_KEY), 
                noButtonTextOverride: LanguageManager.Instance.GetTextValue(NO_CONNECTION_TO_FB_CANCEL_TEXT_KEY)
            );

            dialog.InitializeWithData(dialogData);
            dialog.Show();
        }

        public static QuestsDialog CreateQuestsDialog()
        {
            if (questsDialog == null)
            {
                questsDialog = UnityEngine.Object.Instantiate(Resources.Load<QuestsDialog>(QUESTS_DIALOG_PATH));
                // The quests dialog, like the shop, lives on the wide canvas and takes its index
                // for the top slot from that canvas.
                SetToCanvas(questsDialog.transform, true);
            }

            questsDialog.transform.SetSiblingIndex(dialogsCanvasForWideDialogs.transform.childCount - 1);

            return questsDialog;
        }

        /// <summary>
        /// If exceptDialog is null, every dialog found is hidden. GetComponentsInChildren without
        /// arguments returns only components on objects that are active in the hierarchy, and it
        /// includes dialogs nested inside other dialogs.
        /// </summary>
        public static void HideOtherDialogs(DialogBase exceptDialog)
        {
            if (dialogsCanvas != null)
            {
                var dialogs = dialogsCanvas.GetComponentsInChildren<DialogBase>();

                foreach (var dialog in dialogs)
                {
                    if (dialog != exceptDialog && dialog.gameObject.activeSelf)
                    {
                        dialog.Hide();
                    }
                }
            }

            // Either canvas may not exist yet, so each one is checked and searched separately.
            if (dialogsCanvasForWideDialogs != null)
            {
                var dialogs = dialogsCanvasForWideDialogs.GetComponentsInChildren<DialogBase>();

                foreach (var dialog in dialogs)
                {
                    if (dialog != exceptDialog && dialog.gameObject.activeSelf)
                    {
                        dialog.Hide();
                    }
                }
            }
        }

        /// <summary>
        /// This creates the target canvas from its prefab on first use, then parents the dialog
        /// there and puts it into a standard layout state.
        /// </summary>
        private static void SetToCanvas(Transform dialog, bool matchWidthCanvas = false)
        {
            Canvas targetCanvas;

            if (matchWidthCanvas)
            {
                if (dialogsCanvasForWideDialogs == null)
                {
                    dialogsCanvasForWideDialogs = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(MATCH_WIDTH_CANVAS_PREFAB)).GetComponentInChildren<Canvas>();
                }

                targetCanvas = dialogsCanvasForWideDialogs;
            }
            else
            {
                if (dialogsCanvas == null)
                {
                    dialogsCanvas = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(CANVAS_PREFAB)).GetComponentInChildren<Canvas>();
                }

                targetCanvas = dialogsCanvas;
            }

            var dialogTransform = dialog.GetComponent<RectTransform>();
            // Passing false for worldPositionStays keeps the prefab's local values instead of
            // converting from world space. Scale and anchored position are then reset, so the
            // dialog sits on its anchors at unit scale.
            dialogTransform.SetParent(targetCanvas.transform, false);
            // The last sibling index draws the new dialog above everything already on the canvas.
            dialogTransform.SetSiblingIndex(targetCanvas.transform.childCount - 1);
            dialogTransform.localScale = Vector3.one;
            dialogTransform.anchoredPosition = Vector2.zero;
        }

        /// <summary>
        /// This waits until the current frame has rendered, then returns the dialog camera to depth
        /// 1. It finds the camera again through dialogsCanvas, so that canvas must still exist at
        /// that point.
        /// </summary>
        private static IEnumerator EnableCamera()
        {
            yield return new WaitForEndOfFrame();
            var m_camera = dialogsCanvas.transform.parent.GetComponentInChildren<Camera>();
            m_camera.depth = 1;
        }
    }
}
