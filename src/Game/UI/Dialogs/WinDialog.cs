/*
 * Presents a level's results: it fills the earned star images and animates the score and bonus
 * coin counters. It also advances the chest reward progress bar by the stars gained this level.
 * When the animated bar reaches the current chest's requirement, OnRewardBarFillComplete opens a
 * ChestRewardDialog, collects the reward through PlayerParams and resets the bar. Close buttons
 * are disabled while a completing fill runs, and re-enabled in that completion handler. Accepting
 * or dismissing advances tutorial steps and navigates to the map scene if FinalLevelLoaded is set,
 * otherwise to the menu scene.
 */
using System;
using DG.Tweening;
using Game.Base;
using Game.Base.Configs;
using SmartLocalization;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Random = System.Random;
using Screen = UnityEngine.Screen;

namespace Game.UI.Dialogs
{
	public class WinDialog : DialogBase<WinDialogData>
	{
		[SerializeField]
		private Image[] stars;

		[SerializeField]
		private Sprite starFullSprite;

		[SerializeField]
		private Text scoresText;
		[SerializeField]
		private Image progressBarFill;
		[SerializeField]
		private Text chestRewardScoresText;
		[SerializeField]
		private float barFillSpeed;
		[SerializeField]
		private Text levelText;
		[SerializeField]
		private Sprite additionalMovesBoosterIcon;
		[SerializeField]
		private Sprite startupUpgradeBoosterIcon;
		[SerializeField]
		private Sprite killUnitsBoosterIcon;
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
		private Text chestRewardNotReadyOnTutorialText;
		[SerializeField]
		private Text bonusCoinsText;
		[SerializeField]
		private ParticleSystem coinParticles;

		/// <summary>
		/// Format template read from the label as authored, with {0} as current stars and {1} as
		/// stars needed; kept so each update formats from the template rather than from already
		/// formatted text.
		/// </summary>
		private string chestScoresString;
		/// <summary>
		/// Fraction the bar animates to; UpdateScores divides by it to turn fill progress back into
		/// a star count.
		/// </summary>
		private float targetFillValue;
		/// <summary>
		/// Player's chest stars capped at the requirement of the current chest.
		/// </summary>
		private int starsForChestCurrent;

		private int starsNeededForChestReward;

		private const string COINS_FORMAT = "+ {0}";
		private const string TIME_FORMAT_HOURS = "{0:00}:{1:00}";
		private const string CHEST_REWARD_NOT_AVAILABLE = "daily_reward_not_available_now";

		#region implemented abstract members of DialogBase

		public override void Show()
		{
			DialogsController.HideOtherDialogs(this);
			base.Show();
		}

		public override void InitializeWithData(WinDialogData dialogData)
		{
			base.InitializeWithData(dialogData);
			// Requirement of the chest at the player's current chest index; every later comparison
			// uses this value.
			ChestReward chestReward = ConfigLoader.GetChestRewardConfig().GetRewardByIndex(PlayerParams.CurrentChestRewardIndex);
			starsNeededForChestReward = chestReward.starsNeeded;

			// fill stars
			for(int i = 0; i < dialogData.stars && i < stars.Length; i++)
				stars[i].sprite = starFullSprite;

			starsForChestCurrent = PlayerParams.StarsForChestReward;

			// Caps the count, e.g. 14 stars against a requirement of 12 shows 12/12 and counts as
			// a completed chest.
			if(starsForChestCurrent > starsNeededForChestReward)
				starsForChestCurrent = starsNeededForChestReward;

			// The label's authored text is the template; capturing it before the tween keeps the
			// placeholder for every frame.
			var scoresString = scoresText.text;
			// Counts linearly from 0 to the level score over one second; coin particles play at
			// the end only for a nonzero score.
			DOVirtual.Float(0, dialogData.scores, 1f, (val) => {
				scoresText.text = string.Format(scoresString, (int)val);
			}).OnComplete(()=>{
				if(dialogData.scores != 0)
					coinParticles.Play(true);
			}).SetEase(Ease.Linear);

			bonusCoinsText.text = string.Format(COINS_FORMAT, 0);
			DOVirtual.Float(0, dialogData.addCoins, 1f, (val) => {
				bonusCoinsText.text = string.Format(COINS_FORMAT, (int)val);
			}).SetEase(Ease.Linear);
			levelText.text = string.Format(levelText.text, dialogData.levelName);

			// fill chest rewards bar
			if(PlayerParams.AvailableLevelNum > 10)
			{
				chestScoresString = chestRewardScoresText.text;
				// Only stars gained on this level are animated; otherwise the bar and label are
				// set directly from PlayerParams.
				if(dialogData.starsForChestRewardAdded > 0)
				{
					// This level completes the chest, so closing is blocked until the fill
					// finishes and the reward dialog is shown.
					if(starsForChestCurrent == starsNeededForChestReward)
						SetCloseButtonsEnabled(false);
					
					// Animation starts from the fraction before this level's stars, e.g. 9
					// current, 3 added, 12 needed gives a start of 0.5 and a target of 0.75;
					// SetSpeedBased makes barFillSpeed a rate, not a duration.
					targetFillValue = Mathf.Clamp01((float)starsForChestCurrent / (float)starsNeededForChestReward);
					if(targetFillValue > progressBarFill.fillAmount)
						progressBarFill.DOFillAmount(targetFillValue, barFillSpeed)
							.ChangeStartValue((float)(starsForChestCurrent - dialogData.starsForChestRewardAdded) / starsNeededForChestReward)
								.SetSpeedBased()
								.OnUpdate(UpdateScores)
								.OnComplete(OnRewardBarFillComplete)
								.SetEase(Ease.Linear);
					else
					{
						chestRewardScoresText.text = string.Format(chestScoresString, starsForChestCurrent, starsNeededForChestReward);
						progressBarFill.fillAmount = (float)starsForChestCurrent / starsNeededForChestReward;
					}
				}
				else 
				{
					// Unlike the animated path, this uses the uncapped
					// PlayerParams.StarsForChestReward.
					chestRewardScoresText.text = string.Format(chestScoresString, PlayerParams.StarsForChestReward, starsNeededForChestReward);
					progressBarFill.fillAmount = (float)PlayerParams.StarsForChestReward / starsNeededForChestReward;
				}
			}
			else
			{
				// At 10 or fewer available levels the progress label is replaced by a localized
				// notice formatted with 9.
				chestRewardScoresText.gameObject.SetActive(false);
				chestRewardNotReadyOnTutorialText.gameObject.SetActive(true);
				chestRewardNotReadyOnTutorialText.text = string.Format(LanguageManager.Instance.GetTextValue(CHEST_REWARD_NOT_AVAILABLE), 9);
			}
		}

		private void UpdateScores()
		{
			// Scales current stars by fill progress, e.g. 9 stars, target 0.75, fill 0.6 gives 9 *
			// 0.6 / 0.75 = 7.2, shown as 7 after truncation.
			int displayedStars = (int)(starsForChestCurrent * progressBarFill.fillAmount / targetFillValue);
			chestRewardScoresText.text = string .Format(chestScoresString, displayedStars, starsNeededForChestReward);
		}

		private void OnRewardBarFillComplete()
		{
			// A bar that stops short of the requirement leaves everything as is.
			if(starsForChestCurrent == starsNeededForChestReward)
			{
				ChestReward chestReward = ConfigLoader.GetChestRewardConfig().GetRewardByIndex(PlayerParams.CurrentChestRewardIndex);
				ChestRewardDialog rewardDialog = DialogsController.CreateChestRewardDialog();
				rewardDialog.InitializeWithData(new ChestRewardDialogData(chestReward));
				rewardDialog.Show();

				SetCloseButtonsEnabled(true);
				PlayerParams.ReceiveCurrentChestReward();
				// The requirement is re-read after ReceiveCurrentChestReward, so the reset label
				// uses whatever chest index PlayerParams holds at that point.
				chestRewardScoresText.text = string.Format(chestScoresString, 0, ConfigLoader.GetChestRewardConfig().GetRewardByIndex(PlayerParams.CurrentChestRewardIndex).starsNeeded);
				progressBarFill.fillAmount = 0f;
			}
		}


		#endregion

		protected override void OnAccept()
		{
			base.OnAccept();

			// end boosters tutorial
			if(TutorialMain.Instance.TutorialNumber == 6)
				TutorialMain.Instance.CompleteStep();
			
			// FinalLevelLoaded sets LoadNextLevel and goes to the map scene; otherwise the menu
			// scene is loaded.
			if(PlayerParams.FinalLevelLoaded)
			{
				EndTutorial();
				PlayerParams.LoadNextLevel = true;
				ScenesNavigator.GoToMapScene();
			}
			else
				ScenesNavigator.GoToMenuScene();
		}

		protected override void OnDismiss()
		{
			base.OnDismiss();
			
			// end boosters tutorial
			if(TutorialMain.Instance.TutorialNumber == 6)
				TutorialMain.Instance.CompleteStep();
			
			// Same routing as OnAccept, except that LoadNextLevel is not set.
			if(PlayerParams.FinalLevelLoaded)
			{
				EndTutorial();
				ScenesNavigator.GoToMapScene();
			}
			else
				ScenesNavigator.GoToMenuScene();
		}

		/// <summary>
		/// Completes a step for tutorial 6, for tutorial 9 only at step 8, or for tutorial 10; any
		/// other tutorial state is left as is, and at most one step completes per call.
		/// </summary>
		private void EndTutorial()
		{
			// end boosters tutorial
			if(TutorialMain.Instance.TutorialNumber == 6)
				TutorialMain.Instance.CompleteStep();
			else if(TutorialMain.Instance.TutorialNumber == 9 && TutorialMain.Instance.TutorialStep == 8)
				TutorialMain.Instance.CompleteStep();
			else if(TutorialMain.Instance.TutorialNumber == 10)
				TutorialMain.Instance.CompleteStep();
		}
	}

	/// <summary>
	/// Read-only payload for WinDialog; the constructor's starsForChestReward is stored as
	/// starsForChestRewardAdded, the stars gained this level, which set the bar's animation start.
	/// </summary>
	public class WinDialogData : IDialogData
	{
		public readonly int scores;
		public readonly int starsForChestRewardAdded;
		public readonly int stars;
		public readonly string levelName;
		public readonly int addCoins;
		
		public WinDialogData(int scores, int stars, string levelName, int starsForChestReward, int addCoins)
		{
			starsForChestRewardAdded = starsForChestReward;
			this.scores = scores;
			this.stars = stars;
			this.levelName = levelName;
			this.addCoins = addCoins;
		}
	}
}
