/*
 * Shows the player's lives and a countdown to the next restore, or to the end of endless energy.
 * Timer is a coroutine that loops about once a second while lives are below the maximum or endless
 * energy is on. It restores lives when their time comes, then shows "Full". Update separately
 * copies the life count into the text every frame. timerActive stops UpdateTimer from starting a
 * second loop, and the endless-energy event restarts the loop.
 */
namespace Game.UI.Menu {
	using System;
	using System.Collections;
	using Game.Base;
	using Game.Base.Configs;
	using UnityEngine;
	using UnityEngine.UI;

	public class HeartsTimer : MonoBehaviour {
		[SerializeField]
		private Text heartsTimerText;
		[SerializeField]
		private Text heartsNumberText;
		[SerializeField]
		private Image endlessEnergieIcon;

		/// <summary>
		/// Last life count shown, compared with PlayerParams.Energie by both Update and Timer to
		/// spot changes.
		/// </summary>
		private int energie;

		private bool timerActive;
		private Coroutine timerCoroutine;

		private const string TIME_FORMAT_MINUTES = "{0:00}:{1:00}";
		private const string TIME_FORMAT_HOURS = "{0:00}:{1:00}:{2:00}";
		private const int FONT_SIZE_NORMAL = 42;
		private const int FONT_SIZE_SMALL = 30;

		private void Awake() {
			energie = PlayerParams.Energie;
			heartsNumberText.text = energie.ToString();

			if (energie < PlayerParams.MaxEnergie || PlayerParams.IsEndlessEnergie) {
				timerCoroutine = StartCoroutine(Timer());
			}
			else {
				heartsTimerText.text = "Full";
			}

			PlayerParams.AddedEndlessEnergie += OnAddedEndlessEnergie;
		}

		public void UpdateTimer() {
			// Starts a countdown only when none is running, such as after lives are spent.
			if (!timerActive) {
				timerCoroutine = StartCoroutine(Timer());
			}
		}

		private IEnumerator Timer() {
			timerActive = true;

			if (PlayerParams.IsEndlessEnergie) {
				heartsNumberText.enabled = false;
				endlessEnergieIcon.enabled = true;

				// The endless-energy tutorial is played once and skipped after it has been passed.
				if (!PlayerParams.GetCustomTutorialEventPassed(TutorialMain.PlayerTutorialEventType.TUTORIAL_ENDLESS_ENERGIE)) {
					TutorialMain.Instance.PlayCustomTutorial(TutorialMain.PlayerTutorialEventType.TUTORIAL_ENDLESS_ENERGIE, null, null, null, GameObject.Find("UICamera").GetComponent<Camera>(), new GameObject[] { gameObject }, null);
				}
			}

			while (energie < PlayerParams.MaxEnergie || PlayerParams.IsEndlessEnergie) {
				// A changed count is shown first, and the loop runs again at once without waiting.
				if (energie != PlayerParams.Energie) {
					energie = PlayerParams.Energie;
					heartsNumberText.text = energie.ToString();
				}
				else if (PlayerParams.IsEndlessEnergie) {
					TimeSpan timeDiff = PlayerParams.EndlessEnergieEndTime - DateTime.Now;

					// TimeSpan.Hours ignores whole days. For example, 1h 5m 3s shows "01:05:03" in
					// the small font, while 0h 4m 9s shows "04:09" in the normal font.
					if (timeDiff.Hours > 0) {
						heartsTimerText.text = string.Format(TIME_FORMAT_HOURS, timeDiff.Hours, timeDiff.Minutes, timeDiff.Seconds);

						if (heartsTimerText.fontSize != FONT_SIZE_SMALL) {
							heartsTimerText.fontSize = FONT_SIZE_SMALL;
						}
					}
					else {
						heartsTimerText.text = string.Format(TIME_FORMAT_MINUTES, timeDiff.Minutes, timeDiff.Seconds);

						if (heartsTimerText.fontSize != FONT_SIZE_NORMAL) {
							heartsTimerText.fontSize = FONT_SIZE_NORMAL;
						}
					}

					yield return new WaitForSeconds(1);
				}
				else {
					// Normal refill mode: the heart count is shown again in place of the endless
					// icon.
					TimeSpan timeDiff = PlayerParams.NextEnergieRestoreTime - DateTime.Now;
					heartsNumberText.enabled = true;
					endlessEnergieIcon.enabled = false;

					if (timeDiff.Hours > 0) {
						heartsTimerText.text = string.Format(TIME_FORMAT_HOURS, timeDiff.Hours, timeDiff.Minutes, timeDiff.Seconds);

						if (heartsTimerText.fontSize != FONT_SIZE_SMALL) {
							heartsTimerText.fontSize = FONT_SIZE_SMALL;
						}
					}
					else {
						heartsTimerText.text = string.Format(TIME_FORMAT_MINUTES, timeDiff.Minutes, timeDiff.Seconds);

						if (heartsTimerText.fontSize != FONT_SIZE_NORMAL) {
							heartsTimerText.fontSize = FONT_SIZE_NORMAL;
						}
					}

					// After a restore there is no wait, so the loop re-checks the lives at once.
					if (DateTime.Now >= PlayerParams.NextEnergieRestoreTime) {
						PlayerParams.TryRestoreEnergie();
						energie = PlayerParams.Energie;
						heartsNumberText.text = energie.ToString();
					}
					else {
						yield return new WaitForSeconds(1);
					}
				}
			}

			// Reached when lives are full and endless energy is off, so the display is reset.
			heartsNumberText.enabled = true;
			endlessEnergieIcon.enabled = false;
			heartsTimerText.text = "Full";
			timerActive = false;
		}

		private void OnAddedEndlessEnergie() {
			// Cleared before the restart so the new Timer run is the only active one.
			timerActive = false;

			if (timerCoroutine != null) {
				StopCoroutine(timerCoroutine);
			}
			timerCoroutine = StartCoroutine(Timer());
		}

		private void Update() {
			if (energie != PlayerParams.Energie) {
				energie = PlayerParams.Energie;
				heartsNumberText.text = energie.ToString();
			}
		}

		private void OnDisable() {
			// Clearing the flag lets a later UpdateTimer call start a new countdown.
			timerActive = false;
		}

		private void OnDestroy() {
			PlayerParams.AddedEndlessEnergie -= OnAddedEndlessEnergie;
		}
	}
}
