using System;
using UnityEngine;
using Xunit;

namespace Tools
{
	// T1: the in-game log console of the first scene, driven through its Update (toggle key) and OnGUI (window buttons).
	public class ConsoleTests : GameTest
	{
		[Fact]
		public void ToggleKeyShowsItErrorsOpenItAndCopyTakesTheLast50Entries()
		{
			FirstScene.Build();
			var console = UnityEngine.Object.FindObjectOfType<global::Console>();
			Input.SetKeyDown(KeyCode.BackQuote);
			Engine.Step();
			Assert.True(console.show);
			Input.SetKeyDown(KeyCode.BackQuote);
			Engine.Step();
			Assert.False(console.show);

			Debug.LogError("Some objects were not cleaned up when closing the scene. (Did you spawn new GameObjects from OnDestroy?)");
			Assert.False(console.show);
			Debug.LogError("boom");
			Assert.True(console.show);

			for (int i = 0; i < 60; i++)
				Debug.Log("entry" + i.ToString("00"));
			GUI.PressedButton = "Copy";
			Engine.SendOnGUI();
			string[] lines = UniClipboard.GetText().Split(Environment.NewLine);
			// 50 entries, each its message and (empty) stack trace line.
			Assert.Equal(101, lines.Length);
			Assert.Equal("entry10", lines[0]);
			Assert.Equal("entry59", lines[98]);

			GUI.PressedButton = "Close";
			Engine.SendOnGUI();
			Assert.False(console.show);
		}
	}
}
