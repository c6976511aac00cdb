// The level editor's start (`editor N`; Unity's editor, which calls EditorField, isn't here): builds the editor's
// field with the editor's unit views (Resources/Prefabs/Editor), loads level N into it, prints what the editor reads
// back and writes the level to persistentDataPath/Levels/N.xml, where the game's LoadFinalLevelConfig reads it.
using System.IO;
using System.Linq;
using AssetsMatchWarriorsEditor.Behaviours;
using Game.Base;
using Game.Base.Configs;
using Gameplay;
using MatchWarriorsEditor;
using UnityEngine;

public static class LevelEditor
{
	// The editor scene's field, linked to the editor's player and enemy unit views.
	public static EditorField BuildField()
	{
		var fieldObject = new GameObject("EditorField");
		fieldObject.SetActive(false);
		var field = fieldObject.AddComponent<EditorField>();
		GameplayScene.Set(field, "spacingHorizontal", GameplayScene.SpacingHorizontal);
		GameplayScene.Set(field, "spacingVertical", GameplayScene.SpacingVertical);
		GameplayScene.Set(field, "playerUnitEditorPrefab", Resources.Load<EditorPlayerUnit>("Prefabs/Editor/EditorPlayerUnit"));
		GameplayScene.Set(field, "enemyUnitEditorPrefab", Resources.Load<EditorEnemyUnit>("Prefabs/Editor/EditorEnemyUnit"));
		fieldObject.SetActive(true);
		return field;
	}

	public static int Run(string level)
	{
		EditorField field = BuildField();
		LevelConfig config = ConfigLoader.LoadLevelConfig(level);
		field.Initialize(config);
		config.rounds = field.GetRounds();
		config.enemyField = field.GetEnemyFieldData();
		System.Console.WriteLine("level " + level + ": night " + field.NightField() + ", boss " + field.BossLevel());
		for (int round = 0; round < config.rounds.Count; round++)
			System.Console.WriteLine("round " + (round + 1) + ": " + config.rounds[round].moves + " moves");
		for (int row = 0; row < config.enemyField.Length && config.enemyField[row] != null; row++)
			System.Console.WriteLine("enemy row " + (row + 1) + ": " + string.Join(" ", config.enemyField[row].Select(cell => cell.unitData != null
				? cell.unitData.GetType().Name.Replace("UnitData", "") : cell.cellType == CellType.NONE ? "empty" : cell.cellType.ToString())));
		string folder = Path.Combine(Application.persistentDataPath, ConfigLoader.LEVELS_CONFIGS_FOLDER);
		Directory.CreateDirectory(folder);
		ConfigLoader.SerializeObject(config, Path.Combine(folder, level + ".xml"));
		System.Console.WriteLine("written: " + Path.Combine(folder, level + ".xml"));
		return Engine.Exceptions.Count == 0 ? 0 : 1;
	}
}
