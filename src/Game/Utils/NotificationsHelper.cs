/*
 * When the application is paused, refreshes the scheduled notifications. While the available level
 * number is below 8, it also schedules a return notification. The object persists across scene
 * loads.
 */
using Game.Base;
using Game.Base.Configs;
using Game.ExternalServices.Notifications;
using UnityEngine;

namespace Game.Utils
{
    public class NotificationsHelper : MonoBehaviour
    {
        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }
        public void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                Debug.Log("update notifications on app pause " + pause);
                NotificationsManager.UpdateNotifications();

                if (PlayerParams.AvailableLevelNum < 8)
                {
                    NotificationsManager.ScheduleStartupReturnNotification();
                }
            }
        }
    }
}
