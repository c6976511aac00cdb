/*
 * Controls the start screen's play and Facebook buttons. Awake saves their layout positions and
 * moves them down below it. ShowButtons waits up to 5 seconds for Facebook to initialize, slides
 * the buttons back into place and only then enables them. GoToMap slides them down again, shows
 * the preloader splash and loads the map. LoginToFB passes LoginComplete to the Facebook login
 * prompt.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Game.Base;
using Game.ExternalServices.Facebook;
using Game.UI.Dialogs;

namespace Game.UI
{
    public class StartScreenUI : MonoBehaviour
    {
        [SerializeField]
        private Button playButton;

        [SerializeField]
        private Button facebookButton;

        private Vector2 playButtonPosition;
        private Vector2 fbButtonPosition;
        private const float SPEED = 600;

        private void Awake()
        {
            var playRect = playButton.GetComponent<RectTransform>();
            var fbRect = facebookButton.GetComponent<RectTransform>();
            playButtonPosition = playRect.anchoredPosition;
            fbButtonPosition = fbRect.anchoredPosition;
            // Both buttons end up below their saved positions. Example: play at y=0 and Facebook
            // at y=-150 move to -400 and -700.
            fbRect.anchoredPosition -= new Vector2(0, 400 + playRect.anchoredPosition.y - fbRect.anchoredPosition.y);
            playRect.anchoredPosition -= new Vector2(0, 400);
        }

        public void Show()
        {
            gameObject.SetActive(true);
            // The buttons are disabled so they cannot be pressed until the slide-in finishes.
            playButton.enabled = false;
            facebookButton.enabled = false;
        }

        public void ShowButtons()
        {
            StartCoroutine(ShowCoroutine());
        }

        public void LoginToFB()
        {
            FacebookManager.PromptForLogin(LoginComplete);
        }

        public void GoToMap()
        {
            StartCoroutine(GoToMapCoroutine());
        }

        private void LoginComplete(FacebookManager.SEND_REQUEST_RESULT loginResult)
        {
            // The login state is checked whatever the result is. ERROR offers a retry through
            // LoginToFB, and any other result without a login does nothing.
            if (Facebook.Unity.FB.IsLoggedIn)
            {
                facebookButton.gameObject.SetActive(false);

                FacebookConnectSuccessDialog dialog = DialogsController.CreateFacebookConnectSuccessDialog();
                var data = new FacebookConnectSuccessDialogData(null);
                dialog.InitializeWithData(data);
                dialog.Show();
            }
            else if (loginResult == FacebookManager.SEND_REQUEST_RESULT.ERROR)
            {
                DialogsController.ShowNoConnectionDialog(LoginToFB);
            }
        }

        private System.Collections.IEnumerator ShowCoroutine()
        {
            float startTime = Time.time;
            Debug.Log($"fb initialized: { Facebook.Unity.FB.IsInitialized}");
            // Polls once per frame for up to 5 seconds, then carries on even if Facebook has not
            // initialized.
            while (!Facebook.Unity.FB.IsInitialized && Time.time - startTime <= 5)
            {
                yield return true;
            }
            Debug.Log($"fb initialized: {Facebook.Unity.FB.IsInitialized}");
            // The first click disables the play button so it cannot be pressed twice.
            playButton.onClick.AddListener(() =>
            {
                playButton.enabled = false;
            });

            AudioManager.Instance.Notify(AudioManager.MusicEvent.MAP_OPEN);
            
            if (Facebook.Unity.FB.IsLoggedIn)
            {
                facebookButton.gameObject.SetActive(false);
            }

            yield return new WaitForSeconds(1);
            
            Debug.Log($"start showing buttons");
            RectTransform playButtonTransform = playButton.GetComponent<RectTransform>();
            RectTransform fbButtonTransform = facebookButton.GetComponent<RectTransform>();

            // Speed-based tweens move at SPEED units per second, with the Facebook button starting
            // 0.05 s later. Only the play button's tween is awaited.
            var tweener = playButtonTransform.DOAnchorPos(playButtonPosition, SPEED).SetSpeedBased();
            yield return new WaitForSeconds(0.05f);
            fbButtonTransform.DOAnchorPos(fbButtonPosition, SPEED).SetSpeedBased();

            while (tweener.IsPlaying())
            {
                yield return true;
            }

            Debug.Log($"buttons shown");

            playButton.enabled = true;
            facebookButton.enabled = true;
        }

        private System.Collections.IEnumerator GoToMapCoroutine()
        {
            RectTransform playButtonTransform = playButton.GetComponent<RectTransform>();
            RectTransform fbButtonTransform = facebookButton.GetComponent<RectTransform>();
            // Uses the same offsets as Awake, measured from the buttons' current positions.
            Vector2 fbButtonPosition = fbButtonTransform.anchoredPosition - new Vector2(0, 400 + playButtonTransform.anchoredPosition.y - fbButtonTransform.anchoredPosition.y);
            Vector2 playButtonPosition = playButtonTransform.anchoredPosition - new Vector2(0, 400);

            fbButtonTransform.DOAnchorPos(fbButtonPosition, SPEED).SetSpeedBased();
            yield return new WaitForSeconds(0.05f);
            var tweener = playButtonTransform.DOAnchorPos(playButtonPosition, SPEED).SetSpeedBased();

            while (tweener.IsPlaying())
            {
                yield return true;
            }

            // The splash is shown before the scene switch, so it covers the change.
            Preloader.Instance.ShowStartSplash();
            
            ScenesNavigator.GoToMapImmediately();
        }
    }
}
