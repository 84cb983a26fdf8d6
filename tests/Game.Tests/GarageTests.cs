/*
 * Drives the Garage scene through Player commands: first-run payment, browsing, buying, paying for
 * and spinning vehicles, and leaving for level or free mode. Each test seeds SaveController or
 * PlayerPrefs before loading, then reads saved values and which Canvas panels exist.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GarageTests : PlayerTest
{
	static bool Shown(string vehicle) { return Obj("ShowCars(Clone)/" + vehicle) != null; }

	[Fact]
	public void FirstRunUnlocksVehicle0AndPaysForTheLevelsOnce()
	{
		// First run unlocks vehicle 0 and pays 1000 per saved level, 3 × 1000 = 3000. The second
		// load adds nothing.
		SaveController.SaveLevel(3);
		Run("load Garage", "frames 1");
		Assert.Equal(1, SaveController.IsVehicleUnlocked(0));
		Assert.Equal(3000, SaveController.GetPoints());
		Assert.Equal("3000", Get<Text>("Canvas/Points").text);
		Run("load Garage", "frames 1");
		Assert.Equal(3000, SaveController.GetPoints());
	}

	[Fact]
	public void BrowsingBuyingAndPlayingAVehicle()
	{
		SaveController.SavePoints(15000);
		Run("load Garage", "frames 1");
		Assert.True(Shown("Vehicle0") && !Shown("Vehicle1"));
		Assert.Null(Obj("Canvas/XuanChe/BuyButton"));
		// Previous wraps from Vehicle0 to Vehicle4, and three Next calls step 4→0→1→2.
		Run("send GarageController Previous");
		Assert.True(Shown("Vehicle4") && !Shown("Vehicle0"));
		Run("send GarageController Next", "send GarageController Next", "send GarageController Next");
		Assert.True(Shown("Vehicle2"));
		Assert.Equal("20000", Get<Text>("Canvas/XuanChe/BuyButton/Price").text);

		// 15000 cannot buy the 20000 vehicle, and Play on a locked vehicle stays in the garage.
		Run("send GarageController Buy", "send GarageController Play");
		Assert.Equal(15000, SaveController.GetPoints());
		Assert.Equal(0, SaveController.IsVehicleUnlocked(2));
		Assert.NotNull(Obj("Canvas/XuanChe"));

		// Vehicle1 costs 10000, leaving 15000 − 10000 = 5000, and its buy button goes away.
		Run("send GarageController Previous", "send GarageController Buy");
		Assert.Equal(5000, SaveController.GetPoints());
		Assert.Equal("5000", Get<Text>("Canvas/Points").text);
		Assert.Equal(1, SaveController.IsVehicleUnlocked(1));
		Assert.Null(Obj("Canvas/XuanChe/BuyButton"));

		Run("send GarageController Play");
		Assert.Equal(1, SaveController.GetSelectedVehicle());
		Assert.NotNull(Obj("Canvas/ModeSelect"));
		Assert.Null(Obj("Canvas/XuanChe"));
		Assert.Null(Obj("Canvas/cheku"));
	}

	[Fact]
	public void AFreeVehicleShowsTheBuyButtonWithoutAPriceAndPaymentUnlocksIt()
	{
		SaveController.LockVehicle(0);
		// Setting firstrun skips the first-run unlock, so vehicle 0 stays locked.
		PlayerPrefs.SetInt("firstrun", 1);
		Run("load Garage", "frames 1");
		Assert.NotNull(Obj("Canvas/XuanChe/BuyButton"));
		Assert.Equal("", Get<Text>("Canvas/XuanChe/BuyButton/Price").text);
		Run("send GarageController IAPPaySuccess 0");
		Assert.Equal(1, SaveController.IsVehicleUnlocked(0));
		Assert.Null(Obj("Canvas/XuanChe/BuyButton"));
	}

	[Fact]
	public void BackFromTheGameOpensAtModeSelectAndEscapeGoesToTheMenu()
	{
		HUDController.IsBackFormHUD = true;
		Run("load Garage", "frames 1");
		Assert.NotNull(Obj("Canvas/ModeSelect"));
		Assert.Null(Obj("Canvas/XuanChe"));
		Run("send SceneNavigation selectmodeBackOnClick");
		Assert.NotNull(Obj("Canvas/XuanChe"));
		Assert.Null(Obj("Canvas/ModeSelect"));
		Run("key Escape down", "frames 1");
		Assert.Equal("Menu", Scene);
	}

	[Fact]
	public void AMouseDragSpinsTheVehicleAndItCoastsAfterRelease()
	{
		Run("load Garage", "frames 1", "mouse 100 100 down", "frames 1", "mouse 150 100", "frames 1");
		Transform car = Obj("ShowCars(Clone)/Vehicle0").transform;
		float dragged = car.eulerAngles.y;
		Assert.Contains("Vehicle0 rotation (0.0, " + dragged.ToString("0.0#") + ", 0.0)", Run("show ShowCars(Clone)"));
		Run("mouse 150 100 up", "frames 5");
		// After the release the vehicle keeps turning, so its angle changes over the next 5
		// frames.
		Assert.NotEqual(dragged, car.eulerAngles.y);
	}

	[Fact]
	public void ModeSelectStartsLevelOrFreeMode()
	{
		Run("load Garage", "frames 1", "send GarageController Play", "send GarageController levelmode", "frames 1");
		Assert.True(SaveController.IsLevelMode());
		Assert.Equal("SelectLevel", Scene);
		// Free mode sets HP to 100 and shows Loading; GameScene follows one frame later.
		Run("load Garage", "frames 1", "send GarageController Play", "send GarageController freemode");
		Assert.True(SaveController.IsFreeMode());
		Assert.Equal(100, SaveController.car_hp);
		Assert.NotNull(Obj("Canvas/Loading"));
		Run("frames 1");
		Assert.Equal("GameScene", Scene);
	}
}
