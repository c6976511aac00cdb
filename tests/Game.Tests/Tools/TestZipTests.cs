/*
 * Tests a component that copies a shipped zip archive from StreamingAssets to the data path in its
 * Start, extracts it and lists the extracted paths in a label. One test checks the extracted files
 * and the label, and the other moves the archive away to check that a load error is logged and
 * nothing is written.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tools
{
	// T2: from its Start, the shipped StreamingAssets/testArchive.zip is copied to persistentDataPath and extracted.
	public class TestZipTests : GameTest
	{
		/// <summary>
		/// The TestZip component's text field refers to the Label child, whose Text is the one Run
		/// returns.
		/// </summary>
		const string Scene = "{ \"name\": \"TestZip\", \"components\": [ { \"type\": \"TestZip\", \"fields\": { \"text\": {\"ref\": \"Label\"} } } ], "
			+ "\"children\": [ { \"name\": \"Label\", \"components\": [ {\"type\": \"UnityEngine.UI.Text\"} ] } ] }";

		/// <summary>
		/// Both tests build the scene and step three frames before checking the files and the
		/// label.
		/// </summary>
		Text Run()
		{
			Text label = Object.Instantiate(PrefabReader.Parse(Scene)).GetComponentInChildren<Text>();
			Engine.Step(3);
			return label;
		}

		[Fact]
		public void StartExtractsTheArchiveAndShowsTheNames()
		{
			Text label = Run();

			string folder = Path.Combine(DataPath, "testArchive");
			Assert.Equal("first file\n", File.ReadAllText(Path.Combine(folder, "first.txt")));
			Assert.Equal("second file\n", File.ReadAllText(Path.Combine(folder, "second.txt")));
			Assert.True(File.Exists(Path.Combine(DataPath, "testArchive.zip")));
			// Each extracted path is written into the label followed by a space.
			Assert.Contains(Path.Combine(folder, "first.txt") + " ", label.text);
			Assert.Contains(Path.Combine(folder, "second.txt") + " ", label.text);
		}

		[Fact]
		public void MissingArchiveLogsTheErrorAndWritesNothing()
		{
			string shipped = Path.Combine(Application.streamingAssetsPath, "testArchive.zip");
			string aside = shipped + ".aside";
			string logged = null;
			// Only log messages starting with "load error" are captured.
			Application.LogCallback listen = (message, stack, type) => { if (message.StartsWith("load error")) logged = message; };
			// The archive is moved aside instead of deleted, and the finally block moves it back
			// so later tests still find it.
			File.Move(shipped, aside);
			Application.logMessageReceived += listen;
			try
			{
				Text label = Run();

				Assert.NotNull(logged);
				Assert.Equal("", label.text);
				// Neither the copied zip nor an extraction folder may exist under the data path.
				Assert.Empty(Directory.GetFileSystemEntries(DataPath, "testArchive*"));
			}
			finally
			{
				Application.logMessageReceived -= listen;
				File.Move(aside, shipped);
			}
		}
	}
}
