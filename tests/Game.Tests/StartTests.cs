using System.IO;
using Game.Base;
using Game.Base.Configs;
using UnityEngine;
using Xunit;

// S1, S2: the start as the host runs it — services set going, the start screen, Play, the map loaded.
public class StartTests : GameTest
{
	[Fact]
	public void StartReachesTheMapWithConfigsInPlaceAndKeepsProgressForTheNextStart()
	{
		Assert.Equal("map", Program.Run());
		Assert.Empty(Engine.Exceptions);
		Assert.True(File.Exists(Path.Combine(DataPath, "GameConfigs", "ShopConfig.xml")));
		Assert.True(File.Exists(Path.Combine(DataPath, "Levels", "1.xml")));
		Assert.False(PluginManager.IsInappBought("three_lives_forever"));
		Assert.True(ShopManager.Instance.OneLifePrice > 0);
		PlayerParams.AvailableLevelNum = 3;
		PlayerPrefs.Save();

		Engine.Reset();
		ResetGameStatics();
		Assert.Equal("map", Program.Run());
		Assert.Equal(3, PlayerParams.AvailableLevelNum);
	}
}
