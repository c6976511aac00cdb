/*
 * Analytics event kinds, sent to analytics observers along with an optional parameter dictionary;
 * every member has an explicit integer value.
 */
namespace Game.Analytics
{
	public enum AnalyticsEvent
	{
		/// <summary>
		/// NONE is zero, so a field of this type that was never assigned reads as NONE.
		/// </summary>
		NONE = 0,
		LEVEL_WIN = 1,
		LEVEL_LOSE = 2,
		COINS_GAINED_FROM_GAME = 3,
		UNITS_MATCHED = 4,
		HINT_SHOWN = 5,
		REWIND_USED = 6,
		NO_MATCHING_MOVE = 7,
		ATTACK_STARTED = 8,
		LIFE_REQUESTED = 9,
		LIFE_SENT = 10,
		LIFE_RECEIVED = 11,
		LEVEL_START = 12,
		LEVEL_END = 13,
		SHOP_OPENED = 14,
		SHOP_ITEM_CLICKED = 15,
		REWARD_RECEIVED = 16,
		VIRTUAL_PAYMENT = 17,
		PAYMENT_WITH_REAL_CURRENCY = 18,
		VIDEO_AD_WATCHED = 19,
		GAME_OPENED_THROUGH_NOTIFICATION = 20,
		FACEBOOK_CONNECTED = 21,
		TUTORIAL_STEP = 22,
		SOCIAL = 23,
		ADDITIONAL_WAVE_FIRST_PURCHASE = 24,
		BOOSTER_USED = 25,
		DAILY_REWARD = 26,
		CHEST_REWARD = 27,
	}
}
