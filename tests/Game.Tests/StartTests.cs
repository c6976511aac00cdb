using System.IO;
using Game.Base;
using Game.Base.Configs;
using UnityEngine;
using Xunit;

// S1, S2: the start as the host runs it — services set going, the start screen, Play, the map loaded and shown.
public class StartTests : GameTest
{
	// The host's start as `dotnet run --project host` runs it: its exit code and what it printed.
	static (int code, string printed) Start()
	{
		TextWriter console = System.Console.Out;
		var printed = new StringWriter();
		System.Console.SetOut(printed);
		try { return (Program.Main(new string[0]), printed.ToString()); }
		finally { System.Console.SetOut(console); }
	}

	[Fact]
	public void StartReachesTheMapWithConfigsInPlaceAndKeepsProgressForTheNextStart()
	{
		var (code, printed) = Start();
		Assert.Equal(0, code);
		Assert.Contains("scene loaded: map\nmap: Forest, 40 level points, level 1 open\n", printed.Replace("\r", ""));
		Assert.Empty(Engine.Exceptions);
		Assert.True(File.Exists(Path.Combine(DataPath, "GameConfigs", "ShopConfig.xml")));
		Assert.True(File.Exists(Path.Combine(DataPath, "Levels", "1.xml")));
		Assert.False(PluginManager.IsInappBought("three_lives_forever"));
		Assert.True(ShopManager.Instance.OneLifePrice > 0);
		PlayerParams.AvailableLevelNum = 57;
		PlayerPrefs.Save();

		Engine.Reset();
		ResetGameStatics();
		Assert.EndsWith("map: Village, 40 level points, level 57 open\n", Start().printed.Replace("\r", ""));
		Assert.Equal(57, PlayerParams.AvailableLevelNum);
	}
}
