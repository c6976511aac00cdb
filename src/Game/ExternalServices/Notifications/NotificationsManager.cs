/*
 * Schedules local notifications for lives refill, the daily reward, a series of return reminders
 * and a short startup reminder, all from current PlayerParams state. UpdateNotifications is the
 * main entry point: it clears pending notifications and then, if the player allows pushes,
 * schedules return reminders, lives restore and daily reward in that order. Each scheduler picks a
 * target DateTime, passes it through CorrectTime to move times before 09:00 to 09:00, and asks
 * PlayWithSound whether to ring. ScheduleStartupReturnNotification is a separate public entry
 * point that UpdateNotifications does not call.
 */
using System;

using SmartLocalization;

using AndroidNotifications;
using Game.Base;
using Game.Base.Configs;

namespace Game.ExternalServices.Notifications
{
    public static class NotificationsManager
    {
        #region Constants

        //Notification IDs
        private const int LIVES_NOTIFICATION_ID = 1;

        /// <summary>
        /// One ID per return-reminder offset; ScheduleReturnNotifications pairs each with the text
        /// key of the same day.
        /// </summary>
        private const int DAY_1_NOTIFICATION_ID = 2;
        private const int DAY_2_NOTIFICATION_ID = 3;
        private const int DAY_5_NOTIFICATION_ID = 4;
        private const int DAY_10_NOTIFICATION_ID = 5;
        private const int DAY_20_NOTIFICATION_ID = 6;
        private const int DAY_30_NOTIFICATION_ID = 7;
        private const int DAY_60_NOTIFICATION_ID = 8;
        private const int DAILY_REWARD_NOTIFICATION_ID = 9;

        private const int START_RETURN_FOR_CHEST_NOTIFICATION_ID = 10;
        private const int STARTUP_RETURN_NOTIFICATION_ID = 11;

        /// <summary>
        /// Public level threshold: ScheduleStartupReturnNotification only fires for players whose
        /// AvailableLevelNum is below it.
        /// </summary>
        public const int QUESTS_UNLOCK_LEVEL = 8;

        //Texts Keys
        private const string DAILY_REWARD_TEXT_KEY = "notification_daily_reward";

        private const string LIVES_RESTORE_NOTIFICATIONS_TEXT_KEY = "notification_lives";

        private const string DAY_1_NOTIFICATION_TEXT_KEY = "notification_day1";
        private const string DAY_2_NOTIFICATION_TEXT_KEY = "notification_day2";
        private const string DAY_5_NOTIFICATION_TEXT_KEY = "notification_day5";
        private const string DAY_10_NOTIFICATION_TEXT_KEY = "notification_day10";
        private const string DAY_20_NOTIFICATION_TEXT_KEY = "notification_day20";
        private const string DAY_30_NOTIFICATION_TEXT_KEY = "notification_day30";
        private const string DAY_60_NOTIFICATION_TEXT_KEY = "notification_day60";

        private const string STARTUP_RETURN_NOTIFICATION_TEXT_KEY = "notification_return_on_startup";
        private const string START_RETURN_FOR_CHEST_NOTIFICATION_TEXT_KEY = "notification_return_for_chest";

        #endregion

        #region Private methods

        /// <summary>
        /// Works out how long until energy is full and schedules a single notification for that
        /// moment; nothing is scheduled when energy is already at or above max. Example: MaxEnergie
        /// 5, Energie 2, 30 minutes per point, next point due in 10 minutes gives 600 s for the
        /// pending point plus 2 × 30 × 60 = 3600 s, so 4200 s (70 minutes).
        /// </summary>
        private static void UpdateLivesRestoreNotifications()
        {
            int pointsToRestore = PlayerParams.MaxEnergie - PlayerParams.Energie;
            if (pointsToRestore <= 0)
            {
                return;
            }

            int timeInSeconds = 0;
            int timeForRestore = ConfigLoader.GetGameSettingsConfig().minutesForEnergieRestore;

            //Формируем сообщение для восстановления первого life
            if (PlayerParams.NextEnergieRestoreTime > System.DateTime.Now)
            {
                timeInSeconds += (int)(PlayerParams.NextEnergieRestoreTime - System.DateTime.Now).TotalSeconds;
                pointsToRestore--;
            }

            timeInSeconds += pointsToRestore * timeForRestore * 60;
            TimeSpan delay = new TimeSpan(0, 0, timeInSeconds);

            ScheduleLivesRestoreNotification(delay);
        }

        /// <summary>
        /// The delay is recomputed after CorrectTime because the target may have been moved forward
        /// to 09:00. Example: a refill due at 03:20 is delivered at 09:00 the same day.
        /// </summary>
        private static void ScheduleLivesRestoreNotification(TimeSpan delay)
        {
            if (!PlayerParams.AllowPushes)
            {
                return;
            }

            string text = LanguageManager.Instance.GetTextValue(LIVES_RESTORE_NOTIFICATIONS_TEXT_KEY);

            DateTime playTime = DateTime.Now.Add(delay);
            playTime = CorrectTime(playTime);
			
            delay =  playTime - DateTime.Now;

            bool playWithSound = PlayWithSound(playTime);
            // playWithSound fills both boolean flags that follow the colour, so both are off for
            // quiet-hours times.
            LocalNotification.SendNotification(LIVES_NOTIFICATION_ID, delay, UnityEngine.Application.productName, text, new UnityEngine.Color32(0x18, 0x87, 0xd9, 0xff), playWithSound, playWithSound, true);
            UnityEngine.Debug.Log("schedule notification on " + playTime);
        }

        /// <summary>
        /// Clearing comes before the AllowPushes check, so when pushes are off this still removes
        /// pending notifications and schedules nothing new.
        /// </summary>
        public static void UpdateNotifications()
        {
            LocalNotification.ClearNotifications();

            if (!PlayerParams.AllowPushes)
            {
                return;
            }

            ScheduleReturnNotifications();
            UpdateLivesRestoreNotifications();
            ScheduleDailyRewardNotification();
        }

        /// <summary>
        /// Only runs once the player is past level 6 and only while the reward is not already
        /// claimable. It targets midnight after the day of the last claim, which CorrectTime then
        /// moves to 09:00. Example: a claim at 14:00 on one day gives 00:00 the next day, then
        /// 09:00, with sound. If that midnight has already passed, nothing is scheduled.
        /// </summary>
        private static void ScheduleDailyRewardNotification()
        {
            if (PlayerParams.AvailableLevelNum <= 6 || PlayerParams.DailyRewardAvailable)
            {
                return;
            }

            DateTime playTime = PlayerParams.LastDailyRewardReceiveTime.Date.AddDays(1);
            if (playTime <= DateTime.Now)
            {
                return;
            }

            playTime = CorrectTime(playTime);
            bool playWithSound = PlayWithSound(playTime);

            TimeSpan delay = playTime - DateTime.Now;
            string text = LanguageManager.Instance.GetTextValue(DAILY_REWARD_TEXT_KEY);
            LocalNotification.SendNotification(DAILY_REWARD_NOTIFICATION_ID, delay, UnityEngine.Application.productName, text, new UnityEngine.Color32(0x18, 0x87, 0xd9, 0xff), playWithSound, playWithSound, true);
        }

        /// <summary>
        /// Reminders fall 1, 2, 5, 10, 20, 30 and 60 days from now. Below level 9 an extra chest
        /// reminder takes day 1, and notificationsRebaseDay shifts all the others one day later, to
        /// 2, 3, 6, 11, 21, 31 and 61.
        /// </summary>
        private static void ScheduleReturnNotifications()
        {
            if (!PlayerParams.AllowPushes)
            {
                return;
            }

            int notificationsRebaseDay = 0;
            string message;

            if (PlayerParams.AvailableLevelNum < 9)
            {
                message = LanguageManager.Instance.GetTextValue(START_RETURN_FOR_CHEST_NOTIFICATION_TEXT_KEY);
                ScheduleReturnNotification(message, 1, START_RETURN_FOR_CHEST_NOTIFICATION_ID);
                notificationsRebaseDay++;
            }

            message = LanguageManager.Instance.GetTextValue(DAY_1_NOTIFICATION_TEXT_KEY);
            ScheduleReturnNotification(message, 1 + notificationsRebaseDay, DAY_1_NOTIFICATION_ID);

            message = LanguageManager.Instance.GetTextValue(DAY_2_NOTIFICATION_TEXT_KEY);
            ScheduleReturnNotification(message, 2 + notificationsRebaseDay, DAY_2_NOTIFICATION_ID);

            message = LanguageManager.Instance.GetTextValue(DAY_5_NOTIFICATION_TEXT_KEY);
            ScheduleReturnNotification(message, 5 + notificationsRebaseDay, DAY_5_NOTIFICATION_ID);

            message = LanguageManager.Instance.GetTextValue(DAY_10_NOTIFICATION_TEXT_KEY);
            ScheduleReturnNotification(message, 10 + notificationsRebaseDay, DAY_10_NOTIFICATION_ID);

            message = LanguageManager.Instance.GetTextValue(DAY_20_NOTIFICATION_TEXT_KEY);
            ScheduleReturnNotification(message, 20 + notificationsRebaseDay, DAY_20_NOTIFICATION_ID);

            message = LanguageManager.Instance.GetTextValue(DAY_30_NOTIFICATION_TEXT_KEY);
            ScheduleReturnNotification(message, 30 + notificationsRebaseDay, DAY_30_NOTIFICATION_ID);
            message = LanguageManager.Instance.GetTextValue(DAY_60_NOTIFICATION_TEXT_KEY);
            ScheduleReturnNotification(message, 60 + notificationsRebaseDay, DAY_60_NOTIFICATION_ID);
        }

        /// <summary>
        /// A fixed five-minute delay with no CorrectTime, so it can land at night; PlayWithSound
        /// then turns its sound off.
        /// </summary>
        public static void ScheduleStartupReturnNotification()
        {
            if (PlayerParams.AvailableLevelNum < QUESTS_UNLOCK_LEVEL)
            {
                var playTime = DateTime.Now.AddMinutes(5);
				
                TimeSpan delay = playTime - DateTime.Now;
                bool playWithSound = PlayWithSound(playTime);
                LocalNotification.SendNotification(STARTUP_RETURN_NOTIFICATION_ID, delay, UnityEngine.Application.productName, LanguageManager.Instance.GetTextValue(STARTUP_RETURN_NOTIFICATION_TEXT_KEY), new UnityEngine.Color32(0x18, 0x87, 0xd9, 0xff), playWithSound, playWithSound, true);
                UnityEngine.Debug.Log("schedule notification on " + playTime);
            }
        }

        /// <summary>
        /// Keeps the current time of day on the target date unless that time is before 09:00.
        /// Example: called at 07:30 with addDays 2, it fires at 09:00 two days later.
        /// </summary>
        private static void ScheduleReturnNotification(string message, int addDays, int notificationId)
        {
            DateTime playTime = DateTime.Now.AddDays(addDays);
            playTime = CorrectTime(playTime);
			
            TimeSpan delay = playTime - DateTime.Now;
            
            bool playWithSound = PlayWithSound(playTime);
            LocalNotification.SendNotification(notificationId, delay, UnityEngine.Application.productName, message, new UnityEngine.Color32(0x18, 0x87, 0xd9, 0xff), playWithSound, playWithSound, true);
            UnityEngine.Debug.Log("schedule notification on " + playTime);
        }

        /// <summary>
        /// Hours 0 to 8 move to 09:00 on the same date; hours 9 to 23 are returned unchanged.
        /// Example: 07:45 becomes 09:00, while 22:30 stays 22:30.
        /// </summary>
        private static DateTime CorrectTime(DateTime playTime)
        {
            if (playTime.TimeOfDay.Hours < 9 && playTime.TimeOfDay.Hours >= 0)
            {
                playTime = playTime.Date.AddHours(9);
            }

            return playTime;
        }

        /// <summary>
        /// Quiet hours are 21:00 to 08:59. Because CorrectTime removes hours 0 to 8, corrected
        /// times can only be silent between 21:00 and 23:59.
        /// </summary>
        private static bool PlayWithSound(DateTime playTime)
        {
            if (playTime.TimeOfDay.Hours >= 21 || playTime.TimeOfDay.Hours < 9)
            {
                return false;
            }

            return true;
        }

#endregion
    }
}
