/*
 * Drives a dialog that slides its panel in from above and fades a blackout overlay using DOTween,
 * typed by the data it is initialized with. InitializeWithData must run before Show: the first
 * call wires the buttons and later calls go through Reset. Show shifts the panel up by its own
 * height and tweens it back down. Close tweens it up again, and on completion deactivates the
 * object, restores the position and reports whether the dialog was accepted. The visible flag,
 * cleared at the start of hiding, makes repeated closes return early.
 */
using DG.Tweening;
using Game.Base;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Dialogs
{
    public abstract class DialogBase<T> : DialogBase where T : IDialogData
    {
        [SerializeField]
        protected Button acceptButton;

        [SerializeField]
        protected Button dismissButton;

        [SerializeField]
        private Image blackoutImage;

        /// <summary>
        /// Alpha the blackout image fades to while the dialog is shown; hiding fades it back to
        /// zero.
        /// </summary>
        [SerializeField]
        private float targetBlackout = 0.63f;

        [SerializeField]
        protected RectTransform parentPanel;

        private bool visible;

        protected bool initialized;

        protected const float SHOWHIDE_DURATION = 0.3f;

        public bool Visible
        {
            get
            {
                return this.visible;
            }
        }

        public void Preload()
        {
            base.StartCoroutine(this.PreloadCoroutine());
        }

        /// <summary>
        /// Starts a one-second tween on the panel, waits until the end of the frame, kills it
        /// without completing it, puts the panel back at its saved position and deactivates the
        /// dialog.
        /// </summary>
        private IEnumerator PreloadCoroutine()
        {
            Vector2 position = this.parentPanel.anchoredPosition;
            Tweener t = this.parentPanel.DOAnchorPosY(this.parentPanel.anchoredPosition.y - 1f, 1f, false);
            yield return new WaitForEndOfFrame();
            t.Kill(false);
            this.parentPanel.anchoredPosition = position;
            base.gameObject.SetActive(false);
            yield break;
        }

        /// <summary>
        /// Any later call runs Reset instead of FirstInitialize, so button listeners are added only
        /// once per instance.
        /// </summary>
        public virtual void InitializeWithData(T dialogData)
        {
            if (this.initialized)
            {
                this.Reset();
            }
            else
            {
                this.FirstInitialize();
            }
            this.initialized = true;
        }

        protected virtual void FirstInitialize()
        {
            if (this.acceptButton != null)
            {
                this.acceptButton.onClick.AddListener(new UnityEngine.Events.UnityAction(this.Accept));
            }
            if (this.dismissButton != null)
            {
                this.dismissButton.onClick.AddListener(new UnityEngine.Events.UnityAction(this.Dismiss));
            }
            // Passing true also gathers buttons on inactive children. Every button, including
            // accept and dismiss, gets the click sound.
            Button[] componentsInChildren = base.GetComponentsInChildren<Button>(true);
            for (int i = 0; i < componentsInChildren.Length; i++)
            {
                componentsInChildren[i].onClick.AddListener(delegate ()
                {
                    AudioManager.Instance.Notify(AudioManager.SoundEvent.BUTTON_CLICK, false, false);
                });
            }
        }

        public override void Hide()
        {
            this.Close(false);
        }

        public override void Show()
        {
            // Show refuses to run until InitializeWithData has set initialized.
            if (!this.initialized)
            {
                Debug.LogError("window was not initialized");
                return;
            }
            base.gameObject.SetActive(true);
            if (this.blackoutImage)
            {
                // Dividing by Time.timeScale keeps the scaled duration matched to the game speed:
                // at a scale of 0.5 the tween is given 0.6 scaled seconds.
                this.blackoutImage.DOFade(this.targetBlackout, SHOWHIDE_DURATION / Time.timeScale);
            }
            if (this.parentPanel)
            {
                float num = this.parentPanel.rect.height;
                // The panel is first moved up by its height, for example from y 0 to 400 with a
                // height of 400. PlayShowAnimation then reads that raised position and tweens back
                // to 400 minus 400, which is 0.
                this.parentPanel.anchoredPosition = new Vector2(this.parentPanel.anchoredPosition.x, this.parentPanel.anchoredPosition.y + num);
                this.PlayShowAnimation().OnComplete(new TweenCallback(this.OnShown));
            }
            base.gameObject.SetActive(true);
            this.PlayAppearenceSound();
            this.visible = true;
        }

        /// <summary>
        /// Relies on Show having raised the panel first, since the target is the current y minus
        /// the height.
        /// </summary>
        protected virtual Tweener PlayShowAnimation()
        {
            float num = this.parentPanel.rect.height;
            return this.parentPanel.DOAnchorPosY(this.parentPanel.anchoredPosition.y - num, SHOWHIDE_DURATION / Time.timeScale, false).SetEase(Ease.OutBack, 1f);
        }

        protected virtual void PlayAppearenceSound()
        {
            AudioManager.Instance.Notify(AudioManager.SoundEvent.WINDOW_SHOW, false, false);
        }

        protected virtual void Reset()
        {
            this.initialized = false;
        }

        protected virtual void OnDismiss() { }
        protected virtual void OnAccept() { }

        protected virtual void OnShown() { }

        protected void Close(bool accepted)
        {
            if (!this.visible)
            {
                return;
            }
            if (this.blackoutImage)
            {
                this.blackoutImage.DOFade(0f, SHOWHIDE_DURATION / Time.timeScale);
            }

            if (this.parentPanel)
            {
                float offset = this.parentPanel.rect.height;
                // The height is captured before the tween starts. The completion callback
                // subtracts it to return the panel to its resting position, so the next Show
                // starts from the same baseline.
                this.PlayHideAnimation().OnComplete(delegate()
                {
                    base.gameObject.SetActive(false);
                    this.parentPanel.anchoredPosition = new Vector2(this.parentPanel.anchoredPosition.x, this.parentPanel.anchoredPosition.y - offset);
                    this.OnDialogHidden(accepted);
                });
            }
            AudioManager.Instance.Notify(AudioManager.SoundEvent.WINDOW_HIDE, false, false);
            // The flag is cleared at once rather than when the tween ends, so a second Close
            // during the hide animation returns early.
            this.visible = false;
        }

        protected virtual Tweener PlayHideAnimation()
        {
            float num = this.parentPanel.rect.height;
            return this.parentPanel.DOAnchorPosY(this.parentPanel.anchoredPosition.y + num, SHOWHIDE_DURATION / Time.timeScale, false).SetEase(Ease.InBack, 1f);
        }

        protected virtual void OnDialogHidden(bool accepted) { }

        /// <summary>
        /// Toggles only the Button components' enabled state; the GameObjects stay active.
        /// </summary>
        protected void SetCloseButtonsEnabled(bool value)
        {
            if (this.acceptButton != null)
            {
                this.acceptButton.enabled = value;
            }
            if (this.dismissButton != null)
            {
                this.dismissButton.enabled = value;
            }
        }

        private void Accept()
        {
            // The subclass hook runs before Close, while the dialog is still marked visible.
            this.OnAccept();
            this.Close(true);
        }

        private void Dismiss()
        {
            this.OnDismiss();
            this.Close(false);
        }

        protected virtual void OnDestroy() { }

        ~DialogBase() { }
    }
}
