/*
 * Ogre boss data: a mighty unit flagged as a boss that never revives.
 */
using System;

namespace Game.Base.Units
{
	[Serializable]
	public class OgreBossUnitData : MightyUnitData, IBossData
	{
		public OgreBossUnitData ()
		{
		}

		public bool WillRevive ()
		{
			return false;
		}
	}
}
