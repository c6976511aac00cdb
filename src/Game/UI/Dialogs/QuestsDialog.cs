/*
 * Shows each active quest in the row with the same index and lets the player claim finished ones.
 * ShowQuest fills a row with the quest text, a progress bar, a count label, a prefab icon chosen
 * by quest type, and the state of the reward button. Claiming adds the reward coins, calls
 * CompleteQuest, and animates the row shrinking, dropping its icon and being rebuilt from whatever
 * quest then sits at that index. DialogClosed fires on dismiss and is then cleared.
 */
using System;
using DG.Tweening;
using Game.Base;
using Game.Base.Configs;
using Game.Base.Quests;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Dialogs
{
    public class QuestsDialog : DialogBase<QuestsDialogData>
    {
        /// <summary>
        /// Matched to QuestEventsObserver.ActiveQuests by index, so there must be at least as many
        /// rows as active quests.
        /// </summary>
        [SerializeField]
        private QuestDialogItem[] questItems;

        /// <summary>
        /// A value of -1 means the full bar width has not been measured yet.
        /// </summary>
        private float initialFillSize = -1f;

        private const string MATCH_ANY_KNIGHTS_ICON_NAME = "Icon_knights_1";

        private const string CREATE_ANY_COLOR_KNIGHTS_ICON_NAME = "Icon_knights_{0}";

        private const string MATCH_ANY_LEVEL_KNIGHTS_WITH_COLOR_ICON_NAME = "IconKnight_{0}_1";

        private const string CREATE_KNIGHTS_WITH_COLOR_AND_LEVEL_ICON_NAME = "IconKnight_{0}_{1}";

        private const string KILL_ENEMIES_ICON_NAME = "Icon_killenemies";

        private const string START_ATTACK_ICON_NAME = "IconAttack";

        private const string PASS_LEVEL_ICON_NAME = "Icon_points";

        private const string RECEIVE_REWARD_TEXT_KEY = "quest_dialog_receive_reward";

        public event Action DialogClosed;

        protected override void FirstInitialize()
        {
            base.FirstInitialize();
            this.Initialize();
        }

        private void Initialize()
        {
            if (QuestEventsObserver.ActiveQuests != null)
            {
                for (int i = 0; i < QuestEventsObserver.ActiveQuests.Length; i++)
                {
                    this.ShowQuest(i);
                }
            }
        }

        private void ReceiveReward(int rewardIndex)
        {
            // Coins are added before CompleteQuest so the reward is read from the quest being
            // claimed.
            PlayerParams.AddCoins(QuestEventsObserver.ActiveQuests[rewardIndex].RewardNum);
            this.ShowQuestItemReplace(rewardIndex);
            QuestEventsObserver.CompleteQuest(rewardIndex);
        }

        private void ShowQuestItemReplace(int rewardIndex)
        {
            // The tween starts before CompleteQuest runs, so when it finishes, a quarter second
            // later, ShowQuest reads the quest left at that index.
            this.questItems[rewardIndex].transform.DOScale(0f, 0.25f).OnComplete(delegate
            {
                // Removes the second child of the icon parent, where ShowQuest places the
                // instantiated icon, so a new icon does not stack on the old one.
                UnityEngine.Object.Destroy(this.questItems[rewardIndex].iconParent.GetChild(1).gameObject);
                this.questItems[rewardIndex].checkImage.enabled = false;
                this.ShowQuest(rewardIndex);
                this.questItems[rewardIndex].transform.DOScale(1f, 0.25f);
            });
        }

        private void ShowQuest(int rewardIndex)
        {
            QuestBase quest = QuestEventsObserver.ActiveQuests[rewardIndex];
            QuestDialogItem questItem = this.questItems[rewardIndex];
            questItem.questText.text = quest.GetQuestText();
            // Clamps progress to the target; for example, 7 of 5 shows as 5/5 with a full bar.
            int num = Mathf.Min(quest.CurrentValue, quest.CompleteValue);
            // The first row measured, before any width is changed, sets the full width used for
            // every row.
            if (this.initialFillSize == -1f)
            {
                this.initialFillSize = questItem.progressBarFill.rectTransform.sizeDelta.x;
            }
            // For example, a 200-wide bar at 3 of 4 is drawn 150 wide.
            float x = this.initialFillSize * ((float)num / (float)quest.CompleteValue);
            questItem.progressBarFill.rectTransform.sizeDelta = new Vector2(x, questItem.progressBarFill.rectTransform.sizeDelta.y);
            questItem.progressText.text = $"{num}/{quest.CompleteValue}";
            string text = null;
            if (quest is DestroyEnemiesQuest) {
                text = "Icon_killenemies";
            }
            else if (quest is StartAttackQuest) {
                text = "IconAttack";
            }
            else if (quest is PassLevelQuest) {
                text = "Icon_points";
            }
            else if (quest is MatchKnightsQuest) {
                MatchKnightsQuest matchKnightsQuest = (MatchKnightsQuest)quest;
                // A zero color means any color; otherwise the icon name includes the required
                // color with level 1.
                text = ((matchKnightsQuest.RequiredColor != 0) ? $"IconKnight_{matchKnightsQuest.RequiredColor}_1" : "Icon_knights_1");
            }
            else if (quest is CreateKnightsQuest) {
                CreateKnightsQuest createKnightsQuest = (CreateKnightsQuest)quest;
                // Level always appears; for example, any color at level 2 loads Icon_knights_2.
                text = ((createKnightsQuest.RequiredColor != 0) ? $"IconKnight_{createKnightsQuest.RequiredColor}_{createKnightsQuest.RequiredLevel}" : $"Icon_knights_{createKnightsQuest.RequiredLevel}");
            }
            GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/Dialogs/QuestsIcons/" + text));
            RectTransform component = gameObject.GetComponent<RectTransform>();
            component.SetParent(questItem.iconParent, false);
            component.anchoredPosition = Vector2.zero;
            questItem.receiveRewardText.text = string.Format(LanguageManager.Instance.GetTextValue("quest_dialog_receive_reward"), quest.RewardNum);
            // A quest counts as finished once its current value reaches the target.
            bool flag = quest.CurrentValue >= quest.CompleteValue;
            if (flag) {
                questItem.checkImage.enabled = true;
                // All listeners are cleared after the first click, so one press claims the reward
                // once.
                questItem.receiveRewardButton.onClick.AddListener(delegate {
                    this.ReceiveReward(rewardIndex);
                    questItem.receiveRewardButton.onClick.RemoveAllListeners();
                });
                questItem.receiveRewardButton.SetDisabled(false);
            }
            else {
                questItem.receiveRewardButton.SetDisabled(true);
            }
        }

        protected override void OnDismiss()
        {
            base.OnDismiss();
            // Cleared after invoking, so subscribers are notified at most once.
            if (this.DialogClosed != null)
            {
                this.DialogClosed();
                this.DialogClosed = null;
            }
        }
    }
}
