/*
 * Serializable pair that ties one booster type to a level number.
 */
using System;
using Game.Base.Boosters;

namespace Game.Base.Configs
{
	[Serializable]
	public struct BoosterUnlockLevel
	{
		public BoosterType boosterType;
		public int levelNum;
	}
}
