/*
 * Enemy side of the board. It counts living units, keeps undead immortal while necromancers live,
 * decides the win condition, and strips magic walls once no wizard of their color survives. The
 * base constructor fills the grid, and the constructor body here then scans it, registering
 * OnUnitKilled on each unit so that every death feeds the counters. The caller invokes
 * UpdateAfterAttack after an attack to bring dead undead back while a necromancer remains. Walls
 * are cleared through RemoveCellEffect, so MagicWallRemoved listeners hear about each magic wall.
 */
using Game.Base.Configs;
using Game.Base.Units;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Base
{
    public class EnemyField : Field<UnitData>
    {
        public delegate void CellEffectRemovedDelegate(int col, int row);

        public event UnitKilledDelegate UnitKilled;
        public event CellEffectRemovedDelegate MagicWallRemoved;

        /// <summary>
        /// Units currently alive. The constructor scan sets it, OnUnitKilled lowers it, and
        /// UpdateAfterAttack raises it again for revived undead.
        /// </summary>
        private int unitsCount;
        private int necromancersCount;
        /// <summary>
        /// Stays true after all necromancers die. UpdateAfterAttack therefore also checks that
        /// necromancersCount is above zero before reviving.
        /// </summary>
        private bool hasNecromancersAtStart;
        /// <summary>
        /// Stays null unless the field holds a boss. Any boss switches Win to the boss rule.
        /// </summary>
        private List<IBossData> bosses;
        private bool orcBoss;

        /// <summary>
        /// fieldArray is already filled here, because the base constructor calls FillWithData
        /// before this body runs.
        /// </summary>
        public EnemyField(IFieldFiller<UnitData> fieldFiller, int cols, int rows) : base(fieldFiller, cols, rows)
        {
            List<UndeadUnitData> undeadUnits = new List<UndeadUnitData>();
            for(int i = 0; i < Cols; i++)
            {
                for(int j = 0; j < Rows; j++)
                {
                    UnitData unitData = fieldArray[i, j];
                    if(unitData != null)
                    {
                        unitData.AddKilledHandler(OnUnitKilled);
                        unitsCount++;
                    }
                    // Necromancers are counted separately and kept out of the undead list, so the
                    // immortality loop below does not reach them through it.
                    if(unitData is NecromancerUnitData)
                    {
                        necromancersCount++;
                        hasNecromancersAtStart = true;
                    }
                    else
                    {
                        UndeadUnitData undead = unitData as UndeadUnitData;
                        if(undead != null)
                        {
                            undeadUnits.Add(undead);
                        }
                    }

                    // Bosses are also counted in unitsCount above, but once any boss exists, Win
                    // stops looking at unitsCount.
                    if(unitData is IBossData)
                    {
                        if(bosses == null)
                        {
                            bosses = new List<IBossData>();
                        }

                        bosses.Add(unitData as IBossData);

                        if(unitData is OrcBossUnitData)
                        {
                            orcBoss = true;
                        }
                    }
                }
            }

            if(necromancersCount > 0)
            {
                //on start few units are alive and undead have to be immortal
                for(int i = 0; i < undeadUnits.Count; i++)
                {
                    undeadUnits[i].SetImmortal(true);
                }
            }
        }

        public int UnitsCount
        {
            get
            {
                return unitsCount;
            }
        }

        /// <summary>
        /// With bosses present, the game is won once every boss is dead and will not revive, even
        /// if other units remain. Otherwise every unit must be dead. For example, two bosses where
        /// one is dead but its WillRevive returns true still give false.
        /// </summary>
        public bool Win
        {
            get
            {
                bool winGame;
                if(bosses != null && bosses.Count > 0)
                {
                    bool hasBoss = false;
                    for(int i = 0; i < bosses.Count; i++)
                    {
                        IBossData boss = bosses[i];
                        if(boss.IsAlive() || boss.WillRevive())
                        {
                            hasBoss = true;
                            break;
                        }
                    }

                    winGame = !hasBoss;
                }
                else
                {
                    winGame = unitsCount == 0;
                }

                return winGame;
            }
        }

        public int BossesCount
        {
            get
            {
                return bosses == null ? 0 : bosses.Count;
            }
        }

        public bool OrcBossOnField
        {
            get
            {
                return orcBoss;
            }
        }

        /// <summary>
        /// Revives each dead undead unit, re-registers its kill handler and counts it again. This
        /// happens only while at least one necromancer survives, and fields that started without
        /// necromancers skip the scan entirely.
        /// </summary>
        public void UpdateAfterAttack()
        {
            if(hasNecromancersAtStart && necromancersCount > 0)
            {
                for(int j = 0; j < Rows; j++)
                {
                    for(int i = 0; i < Cols; i++)
                    {
                        UndeadUnitData unitData = fieldArray[i, j] as UndeadUnitData;
                        if(unitData != null && !unitData.IsAlive())
                        {
                            unitData.Revive();
                            // Registering again after Revive makes the revived unit's next death
                            // update the counters.
                            unitData.AddKilledHandler(OnUnitKilled);
                            unitsCount++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raises MagicWallRemoved for the five magic wall colors before the base clears the cell,
        /// so handlers can still read the wall type with GetCellEffect. Any other effect is cleared
        /// without an event.
        /// </summary>
        protected override void RemoveCellEffect(int col, int row)
        {
            CellType cellType = GetCellEffect(col, row);

            bool isMagicUnit = false;
            switch(cellType)
            {
                case CellType.MAGIC_WALL_RED:
                    isMagicUnit = true;
                    break;
                case CellType.MAGIC_WALL_GREEN:
                    isMagicUnit = true;
                    break;
                case CellType.MAGIC_WALL_BLUE:
                    isMagicUnit = true;
                    break;
                case CellType.MAGIC_WALL_YELLOW:
                    isMagicUnit = true;
                    break;
                case CellType.MAGIC_WALL_PURPLE:
                    isMagicUnit = true;
                    break;
            }
            if(isMagicUnit && MagicWallRemoved != null)
            {
                MagicWallRemoved(col, row);
            }

            base.RemoveCellEffect(col, row);
        }

        /// <summary>
        /// Runs on each registered unit death. It counts down, clears walls if this was the last
        /// living wizard of its color, updates necromancer state, and only then notifies listeners.
        /// UnitKilled handlers therefore already see the updated UnitsCount and walls.
        /// </summary>
        private void OnUnitKilled(UnitData unitData)
        {
            unitsCount--;
            WizardUnitData wizard = unitData as WizardUnitData;
            if(wizard != null)
            {
                WizardKilled(wizard);
            }
            if(unitData is NecromancerUnitData)
            {
                necromancersCount--;
                // When the last necromancer dies, every undead on the grid becomes mortal again,
                // including dead ones, and UpdateAfterAttack stops reviving them.
                if(necromancersCount == 0)
                {
                    for(int i = 0; i < Cols; i++)
                    {
                        for(int j = 0; j < Rows; j++)
                        {
                            UndeadUnitData undeadUnitData = fieldArray[i, j] as UndeadUnitData;
                            if(undeadUnitData != null)
                            {
                                undeadUnitData.SetImmortal(false);
                            }
                        }
                    }
                }
            }
            if(UnitKilled != null)
            {
                UnitKilled();
            }
        }

        /// <summary>
        /// Looks for another living wizard of the same color. The inner break only leaves the row
        /// loop, so the outer check is needed to stop scanning columns. If no such wizard exists,
        /// every cell carrying this wizard's MagicWallType is cleared through RemoveCellEffect,
        /// which raises MagicWallRemoved for each one.
        /// </summary>
        private void WizardKilled(WizardUnitData killedWizardData)
        {
            bool wizardWallsShouldBeRemoved = true;
            for(int i = 0; i < Cols; i++)
            {
                for(int j = 0; j < Rows; j++)
                {
                    WizardUnitData wizard = fieldArray[i, j] as WizardUnitData;
                    // The killed wizard is skipped by reference, so it never counts as its own
                    // survivor.
                    if(wizard != null && wizard != killedWizardData && wizard.IsAlive() && wizard.color == killedWizardData.color)
                    {
                        wizardWallsShouldBeRemoved = false;
                        break;
                    }
                }

                if(!wizardWallsShouldBeRemoved)
                {
                    break;
                }
            }

            if(wizardWallsShouldBeRemoved)
            {
                for(int i = 0; i < Cols; i++)
                {
                    for(int j = 0; j < Rows; j++)
                    {
                        if(GetCellEffect(i, j) == killedWizardData.MagicWallType)
                        {
                            RemoveCellEffect(i, j);
                        }
                    }
                }
            }
        }
    }
}
