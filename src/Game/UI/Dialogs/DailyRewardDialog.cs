/*
 * Shows the daily reward calendar, with one slot per configured day, and grants the current day's
 * reward once enough time has passed. FirstInitialize fills the day labels and coin counts once.
 * InitializeWithData decides whether a reward is due, records it through PlayerParams, and marks
 * each day as claimed, current or locked. Accepting a multiple-item reward then opens a
 * ChestRewardDialog with a random chest and grants its contents.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Game.Analytics;
using Game.Base;
using Game.Base.Configs;
using Game.Utils;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Dialogs
{
    public class DailyRewardDialog : DialogBase<DailyRewardDialogData>, IAnalyticsEventSender
    {
        [SerializeField]
        private RewardIcon[] rewardIcons;

        /// <summary>
        /// Loaded once from Resources and applied to the headers of days not yet reached.
        /// </summary>
        Material grayscaleMaterial;

        private DailyRewardDialogData dialogData;
        /// <summary>
        /// Set only when InitializeWithData grants a reward; OnAccept reads it.
        /// </summary>
        private Reward currentReward;

        private List<IAnalyticsObserver> analyticsObservers = new List<IAnalyticsObserver>();

        public DailyRewardDialog()
            : base()
        {


        }

        protected override void FirstInitialize()
        {
            base.FirstInitialize();
            ObserversRegisterer.RegisterAnalyticsEventSenders(this);
            if (grayscaleMaterial == null)
            {
                grayscaleMaterial = Resources.Load<Material>("Materials/SpritesGrayscale");
            }
            // rewardIcons needs at least as many slots as the config has days. Counts are filled
            // in only for days whose first content is coins. Labels are 1-based, so index 0 shows
            // as day 1.
            for (int i = 0; i < ConfigLoader.GetDailyRewardConfig().rewardsByDays.Length; i++)
            {
                if (ConfigLoader.GetDailyRewardConfig().rewardsByDays[i].rewardContents[0].rewardType == ShopConfig.PurchaseType.COINS)
                {
                    if (this.rewardIcons[i].countText != null)
                    {
                        this.rewardIcons[i].countText.text = ConfigLoader.GetDailyRewardConfig().rewardsByDays[i].rewardContents[0].rewardCount.ToString();
                    }
                }

                this.rewardIcons[i].dayText.text = string.Format("{0} {1}", LanguageManager.Instance.GetTextValue("daily_reward_dialog_day"), i + 1);
            }


        }

        public override void InitializeWithData(DailyRewardDialogData dialogData)
        {
            this.dialogData = dialogData;
            base.InitializeWithData(dialogData);

            // A reward is due once the day after the last claim's date has begun. For example, a
            // claim at 23:50 makes the next reward due from midnight, ten minutes later.
            bool receivedReward = PlayerParams.LastDailyRewardReceiveTime.Date.AddDays((double)1) < DateTime.Now;

            // Captured before ReceiveCurrentDailyReward so the analytics event and the day markers
            // below use the day the dialog was opened on.
            int currentDailyRewardIndexBeforeUpdate = PlayerParams.CurrentDailyRewardIndex;
            if (receivedReward)
            {
                // The reward is read from the config before the claim is recorded.
                Reward currentRew = ConfigLoader.GetDailyRewardConfig().rewardsByDays[PlayerParams.CurrentDailyRewardIndex];
                
                NotifyObservers(AnalyticsEvent.DAILY_REWARD, new Dictionary<AnalyticsEventParam, object>()
                {
                    { AnalyticsEventParam.DAILY_REWARD_NUM, currentDailyRewardIndexBeforeUpdate }
                });
                    
                PlayerParams.ReceiveCurrentDailyReward();
                currentReward = currentRew;
                // When a reward is granted, only accept is usable. Otherwise dismiss is shown and
                // accept is greyed out.
                this.dismissButton.gameObject.SetActive(false);
                ((GreyedButton)this.acceptButton).SetDisabled(false);
            }
            else
            {
                this.dismissButton.gameObject.SetActive(true);
                ((GreyedButton)this.acceptButton).SetDisabled(true);
            }

            // Example with captured index 2 and a reward granted: days 0 and 1 show checks, day
            // 2's check pops in after 0.54 s, and days 3 onward are greyed with no outline and no
            // check.
            for (int i = 0; i < ConfigLoader.GetDailyRewardConfig().rewardsByDays.Length; i++)
            {
                if (i == currentDailyRewardIndexBeforeUpdate)
                {
                    if (receivedReward)
                    {
                        this.rewardIcons[i].checkIcon.enabled = true;
                        this.rewardIcons[i].checkIcon.transform.localScale = Vector3.zero;
                        this.rewardIcons[i].checkIcon.transform.DOScale(1, 0.5f).SetEase(Ease.OutBack).SetDelay(0.36f + 0.18f);
                    }
                    else
                    {
                        this.rewardIcons[i].checkIcon.enabled = false;
                        this.rewardIcons[i].headerImage.material = grayscaleMaterial;
                        this.rewardIcons[i].headerImage.GetComponentInChildren<BetterOutline>(true).enabled = false;
                    }

                }
                else if (i > currentDailyRewardIndexBeforeUpdate)
                {
                    this.rewardIcons[i].headerImage.material = grayscaleMaterial;
                    this.rewardIcons[i].headerImage.GetComponentInChildren<BetterOutline>(true).enabled = false;
                    this.rewardIcons[i].checkIcon.enabled = false;
                }
                else
                {
                    this.rewardIcons[i].checkIcon.enabled = true;
                }
            }
        }

        protected override void OnAccept()
        {
            base.OnAccept();

            // Multiple-item rewards are paid out as a random chest shown in a ChestRewardDialog.
            if (this.currentReward.rewardType == Reward.RewardType.MULTIPLE_ITEMS)
            {
                // Unity's integer Random.Range excludes its maximum, so with
                // CurrentChestRewardIndex 3 this picks 0, 1 or 2.
                int chestRewardIndex = UnityEngine.Random.Range(0, PlayerParams.CurrentChestRewardIndex);
                ChestReward chestReward = ConfigLoader.GetChestRewardConfig().GetRewardByIndex(chestRewardIndex);
                var chestRewardDialog = DialogsController.CreateChestRewardDialog();
                chestRewardDialog.InitializeWithData(new ChestRewardDialogData(chestReward));
                chestRewardDialog.Show();

                // The chest is granted after its dialog is shown.
                PlayerParams.ReceiveChestReward(chestReward);
            }

            // Completes the step of tutorial 11 when this dialog is accepted during it.
            if (TutorialMain.Instance.TutorialNumber == 11)
            {
                TutorialMain.Instance.CompleteStep();
            }
        }
        
        public void RegisterEventsObserver(IAnalyticsObserver observer)
        {
            this.analyticsObservers.Add(observer);
        }

        public void RemoveEventsObserver()
        {
            this.analyticsObservers.Clear();
        }

        public void NotifyObservers(AnalyticsEvent eventType, Dictionary<AnalyticsEventParam, object> eventParams = null)
        {
            for (var i = 0; i < this.analyticsObservers.Count; i++)
                this.analyticsObservers[i].OnNotify(eventType, eventParams);
        }

        [Serializable]
        class RewardIcon
        {
            public Image checkIcon;
            public Image headerImage;
            public Text countText;
            public Text dayText;
        }
    }
}
