/*
 * A toggleable friend row in a help list. Init stores the friend's id, shows the name, loads the
 * profile picture into the icon when the fetch calls back, checks the toggle and forwards later
 * toggle changes through valueChanged.
 */
using Game.ExternalServices.Facebook;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Dialogs
{
    public class HelpListButton : MonoBehaviour
    {
        [SerializeField]
        private Toggle toggle;

        [SerializeField]
        private Image iconImage;

        [SerializeField]
        private Text nameText;

        private string id;

        public event System.Action<bool> valueChanged;

        public bool Checked
        {
            get
            {
                return toggle.isOn;
            }
            set
            {
                toggle.isOn = value;
            }
        }

        public string UserID
        {
            get
            {
                return id;
            }
        }

        public void Init(string friendName, string id)
        {
            this.id = id;
            nameText.text = friendName;

            FacebookManager.FetchProfilePicture(id,
                iconTexture =>
                {
                    // The sprite covers the whole texture, pivots at its center and uses 1 pixel
                    // per unit.
                    Sprite icon = Sprite.Create(iconTexture, new Rect(0, 0, iconTexture.width, iconTexture.height), Vector2.one * 0.5f, 1f);
                    iconImage.sprite = icon;
                });

            // The toggle is set before the listener below is added, so this initial check does not
            // raise valueChanged.
            toggle.isOn = true;

            // Every later change of the toggle is forwarded, and it is dropped when there are no
            // subscribers.
            toggle.onValueChanged.AddListener(val =>
            {
                if (valueChanged != null)
                {
                    valueChanged(val);
                }
            });
        }
    }
}
