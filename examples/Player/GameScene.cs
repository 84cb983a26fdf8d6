/*
 * The driving scene's builder and the five running cars that VersionController holds as prefabs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// Adds a BoxCollider and sets it as a trigger or a solid one. The car root and its Cargo stay
	/// solid, while PlayerBox, CargoBay, Body, every checkpoint and Finish are triggers.
	/// </summary>
	static Collider Box(GameObject g, bool trigger)
	{
		BoxCollider c = g.AddComponent<BoxCollider>();
		c.isTrigger = trigger;
		return c;
	}

	/// <summary>
	/// Builds one drivable truck and returns its root. Menu calls it for indices 0 to 4 under its
	/// inactive Prefabs object. Each object made here is active itself, but none is active in the
	/// hierarchy while it stays under that parent. The index appears only in the name, Truck0 to
	/// Truck4.
	/// </summary>
	public static GameObject RunningCar(int index, GameObject parent)
	{
		GameObject car = Obj("Truck" + index, parent);
		// The root's Player tag differs from the PlayerBox tag on the trigger child and the cargo
		// tag on the load, so each of these tags marks a single part of the truck.
		car.tag = "Player";
		car.AddComponent<Rigidbody>();
		Box(car, false);
		CarControl control = car.AddComponent<CarControl>();
		control.LightBL = Add<Light>("LightBL", car);
		control.LightBR = Add<Light>("LightBR", car);
		// Both lights start disabled, so Player.Show lists them as "(Light off)" until something
		// enables them.
		control.LightBL.enabled = control.LightBR.enabled = false;
		car.AddComponent<CrashDetector>();
		// The crash clip is a bare AudioClip that has only a name set here.
		car.AddComponent<CarSound>().CrashSound = new AudioClip { name = "crash" };

		ViewSwitchingControl view = car.AddComponent<ViewSwitchingControl>();
		view.VehicleInnerObj = Obj("Inner", car);
		view.VehicleOuterObj = Obj("Outer", car);
		// The steering wheel hangs under Inner, not under the root. Deactivating Inner therefore
		// hides the wheel along with it.
		view.SteeringWheel = Obj("SteeringWheel", view.VehicleInnerObj).transform;
		// The seat is a fixed point at local (-0.4, 1.6, 0.8) from the root. The inside camera is
		// pinned to it through CamFixTo.Pos.
		GameObject seat = Obj("DriverSeat", car);
		seat.transform.localPosition = new Vector3(-0.4f, 1.6f, 0.8f);
		view.InnerCamera = Add<Camera>("InnerCamera", car).gameObject;
		// Both cameras carry the MainCamera tag, so Camera.main can resolve to either one,
		// depending on which is enabled.
		view.InnerCamera.tag = "MainCamera";
		view.InnerCamera.AddComponent<CamFixTo>().Pos = seat.transform;
		view.OuterCamera = Add<Camera>("OuterCamera", car).gameObject;
		view.OuterCamera.tag = "MainCamera";
		CamSmoothLookAtFromPos follow = view.OuterCamera.AddComponent<CamSmoothLookAtFromPos>();
		// The outside camera's position source and its look target are both the truck root.
		follow.pos = car.transform;
		follow.target = car.transform;

		// Each of the four sides gets a Wheel object holding RotateWheel and a separate WheelHub
		// object that the wheel follows. Both are direct children of the root, so the wheel is not
		// parented to its hub.
		foreach (string side in new[] { "FL", "FR", "RL", "RR" })
			Add<RotateWheel>("Wheel" + side, car).followTran = Obj("WheelHub" + side, car).transform;

		GameObject box = Obj("PlayerBox", car);
		box.tag = "PlayerBox";
		Box(box, true);
		// CargoBay is a trigger volume holding CargoLostDetector. The Cargo built next is a solid
		// collider tagged cargo, a sibling of the bay rather than its child.
		GameObject bay = Obj("CargoBay", car);
		Box(bay, true);
		bay.AddComponent<CargoLostDetector>();
		GameObject cargo = Obj("Cargo", car);
		cargo.tag = "cargo";
		Box(cargo, false);
		GameObject body = Obj("Body", car);
		Box(body, true);
		body.AddComponent<CarCollider>();
		return car;
	}

	/// <summary>
	/// A UI steering wheel, made of an Image plus SteeringWheel. Callers keep the returned
	/// component's gameObject on the HUD and later fetch the component back for
	/// EdyMobileController.
	/// </summary>
	static SteeringWheel Wheel(string name, GameObject parent)
	{
		GameObject g = Obj(name, parent);
		g.AddComponent<Image>();
		return g.AddComponent<SteeringWheel>();
	}

	static void GameScene()
	{
		GameObject canvas = Obj("Canvas");
		HUDController hud = Add<HUDController>("HUDController", canvas);
		hud.hudObj = Obj("HUD", canvas);
		hud.ShowTimeObj = Label("Time", hud.hudObj);
		hud.GameTimeObj = Label("GameTime", hud.hudObj);
		hud.hp = Add<Slider>("HP", hud.hudObj);
		// The HP slider starts at 1.
		hud.hp.value = 1;
		hud.SteeringWheelOutside = Wheel("SteeringWheelOutside", hud.hudObj).gameObject;
		hud.SteeringWheelInside = Wheel("SteeringWheelInside", hud.hudObj).gameObject;
		string[] buttons = { "Pause", "CameraSwitch", "ResetTruck", "Gas", "Brake" };
		// ToArray runs the Select at once, so hud_buttons holds the five button objects in the
		// order listed: Pause at index 0, Brake at index 4.
		hud.hud_buttons = buttons.Select(b => Button(b, hud.hudObj)).ToArray();
		// The D gear button starts active and the R one inactive. Neither is in hud_buttons; both
		// go to EdyMobileController below.
		GameObject gearD = Button("gearD", hud.hudObj, "D"), gearR = Button("gearR", hud.hudObj, "R", false);

		// Every overlay screen from here on starts inactive. Player.Show and Player.Find skip
		// inactive objects, so these screens are hidden from both until activated.
		hud.PreCrashScreen = Obj("PreCrashScreen", canvas, false);
		hud.CrashScreen = Obj("CrashScreen", canvas, false);
		// A second object named GameTime. While CrashScreen is inactive, only the HUD one can be
		// found by name.
		hud.GameTimeObj_failed = Label("GameTime", hud.CrashScreen);
		hud.CrashAnniu = Obj("CrashButtons", hud.CrashScreen);
		Button("Restart", hud.CrashAnniu, "Restart");
		Button("MainMenu", hud.CrashAnniu, "Menu");
		hud.LevelFinishedScreen = Obj("LevelFinishedScreen", canvas, false);
		hud.ShowRewardCoin = Label("Reward", hud.LevelFinishedScreen);
		// The Coins label starts with the text "200" and carries NumberBeat.
		Label("Coins", hud.LevelFinishedScreen, "200").gameObject.AddComponent<NumberBeat>();
		hud.LevelFishAnniu = Obj("LevelFinishedButtons", hud.LevelFinishedScreen);
		Button("NextLevel", hud.LevelFishAnniu, "Next");
		Button("MainMenu", hud.LevelFishAnniu, "Menu");
		hud.GameFinishedScreen = Obj("GameFinishedScreen", canvas, false);
		hud.PauseScreen = Obj("PauseScreen", canvas, false);
		Button("Resume", hud.PauseScreen, "Resume");
		hud.taptostartScreen = Obj("TapToStartScreen", canvas, false);
		hud.taptostartLoadingScreen = Obj("LoadingScreen", canvas, false);
		// There are 60 values, the same count as the level objects built below. They are 20 + 5 *
		// i, so index 0 is 20, index 1 is 25 and index 59 is 315.
		hud.PreLevelTime = Enumerable.Range(0, 60).Select(i => 20 + 5 * i).ToList();

		EdyMobileController edy = Add<EdyMobileController>("EdyMobileController", canvas);
		// These are the same SteeringWheel instances that sit on the HUD wheels, not copies.
		edy.steering_wheel = hud.SteeringWheelOutside.GetComponent<SteeringWheel>();
		edy.steering_wheel_inside = hud.SteeringWheelInside.GetComponent<SteeringWheel>();
		edy.gearD = gearD;
		edy.gearR = gearR;
		hud.edy_mobile_controller = edy;

		// The name is kept exactly as spelled. The object sits 1 unit above the origin.
		Obj("CarStartPostion").transform.position = new Vector3(0, 1, 0);

		GameObject levels = Obj("Levels");
		levels.AddComponent<readme>();
		GameSelectScene select = Add<GameSelectScene>("GameSelectScene");
		select.edyMobileCtrl = edy;
		// Three skybox materials, each carrying only a name.
		select.SkyBoxes = new[] { new Material { name = "skybox_default" }, new Material { name = "skybox_desert" }, new Material { name = "skybox_snow" } };
		select.levels = new GameObject[60];
		for (int i = 0; i < 60; i++)
		{
			// Levels are named Level1 to Level60 and all start inactive, so none is shown or found
			// until one is activated.
			select.levels[i] = Obj("Level" + (i + 1), levels, false);
			GameObject terrain = Obj("Terrain", select.levels[i]);
			terrain.tag = "Terrain";
			terrain.AddComponent<Terrain>().terrainData = new TerrainData { name = "Level" + (i + 1) + "_Terrain" };
			// The collider is given the very TerrainData instance that the Terrain holds, so both
			// read the same data.
			terrain.AddComponent<TerrainCollider>().terrainData = terrain.GetComponent<Terrain>().terrainData;
		}

		SetPathPoint path = Add<SetPathPoint>("SetPathPoint");
		path.curPoint = Obj("curPoint", path.gameObject);
		path.curPoint.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "highlight" };
		path.curPathPoint = new GameObject[10];
		Material plain = new Material { name = "checkpoint" };
		for (int r = 0; r < 10; r++)
		{
			// Route0 to Route9 are built, and only Route0 starts active (r == 0).
			GameObject route = Obj("Route" + r, path.gameObject, r == 0);
			path.curPathPoint[r] = route;
			CheckpointLogic logic = route.AddComponent<CheckpointLogic>();
			// The three checkpoints lie along local z at 50, 100 and 150. All 30 Light renderers
			// share the one material plain, so changing it changes every one of them.
			logic.checkpointsSorted = new Transform[3];
			for (int c = 0; c < 3; c++)
			{
				GameObject point = Obj("lightPoint" + (c + 1), route);
				point.transform.localPosition = new Vector3(0, 0, 50 * (c + 1));
				Box(point, true);
				point.AddComponent<Checkpoint>();
				Add<MeshRenderer>("Light", point).sharedMaterial = plain;
				logic.checkpointsSorted[c] = point.transform;
			}
			logic.points = new GameObject[4];
			for (int p = 0; p < 4; p++)
			{
				logic.points[p] = Obj("Spawn" + p, route);
				// For p = 0 to 3, the spawn points sit at (0,0,0), (10,0,20), (20,0,40) and
				// (30,0,60). Their yaw is 0, 90, 180 and 270 degrees.
				logic.points[p].transform.localPosition = new Vector3(10 * p, 0, 20 * p);
				logic.points[p].transform.localEulerAngles = new Vector3(0, 90 * p, 0);
			}
			// Only Route9, the last one, gets a FinishPlatform.
			if (r == 9) Obj("FinishPlatform", route);
		}
		GameObject finish = Obj("Finish");
		Box(finish, true);
		finish.AddComponent<FinishTrigger>();

		// This car has a Rigidbody, CarControl and CarExternalInput but no collider. A separate
		// camera at (0, 5, -10) smoothly looks at it.
		GameObject keyboardCar = Obj("KeyboardCar");
		keyboardCar.AddComponent<Rigidbody>();
		keyboardCar.AddComponent<CarControl>();
		keyboardCar.AddComponent<CarExternalInput>();
		Camera look = Add<Camera>("LookAtCamera");
		look.transform.position = new Vector3(0, 5, -10);
		look.gameObject.AddComponent<CamSmoothLookAt>().target = keyboardCar.transform;

		GameObject buildings = Obj("Buildings");
		// With the group at x = 100, the houses at local x 0, 5 and 10 land at world x 100, 105
		// and 110. House2 gets glass and the other two get stone.
		buildings.transform.position = new Vector3(100, 0, 0);
		Material stone = new Material { name = "stone" }, glass = new Material { name = "glass" };
		for (int i = 0; i < 3; i++)
		{
			GameObject part = Obj("House" + i, buildings);
			part.transform.localPosition = new Vector3(5 * i, 0, 0);
			// Each call to Quad creates a new mesh, so the three houses do not share one.
			part.AddComponent<MeshFilter>().sharedMesh = Quad();
			part.AddComponent<MeshRenderer>().sharedMaterial = i == 2 ? glass : stone;
		}
		// CombineChildren is added after all three houses exist under the group.
		buildings.AddComponent<CombineChildren>();

		MarkerScript marker = Add<MarkerScript>("Marker");
		// objectScript is read straight after AddComponent, so it must already be non-null at that
		// point, or this line throws.
		marker.objectScript.materialType = MarkerScript.SurfaceMaterialType.WithTransparency;
		marker.objectScript.surfaceOpacity = 0.4f;
		GameObject surface = Obj("Surface", marker.gameObject);
		surface.AddComponent<MeshRenderer>();
		surface.AddComponent<SurfaceScript>();
	}

	/// <summary>
	/// Builds a unit square in the XY plane at z = 0. Triangles 0,1,2 and 0,2,3 split it along the
	/// diagonal from (0,0) to (1,1). No normals or UVs are set.
	/// </summary>
	static Mesh Quad()
	{
		Mesh m = new Mesh { name = "quad" };
		m.vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 1, 0), new Vector3(0, 1, 0) };
		m.triangles = new[] { 0, 1, 2, 0, 2, 3 };
		return m;
	}
}
