/*
 * ScriptableObject asset listing BoosterUnlockLevel entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Base.Configs
{
	public class BoostersUnlockSettings : ScriptableObject
	{
		public List<BoosterUnlockLevel> unlockLevels;
	}
}
