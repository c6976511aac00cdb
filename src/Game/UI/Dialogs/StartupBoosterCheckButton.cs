/*
 * Toggle for choosing a startup booster, showing either its stock count or a plus sign, and a
 * checkmark when chosen. Awake wires the click and long-press handlers and subscribes to the
 * static booster-count event, which OnDestroy removes. Awake also locks the button if the player's
 * available level is below the booster's unlock level. Each OnEnable reloads the count and clears
 * the selection. Clicking an unlocked button toggles selection when there is stock or opens the
 * booster shop when there is none, while clicking a locked button shows a fading unlock hint.
 */
using DG.Tweening;
using Game.Base;
using Game.Base.Boosters;
using Game.Base.Configs;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Dialogs
{
    public class StartupBoosterCheckButton : MonoBehaviour
    {
        [SerializeField] protected LongPressButton checkButton;
        [SerializeField] protected Image plusImage;
        [SerializeField] protected Image checkImage;
        [SerializeField] protected Text countText;
        [SerializeField] BoosterType boosterType;
        [SerializeField] Image lockImage;
        [SerializeField] protected Image boosterImage;
        [SerializeField] protected Material grayscaleMaterial;
        [SerializeField] Image boosterUnlockImage;
        
        /// <summary>
        /// Cached stock from PlayerParams, refreshed in OnEnable and on matching count-change
        /// events; Toggle and OnButtonClicked read it.
        /// </summary>
        protected int boosterCount;
        protected bool boosterChecked;
        /// <summary>
        /// Set only by SetLocked during Awake; once set, clicks show the hint and long presses do
        /// nothing.
        /// </summary>
        protected bool locked = false;

        private const string UNLOCK_BOOSTER_TEXT = "booster_locked_hint";
        
        public bool Checked => boosterChecked;
        public BoosterType BoosterType => boosterType;

        protected virtual void Awake()
        {
            checkButton.onClick.AddListener(OnButtonClicked);
            // A long press opens the booster shop for every booster type except
            // STARTUP_ADDITIONAL_MOVES.
            if (boosterType != BoosterType.STARTUP_ADDITIONAL_MOVES)
            {
                checkButton.LongPressEvent.AddListener(OnButtonLongPress);
            }

            PlayerParams.BoosterCountChanged += BoosterCountChanged;
            
            var starterBoostersSettings = Settings.GetBoostersUnlockSettings();
            var boosterSettings = starterBoostersSettings.unlockLevels.Find(item => item.boosterType == boosterType);
            int availableLevelNum = PlayerParams.AvailableLevelNum;
            // Example: an unlock level of 10 with available level 7 locks the button; at available
            // level 10 it stays unlocked.
            if (availableLevelNum < boosterSettings.levelNum)
            {
                SetLocked();
            }
        }

        private void SetLocked()
        {
            locked = true;
            lockImage.gameObject.SetActive(true);
            boosterImage.material = grayscaleMaterial;
            // Hides the plus image's parent container, not just the image.
            plusImage.transform.parent.gameObject.SetActive(false);
        }

        private void BoosterCountChanged(BoosterType boosterType)
        {
            // The event is static and fires for every booster type, so changes to other boosters
            // are ignored.
            if (boosterType != this.boosterType)
            {
                return;
            }

            boosterCount = PlayerParams.GetBoosterCount(boosterType);
            // Only a positive count updates the display; a count that falls to zero leaves it as
            // it was until the next OnEnable.
            if (boosterCount > 0)
            {
                countText.text = boosterCount.ToString();
                countText.enabled = true;
                countText.text = boosterCount.ToString();
                plusImage.enabled = false;
            }
        }

        protected virtual void OnEnable()
        {
            boosterCount = PlayerParams.GetBoosterCount(boosterType);
            if (boosterCount > 0)
            {
                countText.enabled = true;
                countText.text = boosterCount.ToString();
                plusImage.enabled = false;
            }
            else
            {
                countText.enabled = false;
                plusImage.enabled = true;
            }

            // Selection is cleared on every enable, so a choice does not carry over after the
            // object is deactivated.
            boosterChecked = false;
            checkImage.enabled = false;
        }

        private void OnButtonLongPress()
        {
            if (!locked)
            {
                BoosterShopDialog dialog = DialogsController.CreateBoosterShopDialog();
                dialog.InitializeWithData(new BoosterShopDialogData(boosterType, ShopManager.Instance.GetBoosterPacks(boosterType)));
                dialog.Show();
            }
        }
        
        protected virtual void OnButtonClicked()
        {
            if (!locked)
            {
                // Unchecking is always allowed; checking needs stock, and with none the booster
                // shop opens instead.
                if (boosterChecked)
                {
                    boosterChecked = !boosterChecked;
                    Toggle(boosterChecked);
                }
                else if (boosterCount > 0)
                {
                    boosterChecked = !boosterChecked;
                    Toggle(boosterChecked);
                }
                else
                {
                    BoosterShopDialog dialog = DialogsController.CreateBoosterShopDialog();
                    
                    dialog.InitializeWithData(new BoosterShopDialogData(boosterType, ShopManager.Instance.GetBoosterPacks(boosterType)));
                    dialog.Show();
                }
            }
            else
            {
                boosterUnlockImage.gameObject.SetActive(true);
                var text = boosterUnlockImage.GetComponentInChildren<Text>();
                // Alpha is forced to 1 on the image and its text so the hint shows fully opaque
                // even if a fade was under way.
                Color alphaColor = boosterUnlockImage.color;
                alphaColor.a = 1;
                boosterUnlockImage.color = alphaColor;
                alphaColor = text.color;
                alphaColor.a = 1;
                text.color = alphaColor;
                // Killing the tweens on both targets before starting new ones restarts the hint:
                // it stays visible for 3 seconds, then fades over 0.5 seconds.
                DOTween.Kill(boosterUnlockImage);
                DOTween.Kill(text);
                text.DOFade(0, 0.5f).SetDelay(3f);
                boosterUnlockImage.DOFade(0, 0.5f).SetDelay(3f);
                
                var starterBoostersSettings = Settings.GetBoostersUnlockSettings();
                var boosterSettings = starterBoostersSettings.unlockLevels.Find(item => item.boosterType == boosterType);
                // The localized hint is a format string whose first placeholder receives the
                // unlock level.
                text.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue(UNLOCK_BOOSTER_TEXT), boosterSettings.levelNum);
            }

            // Runs after both branches, so any click hides an active booster tutorial.
            if (TutorialMain.Instance.BoosterTutorialActive)
            {
                TutorialMain.Instance.HideBoosterTutorial();
            }
        }

        /// <summary>
        /// Example: with check false and 3 in stock the count shows; with 0 in stock the plus
        /// shows; with check true only the checkmark shows.
        /// </summary>
        protected void Toggle(bool check)
        {
            countText.enabled = !check && boosterCount > 0;
            plusImage.enabled = !check && !(boosterCount > 0);
            checkImage.enabled = check;
        }

        protected virtual void OnDestroy()
        {
            // Unsubscribes from the static event so the destroyed button is no longer called back.
            PlayerParams.BoosterCountChanged -= BoosterCountChanged;
        }
    }
}
