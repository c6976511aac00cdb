/*
 * Skeleton boss data built on undead data. It can be fully healed, and it revives only while
 * Immortal is true.
 */
using System;

namespace Game.Base.Units
{
	[Serializable]
	public class SkeletonBossUnitData : UndeadUnitData, IBossData
	{
		public SkeletonBossUnitData ()
		{
		}

		public bool Damaged {
			get { return damageTaken > 0; }
		}

		public void Heal ()
		{
			damageTaken = 0;
		}

		public bool WillRevive ()
		{
			return Immortal;
		}
	}
}
