/*
 * A mail-list letter entry for a life gift, a life request or a help gift, with a localized
 * message and the sender's profile picture. Initialize must run first: it stores the type and IDs
 * that the read-only properties expose, picks the text key and icon by type, and makes the follow
 * component snap instantly. SetDelayedFollow turns following off, then turns it back on after a
 * wait with snapping off. Remove slides the follow item right and then destroys this object, whose
 * OnDestroy also destroys the dummy list item and the follow item.
 */
namespace Game.UI.Dialogs
{
    using System.Collections;
    using DG.Tweening;
    using Game.Utils;
    using SmartLocalization;
    using UnityEngine;
    using UnityEngine.UI;

    public class PostDialogLetter : MonoBehaviour
    {
        private const string SEND_LIFES_TEXT_KEY = "send_life_message";

        private const string SEND_HELP_TEXT_KEY = "send_help_message";

        private const string GET_LIFES_TEXT_KEY = "ask_life_message";

        public Follow followItem;

        [SerializeField]
        private float removeAnimationTime = 0.5f;

        [SerializeField]
        private Transform dummyListItem;

        [SerializeField]
        private Text letterText;

        [SerializeField]
        private Image playerIcon;

        [SerializeField]
        private Image letterIconLife;

        [SerializeField]
        private Image sendHelpIcon;

        [SerializeField]
        private Sprite sendLifesIcon;

        [SerializeField]
        private Sprite getLifesIcon;

        private PostDialogLetter.DialogType dialogType;

        private string requestID;

        private string fromUserID;

        public float RemoveAnimationTime
        {
            get
            {
                return this.removeAnimationTime;
            }
        }

        public PostDialogLetter.DialogType Type
        {
            get
            {
                return this.dialogType;
            }
        }

        public string RequestID
        {
            get
            {
                return this.requestID;
            }
        }

        public string UserID
        {
            get
            {
                return this.fromUserID;
            }
        }

        /// <summary>
        /// Every case stores the type and IDs first, so the properties reflect the call even when
        /// the type is unrecognised.
        /// </summary>
        public void Initialize(PostDialogLetter.DialogType type, string requestID, string fromUserID, string fromUserName)
        {
            this.dialogType = type;
            this.requestID = requestID;
            this.fromUserID = fromUserID;
            string textKey = null;
            Sprite spriteIcon = null;
            switch (type)
            {
                case PostDialogLetter.DialogType.SEND_LIFE:
                    textKey = "send_life_message";
                    spriteIcon = this.sendLifesIcon;
                    break;
                // Help letters show the separate help icon instead of the life icon, so no sprite
                // is chosen and spriteIcon stays null.
                case PostDialogLetter.DialogType.SEND_HELP:
                    this.letterIconLife.gameObject.SetActive(false);
                    this.sendHelpIcon.gameObject.SetActive(true);
                    textKey = "send_help_message";
                    break;
                case PostDialogLetter.DialogType.GET_LIFE:
                    textKey = "ask_life_message";
                    spriteIcon = this.getLifesIcon;
                    break;
                // An unrecognised type returns before any text or picture is set.
                default:
                    return;
            }
            // Only the life cases reach here with a sprite, and they hide the help icon.
            if (type != PostDialogLetter.DialogType.SEND_HELP)
            {
                this.letterIconLife.sprite = spriteIcon;
                this.sendHelpIcon.gameObject.SetActive(false);
            }
            string text = fromUserName;
            // The sender's name fills the {0} placeholder of the localized message.
            this.letterText.text = string.Format(LanguageManager.Instance.GetTextValue(textKey), text);
            this.followItem.instantFollow = true;
            // The picture arrives through a callback, possibly after this letter was destroyed.
            Game.ExternalServices.Facebook.FacebookManager.FetchProfilePicture(fromUserID, delegate (Texture2D iconTexture)
            {
                // Unity's overloaded null check is true for destroyed objects, so a late callback
                // does nothing.
                if (this == null || this.playerIcon == null)
                {
                    return;
                }
                // The sprite covers the whole texture, pivots at its centre and uses one pixel per
                // unit.
                Sprite sprite = Sprite.Create(iconTexture, new Rect(0f, 0f, (float)iconTexture.width, (float)iconTexture.height), new Vector2(0.5f, 0.5f), 1f);
                this.playerIcon.sprite = sprite;
            });
        }

        public void SetDelayedFollow(float wait)
        {
            this.followItem.enabled = false;
            base.StartCoroutine(this.SetFollowCoroutine(wait));
        }

        public void Remove(float animationDelay)
        {
            this.followItem.enabled = false;
            RectTransform m_rectTransform = this.followItem.GetComponent<RectTransform>();
            // The item moves right by twice its width, linearly, after the delay; for example, a
            // 300-wide item at x 0 ends at x 600.
            m_rectTransform.DOAnchorPosX(m_rectTransform.anchoredPosition.x + m_rectTransform.rect.width * 2f, this.removeAnimationTime, false).SetEase(Ease.Linear).SetDelay(animationDelay).OnComplete(delegate
            {
                // Destroying the letter runs OnDestroy, which removes the dummy list item and the
                // follow item with it.
                UnityEngine.Object.Destroy(base.gameObject);
            });
        }

        private void OnDestroy()
        {
            UnityEngine.Object.Destroy(this.dummyListItem.gameObject);
            UnityEngine.Object.Destroy(this.followItem.gameObject);
        }

        /// <summary>
        /// Following stays off for the given seconds, then resumes with smooth movement instead of
        /// instant snapping.
        /// </summary>
        private IEnumerator SetFollowCoroutine(float wait)
        {
            yield return new WaitForSeconds(wait);
            this.followItem.enabled = true;
            this.followItem.instantFollow = false;
            yield break;
        }

        public enum DialogType
        {
            SEND_LIFE,

            GET_LIFE,

            SEND_HELP
        }
    }
}
