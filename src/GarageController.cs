/*
 * Runs the garage scene by instantiating the showcase prefab from VersionController and treating
 * each of its children as a selectable vehicle, with only the selected one shown. On the first
 * launch it unlocks vehicle 0 and grants points based on the saved level count. Next and Previous
 * wrap the selection and call Refresh, which shows the buy button and price for locked vehicles.
 * Buy spends points to unlock a vehicle. Play stores an unlocked choice and switches the panels to
 * mode select, where levelmode or freemode sets the mode and loads a scene. While the object is
 * enabled, the points label also follows SaveController.OnCoinChange.
 */
using UnityEngine;
using UnityEngine.UI;
public class GarageController : MonoBehaviour
{
	public GameObject lokot;
	public GameObject buyButton;
	public Text BuyLabel;
	public Text pointsText;
	public Text priceText;
	public int selected;
	/// <summary>
	/// Filled in Start from the showcase children, and an array index here is the vehicle id passed
	/// to SaveController.
	/// </summary>
	GameObject[] vehicles;

	public GameObject XuanChe;	
	public GameObject ModeSelect;
	public GameObject cheku;



	/// <summary>
	/// Coin price per vehicle id, read with selected as the index in Refresh and Buy, so it needs
	/// an entry for every showcase child; a price of 0 shows no price text.
	/// </summary>
	int[] prices = new int[]{
		0, 
		10000,
		20000,
		80000,
		120000
	};

	string[] IapPrices = new string[]{
		"0", 
		"INR 10",
		"INR 20"
	};

	public Image Gar_Left;
	public Image Gar_Right;

	public GameObject ADImage;
	public GameObject Loading;

	/// <summary>
	/// Set in Start, so it refers to the most recently started garage.
	/// </summary>
	public static GarageController _instance;

	void Start()
	{
		_instance = this;
		GameObject showCars = Instantiate(VersionController.instance.ShowCars) as GameObject;
		// The null check leaves an array that is already filled as it is, instead of rebuilding it
		// from a second instance.
		if(vehicles == null && showCars != null) {
			vehicles = new GameObject[showCars.transform.childCount];
			for (int i = 0; i < vehicles.Length; i ++) {
				vehicles[i] = showCars.transform.GetChild(i).gameObject;
			}
		}

		// UnlockVehicle 0 for first run 
		if(PlayerPrefs.GetInt("firstrun", 0) == 0){
			SaveController.UnlockVehicle(0);
			// SavePoints is given a delta here, as in Buy; with 3 saved levels the player gets
			// 3000 points.
			int points = SaveController.GetLevels() * 1000;
			SaveController.SavePoints(points);
			// The flag is written after the grants, so they happen once per saved profile.
			PlayerPrefs.SetInt("firstrun", 1);
		}

		Refresh();

		// Both sprites must exist before either is replaced, so the two sides never mix versions.
		if(VersionController.instance.Garage_Left != null && VersionController.instance.Garage_Right != null) {
			Gar_Left.overrideSprite = VersionController.instance.Garage_Left;
			Gar_Right.overrideSprite = VersionController.instance.Garage_Right;
		}

		// HUDController sets this flag when the player returns through the main menu, so the
		// garage opens directly on mode select.
		if(HUDController.IsBackFormHUD) {
			XuanChe.gameObject.gameObject.SetActive(false);	
			ModeSelect.gameObject.SetActive(true);
			cheku.gameObject.SetActive(false);
			RiseSdk.Instance.ShowBanner(4);
		}
		else {
			XuanChe.gameObject.gameObject.SetActive(true);	
			cheku.gameObject.SetActive(true);
			ModeSelect.gameObject.SetActive(false);
		}
	}

	void OnEnable() {
		// Removing the handler before adding it keeps at most one subscription if OnEnable runs
		// twice.
		SaveController.OnCoinChange -= OnCoinChange;
		SaveController.OnCoinChange += OnCoinChange;

	}

	void OnDisable() {
		SaveController.OnCoinChange -= OnCoinChange;
	}

	public void OnCoinChange() {
		pointsText.text = SaveController.GetPoints() + "";
	}

	public Transform CurrentVehicle() {
		return vehicles[selected].transform;
	}

	public void Refresh()
	{
		pointsText.text = SaveController.GetPoints() + "";

		priceText.text = string.Empty;
	
		int index = 0;
	
		// Only the vehicle at index selected stays active. If selected is locked, the button is
		// shown, and selecting id 2 shows "20000"; otherwise the price text stays empty from the
		// reset above.
		foreach(GameObject vehicle in vehicles)
		{
			if(selected == index)
			{
				if(SaveController.IsVehicleUnlocked(selected) == 1)
				{
					buyButton.SetActive(false);
				}
				else
				{
					buyButton.SetActive(true);
					if(prices[selected] > 0) {
						priceText.text = prices[selected] + "";
					}
				}
				vehicle.SetActive(true);
			}
			else
			{
				vehicle.SetActive(false);
			}
			index++;	
		}
	}

	public void Next()
	{
		selected++;
		// The index wraps at both ends; with 5 vehicles, Next from 4 gives 0 and Previous from 0
		// gives 4.
		if(selected >= vehicles.Length) selected = 0;
		Refresh();
	}

	public void Previous()
	{
		selected--;
		if(selected < 0) selected = vehicles.Length - 1;
		Refresh();
	}

	public void Play()
	{
		// Locked vehicles are ignored, so Play only proceeds after Buy or IAPPaySuccess.
		if(SaveController.IsVehicleUnlocked(selected) == 1)
		{
			SaveController.SetSelectedVehicle(selected);
			XuanChe.gameObject.gameObject.SetActive(false);	
			ModeSelect.gameObject.SetActive(true);
			cheku.gameObject.SetActive(false);
			RiseSdk.Instance.ShowBanner(4);
		}

	}

	public void levelmode() {
		SaveController.SetLevelMode();
		Application.LoadLevel("SelectLevel");
	}

	public void freemode() {
		SaveController.SetFreeMode();
		Loading.SetActive(true);
		Application.LoadLevel("GameScene");
		RiseSdk.Instance.CloseBanner();
	}

	public void Buy()
	{
		// With 15000 points, buying id 1 leaves 5000 and unlocks it. When points are short nothing
		// changes, but Refresh still runs.
		if(SaveController.GetPoints() >= prices[selected])
		{
			SaveController.SavePoints(-prices[selected]);
			SaveController.UnlockVehicle(selected);
		}
		Refresh();
	}

	public void IAPPaySuccess(string index) {
		// Unlocks whichever vehicle is selected when the callback arrives.
		SaveController.UnlockVehicle(selected);
		Refresh();
	}

}
