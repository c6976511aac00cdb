/*
 * Starts level 5, finds the first occupied enemy cell and taps it. The description dialog's name,
 * text and icon are then checked against that unit's own description keys, and the dialog is
 * closed. The player's corner cell is tapped next and the knight's name is checked the same way.
 * Expected texts come from the units' GetDescriptionParams, not from fixed strings.
 */
using System.Linq;
using Game.Base.Configs;
using Game.Behaviour;
using Game.UI.Dialogs;
using Gameplay;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Services
{
	// M22: a tap on a unit of either field opens the description pop-up with the unit's name, text and icon.
	public class DescriptionDialogTests : ServicesTest
	{
		/// <summary>
		/// Reads the Text label of the child at the slash path; Find throws if any part of the path
		/// is missing.
		/// </summary>
		static string Text(Component dialog, string path) => Find(dialog, path).GetComponent<Text>().text;

		[Fact]
		public void TapOnAnEnemyAndOnAKnightShowsTheirDescriptions()
		{
			// Tutorial stage and unlocked level are set before StartLevel so that level 5 can be
			// opened directly.
			PlayerParams.TutorialStage = 100;
			PlayerParams.AvailableLevelNum = 5;
			GameplayTestSteps.StartLevel(5);
			Assert.True(GameplayTestSteps.WaitForPlay());

			GameplayTestSteps.Click(GameplayScene.WatchEnemyButton);
			// 90 frames let the switch to the enemy field play out before the tap.
			Engine.Step(90);
			var enemies = (EnemyUnit[,])GameplayTestSteps.Field(GameplayScene.EnemyField, "units");
			(int col, int row) = Enumerable.Range(0, enemies.GetLength(0)).SelectMany(c => Enumerable.Range(0, enemies.GetLength(1)).Select(r => (c, r))).First(cell => enemies[cell.c, cell.r] != null);
			var enemy = enemies[col, row].GetDescriptionParams();
			Assert.True(GameplayTestSteps.TapCell(GameplayScene.EnemyField, col, row));
			Engine.Step(15);

			DescriptionDialog dialog = Shown<DescriptionDialog>();
			Assert.True(Find(dialog, "Panel/BasePanel").activeSelf);
			// The dialog shows the name upper-cased, so the expected localized name is upper-cased
			// too.
			Assert.Equal(LanguageManager.Instance.GetTextValue(enemy.descriptionNameKey).ToUpper(), Text(dialog, "Panel/BasePanel/NameText"));
			Assert.Equal(LanguageManager.Instance.GetTextValue(enemy.descriptionKey), Text(dialog, "Panel/BasePanel/DescriptionText"));
			Assert.NotEmpty(Text(dialog, "Panel/BasePanel/DescriptionText"));
			Assert.Equal(1, Find(dialog, "Panel/BasePanel/IconPlaceholder").transform.childCount);
			Click(dialog, "Panel/AcceptButton");
			// Shown reports only active dialogs, so null here means Accept hid the dialog.
			Assert.Null(Shown<DescriptionDialog>());

			GameplayTestSteps.Click(GameplayScene.WatchPlayerButton);
			Engine.Step(90);
			Assert.True(GameplayTestSteps.TapCell(GameplayScene.PlayerField, 0, 0));
			Engine.Step(15);
			// The player field stores Transforms rather than units, so the Unit component is
			// fetched to get its description keys.
			var knight = ((Transform[,])GameplayTestSteps.Field(GameplayScene.PlayerField, "units"))[0, 0].GetComponent<Unit>().GetDescriptionParams();
			Assert.Equal(LanguageManager.Instance.GetTextValue(knight.descriptionNameKey).ToUpper(), Text(Shown<DescriptionDialog>(), "Panel/BasePanel/NameText"));
			Assert.Empty(Engine.Exceptions);
		}
	}
}
