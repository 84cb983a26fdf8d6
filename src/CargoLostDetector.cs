/*
 * Shows the HUD crash screen as soon as any cargo-tagged collider leaves this object's trigger
 * volume.
 */
using UnityEngine;

public class CargoLostDetector : MonoBehaviour {
	private HUDController HUD;
	
	
	// Use this for initialization
	void Start () {
		HUD = (HUDController)GameObject.Find ("HUDController").GetComponent(typeof(HUDController));
	}
	

	void OnTriggerExit (Collider other) {
		if (other.tag == "cargo")
			HUD.ShowCrashScreen();
	}
}
