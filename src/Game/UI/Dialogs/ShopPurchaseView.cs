/*
 * Shows a purchase count next to its icon and makes the icon visible.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Dialogs
{
    public class ShopPurchaseView : MonoBehaviour
    {
        [SerializeField] Text countText;
        [SerializeField] Image icon;
        
        public void Init(int count, Sprite iconSprite)
        {
            countText.text = count.ToString();
            icon.sprite = iconSprite;
            icon.gameObject.SetActive(true);
        }
    }
}
