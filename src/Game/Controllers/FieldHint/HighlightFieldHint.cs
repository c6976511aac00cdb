/*
 * After five seconds without input, searches the player field for a group of units that share
 * color and level and places highlight objects on them. Setup stores the field and input
 * controllers, subscribes to input through Enable and starts the Update coroutine. Every input
 * event hides the hint and restarts the idle timer, while Disable pushes the timer out of reach.
 * ShowHint tries several search passes in a fixed order and stops at the first hit, then uses a
 * recorded triple and finally any three equal units. Each search also sends a HINT_SHOWN event to
 * the registered analytics observers.
 */
using UnityEngine;
using System.Collections;
using Game.Behaviour;
using Game.Controllers;
using System.Collections.Generic;
using Game.Analytics;
using Game.Base;
using Game.Base.Units;

namespace Game.Controllers.FieldHint
{
    internal class HighlightFieldHint : IPlayerFieldHint, IAnalyticsEventSender, IEventSender<IAnalyticsObserver>
    {
        private PlayerFieldController fieldController;
        private InputController inputController;

        /// <summary>
        /// Time of the last input or hide. It is float.MaxValue while the hint is disabled, which
        /// keeps the idle check from ever passing.
        /// </summary>
        private float lastInteractionTime;
        private const float HINT_INTERVAL = 5f;
        private bool hintActive;

        /// <summary>
        /// Pool objects reused for every hint. There is one more than HIGHLIGHT_UNITS_COUNT because
        /// the row search can return four units.
        /// </summary>
        private GameObject[] hintObjects;

        private const int HIGHLIGHT_UNITS_COUNT = 3;

        /// <summary>
        /// True between Enable and Disable; it guards timer updates so that a disabled hint keeps
        /// its unreachable timestamp.
        /// </summary>
        private bool inputEnabled;

        public HighlightFieldHint()
        {
            ObserversRegisterer.RegisterAnalyticsEventSenders(this);
            // Four highlights (HIGHLIGHT_UNITS_COUNT 3 plus one) are taken from the pool once and
            // start hidden.
            hintObjects = new GameObject[HIGHLIGHT_UNITS_COUNT + 1];
            for(int i = 0; i < hintObjects.Length; ++i)
            {
                hintObjects[i] = GameObjectsPool.GetHiglightHintObject();
                hintObjects[i].SetActive(false);
            }
        }

        /// <summary>
        /// Enable and Disable dereference inputController, so Setup has to assign it before calling
        /// Enable and starting the coroutine.
        /// </summary>
        public void Setup(PlayerFieldController fieldController, InputController inputController)
        {
            this.fieldController = fieldController;
            this.inputController = inputController;
            Enable();
            Helpers.StartCoroutine(Update());
        }

        /// <summary>
        /// Does nothing when no hint is shown; otherwise it hides all four highlights and restarts
        /// the five-second countdown from now.
        /// </summary>
        public void HideHint()
        {
            if (!hintActive)
            {
                return;
            }

            hintActive = false;
            for (int i = 0; i < hintObjects.Length; ++i)
            {
                hintObjects[i].SetActive(false);
            }

            lastInteractionTime = Time.time;
        }

        public void Enable()
        {
            inputEnabled = true;
            lastInteractionTime = Time.time;
            inputController.InputDown += OnInputInteraction;
            inputController.InputUp += OnInputInteraction;
            inputController.InputDrag += OnInputInteraction;
            inputController.MouseClick += OnInputInteraction;
        }

        /// <summary>
        /// Setting float.MaxValue makes Time.time - lastInteractionTime hugely negative, so Update
        /// never shows a hint until Enable resets the timestamp.
        /// </summary>
        public void Disable()
        {
            HideHint();
            inputEnabled = false;
            inputController.InputDown -= OnInputInteraction;
            inputController.InputUp -= OnInputInteraction;
            inputController.InputDrag -= OnInputInteraction;
            inputController.MouseClick -= OnInputInteraction;
            lastInteractionTime = float.MaxValue;
        }

        /// <summary>
        /// Loops once per frame at the end of the frame. While the input controller is disabled,
        /// the timestamp is held at the current time, so idle time builds up only while input is
        /// accepted; for example, if input is disabled until t=20, no hint appears before t=25.
        /// </summary>
        private IEnumerator Update()
        {
            while (true)
            {
                if (!inputController.Enabled)
                {
                    if (inputEnabled)
                    {
                        lastInteractionTime = Time.time;
                    }
                }
                else if (!hintActive && Time.time - lastInteractionTime >= HINT_INTERVAL)
                {
                    // A search runs once per idle period. hintActive stays true until an input
                    // event calls HideHint, even when the search found nothing.
                    ShowHint();
                }

                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Any down, up, drag or click hides the hint and restarts the countdown.
        /// </summary>
        private void OnInputInteraction()
        {
            HideHint();
            if (inputEnabled)
            {
                lastInteractionTime = Time.time;
            }
        }

        /// <summary>
        /// Tries search passes in order, and each one jumps to endOfCycle as soon as it fills
        /// suitableUnits. The first pass finds a matching pair of neighbours in a row plus a third
        /// unit from the row's end or from another row. The second finds a matching pair in one
        /// column plus a third unit elsewhere. The third finds two units two columns apart plus a
        /// match for the gap in another row. A triple met along the way is kept in
        /// suitableUnitsFallback; after that comes any three equal units, and if nothing fits, no
        /// highlight is placed.
        /// </summary>
        private void ShowHint()
        {
            // The event is sent on every search, including searches that find nothing to
            // highlight.
            NotifyObservers(AnalyticsEvent.HINT_SHOWN);
            hintActive = true;

            PlayerUnit[] suitableUnits = null;
            PlayerUnit[] suitableUnitsFallback = null;
            // Holds the unit in the cell just right of the current column, or null when that cell
            // was not matchable, so each step compares direct neighbours.
            PlayerUnit previousRightUnit = null;

            // Scans rows starting from index 0, and columns from right to left within each row.
            for (int row = 0; row < fieldController.Rows; row++)
            {
                for (int col = fieldController.Cols-1; col >= 0; col--)
                {
                    if (previousRightUnit == null)
                    {
                        if (fieldController.UnitCanBeMatched(col, row))
                        {
                            previousRightUnit = fieldController.GetUnit(col, row) as PlayerUnit;
                        }
                    }
                    else if (fieldController.UnitCanBeMatched(col, row))
                    {
                        PlayerUnit rightUnit = fieldController.GetUnit(col, row) as PlayerUnit;
                        if (rightUnit != null)
                        {
                            // rightUnit at col and previousRightUnit at col+1 form an adjacent
                            // pair of equal color and level.
                            if (UnitsMatch(rightUnit, previousRightUnit))
                            {
                                // When the pair sits at columns 1 and 2, the unit in the last
                                // column of the same row is checked as a third member.
                                if (col == 1 && fieldController.UnitCanBeMatched(fieldController.Cols - 1, row))
                                {
                                    PlayerUnit secondRightUnit = fieldController.GetUnit(fieldController.Cols - 1, row) as PlayerUnit;
                                    if (secondRightUnit != null && UnitsMatch(rightUnit, secondRightUnit))
                                    {
                                        suitableUnits = new PlayerUnit[HIGHLIGHT_UNITS_COUNT];
                                        suitableUnits[0] = previousRightUnit;
                                        suitableUnits[1] = rightUnit;
                                        suitableUnits[2] = secondRightUnit;
                                        goto endOfCycle;
                                    }
                                }

                                // Otherwise a matching unit is sought in every other row.
                                for (int row2 = 0; row2 < fieldController.Rows; row2++)
                                {
                                    if (row2 == row)
                                    {
                                        continue;
                                    }

                                    PlayerUnit leftUnit = null;

                                    int col1 = 0;
                                    int col11 = fieldController.Cols - 1;
                                
                                    // Rows next to the pair's row are searched over columns 0 to
                                    // Cols-2, since FindUnitInRow treats the end as exclusive.
                                    // Rows further away are searched only around the pair: with
                                    // col 2 and 6 columns, col1 is 1 and col11 is 4, so columns 1
                                    // to 3 are searched.
                                    if (Mathf.Abs(row2 - row) > 1)
                                    {
                                        col1 = Mathf.Clamp(col - 1, 0, col11);
                                        col11 = Mathf.Clamp(col + 2, 0, fieldController.Cols);
                                    }

                                    int foundCol;
                                    leftUnit = FindUnitInRow(row2, rightUnit.Color(), rightUnit.Level, col1, col11,  out foundCol);
                                    if (leftUnit != null)
                                    {
                                        int len = 3;
                                        PlayerUnit additionalUnit = null;

                                        // A fourth unit is looked for in the column where the
                                        // third was found, in the lowest row index that is neither
                                        // the pair's row nor row2. With row 0 and row2 1, row3
                                        // becomes 2, and it is checked against Rows-1 before use.
                                        if (row2 < fieldController.Rows - 1)
                                        {
                                            int row3 = 0;
                                            while (row3 == row2 || row3 == row)
                                            {
                                                row3++;
                                            }

                                            if (row3 <= fieldController.Rows-1 && fieldController.UnitCanBeMatched(foundCol, row3))
                                            {
                                                PlayerUnit additionalUnitLocal = fieldController.GetUnit(foundCol, row3) as PlayerUnit;
                                                if (additionalUnitLocal != null && UnitsMatch(additionalUnitLocal, rightUnit))
                                                {
                                                    additionalUnit = additionalUnitLocal;
                                                    len = len + 1;
                                                }
                                            }
                                        }

                                        // The array holds 3 or 4 units, and the display loop hides
                                        // any highlight beyond that.
                                        suitableUnits = new PlayerUnit[len];
                                        suitableUnits[0] = previousRightUnit;
                                        suitableUnits[1] = rightUnit;
                                        suitableUnits[2] = leftUnit;
                                        if (additionalUnit != null)
                                        {
                                            suitableUnits[3] = additionalUnit;
                                        }

                                        goto endOfCycle;
                                    }
                                }

                                // Only the first such triple on the whole field is recorded; it is
                                // used after all later passes fail.
                                if (suitableUnitsFallback == null)
                                {
                                    // Scans the whole field, rows from index 0 and columns right
                                    // to left, for any third unit other than the two in the pair.
                                    for (int row2 = 0; row2 < fieldController.Rows; row2++)
                                    {
                                        for (int col2 = fieldController.Cols - 1; col2 >= 0; col2--)
                                        {
                                            if (fieldController.UnitCanBeMatched(col2, row2))
                                            {
                                                PlayerUnit unit = fieldController.GetUnit(col2, row2) as PlayerUnit;
                                                if (unit != null && unit != rightUnit && unit != previousRightUnit)
                                                {
                                                    if (UnitsMatch(unit, rightUnit))
                                                    {
                                                        suitableUnitsFallback = new PlayerUnit[HIGHLIGHT_UNITS_COUNT];
                                                        suitableUnitsFallback[0] = previousRightUnit;
                                                        suitableUnitsFallback[1] = rightUnit;
                                                        suitableUnitsFallback[2] = unit;
                                                        break;
                                                    }
                                                }
                                            }
                                        }

                                        if (suitableUnitsFallback != null)
                                        {
                                            break;
                                        }
                                    }
                                }

                                // Either way, the scan moves one column left with this unit as the
                                // new right neighbour.
                                previousRightUnit = rightUnit;
                            }
                            else
                            {
                                previousRightUnit = rightUnit;
                            }
                        }
                        else
                        {
                            // A cell that is not a PlayerUnit breaks the chain, so no pair spans
                            // it.
                            previousRightUnit = null;
                        }
                    }
                    else
                    {
                        previousRightUnit = null;
                    }
                }

                // Pairs never carry over from the end of one row to the next row.
                previousRightUnit = null;
            }

            // Column pass: for each column from right to left, each matchable unit above the last
            // row is paired with a matching unit in another row of the same column. A third unit
            // of that color and level is then sought in any remaining row, across all columns.
            if (suitableUnits == null)
            {
                previousRightUnit = null;
                for (int col2 = fieldController.Cols - 1; col2 >= 0; col2--)
                {
                    for (int row2 = 0; row2 < fieldController.Rows - 1; row2++)
                    {
                        if (fieldController.UnitCanBeMatched(col2, row2))
                        {
                            previousRightUnit = fieldController.GetUnit(col2, row2) as PlayerUnit;
                            if (previousRightUnit == null)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            continue;
                        }

                        for (int row3 = 0; row3 < fieldController.Rows; row3++)
                        {
                            if (row3 == row2)
                            {
                                continue;
                            }

                            if (fieldController.UnitCanBeMatched(col2, row3))
                            {
                                PlayerUnit secondRightUnit = fieldController.GetUnit(col2, row3) as PlayerUnit;
                                if (secondRightUnit != null && UnitsMatch(secondRightUnit, previousRightUnit))
                                {
                                    for (int row4 = 0; row4 < fieldController.Rows; row4++)
                                    {
                                        if (row4 == row3 || row4 == row2)
                                        {
                                            continue;
                                        }

                                        int lastSearchCol;
                                        // An end column of Cols makes FindUnitInRow cover every
                                        // column and return the rightmost hit.
                                        PlayerUnit leftUnit = FindUnitInRow(row4, secondRightUnit.Color(), secondRightUnit.Level, 0, fieldController.Cols, out lastSearchCol);
                                        if (leftUnit != null)
                                        {
                                            suitableUnits = new PlayerUnit[HIGHLIGHT_UNITS_COUNT];
                                            suitableUnits[0] = previousRightUnit;
                                            suitableUnits[1] = secondRightUnit;
                                            suitableUnits[2] = leftUnit;
                                            goto endOfCycle;
                                        }
                                    }

                                    // The continue below keeps only rows row2 and row3 in this
                                    // fallback scan, which looks there for a third matching unit
                                    // that is not one of the pair.
                                    if (suitableUnitsFallback == null)
                                    {
                                        for (int row4 = 0; row4 < fieldController.Rows; row4++)
                                        {
                                            if (row4 != row2 && row4 != row3)
                                            {
                                                continue;
                                            }

                                            for (int col4 = fieldController.Cols - 1; col4 >= 0; col4--)
                                            {
                                                if (fieldController.UnitCanBeMatched(col4, row4))
                                                {
                                                    PlayerUnit unit = fieldController.GetUnit(col4, row4) as PlayerUnit;
                                                    if (unit != null && unit != secondRightUnit && unit != previousRightUnit)
                                                    {
                                                        if (UnitsMatch(unit, secondRightUnit))
                                                        {
                                                            suitableUnitsFallback = new PlayerUnit[HIGHLIGHT_UNITS_COUNT];
                                                            suitableUnitsFallback[0] = previousRightUnit;
                                                            suitableUnitsFallback[1] = secondRightUnit;
                                                            suitableUnitsFallback[2] = unit;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }

                                            if (suitableUnitsFallback != null)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    previousRightUnit = null;
                }
            }

            // Gap pass: matching units at col and col+2 of one row, plus a matching unit at col+1
            // in any other row. For example, equal units at column 0 and column 2 of row 0 and one
            // at column 1 of row 3 form the triple. col stops at Cols-3 so that col+2 stays in
            // range.
            if (suitableUnits == null)
            {
                for (int row = 0; row < fieldController.Rows; row++)
                {
                    for (int col = 0; col < fieldController.Cols - 2; col++)
                    {
                        PlayerUnit firstMatchingUnit = null;
                        if (fieldController.UnitCanBeMatched(col, row))
                        {
                            firstMatchingUnit = fieldController.GetUnit(col, row) as PlayerUnit;
                            if (firstMatchingUnit != null)
                            {
                                PlayerUnit thirdUnit = null;
                                if (fieldController.UnitCanBeMatched(col + 2, row))
                                {
                                    thirdUnit = fieldController.GetUnit(col + 2, row) as PlayerUnit;
                                    if (thirdUnit != null && UnitsMatch(thirdUnit, firstMatchingUnit))
                                    {
                                        for (int row2 = 0; row2 < fieldController.Rows; row2++)
                                        {
                                            if (row == row2)
                                            {
                                                continue;
                                            }

                                            PlayerUnit secondUnit = null;
                                            if (fieldController.UnitCanBeMatched(col + 1, row2))
                                            {
                                                secondUnit = fieldController.GetUnit(col + 1, row2) as PlayerUnit;
                                                if (secondUnit != null && UnitsMatch(secondUnit, firstMatchingUnit))
                                                {
                                                    suitableUnits = new PlayerUnit[HIGHLIGHT_UNITS_COUNT];
                                                    suitableUnits[0] = firstMatchingUnit;
                                                    suitableUnits[1] = thirdUnit;
                                                    suitableUnits[2] = secondUnit;
                                                    goto endOfCycle;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The recorded fallback is used only when none of the three passes found a group.
            if (suitableUnits == null && suitableUnitsFallback != null)
            {
                suitableUnits = suitableUnitsFallback;
            }

            // Last resort: for each value 1 to 5 cast to PlayerUnitData.Color and each level 1 to
            // 3, collects matchable units with exactly that color and level, scanning column by
            // column. num is reset after each level, so the three collected units always share
            // both.
            if (suitableUnits == null)
            {
                suitableUnits = new PlayerUnit[HIGHLIGHT_UNITS_COUNT];
                int num = 0;

                for (int level = 1; level <= 5; ++level) 
                {
                    for (int towerlevel = 1; towerlevel <= 3; ++towerlevel) 
                    {
                        for (int col = 0; col < fieldController.Cols; ++col) 
                        {
                            for (int row = 0; row < fieldController.Rows; ++row) 
                            {
                                PlayerUnit offeredUnit = fieldController.GetUnit(col, row) as PlayerUnit;
                                
                                if (offeredUnit != null && offeredUnit.Color() == (PlayerUnitData.Color)level &&
                                    fieldController.UnitCanBeMatched(col, row) && offeredUnit.Level == towerlevel) 
                                {
                                    suitableUnits[num] = offeredUnit;
                                    num++;
                                    
                                    if (num == HIGHLIGHT_UNITS_COUNT) 
                                    {
                                        goto endOfCycle;
                                    }
                                }
                            }
                            
                            if (num == HIGHLIGHT_UNITS_COUNT) 
                            {
                                goto endOfCycle;
                            }
                        }
                        
                        num = 0;
                    }

                    if (num == HIGHLIGHT_UNITS_COUNT) 
                    {
                        break;
                    }
                }
                
                // If no combination yields three units, suitableUnits is left null and nothing is
                // displayed.
                if (num != HIGHLIGHT_UNITS_COUNT) 
                {
                    suitableUnits = null;
                }
            }

            endOfCycle:
            try {
                // Highlights are placed over the chosen units, 0.1 lower on z, and any highlight
                // beyond the group's size is hidden; with a group of three, the fourth object is
                // turned off.
                if (suitableUnits != null)
                {
                    for (int i = 0; i < hintObjects.Length; ++i)
                    {
                        if (i < suitableUnits.Length)
                        {
                            hintObjects[i].SetActive(true);
                            hintObjects[i].transform.position = suitableUnits[i].transform.position - new Vector3(0, 0, 0.1f);
                        }
                        else
                        {
                            hintObjects[i].SetActive(false);
                        }
                    }
                }
            }
            catch (System.NullReferenceException e) {
                // A null reference during placement is logged with its stack trace instead of
                // escaping the coroutine.
                Debug.LogError(e.StackTrace);
            }
        }

        /// <summary>
        /// Scans from endCol-1 down to startCol, so endCol is exclusive, and returns the rightmost
        /// matchable PlayerUnit of the given color and level. When none exists, it returns null and
        /// sets foundCol to -1.
        /// </summary>
        private PlayerUnit FindUnitInRow(int rowNum, PlayerUnitData.Color color, int level, int startCol, int endCol, out int foundCol)
        {
            for (int col = endCol - 1; col >= startCol; col--)
            {
                if (fieldController.UnitCanBeMatched(col, rowNum))
                {
                    PlayerUnit unit = fieldController.GetUnit(col, rowNum) as PlayerUnit;
                    if (unit != null)
                    {
                        if (unit.Color() == color && unit.Level == level)
                        {
                            foundCol = col;
                            return unit;
                        }
                    }
                }
            }

            foundCol = -1;
            return null;
        }

        /// <summary>
        /// A null on either side never matches; otherwise both color and level must be equal.
        /// </summary>
        private bool UnitsMatch(PlayerUnit unit1, PlayerUnit unit2)
        {
            if (unit1 == null || unit2 == null)
            {
                return false;
            }

            return unit1.Color() == unit2.Color() && unit1.Level == unit2.Level;
        }
        
        //IAnalyticsEventSender

        private List<IAnalyticsObserver> analyticsObservers = new List<IAnalyticsObserver>();
        /// <summary>
        /// Duplicates are not filtered, so an observer registered twice receives each event twice.
        /// </summary>
        public void RegisterEventsObserver(IAnalyticsObserver observer)
        {
            analyticsObservers.Add(observer);
        }

        /// <summary>
        /// Takes no observer and removes all of them at once.
        /// </summary>
        public void RemoveEventsObserver()
        {
            analyticsObservers.Clear();
        }

        /// <summary>
        /// Passes eventParams through unchanged, or null when omitted, to every observer in
        /// registration order.
        /// </summary>
        public void NotifyObservers(AnalyticsEvent eventType, Dictionary<AnalyticsEventParam, object> eventParams = null)
        {
            for (int i = 0; i < analyticsObservers.Count; ++i)
            {
                analyticsObservers[i].OnNotify(eventType, eventParams);
            }
        }
    }
}
