/*
 * Generic grid of units and per-cell effects with fixed column and row counts. Construction
 * allocates the unit array and calls FillWithData, which allocates the effect array and passes the
 * field to its IFieldFiller to populate through SetUnitData and SetCellEffect. Subclasses hook in
 * through the virtual members such as RemoveCellEffect.
 */
using Game.Base.Configs;
using Game.Base.Units;
using System;
using UnityEngine;

namespace Game.Base
{
    public abstract class Field<T> where T : UnitData
    {
        protected T[,] fieldArray;

        protected IFieldFiller<T> fieldFiller;
        protected CellType[,] cellsTypes;
        private int cols;
        private int rows;
        public bool nightField;

        public delegate void UnitKilledDelegate();

        protected Field(IFieldFiller<T> fieldFiller, int cols, int rows)
        {
            this.cols = cols;
            this.rows = rows;

            fieldArray = new T[cols, rows];

            this.fieldFiller = fieldFiller;
            // FillWithData is virtual and runs inside the base constructor, so an override
            // executes before any derived constructor body.
            FillWithData();
        }

        public int Cols { get { return cols; } }
        public int Rows { get { return rows; } }

        public virtual void SetCellEffect(int col, int row, CellType cellEffect)
        {
            cellsTypes[col, row] = cellEffect;
        }

        /// <summary>
        /// An index out of range is logged and reported as NONE instead of throwing.
        /// </summary>
        public CellType GetCellEffect(int col, int row)
        {
            try
            {
                return cellsTypes[col, row];
            }
            catch(IndexOutOfRangeException)
            {
                Debug.LogError(col + " " + row);
                return CellType.NONE;
            }
        }

        public virtual void FillWithData()
        {
            // Reallocating here means every fill starts from all-NONE effects before the filler
            // runs.
            cellsTypes = new CellType[cols, rows];
            fieldFiller.CreateFieldData(this);
        }

        /// <summary>
        /// Only indices past the last column or row are caught, logged and answered with null.
        /// </summary>
        public T GetUnitData(int col, int row)
        {
            if(col > Cols - 1 || row > Rows - 1)
            {
                Debug.LogError("Out of range");
                return null;
            }
            return fieldArray[col, row];
        }

        public void SetUnitData(int col, int row, T unitData)
        {
            fieldArray[col, row] = unitData;
        }

        public virtual void Reset()
        {

        }

        protected virtual void RemoveCellEffect(int col, int row)
        {
            SetCellEffect(col, row, CellType.NONE);
        }
    }
}
