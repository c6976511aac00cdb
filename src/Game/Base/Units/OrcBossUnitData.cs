/*
 * Orc boss data: a simple enemy flagged as a boss that never revives, with an added runCols field.
 */
using System;

namespace Game.Base.Units
{
	[Serializable]
	public class OrcBossUnitData : SimpleEnemyUnitData, IBossData
	{
		public int runCols;

		public OrcBossUnitData ()
		{
		}

		public bool WillRevive ()
		{
			return false;
		}
	}
}
