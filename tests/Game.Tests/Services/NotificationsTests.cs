using System;
using System.Linq;
using AndroidNotifications;
using Game.Base.Configs;
using SmartLocalization;
using UnityEngine;
using Xunit;

namespace Services
{
	// M16: local notifications rescheduled with the plugin on start, on a life spent and on pause (NotificationsHelper,
	// an object of the start scene kept across scenes).
	public class NotificationsTests : ServicesTest
	{
		static int[] Ids => LocalNotification.Scheduled.Select(notification => notification.id).OrderBy(id => id).ToArray();

		[Fact]
		public void NotificationsAreRescheduledOnStartOnALifeSpentAndOnPause()
		{
			StartToMap(7);

			// Return reminders (the chest one first below level 9) and the next daily reward; lives are full.
			Assert.Equal(new[] { 2, 3, 4, 5, 6, 7, 8, 9, 10 }, Ids);
			ScheduledNotification chest = LocalNotification.Scheduled.Single(notification => notification.id == 10);
			Assert.Equal(LanguageManager.Instance.GetTextValue("notification_return_for_chest"), chest.message);
			Assert.InRange(chest.delay, TimeSpan.FromHours(23), TimeSpan.FromHours(33));

			Assert.True(PlayerParams.ConsumeEnergie());
			ScheduledNotification lives = LocalNotification.Scheduled.Single(notification => notification.id == 1);
			int minutes = ConfigLoader.GetGameSettingsConfig().minutesForEnergieRestore;
			Assert.InRange(lives.delay, TimeSpan.FromMinutes(minutes - 1), TimeSpan.FromMinutes(minutes).Add(TimeSpan.FromHours(9)));

			LocalNotification.Scheduled.Clear();
			Engine.SendApplicationPause(true);
			// Below level 8 the pause adds the reminder to come back in five minutes.
			Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 }, Ids);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
