/*
 * Drives a score bar with three star thresholds. SetStarsValues turns the thresholds into
 * fractions of the third star's score, places the stars along the bar and subscribes to
 * ScoresManager.ScoresChanged. Each score change tweens the fill at a constant speed. On every
 * tween step, CheckStars moves the border glow to the fill edge and lights each star whose
 * threshold has been passed. filledStars counts the lit stars and is shared between CheckStars and
 * ResetBarAfterUndo. ProgressBarParticles follows the fill edge once it is initialized.
 */
using DG.Tweening;
using Game.Base;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    public class ProgressBar : MonoBehaviour
    {
        [SerializeField]
        private Image fillImage;

        [SerializeField]
        private float fillSpeed;

        [SerializeField]
        private Sprite filledStarImage;

        [SerializeField]
        private Image star1;
        [SerializeField]
        private Image star2;
        [SerializeField]
        private Image star3;

        [SerializeField]
        private ParticleSystem star1Particles;
        [SerializeField]
        private ParticleSystem star2Particles;
        [SerializeField]
        private ParticleSystem star3Particles;

        [SerializeField]
        private Transform center;
        
        [SerializeField]
        private ProgressBarParticles borderParticles;

        [SerializeField]
        private Image borderImage;

        /// <summary>
        /// Taken from star1 in Awake, so all three stars must start with the empty sprite.
        /// </summary>
        private Sprite emptyStarSprite;
        private float value1;
        private float value2;
        private float value3;

        private Tweener tweener;
        private int maxScoresValue;
        private int filledStars;

        public Vector3 Center => center.position;

        public Transform BorderParticlesTransform => borderParticles.transform;

        private void Awake()
        {
            emptyStarSprite = star1.sprite;
        }
        
        public void SetStarsValues(int star1Value, int star2Value, int star3Value)
        {
            float barWidth = fillImage.rectTransform.rect.width;

            // Thresholds are relative to the third star, so value3 is 1, or 0 for every star when
            // star3Value is 0. Example: 100, 200 and 400 give 0.25, 0.5 and 1.
            value1 = star3Value == 0 ? 0 : star1Value / (float)star3Value;
            value2 = star3Value == 0 ? 0 : star2Value / (float)star3Value;
            value3 = star3Value == 0 ? 0 : star3Value / (float)star3Value;

            float position = value1;
            var anchoredPos = star1.rectTransform.anchoredPosition;
            // A star's x is its fraction times the bar width; with the values above and a width of
            // 800, the stars sit at 200, 400 and 800.
            anchoredPos.x = (float)(position * barWidth);
            star1.rectTransform.anchoredPosition = anchoredPos;
            
            position = value2;
            anchoredPos = star2.rectTransform.anchoredPosition;
            anchoredPos.x = (float)(position * barWidth);
            star2.rectTransform.anchoredPosition = anchoredPos;
            
            position = value3;
            anchoredPos = star3.rectTransform.anchoredPosition;
            anchoredPos.x = (float)(position * barWidth);
            star3.rectTransform.anchoredPosition = anchoredPos;
            
            maxScoresValue = star3Value;
            // The handler is removed again in OnScoresChanged once the bar is full, and in
            // OnDestroy.
            ScoresManager.ScoresChanged += OnScoresChanged;
        }

        public void ResetBarAfterUndo()
        {
            // Jumps straight to the restored score without a tween, then empties each star whose
            // threshold is no longer reached, the highest first.
            fillImage.fillAmount = ScoresManager.Scores / (float)maxScoresValue;
            // The stars are checked from highest to lowest, and filledStars must match each level
            // before it is lowered. This keeps the lit stars a contiguous run starting from star1.
            if (filledStars == 3 && fillImage.fillAmount < value3)
            {
                star3.sprite = emptyStarSprite;
                filledStars--;
            }
            
            if (filledStars == 2 && fillImage.fillAmount < value2)
            {
                star2.sprite = emptyStarSprite;
                filledStars--;
            }  
            if (filledStars == 1 && fillImage.fillAmount < value1)
            {
                star1.sprite = emptyStarSprite;
                filledStars--;
            }
        }
        
        private void OnScoresChanged(int scoresValue)
        {
            // Once the bar is full, it stops listening and ignores any later score changes.
            if (fillImage.fillAmount == 1)
            {
                ScoresManager.ScoresChanged -= OnScoresChanged;
                return;
            }

            // Example: 250 points of 400 gives 0.625. Image.fillAmount is clamped to [0, 1], so a
            // score above the maximum still stops at a full bar.
            float targetValue = scoresValue / (float) maxScoresValue;
            
            if (targetValue == fillImage.fillAmount)
            {
                return;
            }

            // Particles are set up on the first move away from an empty bar, so they start at the
            // bar's left edge.
            if (fillImage.fillAmount == 0)
            {
                borderParticles.Init(fillImage);
            }

            FillTo(targetValue);
        }

        private void FillTo(float value)
        {
            // A running tween is killed with its OnComplete cleared, so the border effects stay on
            // while the bar heads to the new target.
            if (tweener != null && tweener.IsPlaying())
            {
                tweener.OnComplete(null);
                tweener.Kill(false);
            }

            borderParticles.Play();
            borderImage.DOKill(false);
            borderImage.DOFade(1, 0.2f);
            
            // Because the tween is speed-based, fillSpeed is fill per second and the duration
            // grows with the distance. OnUpdate checks the stars on every step.
            this.tweener = fillImage.DOFillAmount(value, fillSpeed)
                .SetEase(Ease.Linear)
                .SetSpeedBased()
                .OnUpdate(CheckStars)
                .OnComplete(() =>
                {
                    borderParticles.Stop();
                    borderImage.DOKill(false);
                    borderImage.DOFade(0, 1);
                });
        }

        private void CheckStars()
        {
            var pos = borderImage.rectTransform.anchoredPosition;
            // Keeps the border image at the current fill edge.
            pos.x = fillImage.rectTransform.rect.width * fillImage.fillAmount;
            borderImage.rectTransform.anchoredPosition = pos;
            // The three checks are independent, so one large step can light several stars in a
            // single update. The filledStars guard keeps effects and sounds from replaying.
            if (fillImage.fillAmount >= value1 && filledStars < 1)
            {
                filledStars++;
                // The sprite swap waits 0.1 s, while the particles and sound start at once.
                Helpers.Invoke(() => star1.sprite = filledStarImage, 0.1f);
                star1Particles.Play();
                AudioManager.Instance.Notify(AudioManager.SoundEvent.STAR1);
            }
            
            if (fillImage.fillAmount >= value2 && filledStars < 2)
            {
                filledStars++;
                Helpers.Invoke(() => star2.sprite = filledStarImage, 0.1f);
                star2Particles.Play();
                AudioManager.Instance.Notify(AudioManager.SoundEvent.STAR2);
            }
            if (fillImage.fillAmount >= value3 && filledStars < 3)
            {
                filledStars++;
                Helpers.Invoke(() => star3.sprite = filledStarImage, 0.1f);
                star3Particles.Play();
                AudioManager.Instance.Notify(AudioManager.SoundEvent.STAR3);
            }
        }
        
        private void OnDestroy()
        {
            ScoresManager.ScoresChanged -= OnScoresChanged;
        }
    }
}
