/*
 * Runs a loading overlay that persists across scenes and is reached through the static Instance.
 * Show sets the night or normal sprite, enables the GraphicRaycaster so the overlay blocks clicks,
 * and fades the image in with DOTween before calling back. Hide fades it out and turns off the
 * click blocking. SetNight must come before Show to change the sprite. The start splash and the
 * update-check text are switched separately by their own methods.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    public class Preloader : MonoBehaviour
    {
        [SerializeField]
        private Image preloaderImage;

        [SerializeField]
        private float fadeDuration;

        [SerializeField]
        private Sprite nightImage;

        [SerializeField]
        private Canvas startSplashCanvas;

        [SerializeField]
        private Image startSplash;

        [SerializeField]
        private Sprite normalImage;

        [SerializeField]
        private Text checkingUpdatesText;

        /// <summary>
        /// Holds the first Preloader that woke. Later copies, for example from a scene that is
        /// loaded again, destroy themselves in Awake.
        /// </summary>
        private static Preloader instance;
        
        private GraphicRaycaster raycaster;
        private bool night;
        
        public static Preloader Instance => instance;

        private void Awake()
        {
            if (instance != null)
            {
                // Only the first instance survives; a duplicate also destroys its own start splash
                // canvas reference.
                Destroy(gameObject);
                Destroy(startSplashCanvas);
                return;
            }

            instance = this;

            raycaster = GetComponent<GraphicRaycaster>();
            DontDestroyOnLoad(gameObject);
            // The splash canvas is marked separately because it is a separate object from this
            // preloader.
            DontDestroyOnLoad(startSplashCanvas);
        }

        public void SetNight(bool night)
        {
            this.night = night;
        }

        public void Show(TweenCallback OnShown)
        {
            if (night)
            {
                preloaderImage.sprite = nightImage;
            }
            else
            {
                preloaderImage.sprite = normalImage;
            }
            
            // The raycaster blocks input under the overlay for the whole fade. OnShown runs only
            // when alpha reaches 1.
            raycaster.enabled = true;
            
            preloaderImage.DOFade(1, fadeDuration).OnComplete(OnShown);
        }

        public void Hide()
        {
            // Input stays blocked until the fade-out completes, not from the moment Hide is
            // called.
            preloaderImage.DOFade(0, fadeDuration).OnComplete(() => raycaster.enabled = false);
            if (checkingUpdatesText.enabled)
            {
                // The text fades and is then disabled, so it stays hidden until
                // ShowCheckUpdatesText(true) turns it back on.
                checkingUpdatesText.DOFade(0, fadeDuration).OnComplete(() => checkingUpdatesText.enabled = false);
            }
        }

        public void ShowStartSplash()
        {
            startSplash.enabled = true;
        }

        public void FadeStartSplash()
        {
            // Sets alpha to 1 first, so the fade always starts from opaque, even after an earlier
            // fade-out.
            var startColor = startSplash.color;
            startColor.a = 1;
            startSplash.color = startColor;
            startSplash.DOFade(0, fadeDuration);
        }

        public void ShowCheckUpdatesText(bool enable)
        {
            checkingUpdatesText.enabled = enable;
        }
    }
}
