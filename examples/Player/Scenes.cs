/*
 * The scene builders: for each scene the plainest objects that its scripts look up or have wired
 * in the inspector, with names, tags, texts, images and buttons, and no art.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	public static void Register()
	{
		// Maps each scene name to its builder. Player.Start calls this before it loads Menu.
		EngineHost.RegisterScene("Menu", Menu);
		EngineHost.RegisterScene("Garage", Garage);
		EngineHost.RegisterScene("SelectLevel", SelectLevel);
		EngineHost.RegisterScene("GameScene", GameScene);
	}

	public static GameObject Obj(string name, GameObject parent = null, bool active = true)
	{
		GameObject g = new GameObject(name);
		// With worldPositionStays false, the new object keeps zero local offset and rotation under
		// its parent.
		if (parent != null) g.transform.SetParent(parent.transform, false);
		// Activity is set after parenting. An object created active under an inactive parent is
		// still not active in the hierarchy.
		g.SetActive(active);
		return g;
	}

	public static T Add<T>(string name, GameObject parent = null, bool active = true) where T : Component
	{
		return Obj(name, parent, active).AddComponent<T>();
	}

	public static Text Label(string name, GameObject parent, string text = "")
	{
		Text t = Add<Text>(name, parent);
		t.text = text;
		return t;
	}

	/// <summary>
	/// A sprite with only a name and no texture set, enough for Player.Show to print sprite=name.
	/// </summary>
	public static Sprite Art(string name) { return new Sprite { name = name }; }

	public static GameObject Button(string name, GameObject parent, string label = null, bool active = true)
	{
		GameObject g = Obj(name, parent, active);
		g.AddComponent<Image>();
		g.AddComponent<Button>();
		// A child named Text is added only when a label is given. GiftBtn and PlusBtn, for
		// example, have none.
		if (label != null) Label("Text", g, label);
		return g;
	}

	static void Menu()
	{
		VersionController version = Add<VersionController>("VersionController");
		version.version = VersionController.VersionType.Version_Truck;
		version.CoverImage = Art("cover");
		version.TitleImage = Art("title");
		version.Garage_Left = Art("garage_left");
		version.Garage_Right = Art("garage_right");
		// Prefabs is inactive, so Vehicle0 to Vehicle4 and the five running cars under it are all
		// inactive in the hierarchy.
		GameObject prefabs = Obj("Prefabs", version.gameObject, false);
		version.ShowCars = Obj("ShowCars", prefabs);
		for (int i = 0; i < 5; i++) Obj("Vehicle" + i, version.ShowCars);
		version.RunningCars = new GameObject[5];
		// RunningCars[i] is the object named Truck followed by i.
		for (int i = 0; i < 5; i++) version.RunningCars[i] = RunningCar(i, prefabs);

		GameObject canvas = Obj("Canvas");
		CoverSetting cover = Add<CoverSetting>("CoverSetting", canvas);
		cover.Cover = Add<Image>("Cover", canvas);
		// Cover starts with default_cover, while Title has no sprite yet.
		cover.Cover.sprite = Art("default_cover");
		cover.Title = Add<Image>("Title", canvas);

		SceneNavigation nav = Add<SceneNavigation>("SceneNavigation", canvas);
		nav.isMenu = true;
		// The Play and Store buttons are not stored in any SceneNavigation field.
		Button("Play", canvas, "Play");
		Button("Store", canvas, "Store");
		nav.loading = Obj("Loading", canvas, false);
		nav.GiftBtn = Button("GiftBtn", canvas);
		// PlusBtn starts inactive and has no label.
		nav.PlusBtn = Button("PlusBtn", canvas, null, false);
		nav.ShowMoneyObj = Obj("ShowMoney", canvas, false);
		nav.ExitObject = Add<ExitDialog>("ExitDialog", canvas).gameObject;
		nav.StoreObject = Add<UIStore>("UIStore", canvas).gameObject;
		// HomeKey sits outside the canvas, with a duration of 30.
		Add<HomeKey>("HomeKey").HomeDuration = 30;

		Gift gift = Add<Gift>("Gift", canvas);
		// The dialog and the awarded panel start inactive. GameObject.Find cannot reach Item1 or
		// Item2 until GiftDialog is activated.
		gift.gift_dialog = Obj("GiftDialog", gift.gameObject, false);
		gift.awarded_panel = Obj("AwardedPanel", gift.gameObject, false);
		gift.icon_video = Art("icon_video");
		gift.icon_download = Art("icon_download");
		gift.icon_follow = Art("icon_follow");
		gift.icon_heart = Art("icon_heart");
		GameObject item1 = Obj("Item1", gift.gift_dialog), item2 = Obj("Item2", gift.gift_dialog);
		gift.item1_icon = Add<Image>("Icon", item1);
		gift.item1_title = Label("Title", item1);
		gift.item1_description = Label("Description", item1);
		// item1_button and item2_button are Text labels named Button, not Button components.
		gift.item1_button = Label("Button", item1);
		gift.item2_icon = Add<Image>("Icon", item2);
		gift.item2_title = Label("Title", item2);
		gift.item2_description = Label("Description", item2);
		gift.item2_button = Label("Button", item2);
	}

	static void Garage()
	{
		GameObject canvas = Obj("Canvas");
		GarageController garage = Add<GarageController>("GarageController", canvas);
		garage.pointsText = Label("Points", canvas);
		// The arrow, Play and buy buttons all sit under XuanChe. The price and BuyLabel texts are
		// children of the buy button.
		garage.XuanChe = Obj("XuanChe", canvas);
		Button("Previous", garage.XuanChe, "<");
		Button("Next", garage.XuanChe, ">");
		Button("Play", garage.XuanChe, "Play");
		garage.buyButton = Button("BuyButton", garage.XuanChe);
		garage.BuyLabel = Label("BuyLabel", garage.buyButton, "Buy");
		garage.priceText = Label("Price", garage.buyButton);
		garage.lokot = Obj("Lokot", garage.XuanChe);
		garage.cheku = Obj("cheku", canvas);
		// ModeSelect and its three buttons start inactive.
		garage.ModeSelect = Obj("ModeSelect", canvas, false);
		Button("LevelMode", garage.ModeSelect, "Level mode");
		Button("FreeMode", garage.ModeSelect, "Free mode");
		Button("Back", garage.ModeSelect, "Back");
		garage.Gar_Left = Add<Image>("Gar_Left", canvas);
		garage.Gar_Right = Add<Image>("Gar_Right", canvas);
		garage.ADImage = Obj("ADImage", canvas, false);
		garage.Loading = Obj("Loading", canvas, false);
		Add<RotateObject>("RotateObject", canvas).GarageController = garage;
		Add<SceneNavigation>("SceneNavigation", canvas).isGarage = true;

		Camera camera = Add<Camera>("Main Camera");
		camera.tag = "MainCamera";
		// The camera sits at (0, 2, -6), pitched down 20 degrees. Its orbit target CarPlace is at
		// the origin, and the starting distance of 6 lies within the range 4 to 10.
		camera.transform.position = new Vector3(0, 2, -6);
		camera.transform.rotation = Quaternion.Euler(20, 0, 0);
		CameraController orbit = camera.gameObject.AddComponent<CameraController>();
		orbit.target = Obj("CarPlace").transform;
		orbit.canMove = true;
		orbit.cursorSpeed = new Vector3(5, 5, 1);
		orbit.dampening = new Vector2(5, 5);
		orbit.minDistance = 4;
		orbit.maxDistance = 10;
		orbit.distance = orbit.targetDistance = 6;
	}

	static void SelectLevel()
	{
		GameObject canvas = Obj("Canvas");
		LevelSelector selector = Add<LevelSelector>("LevelSelector", canvas);
		// TotalLvs is 60, but only 10 buttons are built, named Level1 to Level10 and labelled 1 to
		// 10.
		selector.TotalLvs = 60;
		selector.lokot = Art("lock");
		selector.button = Art("button");
		selector.levelButtons = new Button[10];
		for (int i = 0; i < 10; i++)
		{
			GameObject b = Button("Level" + (i + 1), canvas, "" + (i + 1));
			// Each level button holds an inactive Lock image with the lock_icon sprite.
			Add<Image>("Lock", b, false).sprite = Art("lock_icon");
			selector.levelButtons[i] = b.GetComponent<Button>();
		}
		selector.leftArrow = Button("LeftArrow", canvas);
		selector.rightArrow = Button("RightArrow", canvas);
		selector.loading = Obj("Loading", canvas, false);
		Add<SceneNavigation>("SceneNavigation", canvas).isLevelSelect = true;
	}
}
