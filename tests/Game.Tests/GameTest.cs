using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Base of every test: a fresh persistentDataPath, a reset engine, and the game's statics back to their start
// values, as at a new start of the game. Tests share the engine, so they run one at a time (one collection).
[Collection("engine")]
public abstract class GameTest : IDisposable
{
	protected readonly string DataPath;

	protected GameTest()
	{
		DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(DataPath);
		Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", DataPath);
		Engine.Reset();
		Program.RegisterScenes();
		ResetGameStatics();
	}

	// The game's statics as the first test found them, before anything ran.
	static List<(FieldInfo field, object value)> startValues;

	// A new start of the game: every static back to its start value, collections copied as they began.
	protected static void ResetGameStatics()
	{
		if (startValues == null)
		{
			startValues = new List<(FieldInfo, object)>();
			// Types with a static constructor last: theirs may read other types' statics (the player's level) first.
			foreach (Type type in typeof(ScenesNavigator).Assembly.GetTypes().OrderBy(t => t.TypeInitializer != null && !t.Attributes.HasFlag(TypeAttributes.BeforeFieldInit)))
				// ScoresFXManager's initialiser needs the gameplay scene: it runs when a level first uses it.
				if (!type.ContainsGenericParameters && type.Name != "ScoresFXManager")
					foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!field.IsLiteral && !field.IsInitOnly)
							startValues.Add((field, Copy(field.GetValue(null))));
		}
		foreach (var (field, value) in startValues)
			field.SetValue(null, Copy(value));
	}

	static object Copy(object value)
	{
		if (value is Array array)
			return array.Clone();
		if (value is IList list && !list.IsFixedSize)
		{
			var copy = (IList)Activator.CreateInstance(value.GetType());
			foreach (object item in list)
				copy.Add(item);
			return copy;
		}
		if (value is IDictionary dictionary)
		{
			var copy = (IDictionary)Activator.CreateInstance(value.GetType());
			foreach (DictionaryEntry entry in dictionary)
				copy.Add(entry.Key, entry.Value);
			return copy;
		}
		// The game's own objects (the analytics observers, singletons) are made anew, as at a new start.
		if (value != null && value.GetType().Assembly == typeof(ScenesNavigator).Assembly && !(value is UnityEngine.Object)
			&& value.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null)
			return Activator.CreateInstance(value.GetType(), true);
		return value;
	}

	public virtual void Dispose()
	{
		Engine.Reset();
		try { Directory.Delete(DataPath, true); } catch (IOException) { }
	}
}
