/*
 * Button that tints its inner image with pressedColor while it is held and restores the original
 * colour on release. PlaceButtonToGrid moves that inner image under buttonPanelForManyPurchases.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.UI.Dialogs
{
    public class ShopPackButton : Button
    {
        [SerializeField] Image innerButton;
        [SerializeField] Color pressedColor;
        [SerializeField] RectTransform buttonPanelForManyPurchases;

        private Color startColor;

        protected override void Awake()
        {
            base.Awake();
            // Captured once in Awake, so every pointer-up restores this colour, overwriting any
            // later change made elsewhere.
            startColor = innerButton.color;
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            innerButton.color = pressedColor;
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            innerButton.color = startColor;
        }

        public void PlaceButtonToGrid()
        {
            innerButton.rectTransform.SetParent(buttonPanelForManyPurchases);
        }
    }
    
}
