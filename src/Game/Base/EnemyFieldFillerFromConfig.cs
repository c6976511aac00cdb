/*
 * Fills an enemy field from a LevelConfig by copying each cell's unit and effect, then the night
 * flag.
 */
using Game.Base.Configs;
using Game.Base.Units;

namespace Game.Base
{
    public class EnemyFieldFillerFromConfig : IFieldFiller<UnitData>
    {
        private readonly LevelConfig levelConfig;

        public EnemyFieldFillerFromConfig(LevelConfig levelConfig)
        {
            this.levelConfig = levelConfig;
        }

        public void CreateFieldData(Field<UnitData> fieldData)
        {
            // enemyField is indexed by row and then column, so config entry [i][j] lands at column
            // j, row i. Rows may differ in length, but every index must fit the field's Cols and
            // Rows.
            for(int i = 0; i < levelConfig.enemyField.Length; i++)
            {
                var row = levelConfig.enemyField[i];
                for(int j = 0; j < row.Count; j++)
                {
                    EnemyCell cellInfo = levelConfig.enemyField[i][j];
                    fieldData.SetUnitData(j, i, cellInfo.unitData);
                    fieldData.SetCellEffect(j, i, cellInfo.cellType);
                }
            }

            fieldData.nightField = levelConfig.nightLevel;
        }
    }
}
