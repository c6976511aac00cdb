/*
 * Player-field filler that also refills the listed empty cells and reports its LevelConfig random
 * type.
 */
using Game.Base.Configs;
using Game.Base.Units;

namespace Game.Base
{
	public interface IPlayerFieldFiller : IFieldFiller<PlayerUnitData>
	{
		void FillEmptyCells(PlayerField field, CellIndex[] cellsToFill);

		LevelConfig.RandomType RandomType { get; }
	}
}
