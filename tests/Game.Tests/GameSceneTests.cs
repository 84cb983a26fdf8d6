/*
 * Plays GameScene through the Player command runner and checks what the scene shows and how the
 * car, HUD, checkpoints, cameras and level helpers respond. Each test picks mode, level and
 * vehicle through SaveController and loads the scene with Play. When the car must be live, Drive
 * also waits out the loading phase and taps to start. Commands such as frames, key, send, enter,
 * hit and rotate advance time or feed input, and the asserts then read components found by path or
 * the saved values. PlayerTest.Run asserts that no command reported an error, so every Run call is
 * also a check.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameSceneTests : PlayerTest
{
	static CarControl Car { get { return GameSelectScene._instanced.edyMobileCtrl.car_control; } }
	/// <summary>
	/// Serves as a visibility check: after SetActive(false) it turns false (see the crash-screen
	/// test), so Player.Find gives null for hidden objects as well as missing ones.
	/// </summary>
	static bool Shown(string path) { return Obj(path) != null; }

	/// <summary>
	/// The mode is set first, then the level and vehicle are saved, and only then is the scene
	/// loaded. One frame is run after the load so a first update has happened before any assert.
	/// </summary>
	void Play(int level, bool free = false, int vehicle = 0)
	{
		if (free) SaveController.SetFreeMode(); else SaveController.SetLevelMode();
		SaveController.SaveSelectedLevel(level);
		SaveController.SetSelectedVehicle(vehicle);
		Run("load GameScene", "frames 1");
	}

	/// <summary>
	/// The first test shows that the tap screen appears between frame 100 and frame 102 after the
	/// load. Play's 1 frame plus these 110 frames gets past that point, and the tap then starts the
	/// run.
	/// </summary>
	void Drive(int level, bool free = false)
	{
		Play(level, free);
		Run("frames 110", "send HUDController TappedToStart");
	}

	[Fact]
	public void TheSelectedLevelVehicleAndRouteShowAndTheRunStartsOnATap()
	{
		Play(13, vehicle: 4);
		// Level indices are zero-based: selected level 13 shows Levels/Level14, and vehicle 4
		// spawns Truck4 and shows Route4.
		Assert.True(Shown("Levels/Level14") && !Shown("Levels/Level1"));
		Assert.StartsWith("scene GameScene skybox=skybox_desert\n", Run("show"));
		Assert.Same(Obj("CarStartPostion/Truck4(Clone)").GetComponent<CarControl>(), Car);
		Assert.Equal(Vector3.zero, Car.transform.localPosition);
		Assert.True(Shown("SetPathPoint/Route4") && !Shown("SetPathPoint/Route0"));
		Assert.False(Shown("HUD/HP"));
		// Level 13 gets a 130 time limit, and while loading the game runs at time scale 0.01.
		Assert.Equal(130, Get<HUDController>("Canvas/HUDController").showtime);
		Assert.True(Shown("Canvas/LoadingScreen"));
		Assert.Equal(0.01f, Time.timeScale);
		// Play's 1 frame plus 99 is still too early for the tap screen. Two more frames show it
		// and hide the loading screen, and the tap restores time scale 1.
		Run("frames 99");
		Assert.False(Shown("Canvas/TapToStartScreen"));
		Run("frames 2");
		Assert.True(Shown("Canvas/TapToStartScreen") && !Shown("Canvas/LoadingScreen"));
		Run("send HUDController TappedToStart");
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Shown("Canvas/TapToStartScreen"));
	}

	[Fact]
	public void FreeModeUsesLevel4Route9WithoutItsFinishAndShowsHp()
	{
		// With level 0 selected, free mode shows Level4 with the snow skybox and Route9 with its
		// finish platform hidden, and it shows the HP slider.
		Play(0, free: true, vehicle: 3);
		Assert.Equal("Truck3(Clone)", Car.name);
		Assert.True(Shown("Levels/Level4"));
		Assert.Equal("skybox_snow", RenderSettings.skybox.name);
		Assert.True(Shown("SetPathPoint/Route9") && !Shown("SetPathPoint/Route9/FinishPlatform"));
		Assert.True(Shown("HUD/HP"));
		// Going back to level mode with level 8 keeps the snow skybox and sets a 70 time limit.
		SaveController.SetLevelMode();
		SaveController.SaveSelectedLevel(8);
		Run("load GameScene", "frames 1");
		Assert.Equal("skybox_snow", RenderSettings.skybox.name);
		Assert.Equal(70, Get<HUDController>("Canvas/HUDController").showtime);
	}

	[Fact]
	public void KeysButtonsWheelsAndGearsDriveTheCar()
	{
		Drive(0);
		Run("key W down", "frames 2");
		Assert.Equal(1, Car.motorInput);
		// Releasing W and holding the on-screen brake gives brake 1 with zero motor and lights
		// both rear lamps; releasing the brake clears them.
		Run("key W up", "frames 2", "send EdyMobileController BrakePressed", "frames 1");
		Assert.Equal(0, Car.motorInput);
		Assert.Equal(1, Car.brakeInput);
		Assert.True(Car.LightBL.enabled && Car.LightBR.enabled);
		Run("send EdyMobileController BrakeReleased", "frames 1");
		Assert.Equal(0, Car.brakeInput);
		Assert.False(Car.LightBL.enabled);
		// Wheel angles map to steer input with the sign inverted over 200 degrees. The outside
		// wheel at -100 gives 100/200 = 0.5. After CameraSwitch, the inside wheel at 50 gives
		// -50/200 = -0.25.
		Run("rotate SteeringWheelOutside 0 0 -100", "frames 1");
		Assert.Equal(0.5f, Car.steerInput, 3);
		Run("send HUDController CameraSwitch", "rotate SteeringWheelInside 0 0 50", "frames 1");
		Assert.Equal(-0.25f, Car.steerInput, 3);
		// GearDClick sets gearInput to -1 and swaps the HUD to the gearR image; GearRClick sets it
		// back to 1.
		Run("send EdyMobileController GearDClick");
		Assert.Equal(-1, Car.gearInput);
		Assert.True(Shown("HUD/gearR") && !Shown("HUD/gearD"));
		Run("send EdyMobileController GearRClick");
		Assert.Equal(1, Car.gearInput);
	}

	[Fact]
	public void KeyboardInputEasesSteeringAndReversesBelowTheGearSpeed()
	{
		// Drives KeyboardCar by keys with no 110-frame wait. Steering eases in by 0.12 per frame,
		// so it reads 0.6 after 5 frames. The assert lets it pass 1, up to 1.2, before it settles,
		// and it is back at 0 within 20 frames of release.
		Play(0);
		CarControl car = Get<CarControl>("KeyboardCar");
		Run("send HUDController TappedToStart", "key D down", "frames 5");
		Assert.Equal(0.6f, car.steerInput, 3);
		Run("frames 10");
		Assert.True(car.steerInput >= 1 && car.steerInput < 1.2f);
		Run("key D up", "frames 20");
		Assert.Equal(0, car.steerInput);
		// With the car still, S selects reverse (gear -1) and drives it. Once the car moves
		// forward at velocity (0, 0, 5), S brakes instead: gear 1, no motor and no handbrake.
		Run("key S down", "frames 1");
		Assert.Equal(-1, car.gearInput);
		Assert.Equal(1, car.motorInput);
		Assert.Equal(0, car.brakeInput);
		Run("velocity KeyboardCar 0 0 5", "frames 1");
		Assert.Equal(1, car.gearInput);
		Assert.Equal(1, car.brakeInput);
		Assert.Equal(0, car.motorInput);
		Assert.Equal(0, car.handbrakeInput);
	}

	[Fact]
	public void TheHudCountsPausesSwitchesViewsAndResets()
	{
		Drive(0);
		Run("frames 50");
		// After 50 frames, which is one second as FreeModeCountsTimeUp shows, the level-mode clock
		// reads 00:39. The game clock must match mm:ss.
		Assert.StartsWith("00:39", Get<Text>("HUD/Time").text);
		Assert.Matches(@"^\d\d:\d\d$", Get<Text>("HUD/GameTime").text);
		// Escape pauses with time scale 0, and ResumeClick restores 1.
		Run("key Escape down", "frames 1");
		Assert.True(Shown("Canvas/PauseScreen"));
		Assert.Equal(0, Time.timeScale);
		Run("send HUDController ResumeClick");
		Assert.Equal(1, Time.timeScale);
		Assert.False(Shown("Canvas/PauseScreen"));

		ViewSwitchingControl view = Car.GetComponent<ViewSwitchingControl>();
		// The first-person view swaps the steering wheel shown on the HUD and activates the inner
		// camera in place of the outer one.
		Run("send HUDController CameraSwitch");
		Assert.True(view.IsFirstPerson && Shown("HUD/SteeringWheelInside") && !Shown("HUD/SteeringWheelOutside"));
		Assert.True(view.InnerCamera.activeSelf && !view.OuterCamera.activeSelf);

		Run("frames 25");
		float y = Car.transform.localPosition.y;
		// Two ResetTruck calls raise the car only 5 units, so the second call has no effect while
		// IsReseting stays set.
		Run("send HUDController ResetTruck", "send HUDController ResetTruck");
		Assert.Equal(y + 5, Car.transform.localPosition.y);
		Assert.True(HUDController.IsReseting);

		// A restart reloads GameScene into its loading screen. The main menu goes to Garage and
		// sets IsBackFormHUD, which GarageTests shows opening the garage at mode select.
		Run("send HUDController RestartLevelClick", "frames 2");
		Assert.Equal("GameScene", Scene);
		Assert.True(Shown("Canvas/LoadingScreen"));
		Run("send HUDController MainMenuClick", "frames 1");
		Assert.Equal("Garage", Scene);
		Assert.True(HUDController.IsBackFormHUD);
	}

	[Fact]
	public void FreeModeCountsTimeUp()
	{
		Drive(0, free: true);
		float start = Get<HUDController>("Canvas/HUDController").showtime;
		Run("frames 50");
		// 50 frames add exactly one to showtime, so each frame counts as 0.02 seconds and the
		// free-mode clock counts up.
		Assert.Equal(start + 1, Get<HUDController>("Canvas/HUDController").showtime, 3);
		Assert.Matches(@"^\d\d:\d\d$", Get<Text>("HUD/Time").text);
	}

	[Fact]
	public void CheckpointsCountInOrderAndTheFinishPaysAndUnlocks()
	{
		// Finishing index 2 with 2 saved levels raises the count to 3 and pays 180.
		SaveController.SaveLevel(2);
		Drive(2);
		GameObject car = Car.gameObject;
		// A finish or a later checkpoint entered out of order does nothing: the finish screen
		// stays hidden and lightPoint1 remains active.
		Run("enter Finish PlayerBox", "enter lightPoint2 Truck0(Clone)", "frames 1");
		Assert.False(Shown("Canvas/LevelFinishedScreen"));
		Assert.True(Shown("Route0/lightPoint1"));
		// Taking lightPoint1 hides it and gives lightPoint2's light a highlight material instance,
		// marking it as next.
		Run("enter lightPoint1 Truck0(Clone)");
		Assert.False(Shown("Route0/lightPoint1"));
		Assert.Equal("highlight (Instance)", Get<MeshRenderer>("Route0/lightPoint2/Light").sharedMaterial.name);
		Run("enter lightPoint2 Truck0(Clone)", "enter lightPoint3 Truck0(Clone)", "enter Finish PlayerBox");
		Assert.Equal(3, SaveController.GetLevels());
		Assert.Equal(180, SaveController.GetPoints());
		Assert.Equal("+180", Get<Text>("LevelFinishedScreen/Reward").text);
		Assert.True(Shown("Canvas/LevelFinishedScreen") && !Shown("Canvas/HUD"));
		Assert.False(Shown("LevelFinishedScreen/LevelFinishedButtons"));
		// The finish buttons appear only after 26 frames. NextLevel then selects index 3, which is
		// shown as Level4.
		Run("frames 26");
		Assert.True(Shown("LevelFinishedScreen/LevelFinishedButtons"));
		Run("send HUDController NextLevelClick", "frames 1");
		Assert.Equal(3, SaveController.GetSelectedLevel());
		Assert.True(Shown("Levels/Level4"));
	}

	[Fact]
	public void AReplayedLevelKeepsTheUnlockedCountAndTheLastLevelFinishesTheGame()
	{
		// With 10 levels unlocked, finishing level 0 pays its 100 without lowering the count.
		// Finishing index 59 shows the game-finished screen and pays nothing more.
		SaveController.SaveLevel(10);
		Drive(0);
		Run("enter lightPoint1 Truck0(Clone)", "enter lightPoint2 Truck0(Clone)", "enter lightPoint3 Truck0(Clone)", "enter Finish PlayerBox");
		Assert.Equal(10, SaveController.GetLevels());
		Assert.Equal(100, SaveController.GetPoints());
		Drive(59);
		Run("send HUDController LevelFinished");
		Assert.True(Shown("Canvas/GameFinishedScreen"));
		Assert.Equal(100, SaveController.GetPoints());
	}

	[Fact]
	public void AFreeModeCheckpointShowsAnotherAndSwapsTheCar()
	{
		Drive(0, free: true);
		GameObject old = Car.gameObject;
		// Free mode shows one checkpoint at a time. Entering it starts a car change. Within 10
		// frames another checkpoint is shown highlighted, the old car is destroyed (Unity's ==
		// null holds), Truck1 replaces Truck0, the change state clears and the new car takes
		// input.
		string point = Get<CheckpointLogic>("SetPathPoint/Route9").checkpointsSorted.Single(p => p.gameObject.activeSelf).name;
		Run("enter Route9/" + point + " Truck0(Clone)", "frames 1");
		Assert.True(SaveController.IsChangeCarState());
		Run("frames 10");
		Transform[] points = Get<CheckpointLogic>("SetPathPoint/Route9").checkpointsSorted;
		Transform shown = points.Single(p => p.gameObject.activeSelf);
		Assert.Equal("highlight (Instance)", shown.GetComponentInChildren<MeshRenderer>().sharedMaterial.name);
		Assert.True(old == null);
		Assert.Equal("Truck1(Clone)", Car.name);
		Assert.False(SaveController.IsChangeCarState());
		Run("key W down", "frames 2");
		Assert.Equal(1, Car.motorInput);
	}

	[Fact]
	public void TippingOverShowsTheCrashScreenOnceWithItsButtonsLater()
	{
		Drive(0);
		// A 100-degree roll shows the crash screen, hides the HUD and makes PlayerBox solid. The
		// crash buttons come 26 frames later, and calling ShowCrashScreen again after the screen
		// is hidden does not bring it back.
		Run("rotate Truck0(Clone) 0 0 100", "frames 1");
		Assert.True(Shown("Canvas/CrashScreen") && !Shown("Canvas/HUD"));
		Assert.False(Shown("CrashScreen/CrashButtons"));
		Assert.False(Get<BoxCollider>("Truck0(Clone)/PlayerBox").isTrigger);
		Run("frames 26");
		Assert.True(Shown("CrashScreen/CrashButtons"));
		Obj("Canvas/CrashScreen").SetActive(false);
		Run("send HUDController ShowCrashScreen");
		Assert.False(Shown("Canvas/CrashScreen"));
	}

	[Fact]
	public void ACrashBeforeTheTapShowsTheTimeItHad()
	{
		Play(0);
		Text time = Get<Text>("HUD/Time");
		// A crash before the tap leaves the Time text in the 0:00.0 form rather than mm:ss.
		Run("frames 110", "rotate Truck0(Clone) 0 0 100", "frames 1");
		Assert.Equal("0:00.0", time.text);
	}

	[Fact]
	public void TerrainHitsCostHpOutsideLevelModeAndCargoLossCrashes()
	{
		Drive(0, free: true);
		Run("send HUDController CameraSwitch");
		// In free mode HP loss depends on speed: a hit at speed 2 leaves 80, and the slider shows
		// 80/100 = 0.8. Hits at speeds 1 and 0.5 cost 10 together.
		Run("velocity Truck0(Clone) 2 0 0", "hit Truck0(Clone) Terrain");
		Assert.Equal(80, SaveController.car_hp);
		Run("send HUDController CameraSwitch");
		Assert.Equal(0.8f, Get<Slider>("HUD/HP").value, 3);
		Run("velocity Truck0(Clone) 0 0 1", "hit Truck0(Clone) Terrain", "velocity Truck0(Clone) 0 0 0.5", "hit Truck0(Clone) Terrain");
		Assert.Equal(70, SaveController.car_hp);
		// A hit right after ResetTruck costs nothing. After that, four more terrain hits empty the
		// HP and show the crash screen.
		Run("frames 80", "send HUDController ResetTruck", "velocity Truck0(Clone) 5 0 0", "hit Truck0(Clone) Terrain");
		Assert.Equal(70, SaveController.car_hp);
		Run("velocity Truck0(Clone) 6 0 0", "enter Body Terrain");
		Assert.Equal(0.95f, Get<Slider>("HUD/HP").value, 3);
		for (int i = 0; i < 4; i++) Run("hit Truck0(Clone) Terrain");
		Assert.Equal(0, SaveController.car_hp);
		Assert.True(Shown("Canvas/CrashScreen"));

		// In level mode terrain hits cost no HP and cause no crash, but cargo leaving the cargo
		// bay does.
		Drive(0);
		Run("velocity Truck0(Clone) 5 0 0", "hit Truck0(Clone) Terrain");
		Assert.Equal(0, SaveController.car_hp);
		Assert.False(Shown("Canvas/CrashScreen"));
		Run("exit CargoBay Cargo");
		Assert.True(Shown("Canvas/CrashScreen"));
	}

	[Fact]
	public void CamerasFollowLookAndZoom()
	{
		Drive(0);
		Run("frames 1");
		Transform car = Car.transform, outer = Car.GetComponent<ViewSwitchingControl>().OuterCamera.transform;
		// The outer camera sits 2 units above the car and 10 units back along its own forward; the
		// inner camera sits at DriverSeat, and a wheel hub's rotation is copied to its wheel.
		Assert.Equal(car.position + Vector3.up * 2 + outer.forward * -10, outer.position);
		Run("send HUDController CameraSwitch", "frames 1");
		Assert.Equal(Obj("Truck0(Clone)/DriverSeat").transform.position, Car.GetComponent<ViewSwitchingControl>().InnerCamera.transform.position);
		Run("rotate WheelHubFL 30 0 0", "frames 1");
		Assert.Contains("WheelFL rotation (30.0, 0.0, 0.0)", Run("show Truck0(Clone)"));

		Camera look = Get<Camera>("LookAtCamera");
		// Scrolling eases the field of view down from 60. A large scroll stops it at 10, while the
		// camera stays at (0, 5, -10) and keeps facing KeyboardCar: a dot above 0.99 means within
		// about 8 degrees.
		Run("axis Mouse ScrollWheel 1", "frames 20");
		Assert.True(look.fieldOfView < 60 && look.fieldOfView > 15);
		Run("axis Mouse ScrollWheel 10", "frames 200");
		Assert.Contains("LookAtCamera at (0.0, 5.0, -10.0) rotation", Run("show LookAtCamera"));
		Assert.Contains(" fov=10", Run("show LookAtCamera"));
		Vector3 toCar = (Obj("KeyboardCar").transform.position - look.transform.position).normalized;
		Assert.True(Vector3.Dot(look.transform.forward, toCar) > 0.99f);
	}

	[Fact]
	public void TheGarageCameraOrbitsWithinItsLimits()
	{
		Run("load Garage", "frames 1");
		CameraController orbit = Get<CameraController>("Main Camera");
		// A drag gives the orbit a positive cursor velocity that decays below 0.1 within 100
		// frames of release. Spreading the touches zooms until targetDistance stops at 4, and the
		// camera ends 4 units from its target.
		Run("mouse 0 0 down", "frames 1", "mouse 20 0", "frames 1");
		Assert.True(orbit.cursorVelocity.x > 0);
		Run("mouse 20 0 up", "frames 100");
		Assert.True(orbit.cursorVelocity.x < 0.1f);
		Run("touch 0 0 100 0", "frames 1", "touch 0 0 1000 0", "frames 50");
		Assert.Equal(4, orbit.targetDistance);
		Assert.Equal(4, Vector3.Distance(orbit.transform.position, orbit.target.position), 1);
	}

	[Fact]
	public void SmallViewsCountUpAndClose()
	{
		Run("send UIStore CloseClick");
		Assert.False(Shown("Canvas/UIStore"));
		Drive(0);
		Run("enter lightPoint1 Truck0(Clone)", "enter lightPoint2 Truck0(Clone)", "enter lightPoint3 Truck0(Clone)", "enter Finish PlayerBox", "frames 2");
		Text coins = Get<Text>("LevelFinishedScreen/Coins");
		// After the finish the coin text counts up: between 0 and 200 after 2 frames, and exactly
		// 200 after 30 more.
		Assert.True(int.Parse(coins.text) > 0 && int.Parse(coins.text) < 200);
		Run("frames 30");
		Assert.Equal("200", coins.text);
	}

	[Fact]
	public void LevelHelpersCombineMeshesCopyTheMarkerMaterialAndLogTerrains()
	{
		// The terrain log goes to the console with a "log: " prefix, so the console is captured
		// during the load and restored even if the load throws.
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		try { Play(0); }
		finally { Console.SetOut(console); }
		Assert.Contains("log: Level60 : Level60_Terrain", log.ToString());
		Run("frames 1");
		MeshFilter[] combined = Obj("Buildings").GetComponentsInChildren<MeshFilter>().Where(f => f.name == "Combined mesh").ToArray();
		// Two combined meshes, one per material. In the stone mesh the second quad's indices are
		// offset by its 4 vertices: 4,5,6,4,6,7. The source renderers are disabled.
		Assert.Equal(2, combined.Length);
		Mesh stone = combined.Single(f => f.GetComponent<MeshRenderer>().sharedMaterial.name == "stone").sharedMesh;
		Assert.Equal(new[] { 0, 1, 2, 0, 2, 3, 4, 5, 6, 4, 6, 7 }, stone.triangles);
		Assert.Equal(new Vector3(6, 1, 0), stone.vertices[6]);
		Assert.Contains("Combined mesh vertices=8 material=stone", Run("show Buildings"));
		Assert.False(Get<MeshRenderer>("Buildings/House0").enabled);
		// The marker surface gets its own copy of the alpha material with alpha 0.4, not the
		// shared resource.
		Material surface = Get<MeshRenderer>("Marker/Surface").sharedMaterial;
		Assert.Contains("colour=RGBA(1, 1, 1, 0.4)", Run("show Marker"));
		Assert.NotSame(Resources.Load("surfaceAlphaMaterial", typeof(Material)), surface);
	}
}
