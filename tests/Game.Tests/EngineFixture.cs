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
	}

	public void Dispose()
	{
		File.Delete(PlayerPrefs.Path);
	}
}
