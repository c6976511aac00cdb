/*
 * A location tile in the navigation dialog that reports its configured location type to a callback
 * when clicked, or shows grayscale with a lock icon and a disabled button when locked.
 */
using Game.Base.Configs;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Dialogs
{
    public class NavigationDialogLocationItem : MonoBehaviour
    {
        public delegate void LocationSelectedCallback(LOCATION_TYPE locationType);

        [SerializeField]
        private Image locationImage;

        [SerializeField]
        private Material grayscaleMaterial;

        [SerializeField]
        private Image lockImage;

        [SerializeField]
        private Button locationButton;

        [SerializeField]
        private LOCATION_TYPE locationType;

        public void Init(bool locked, LocationSelectedCallback locationSelectedCallback)
        {
            if (locked)
            {
                SetLocked();
            }
            // The lambda captures the serialized locationType, so each tile reports its own
            // location.
            locationButton.onClick.AddListener(() => { locationSelectedCallback(locationType); });
        }

        private void SetLocked() {
            locationImage.material = grayscaleMaterial;
            lockImage.gameObject.SetActive(true);
            locationButton.enabled = false;
        }
    }
}
