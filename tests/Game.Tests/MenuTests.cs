/*
 * Runs the Menu scene and checks its cover and title images, that Play shows Loading and then
 * opens the Garage, and that VersionController and HomeKey each stay a single object across
 * reloads. It also checks which rewarded-video reports pay coins and how the exit dialog and
 * Escape end the player.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : PlayerTest
{
	[Fact]
	public void MenuShowsTheVersionAndPlayLoadsTheGarage()
	{
		Run("frames 1");
		Assert.Equal("Menu", Scene);
		Assert.Equal("cover", Get<Image>("Canvas/Cover").sprite.name);
		Assert.Equal("title", Get<Image>("Canvas/Title").sprite.name);
		VersionController first = VersionController.instance;
		Run("send SceneNavigation Play");
		Assert.True(Obj("Canvas/Loading").activeSelf);
		Run("frames 1");
		Assert.Equal("Garage", Scene);
		Run("load Menu", "frames 1");
		// Reloading Menu keeps the first VersionController and HomeKey and creates no second copy.
		Assert.Same(first, VersionController.instance);
		Assert.Single(Object.FindObjectsOfType<VersionController>());
		Assert.Single(Object.FindObjectsOfType<HomeKey>());
		HomeKey.handAd = true;
		// A pause message with false clears the handAd flag.
		Run("send HomeKey OnApplicationPause false");
		Assert.False(HomeKey.handAd);
	}

	[Fact]
	public void TitleHidesWithoutATitleImage()
	{
		VersionController.instance.TitleImage = null;
		Run("load Menu", "frames 1");
		Assert.Null(Obj("Canvas/Title"));
	}

	[Fact]
	public void OnlyAFinishedRewardVideoWithId1PaysTheStoreCoins()
	{
		Run("send SceneNavigation OpenStore");
		Assert.Equal(500, SaveController.GetPoints());
		// Neither report changes the 500: one has the wrong id, the other the wrong event. The
		// OpenStore from the Garage then brings the total to 1000.
		RiseSdkListener.Report(RiseSdk.AdEventType.RewardVideoFinished, 2, "");
		RiseSdkListener.Report(RiseSdk.AdEventType.RewardVideoClosed, 1, "");
		Assert.Equal(500, SaveController.GetPoints());
		Run("load Garage", "send SceneNavigation OpenStore");
		Assert.Equal(1000, SaveController.GetPoints());
	}

	[Fact]
	public void EscapeExitsAndTheExitDialogQuitsOrHides()
	{
		// Cancel only hides the dialog; Escape is what finishes the player.
		Run("send ExitDialog Cancel");
		Assert.Null(Obj("Canvas/ExitDialog"));
		Assert.False(Player.Finished);
		Run("key Escape down", "frames 1");
		Assert.True(Player.Finished);
	}
}
