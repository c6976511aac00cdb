/*
 * Estimates how far the player has got through a level by comparing enemy strength on the field
 * with player attack strength. Init must run first. It reads every round of the level config to
 * total the moves and the per-round player strength, sums the enemy rows once, and fixes the
 * starting enemy strength that GetLevelProgress divides by. OnNewRoundStarted and
 * UpdateEenmyStrength rebuild the current enemy figure and the per-row baselines from the live
 * fields. OnRowChanged measures each row's player strength against its baseline, while OnMoveUsed
 * and OnMovesUndo keep the move count read by GetMovesLeftPercent.
 */
using System.Collections.Generic;

using Game.Base.Configs;

using Game.Behaviour;

using Game.Controllers;

using Game.Base.Units;



namespace Game.Base

{

	public class StrengthCalculationHelper

	{

		/// <summary>
		/// Only stores references; the row and round arrays stay null until Init, so methods that
		/// index them need Init to have run.
		/// </summary>
		public StrengthCalculationHelper(PlayerFieldController playerField, EnemyFieldController enemyField, LevelConfig levelConfig)

		{

			playerFieldController = playerField;

			enemyFieldController = enemyField;

			magicWallColors = new List<PlayerUnitData.Color>();

			this.levelConfig = levelConfig;

		}

		public int EnemyStrength

		{

			get

			{

				return currentEnemyStrength;

			}

		}

		public int PlayerStrength

		{

			get

			{

				// Before Init this returns 0. After it, the result is the sum of each row's change
				// from its baseline, which can be negative.
				if (currentPlayerStrengthPerRow == null)

				{

					return 0;

				}

				int ret = 0;

				for (int row = 0; row < playerFieldController.Rows; ++row)

				{

					ret += currentPlayerStrengthPerRow[row];

				}

				return ret;

			}

		}

		public void Init()

		{

			// The arrays are sized from the player field's row count, but the loops below index
			// them with enemy field rows, so both fields need the same number of rows.
			currentRoundStartPlayerStrengthPerRows = new int[playerFieldController.Rows];

			totalPlayerStrengthPerRound = new int[levelConfig.rounds.Count];

			currentPlayerStrengthPerRow = new int[playerFieldController.Rows];

			bool roundStarted = false;

			int totalPlayerStrength = 0;

			bool randomWallFound = false;

			for (int round = 0; round < levelConfig.rounds.Count; ++round)

			{

				RoundParams currentRoundParams = levelConfig.rounds[round];

				totalMoves += currentRoundParams.moves;

				for (int row = 0; row < enemyFieldController.Rows; row++)

				{

					// Enemy rows are summed only in the first pass, with immortal undead
					// multiplied, so the live enemy field is counted once rather than once per
					// round.
					if (!roundStarted)

					{

						bool rowColorUnitsFound;

						startEnemyStrength += CalculateEnemyRowStrength(row, out rowColorUnitsFound, true);

						randomWallFound |= rowColorUnitsFound;

					}

					int roundPlayerStrenfth = 0;

					for (int col = 0; col < playerFieldController.Cols; ++col)

					{

						PlayerCell cell = currentRoundParams.playerCells[col][row];

						// A petrified cell adds nothing, not even its aura, and a unit level
						// outside 1 to 3 adds only its aura.
						if (cell.cellEffects.Contains(CellType.PETRIFICATION_LEVEL1) || cell.cellEffects.Contains(CellType.PETRIFICATION_LEVEL2))

						{

							continue;

						}

						int attackValue = 0;

						if (cell.unitLevel == 1)

						{

							attackValue = Settings.GetPlayerSettings().attackLevel1;

						}

						else if (cell.unitLevel == 2)

						{

							attackValue = Settings.GetPlayerSettings().attackLevel2;

						}

						else if (cell.unitLevel == 3)

						{

							attackValue = Settings.GetPlayerSettings().attackLevel3;

						}

						roundPlayerStrenfth += attackValue;

						roundPlayerStrenfth += cell.attackAura;

					}

					// Round 0's configured strength per row becomes the first baseline that
					// OnRowChanged subtracts.
					if (round == 0)

					{

						currentRoundStartPlayerStrengthPerRows[row] = roundPlayerStrenfth;

					}

					totalPlayerStrength += roundPlayerStrenfth;

					totalPlayerStrengthPerRound[round] += roundPlayerStrenfth;

				}

				roundStarted = true;

			}

			// Example: enemy rows sum to 100 and all rounds give 60. Without coloured enemies the
			// start is 100 - 60 = 40; with them and a multiplier of 2 it is 100 - 30 = 70.
			if (randomWallFound)

			{

				// randomWallFound is set when any row of the first round has a coloured enemy.
				startEnemyStrength -= (int)(totalPlayerStrength / ConfigLoader.GetDynamicDifficultyConfig().colorUnitsPowerMultiplyer);

			}

			else

			{

				startEnemyStrength -= totalPlayerStrength;

			}

			currentEnemyStrength = startEnemyStrength;

		}

		/// <summary>
		/// Sets movesUsed to the moves of all earlier rounds; rounds of 5, 7 and 8 moves with
		/// newRoundNum 2 give 12. Enemy strength becomes the live enemy rows minus the configured
		/// player strength of this round and every later one. Each row baseline becomes the row's
		/// current strength, so OnRowChanged then measures from the new round.
		/// </summary>
		public void OnNewRoundStarted(int newRoundNum)

		{

			movesUsed = 0;

			roundNum = newRoundNum;

			for (int i = 0; i < roundNum; ++i)

			{

				movesUsed += levelConfig.rounds[i].moves;

			}

			currentEnemyStrength = 0;

			for (int i = 0; i < enemyFieldController.Rows; i++)

			{

				currentRoundStartPlayerStrengthPerRows[i] = CalcPlayerRowStrength(i, true);

				currentEnemyStrength += CalculateEnemyRowStrength(i);

			}

			for (int round = newRoundNum; round < levelConfig.rounds.Count; ++round)

			{

				currentEnemyStrength -= totalPlayerStrengthPerRound[round];

			}

		}

		/// <summary>
		/// Repeats the rebuild of OnNewRoundStarted for the stored roundNum but leaves movesUsed
		/// unchanged.
		/// </summary>
		public void UpdateEenmyStrength()

		{

			currentEnemyStrength = 0;

			for (int i = 0; i < enemyFieldController.Rows; i++)

			{

				currentRoundStartPlayerStrengthPerRows[i] = CalcPlayerRowStrength(i, true);

				currentEnemyStrength += CalculateEnemyRowStrength(i);

			}

			for (int round = roundNum; round < levelConfig.rounds.Count; ++round)

			{

				currentEnemyStrength -= totalPlayerStrengthPerRound[round];

			}

		}

		/// <summary>
		/// The rebuild methods reset baselines without touching currentPlayerStrengthPerRow, so
		/// this refreshes every row's stored change afterwards.
		/// </summary>
		public void UpdateAllRows()

		{

			for (int row = 0; row < playerFieldController.Rows; ++row)

			{

				OnRowChanged(row);

			}

		}

		public void OnMovesUndo(int movesNum)

		{

			movesUsed -= movesNum;

		}

		public void OnMoveUsed()

		{

			movesUsed++;

		}

		/// <summary>
		/// Example: a baseline of 12 with a current strength of 15 stores 3, and a current strength
		/// of 9 stores -3.
		/// </summary>
		public void OnRowChanged(int rowNum)

		{

			currentPlayerStrengthPerRow[rowNum] =

				CalcPlayerRowStrength(rowNum, true) - currentRoundStartPlayerStrengthPerRows[rowNum];

		}

		/// <summary>
		/// Returns 100 when the start is zero or less. Otherwise the gap is the enemy strength
		/// minus the player total, floored at 0, and the result is 100 minus that gap as a percent
		/// of the start, floored at 0. Example: start 40, enemy 40, player 10 gives a gap of 30, so
		/// the result is 100 - 75 = 25.
		/// </summary>
		public float GetLevelProgress()

		{

			float maxEnemyStrength = startEnemyStrength;

			if (maxEnemyStrength <= 0f)

			{

				return 100f;

			}

			float totalPlayerStrength = 0;

			for (int row = 0; row < playerFieldController.Rows; ++row)

			{

				totalPlayerStrength += currentPlayerStrengthPerRow[row];

			}

			// Using the value itself as the upper bound means this only raises negatives to 0.
			totalPlayerStrength = UnityEngine.Mathf.Clamp(totalPlayerStrength, 0f, totalPlayerStrength);

			float enemyStrength = currentEnemyStrength;

			float enemyProgress = enemyStrength - totalPlayerStrength;

			if (enemyProgress < 0f)

			{

				enemyProgress = 0f;

			}

			float progress = 100f - (enemyProgress / maxEnemyStrength * 100f);

			if (progress < 0)

			{

				progress = 0;

			}

			return progress;

		}

		/// <summary>
		/// Example: 20 total moves with 5 used gives 75; the result is not clamped.
		/// </summary>
		public float GetMovesLeftPercent()

		{

			float movesLeft = 1f - (float)movesUsed / (float)totalMoves;

			return movesLeft * 100f;

		}

		/// <summary>
		/// With ignoreMist set, every non-petrified player unit counts and CanUnitAttack is not
		/// consulted. Without it, only cells that CanUnitAttack accepts are counted, and
		/// petrification is not checked here.
		/// </summary>
		public int CalcPlayerRowStrength(int row, bool ignoreMist = false)

		{

			int strength = 0;

			for (int col = 0; col < playerFieldController.Cols; ++col)

			{

				if (ignoreMist)

				{

					PlayerUnit unit = playerFieldController.GetUnit(col, row) as PlayerUnit;

					if (unit != null)

					{

						if (!unit.HasPetrification())

						{

							strength += unit.GetAttackValue();

						}

					}

				}

				else if (playerFieldController.CanUnitAttack(col, row))

				{

					PlayerUnit unit = playerFieldController.GetUnit(col, row) as PlayerUnit;

					if (unit != null)

					{

						strength += unit.GetAttackValue();

					}

				}

			}

			return strength;

		}

		private void UpdateRow(int row, out int enemyUnitsCanBeKilled, out bool allEnemiesKilled,

			int moveColNum = -1, int dragRows = 0, int dragCols = 0)

		{

			PlayerUnit currentPlayerUnit = null;

			EnemyUnit currentEnemyUnit = null;

			int playerUnitCol = playerFieldController.Cols - 1;

			int playerUnitStrengthLeft = 0;

			int enemyUnitStrengthLeft = 0;

			enemyUnitsCanBeKilled = 0;

			allEnemiesKilled = true;

			magicWallColors.Clear();

			int col = 0;

			while (col < enemyFieldController.Cols)

			{

				if (currentPlayerUnit == null)

				{

					if (playerUnitCol >= 0)

					{

						for (; playerUnitCol >= 0 && currentPlayerUnit == null; playerUnitCol--)

						{

							int playerUnitRow = row;

							int playerUnitColInMovementCheck = playerUnitCol;

							if (dragCols != 0)

							{

								playerUnitColInMovementCheck += playerFieldController.Cols + dragCols;

								playerUnitColInMovementCheck %= playerFieldController.Cols;

							}

							if (playerUnitColInMovementCheck == moveColNum)

							{

								playerUnitRow += playerFieldController.Rows - dragRows;

								playerUnitRow %= playerFieldController.Rows;

							}

							if (playerFieldController.CanUnitAttack(playerUnitColInMovementCheck, playerUnitRow))

							{

								// The attack check and the unit fetch both use the shifted column
								// and the shifted row.
								currentPlayerUnit = playerFieldController.GetUnit(playerUnitColInMovementCheck, playerUnitRow) as PlayerUnit;

								if (currentPlayerUnit != null)

								{

									playerUnitStrengthLeft = currentPlayerUnit.GetAttackValue();

								}

							}

						}

					}

				}

				if (currentEnemyUnit == null)

				{

					MagicFire currentMagicWall = enemyFieldController.GetMagicWall(col, row);

					if (currentMagicWall != null)

					{

						if (!magicWallColors.Contains(currentMagicWall.Color))

						{

							magicWallColors.Add(currentMagicWall.Color);

						}

						col++;

						continue;

					}

					currentEnemyUnit = enemyFieldController.GetUnit(col, row);

					if (currentEnemyUnit != null)

					{

						if (!currentEnemyUnit.IsAlive() || currentEnemyUnit.Frozen)

						{

							currentEnemyUnit = null;

						}

					}

					if (currentEnemyUnit != null)

					{

						enemyUnitStrengthLeft = currentEnemyUnit.GetAttackValue();

					}

					else

					{

						col++;

					}

				}

				else

				{

					if (currentPlayerUnit == null)

					{

						allEnemiesKilled = false;

						break;

					}

					if (magicWallColors.Count > 0 && magicWallColors.Exists(item=> item != currentPlayerUnit.Color()))

					{

						currentPlayerUnit = null;

						playerUnitStrengthLeft = 0;



					}

					else

					{

						TestAttackEnemyUnit(currentPlayerUnit, currentEnemyUnit,

							ref playerUnitStrengthLeft, ref enemyUnitStrengthLeft);

						if (playerUnitStrengthLeft <= 0)

						{

							currentPlayerUnit = null;

						}

						if (enemyUnitStrengthLeft <= 0)

						{

							enemyUnitsCanBeKilled++;

							currentEnemyUnit = null;

							col++;

						}

					}

				}

			}

		}

		private void TestAttackEnemyUnit(PlayerUnit playerUnit, EnemyUnit enemyUnit,

			ref int playerUnitStrengthLeft, ref int enemyUnitStrengthLeft)

		{

			if (enemyUnit is WizardUnit || enemyUnit.Color() == PlayerUnitData.Color.NONE

				|| playerUnit.Color() == enemyUnit.Color())

			{

				int enemyStrength = enemyUnitStrengthLeft;

				enemyUnitStrengthLeft = enemyUnitStrengthLeft - playerUnitStrengthLeft;

				playerUnitStrengthLeft = playerUnitStrengthLeft - enemyStrength;

			}

			else

			{

				playerUnitStrengthLeft = playerUnitStrengthLeft - enemyUnitStrengthLeft;

			}

		}

		private int CalculateEnemyRowStrength(int rowNum, bool countUndeadUnitsAsDouble = false)

		{

			bool randomWallFound;

			return CalculateEnemyRowStrength(rowNum, out randomWallFound, countUndeadUnitsAsDouble);

		}

		/// <summary>
		/// A skeleton setting can force the multiplier on even when the caller passes false. Each
		/// immortal undead adds its attack times the multiplier, and each other live unit adds its
		/// plain attack. The float sum is truncated once: attacks of 3 (times 1.5) and 4 give 8.5,
		/// returned as 8. Any live unit whose colour is not NONE sets colorUnitsFound.
		/// </summary>
		private int CalculateEnemyRowStrength(int rowNum, out bool colorUnitsFound,

			bool countUndeadUnitsAsDouble = false)

		{

			if (!countUndeadUnitsAsDouble && Settings.GetSkeletonSettings().multiplyStrengthAlways)

			{

				countUndeadUnitsAsDouble = true;

			}

			colorUnitsFound = false;

			float strength = 0;

			for (int col = 0; col < enemyFieldController.Cols; ++col)

			{

				EnemyUnit unit = enemyFieldController.GetUnit(col, rowNum);

				if (unit != null)

				{

					if (unit.IsAlive())

					{

						UndeadUnit undead = unit as UndeadUnit;

						if (undead != null && undead.Immortal && countUndeadUnitsAsDouble)

						{

							strength += unit.GetAttackValue() * Settings.GetSkeletonSettings().strengthMultiplyer;

						}

						else

						{

							strength += unit.GetAttackValue();

						}

						if (unit.Color() != PlayerUnitData.Color.NONE)

						{

							colorUnitsFound = true;

						}

					}

				}

			}

			return (int)strength;

		}

		private PlayerFieldController playerFieldController;

		private EnemyFieldController enemyFieldController;

		private List<PlayerUnitData.Color> magicWallColors;

		/// <summary>
		/// Fixed by Init and used as the denominator of GetLevelProgress.
		/// </summary>
		private int startEnemyStrength;

		private int currentEnemyStrength;

		/// <summary>
		/// Holds round 0's configured strength after Init and the live row strength after each
		/// rebuild.
		/// </summary>
		private int[] currentRoundStartPlayerStrengthPerRows;

		private int[] totalPlayerStrengthPerRound;

		private int[] currentPlayerStrengthPerRow;

		/// <summary>
		/// Set only by OnNewRoundStarted and reused by UpdateEenmyStrength.
		/// </summary>
		private int roundNum;

		private int movesUsed;

		private int totalMoves;

		private readonly LevelConfig levelConfig;

	}

}
