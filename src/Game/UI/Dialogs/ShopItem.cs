/*
 * Holds the pack and coin views of one shop slot. SetImage moves the given image under packParent,
 * shows it and centres it on its anchors, and Reset passes on to both views.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Dialogs
{
    public class ShopItem : MonoBehaviour
    {
        [SerializeField] RectTransform packParent;
        public ShopPackView shopPack;
        public ShopCoinsPackView coinsPack;

        public void SetImage(RectTransform image)
        {
            image.transform.SetParent(packParent);
            image.gameObject.SetActive(true);
            
            image.anchoredPosition = Vector2.zero;
        }

        public void Reset()
        {
            shopPack.Reset();
            coinsPack.Reset();
        }
    }
}
