/*
 * Shows a chest reward as a Spine-animated chest that the player taps to open, then reveals one
 * icon per reward item. InitializeWithData stores the ChestReward. Show freezes the chest
 * animation, and OnShown unfreezes it and wires up the open button, so the chest only reacts once
 * the show tween ends. A tap starts the PlayOpenChest coroutine: it picks the icon layout for the
 * reward count, fills it through SetupIconsForGroup, SetupIcon and GetBoosterIcon, plays the
 * opening, animates the icons in and then reveals the accept button. The chosen layout is kept in
 * selectedIconsGroup for the hide tween, and the object destroys itself once hidden.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Game.Analytics;
using Game.Base;
using Game.Base.Configs;
using Game.Utils;
using SmartLocalization;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Dialogs
{
    /// <summary>
    /// Sends a CHEST_REWARD analytics event when first initialized. It keeps its own observer list
    /// and notifies observers in the order they were added.
    /// </summary>
    public class ChestRewardDialog : DialogBase<ChestRewardDialogData>, IAnalyticsEventSender
    {
        /// <summary>
        /// Tapping this starts the opening sequence. The listener is added in OnShown and removed
        /// on the first tap.
        /// </summary>
        [SerializeField]
        private Button openChestButton;

        /// <summary>
        /// Prebuilt slot layouts, one for each reward count from one to five. PlayOpenChest picks
        /// one of them, and SetupIconsForGroup fills slot i with reward content i.
        /// </summary>
        [SerializeField]
        private RewardIcon[] oneRewardIcon;

        [SerializeField]
        private RewardIcon[] twoRewardsIcons;

        [SerializeField]
        private RewardIcon[] threeRewardsIcons;

        [SerializeField]
        private RewardIcon[] fourRewardsIcons;

        [SerializeField]
        private RewardIcon[] fiveRewardsIcons;

        [SerializeField]
        private SkeletonAnimation chestAnimation;

        /// <summary>
        /// GetBoosterIcon returns these sprites, one for each purchase type it handles.
        /// </summary>
        [SerializeField]
        private Sprite trainingBoosterIcon;

        [SerializeField]
        private Sprite coloringBoosterIcon;

        [SerializeField]
        private Sprite unionBoosterIcon;

        [SerializeField]
        private Sprite cleanseBoosterIcon;

        [SerializeField]
        private Sprite lightingBoosterIcon;

        [SerializeField]
        private Sprite meteorsBoosterIcon;

        [SerializeField]
        private Sprite freezeBoosterIcon;

        [SerializeField]
        private Sprite stunBoosterIcon;

        [SerializeField]
        private Sprite startupAdditionalMovesBoosterIcon;

        [SerializeField]
        private Sprite startupAttackAuraBoosterIcon;

        [SerializeField]
        private Sprite startupKillEnemiesBoosterIcon;

        [SerializeField]
        private Sprite heartIcon;

        [SerializeField]
        private Sprite endlessEnergieIcon;

        /// <summary>
        /// ShowRewardsIcons also compares slot sprites against this one by reference to find coin
        /// slots, so a coin slot must keep this exact sprite.
        /// </summary>
        [SerializeField]
        private Sprite coinsIcon;

        /// <summary>
        /// Set by InitializeWithData and read by PlayOpenChest, so it must be set before the chest
        /// is tapped.
        /// </summary>
        private ChestReward chestReward;

        /// <summary>
        /// RegisterEventsObserver adds to this list and RemoveEventsObserver empties it.
        /// </summary>
        private List<IAnalyticsObserver> analyticsObservers = new List<IAnalyticsObserver>();

        public ChestRewardDialog()
            : base()
        {


        }

        public override void InitializeWithData(ChestRewardDialogData dialogData)
        {
            base.InitializeWithData(dialogData);
            this.chestReward = dialogData.chestReward;
        }

        protected override void FirstInitialize()
        {
            base.FirstInitialize();
            // The accept button stays hidden until the end of PlayOpenChest, so the dialog cannot
            // be accepted before the rewards are shown.
            this.acceptButton.gameObject.SetActive(false);
            // Registration runs before NotifyObservers, so any observers it adds receive this
            // event.
            ObserversRegisterer.RegisterAnalyticsEventSenders(this);
            NotifyObservers(AnalyticsEvent.CHEST_REWARD, new Dictionary<AnalyticsEventParam, object>()
            {
                { AnalyticsEventParam.CHEST_REWARD_NUM, PlayerParams.CurrentChestRewardIndex }
            });
        }

        public override void Show()
        {
            base.Show();
            // Freezes the chest's Spine animation while the dialog slides in; OnShown sets the
            // time scale back to 1.
            this.chestAnimation.state.TimeScale = 0;
        }

        protected override Tweener PlayShowAnimation()
        {
            // Slides the panel down by one full panel height after the SHOWHIDE_DURATION delay.
            // The duration is divided by Time.timeScale so the tween lasts about 0.25 real
            // seconds; at timeScale 0.5, for example, it runs for 0.5 scaled seconds.
            float screenHeight = parentPanel.rect.height;
            return parentPanel.DOAnchorPosY(parentPanel.anchoredPosition.y - screenHeight, 0.25f / Time.timeScale).SetDelay(SHOWHIDE_DURATION).SetEase(Ease.Linear);
        }

        protected override Tweener PlayHideAnimation()
        {
            // Shrinks the revealed icons, the accept button and the chest together. Only the chest
            // tween is returned, but all three share its duration, so they finish at the same
            // time.
            foreach (RewardIcon rewardIcon in selectedIconsGroup)
            {
                rewardIcon.backgroundImage.transform.DOScale(0, SHOWHIDE_DURATION);
            }
            acceptButton.transform.DOScale(0, SHOWHIDE_DURATION);
            return chestAnimation.transform.DOScale(0, SHOWHIDE_DURATION);
        }

        protected override void OnShown()
        {
            base.OnShown();
            AudioManager.Instance.Notify(AudioManager.SoundEvent.CHEST_JUMP, false, true);
            this.chestAnimation.state.TimeScale = 1;
            // The open handler is added only after the show animation, so a tap during the
            // slide-in does nothing.
            openChestButton.onClick.AddListener(this.OpenChest);
        }

        protected override void PlayAppearenceSound()
        {
            AudioManager.Instance.Notify(AudioManager.SoundEvent.CHEST_SHOW, false, false);
        }

        private void OpenChest()
        {
            // Removing the listener and disabling the button stops a second tap from starting
            // another PlayOpenChest coroutine.
            this.openChestButton.onClick.RemoveListener(this.OpenChest);
            this.openChestButton.interactable = false;
            StartCoroutine(PlayOpenChest());
        }

        RewardIcon[] selectedIconsGroup = null;
        private IEnumerator PlayOpenChest()
        {
            // Picks the prebuilt layout that matches the reward count. Five or more use the
            // five-slot layout, and only the first five content items are shown there. An empty
            // reward matches no layout and leaves this null.
            selectedIconsGroup = null;
            if (this.chestReward.reward.rewardContents.Length == 1)
            {
                SetupIconsForGroup(this.chestReward, this.oneRewardIcon);
                selectedIconsGroup = oneRewardIcon;
            }
            else if (this.chestReward.reward.rewardContents.Length == 2)
            {
                SetupIconsForGroup(this.chestReward, this.twoRewardsIcons);
                selectedIconsGroup = twoRewardsIcons;
            }
            else if (this.chestReward.reward.rewardContents.Length == 3)
            {
                SetupIconsForGroup(this.chestReward, this.threeRewardsIcons);
                selectedIconsGroup = threeRewardsIcons;
            }
            else if (this.chestReward.reward.rewardContents.Length == 4)
            {
                SetupIconsForGroup(this.chestReward, this.fourRewardsIcons);
                selectedIconsGroup = fourRewardsIcons;
            }
            else if (this.chestReward.reward.rewardContents.Length >= 5)
            {
                SetupIconsForGroup(this.chestReward, this.fiveRewardsIcons);
                selectedIconsGroup = fiveRewardsIcons;
            }

            AudioManager.Instance.StopSound(AudioManager.SoundEvent.CHEST_JUMP);
            AudioManager.Instance.Notify(AudioManager.SoundEvent.CHEST_OPEN, false, false);
            // Looks up the "open" clip by name in the skeleton data and plays it once on track 0,
            // replacing whatever that track was playing.
            Spine.Animation animation = this.chestAnimation.state.Data.SkeletonData.FindAnimation("open");

            this.chestAnimation.state.SetAnimation(0, animation, false);
            // Waits until half a second before the clip ends, so the icons start scaling in while
            // the lid is still opening. With a 2 s clip, for example, they appear at 1.5 s.
            yield return new WaitForSeconds(animation.Duration - 0.5f);

            // Activates the parent object of the first slot's background before the icons are
            // animated.
            selectedIconsGroup[0].backgroundImage.transform.parent.gameObject.SetActive(true);
            ShowRewardsIcons(selectedIconsGroup);
            // This wait ends together with the open clip. After it, the looping "opened chest"
            // idle and its ambient sound take over.
            yield return new WaitForSeconds(0.5f);
            AudioManager.Instance.Notify(AudioManager.SoundEvent.CHEST_AMBIENT, false, true);
            this.chestAnimation.state.SetAnimation(0, "opened chest", true);

            // The accept button appears one second after the idle loop starts.
            yield return new WaitForSeconds(1f); 
            this.acceptButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// Each icon grows from zero to full size over 0.5 s.
        /// </summary>
        private void ShowRewardsIcons(RewardIcon[] iconsGroup)
        {
            foreach (RewardIcon rewardIcon in iconsGroup)
            {
                rewardIcon.backgroundImage.transform.localScale = Vector3.zero;
                rewardIcon.backgroundImage.transform.DOScale(1, 0.5f);
                // Slots other than coins also rock 5 degrees about Z and back every 3 seconds,
                // looping forever. Goto jumps each tween to a random point in its first 3-second
                // leg so the icons do not rock in step.
                if (rewardIcon.boosterIcon.sprite != coinsIcon)
                {
                    rewardIcon.backgroundImage.transform
                        .DORotate(rewardIcon.backgroundImage.transform.rotation.eulerAngles + new Vector3(0f, 0f, 5f), 3f)
                        .SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo).Goto(Random.Range(0f, 3f), true);
                }
            }
        }

        private void SetupIconsForGroup(ChestReward chestReward, RewardIcon[] iconsGroup)
        {
            // Drives the loop by the reward count, capped at the group size. Rewards beyond the
            // group's slots are not shown.
            for (int i = 0; i < chestReward.reward.rewardContents.Length && i < iconsGroup.Length; i++)
            {
                Reward.RewardContents rewardContents = chestReward.reward.rewardContents[i];
                this.SetupIcon(iconsGroup[i], rewardContents);
            }
        }

        /// <summary>
        /// Styles one slot for a reward item. Coins fill the whole slot with no background, show a
        /// shine and always show their count. Other items sit 20 units inside the slot with no
        /// shine and show a count only when it is above 1; for a count of 1 this code leaves the
        /// count text as it was.
        /// </summary>
        private void SetupIcon(RewardIcon rewardIcon, Reward.RewardContents contents)
        {
            rewardIcon.boosterIcon.sprite = this.GetBoosterIcon(contents.rewardType);
            if (contents.rewardType == ShopConfig.PurchaseType.COINS)
            {
                rewardIcon.boosterIcon.rectTransform.offsetMin = new Vector2(0f, 0f);
                rewardIcon.boosterIcon.rectTransform.offsetMax = new Vector2(0f, 0f);
                rewardIcon.backgroundImage.enabled = false;
                rewardIcon.countText.gameObject.SetActive(true);
                rewardIcon.countText.text = contents.rewardCount.ToString();
                rewardIcon.shineParent.gameObject.SetActive(true);
            }
            else
            {
                rewardIcon.boosterIcon.rectTransform.offsetMin = new Vector2(20, 20);
                rewardIcon.boosterIcon.rectTransform.offsetMax = new Vector2(-20, -20);
                rewardIcon.shineParent.gameObject.SetActive(false);
                if (contents.rewardCount > 1)
                {
                    rewardIcon.countText.gameObject.SetActive(true);
                    if (contents.rewardType == ShopConfig.PurchaseType.ENDLESS_ENERGIE)
                    {
                        // A TimeSpan of rewardCount minutes has TotalMinutes equal to rewardCount,
                        // so 30 shows "30:00" and 90 shows "90:00" rather than hours.
                        System.TimeSpan timeSpan = new System.TimeSpan(0, contents.rewardCount, 0);
                        rewardIcon.countText.text = string.Format("{0}:00", timeSpan.TotalMinutes);
                    }
                    else
                    {
                        // Other counts are shown as, for example, "3x".
                        rewardIcon.countText.text = string.Format("{0}x", (object)contents.rewardCount.ToString());
                    }

                    if (contents.rewardType == ShopConfig.PurchaseType.ENERGIE)
                    {
                        // Heart counts are shifted 10 units to the right.
                        rewardIcon.countText.rectTransform.anchoredPosition = new Vector3(10f, 0f);
                    }
                }
            }
        }

        protected override void OnDialogHidden(bool accepted)
        {
            base.OnDialogHidden(accepted);
            AudioManager.Instance.StopSound(AudioManager.SoundEvent.CHEST_AMBIENT);
            // Each dialog instance is used once and destroyed after hiding; callers create a new
            // one for each chest.
            Destroy(this.gameObject);
        }

        /// <summary>
        /// Maps a purchase type to its sprite. Types without a case log an error and return null,
        /// which leaves the slot with no sprite.
        /// </summary>
        private Sprite GetBoosterIcon(ShopConfig.PurchaseType purchaseType)
        {
            Sprite icon = null;
            switch (purchaseType)
            {
                case ShopConfig.PurchaseType.COINS:
                    icon = this.coinsIcon;
                    break;
                case ShopConfig.PurchaseType.TRAINING_BOOSTER:
                    icon = this.trainingBoosterIcon;
                    break;
                case ShopConfig.PurchaseType.COLORING_BOOSTER:
                    icon = this.coloringBoosterIcon;
                    break;
                case ShopConfig.PurchaseType.UNION_BOOSTER:
                    icon = this.unionBoosterIcon;
                    break;
                case ShopConfig.PurchaseType.LIGHTING_BOOSTER:
                    icon = this.lightingBoosterIcon;
                    break;
                case ShopConfig.PurchaseType.METEORS_BOOSTER:
                    icon = this.meteorsBoosterIcon;
                    break;
                case ShopConfig.PurchaseType.FREEZE_BOOSTER:
                    icon = this.freezeBoosterIcon;
                    break;
                case ShopConfig.PurchaseType.STUN_BOOSTER:
                    icon = this.stunBoosterIcon;
                    break;
                case ShopConfig.PurchaseType.CLEANSE_BOOSTER:
                    icon = this.cleanseBoosterIcon;
                    break;
                case ShopConfig.PurchaseType.ADDITIONAL_MOVES_STARTUP_BOOSTER:
                    icon = this.startupAdditionalMovesBoosterIcon;
                    break;
                case ShopConfig.PurchaseType.ATTACK_AURA_STARTUP_BOOSTER:
                    icon = this.startupAttackAuraBoosterIcon;
                    break;
                case ShopConfig.PurchaseType.KILL_ENEMIES_STARTUP_BOOSTER:
                    icon = this.startupKillEnemiesBoosterIcon;
                    break;
                case ShopConfig.PurchaseType.ENERGIE:
                    icon = this.heartIcon;
                    break;
                case ShopConfig.PurchaseType.ENDLESS_ENERGIE:
                    icon = this.endlessEnergieIcon;
                    break;
                default:
                    Debug.LogError((object)("purchaseType " + purchaseType + " not implemented"));
                    return (Sprite)null;
            }
            return icon;
        }

        public void RegisterEventsObserver(IAnalyticsObserver observer)
        {
            this.analyticsObservers.Add(observer);
        }

        public void RemoveEventsObserver()
        {
            this.analyticsObservers.Clear();
        }

        /// <summary>
        /// Forwards the event to every registered observer in registration order; eventParams may
        /// be null.
        /// </summary>
        public void NotifyObservers(AnalyticsEvent eventType,
            Dictionary<AnalyticsEventParam, object> eventParams = null)
        {
            for (var i = 0; i < this.analyticsObservers.Count; i++)
                this.analyticsObservers[i].OnNotify(eventType, eventParams);
        }

        /// <summary>
        /// One reward slot as set up in the inspector: background, item sprite, count label and
        /// shine container.
        /// </summary>
        [System.Serializable]
        private class RewardIcon
        {
            public Image backgroundImage;
            public Image boosterIcon;
            public Text countText;
            public RectTransform shineParent;
        }
    }
}
