/*
 * Implements a toggle button bound to one booster type. It shows the owned count, or a plus icon
 * at zero, and stays current through PlayerParams.BoosterCountChanged until destroyed. When
 * FinalLevelLoaded is set and the available level is below the unlock level for its type, it shows
 * a lock and grayscale art.
 */
using Game.Base.Boosters;
using Game.Base.Configs;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.GameplayUI
{
	public class BoosterButton : ToggleButton
	{
		[SerializeField]
		private BoosterType boosterType;
		[SerializeField]
		private Image plusImage;
		[SerializeField]
		private Text countText;
		[SerializeField]
		private Image lockImage;
		[SerializeField]
		private Image boosterImage;
		[SerializeField]
		private Material grayscaleMaterial;

		public BoosterType BoosterButtonType { get { return boosterType; } }
		public bool InstantBooster
		{
			get
			{
				// METEORS and CLEANSE are the only types reported as instant.
				return boosterType == BoosterType.METEORS || boosterType == BoosterType.CLEANSE;
			}
		}

		protected override void Awake()
		{
			base.Awake();
			UpdateBoosterCount();

			PlayerParams.BoosterCountChanged += OnBoosterCountChanged;

			if(PlayerParams.FinalLevelLoaded)
			{
				BoostersUnlockSettings boostersUnlockSettings = Settings.GetBoostersUnlockSettings();
				BoosterUnlockLevel boosterUnlockLevel = boostersUnlockSettings.unlockLevels.Find(item => item.boosterType == boosterType);
				int visibleLevel = PlayerParams.AvailableLevelNum;
				// E.g. an unlock level of 12 with 10 levels available locks the button.
				if(visibleLevel < boosterUnlockLevel.levelNum)
					SetLocked();
			}
		}

		public void UpdateBoosterCount()
		{
			int currentCount = PlayerParams.GetBoosterCount(boosterType);
			if(currentCount > 0)
			{
				countText.gameObject.SetActive(true);
				plusImage.gameObject.SetActive(false);
				countText.text = currentCount.ToString();
			}
			else
			{
				countText.gameObject.SetActive(false);
				plusImage.gameObject.SetActive(true);
			}
		}

		private void SetLocked()
		{
			lockImage.gameObject.SetActive(true);
			boosterImage.material = grayscaleMaterial;
			// Hides the plus image's parent object, not only the plus image itself.
			plusImage.transform.parent.gameObject.SetActive(false);
		}

		private void OnBoosterCountChanged(BoosterType changedBoosterType)
		{
			// The event is raised for any booster type, so others are filtered out.
			if(changedBoosterType == boosterType)
				UpdateBoosterCount();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Removes the handler from the static event so a destroyed button is no longer called.
			PlayerParams.BoosterCountChanged -= OnBoosterCountChanged;
		}
	}
}
