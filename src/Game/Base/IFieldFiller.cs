/*
 * Fills a Field of any UnitData subtype with its initial data.
 */
using Game.Base.Units;

namespace Game.Base
{
	public interface IFieldFiller<T> where T : UnitData
	{
		void CreateFieldData(Field<T> fieldData);
	}
}
