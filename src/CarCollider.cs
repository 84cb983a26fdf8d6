/*
 * In free mode, when this trigger touches terrain while the Player-tagged body moves faster than 5
 * on x or z, the car loses 5 HP. The HUD slider is then updated, and the crash screen appears once
 * HP reaches zero.
 */
using UnityEngine;

public class CarCollider : MonoBehaviour {
	
	private HUDController HUD;
	public int carindex;
	public EdyMobileController edyMobileCtrl;
	
	private int i;
	public float HP = 100;
	
	
	void Awake(){
		HUD = GameObject.Find ("HUDController").GetComponent<HUDController>();
		
	}
	
	void OnTriggerEnter(Collider other)
	{	
		

		if(other.tag == "Terrain" && SaveController.IsFreeMode() == true ){	
			
			
			
       		GameObject player = GameObject.FindWithTag("Player");
       	    if(player == null){
				Debug.Log("无Tag： Player");
				return;
			}
			if(Mathf.Abs(player.rigidbody.velocity.x)> 5 || Mathf.Abs(player.rigidbody.velocity.z) >5)
			{
				// Cycles 0, 1, 2 and back to 0 on each hard hit.
				carindex ++;
				if(carindex >2)
					carindex = 0;
				
				triggerEvent();
				
				ShouDaoDamage(5);
				
			}
	
		}
	}
	
	public void triggerEvent()
	{
	}
	
	private void ShouDaoDamage(int damaged)
	{
		HP  -= damaged;
		// The slider takes a value from 0 to 1, so 95 HP shows as 0.95.
		HUD.hp.GetComponent<UnityEngine.UI.Slider>().value = HP/100;
		
		if(HP <= 0)
		{
			HP  = 0;
			HUD.ShowCrashScreen();
		}

		
		
	}
	
}
