/*
 * Hides the map chest once the player is past level 10 or has finished the chest tutorial.
 */
using Game.Base;
using Game.Base.Configs;
using UnityEngine;

namespace Game.UI.Menu
{
    public class MapChestItem : MonoBehaviour
    {
        void Awake()
        {
            if (PlayerParams.AvailableLevelNum > 10 || PlayerParams.GetCustomTutorialEventPassed(TutorialMain.PlayerTutorialEventType.TUTORIAL_CHEST))
            {
                gameObject.SetActive(false);
            }
        }
    }
}
