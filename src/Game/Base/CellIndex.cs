/*
 * Plain column and row pair that locates a cell in a grid.
 */
using UnityEngine;

namespace Game.Base
{
    public struct CellIndex
    {
        public int col;

        public int row;

        public CellIndex(int col, int row)
        {
            this.col = col;
            this.row = row;
        }
    }
}
