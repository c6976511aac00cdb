/*
 * Collects the connected group of units that share the colour and level of a starting cell, using
 * a depth-first flood fill. GetMatchesForCell clears the caller's list and starts the recursion.
 * The recursion visits neighbours in the order left, top, right, bottom and stops once maxNumber
 * cells have been gathered.
 */
using System.Collections.Generic;
using Game.Base;
using Game.Base.Units;

public static class Matcher{

  public static void GetMatchesForCell(int col, int row, Field<PlayerUnitData> fieldData, List<CellIndex> matches, int maxNumber = int.MaxValue, bool allowOutOfBounds = false, bool ignoreNightCells = false){
    // The list is cleared so that results from an earlier call do not mix with this one.
    if(matches == null)
      matches = new List<CellIndex>();
    else if(matches.Count > 0)
      matches.Clear();
    GetMatchingNumbersForCellRecursively(col, row, (PlayerField)fieldData, matches, maxNumber, allowOutOfBounds, ignoreNightCells);
  }
  
  static void GetMatchingNumbersForCellRecursively(int col, int row, PlayerField fieldData, List<CellIndex> matches, int maxNumber = int.MaxValue, bool allowOutOfBounds = false, bool ignoreNightCells = false){
    var left = col - 1;
    var right = col + 1;
    var top = row - 1;
    var bottom = row + 1;
    
    var currentUnit = fieldData.GetUnitData(col, row);
    if(currentUnit == null)
      return;
    
    // With wrapping on, a neighbour index that leaves the grid reappears on the opposite side. On
    // 8 columns, col 0 gets left 7 and col 7 gets right 0.
    if(allowOutOfBounds){
      if(left == -1)
        left = fieldData.Cols - 1;
      if(top == -1)
        top = fieldData.Rows - 1;
      if(bottom == fieldData.Rows)
        bottom = 0;
      if(right == fieldData.Cols)
        right = 0;
    }

    // Petrified cells, and matching-blocker cells unless ignoreNightCells is set, end the search
    // here without being added. They neither match nor let the fill pass through them.
    if(fieldData.UnitHasPetrification(col, row) || (fieldData.GetCellEffect(col, row) == CellType.MATCHING_BLOCKER && ignoreNightCells == false))
      return;

    matches.Add(new CellIndex(col, row));
    // The cap is checked after every add and after each recursive call returns, so the list never
    // grows beyond maxNumber.
    if(matches.Count >= maxNumber)
      return;

    PlayerUnitData unit;

    if(left >= 0){      
      unit = fieldData.GetUnitData(left, row);
      // A neighbour joins only when both colour and level are equal and it is not already in the
      // list. The list check is what stops the recursion from cycling.
      if(unit != null && unit.color == currentUnit.color && unit.Level == currentUnit.Level && ContainsItem(left, row, matches) == false){
        GetMatchingNumbersForCellRecursively(left, row, fieldData, matches, maxNumber, allowOutOfBounds, ignoreNightCells);
        if(matches.Count >= maxNumber)
          return;
      }
    }

    if(top >= 0){      
      unit = fieldData.GetUnitData(col, top);
      if(unit != null && unit.color == currentUnit.color && unit.Level == currentUnit.Level && ContainsItem(col, top, matches) == false){
        GetMatchingNumbersForCellRecursively(col, top, fieldData, matches, maxNumber, allowOutOfBounds, ignoreNightCells);
        if(matches.Count >= maxNumber)
          return;
      }
    }

    // Right and bottom neighbours are followed only while they are below the fixed values 8 and 3,
    // which are not read from fieldData.
    if(right < 8){
      unit = fieldData.GetUnitData(right, row);
      if(unit != null && unit.color == currentUnit.color && unit.Level == currentUnit.Level && ContainsItem(right, row, matches) == false){
        GetMatchingNumbersForCellRecursively(right, row, fieldData, matches, maxNumber, allowOutOfBounds, ignoreNightCells);
        if(matches.Count >= maxNumber)
          return;
      }
    }

    if(bottom < 3){
      unit = fieldData.GetUnitData(col, bottom);
      if(unit != null && unit.color == currentUnit.color && unit.Level == currentUnit.Level && ContainsItem(col, bottom, matches) == false){
        GetMatchingNumbersForCellRecursively(col, bottom, fieldData, matches, maxNumber, allowOutOfBounds, ignoreNightCells);
        if(matches.Count >= maxNumber)
          return;
      }
    }
  }
  
  /// <summary>
  /// A linear scan over the list on each check, so the cost of a whole fill grows with the square
  /// of the group size.
  /// </summary>
  static bool ContainsItem(int col, int row, List<CellIndex> matches){
    return matches.FindLastIndex(item => item.col == col && item.row == row) >= 0;
  }

}
