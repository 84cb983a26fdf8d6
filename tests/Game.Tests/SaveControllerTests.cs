/*
 * Exercises SaveController's stored values with the engine alone: points that add up, the
 * coin-change event, the level counter, vehicle unlock flags, the free and level modes, and the
 * change-car state.
 */
using UnityEngine;
using Xunit;

public class SaveControllerTests : EngineTest
{
	[Fact]
	public void PointsAddUpAndRaiseTheCoinEventAfterTheWrite()
	{
		int seen = -1;
		// The handler reads GetPoints, so seen ends at 300 only if the event fires after each
		// write: 500 - 200 = 300.
		SaveController.OnCoinChange = () => seen = SaveController.GetPoints();
		SaveController.SavePoints(500);
		SaveController.SavePoints(-200);
		Assert.Equal(300, SaveController.GetPoints());
		Assert.Equal(300, seen);
	}

	[Fact]
	public void LevelsVehiclesAndModesAreKept()
	{
		// SaveLevel with no argument adds one, so two calls give 2. With an argument it sets the
		// value, here 7.
		SaveController.SaveLevel();
		SaveController.SaveLevel();
		Assert.Equal(2, SaveController.GetLevels());
		SaveController.SaveLevel(7);
		Assert.Equal(7, SaveController.GetLevels());
		// Unlock flags are ints, 0 or 1, and LockVehicle sets one back to 0.
		Assert.Equal(0, SaveController.IsVehicleUnlocked(3));
		SaveController.UnlockVehicle(3);
		Assert.Equal(1, SaveController.IsVehicleUnlocked(3));
		SaveController.LockVehicle(3);
		Assert.Equal(0, SaveController.IsVehicleUnlocked(3));
		SaveController.SetFreeMode();
		Assert.True(SaveController.IsFreeMode());
		// Switching to free mode also sets car_hp to 100.
		Assert.Equal(100, SaveController.car_hp);
		SaveController.SetLevelMode();
		Assert.True(SaveController.IsLevelMode() && !SaveController.IsFreeMode());
	}

	[Fact]
	public void CarStateSwitchesBetweenChangeAndNormal()
	{
		// The normal car state is what a fresh save reports.
		Assert.True(SaveController.IsChangeCarNormalState());
		SaveController.SetChangeCarState();
		Assert.True(SaveController.IsChangeCarState());
		SaveController.SetChangeCarNormalState();
		Assert.False(SaveController.IsChangeCarState());
	}
}
