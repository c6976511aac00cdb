/*
 * Flags enum, so both petrification bits can combine into the value 3; NONE is zero.
 */
using System;

namespace Game.Base.Units
{
	[Flags]
	public enum PlayerUnitEffect
	{
		NONE = 0,

		PETRIFICATION_LEVEL1 = 1,
		PETRIFICATION_LEVEL2 = 2,
	}
}
