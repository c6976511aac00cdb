/*
 * Offers the player an additional wave, either for a price or, until the wave tutorial is done,
 * for free. InitializeWithData sets the price text and picks which label to show. OnShown starts
 * the tutorial when it is still pending. The buy button either pays through ShopManager or
 * completes the tutorial, and listeners learn the outcome through the Accepted and Cancelled
 * events.
 */
using System;
using System.Collections.Generic;
using Game.Analytics;
using Game.Base;
using Game.Base.Configs;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Dialogs
{
    public class ContinueDialog : DialogBase<ContinueDialogData>, IAnalyticsEventSender
    {
        /// <summary>
        /// Cancelled fires from OnDialogHidden when the dialog is hidden without acceptance.
        /// Accepted fires from the buy handler just before Close(true).
        /// </summary>
        public event Action Cancelled;
        public event Action Accepted;

        [SerializeField]
        private GameObject freeTextObject;
        [SerializeField]
        private GameObject priceParent;
        [SerializeField]
        private Text priceText;

        [SerializeField]
        private Button buyButton;

        private List<IAnalyticsObserver> analyticsObservers = new List<IAnalyticsObserver>();

        public ContinueDialog()
            : base()
        {


        }

        public override void InitializeWithData(ContinueDialogData dialogData)
        {
            base.InitializeWithData(dialogData);
            // The price is written even in tutorial mode, where its parent is hidden and the free
            // label shows instead.
            this.priceText.text = ShopManager.Instance.AdditionalWavePrice.ToString();

            if (!PlayerParams.WaveTutorialComplete)
            {
                priceParent.SetActive(false);
                freeTextObject.SetActive(true);
            }
            else
            {
                priceParent.SetActive(true);
                freeTextObject.SetActive(false);
            }
        }

        protected override void FirstInitialize()
        {
            base.FirstInitialize();
            this.buyButton.onClick.AddListener(this.OnWaveBuyClicked);

            ObserversRegisterer.RegisterAnalyticsEventSenders(this);
        }

        protected override void PlayAppearenceSound()
        {
            AudioManager.Instance.Notify(AudioManager.MusicEvent.ASK_CONTINUE);
        }

        private void OnWaveBuyClicked()
        {
            // Paid path: if BuyAdditionalWave returns false, the dialog stays open and Accepted is
            // not raised.
            if (PlayerParams.WaveTutorialComplete)
            {
                if (ShopManager.Instance.BuyAdditionalWave())
                {
                    if (this.Accepted != null)
                        this.Accepted.Invoke();
                    Close(true);
                }
            }
            else
            {
                // Free path, taken only while the tutorial flag is unset. It reports the first
                // purchase, marks the tutorial done so later dialogs charge, and advances the
                // tutorial step.
                NotifyObservers(AnalyticsEvent.ADDITIONAL_WAVE_FIRST_PURCHASE, new Dictionary<AnalyticsEventParam, object>());

                PlayerParams.WaveTutorialComplete = true;
                TutorialMain.Instance.CompleteStep();

                if (this.Accepted != null)
                    this.Accepted.Invoke();
                Close(true);
            }
        }

        protected override void OnShown()
        {
            base.OnShown();

            if (!PlayerParams.WaveTutorialComplete)
            {
                TutorialMain.Instance.PlayAdditionalWaveTutorial();
            }
        }

        protected override void OnDialogHidden(bool accepted)
        {
            base.OnDialogHidden(accepted);
            // Only a hide with accepted false raises Cancelled.
            if (!accepted)
            {
                if (Cancelled != null)
                    Cancelled.Invoke();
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
    }
}
