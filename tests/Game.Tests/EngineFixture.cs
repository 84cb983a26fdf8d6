/*
 * Each test starts from an empty engine with its own PlayerPrefs file; tests run one at a time
 * because the engine's state is static, as it is in the engine.
 */
using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public abstract class EngineTest : IDisposable
{
	protected EngineTest()
	{
		EngineHost.Reset();
		PlayerPrefs.Path = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N") + ".prefs");
		SaveController.OnCoinChange = null;
		SaveController.game_type = 0;
		SaveController.change_car_state = 0;
		SaveController.car_hp = 0;
		HUDController.IsReseting = false;
		HUDController.IsBackFormHUD = false;
	}

	public void Dispose()
	{
		File.Delete(PlayerPrefs.Path);
	}
}

/// <summary>Starts the game as examples/Player does and drives it with its commands.</summary>
public abstract class PlayerTest : EngineTest
{
	protected PlayerTest()
	{
		Player.Start();
	}

	protected string Run(params string[] lines)
	{
		string output = "";
		foreach (string line in lines) output += Player.Run(line);
		Xunit.Assert.DoesNotContain("error:", output);
		Xunit.Assert.Empty(EngineHost.Errors);
		return output;
	}

	protected static GameObject Obj(string path) { return Player.Find(path); }

	protected static T Get<T>(string path) where T : Component { return Player.Find(path).GetComponent<T>(); }

	protected static string Scene { get { return Application.loadedLevelName; } }
}

/// <summary>Starts the terrain tool as examples/TerrainTool does and drives it with its commands.</summary>
public abstract class TerrainToolTest : EngineTest
{
	protected terraincomposer_save Tool { get { return TerrainTool.Tool; } }

	protected TerrainToolTest()
	{
		TerrainTool.Start();
	}

	protected string Run(params string[] lines)
	{
		string output = "";
		foreach (string line in lines) output += TerrainTool.Run(line);
		Xunit.Assert.DoesNotContain("error:", output);
		return output;
	}
}
