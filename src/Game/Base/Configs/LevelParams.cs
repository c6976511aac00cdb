/*
 * Serializable per-level settings: a round count and one of three level types.
 */
using System;

namespace Game.Base.Configs
{
	[Serializable]
	public struct LevelParams
	{
		public enum LevelType
		{
			NORMAL = 0,
			NIGHT = 1,
			CAPTAINS = 2,
		}

		public int roundsCount;
		public LevelType levelType;
	}
}
