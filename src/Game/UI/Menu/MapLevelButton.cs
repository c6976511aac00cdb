/*
 * Level button on the map: it shows its level number and earned stars, can be blocked, and on
 * click raises the static LevelSelected event with its level number for any subscriber.
 */
using Game.Base.Configs;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Menu
{
    class MapLevelButton : MonoBehaviour
    {
        public static event Action<int> LevelSelected;

        [SerializeField]
        Image blockImage;
        [SerializeField]
        Button selectButton;
        [SerializeField]
        Text levelText;
        [SerializeField]
        Image star1;
        [SerializeField]
        Image star2;
        [SerializeField]
        Image star3;
        [SerializeField]
        Sprite filledStar;

        /// <summary>
        /// Stays -1 until SetLevel runs, and ButtonClicked raises nothing while it is -1.
        /// </summary>
        int level = -1;

        void Awake()
        {
            selectButton.onClick.AddListener(ButtonClicked);
        }

        public void SetBlocked(bool value = true)
        {
            blockImage.enabled = value;
            // A blocked button shows the block image and its Button component is disabled.
            selectButton.enabled = !value;
        }

        public void SetLevel(int level)
        {
            levelText.text = level.ToString();
            this.level = level;
            int stars = PlayerParams.GetStarsForLevel(level);
            // Stars fill in order, so a count of 2 fills the first two. Lower counts don't reset
            // sprites already filled.
            if (stars >= 1)
            {
                star1.sprite = filledStar;
                if (stars >= 2)
                {
                    star2.sprite = filledStar;
                    if (stars >= 3)
                    {
                        star3.sprite = filledStar;
                    }
                }
            }
        }

        void ButtonClicked()
        {
            // Raises the event only when someone is subscribed and a level has been set.
            if (LevelSelected != null && level != -1)
            {
                LevelSelected(level);
            }
        }
    }
}
