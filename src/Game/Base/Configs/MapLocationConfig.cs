/*
 * Serializable map configs that give each location type either a level count or a list of
 * ParamPair entries.
 */
using System;
using System.Collections.Generic;

namespace Game.Base.Configs
{
	/// <summary>
	/// The fixed values 0 to 2 keep stored location numbers valid even if the members are
	/// reordered.
	/// </summary>
	public enum LOCATION_TYPE
	{
		FOREST = 0,
		VILLAGE = 1,
		HILLS = 2,
	}

	[Serializable]
	public struct LocationLevelsCount
	{
		public LOCATION_TYPE locationType;
		public int levelsCount;
	}

	[Serializable]
	public struct MapLocationConfig
	{
		public LOCATION_TYPE locationType;
		public List<ParamPair> levels;
	}
}
