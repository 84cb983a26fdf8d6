/*
 * Checks the vehicle's roll every frame and shows the crash screen when the z angle falls in
 * either tipped-over band. Outside level mode, terrain collisions reduce the shared
 * SaveController.car_hp according to impact speed. Each such hit updates the HP bar, plays a crash
 * sound and ends the run at zero.
 */
using UnityEngine;

public class CrashDetector : MonoBehaviour {
	
	private float rotation;
	public HUDController HUD;
	
	
	// Use this for initialization
	void Start () {
		HUD = (HUDController)GameObject.Find ("HUDController").GetComponent(typeof(HUDController));
	}
	
	// Update is called once per frame
	void Update () {
		rotation = transform.eulerAngles.z;
		// eulerAngles.z runs from 0 to 360, so for example 100 or 260 count as a crash while 30
		// does not.
		if((rotation >240 && rotation <285) || (rotation>75 && rotation<180))
		{
			HUD.ShowCrashScreen();
		}
	}
	
	void OnCollisionEnter(Collision _col)
	{	
		if(_col.gameObject.name == "Terrain")
		{	
			// The first terrain hit after a reset only clears the flag and costs no HP.
			if(HUDController.IsReseting)
			{
				 HUDController.IsReseting = false;
				 return;
			}
		
			if(SaveController.IsLevelMode() == true)
				return;

			Vector3 velocity = rigidbody.velocity;
			
            // Above 1.8 on x or z costs 20, between 0.8 and 1.8 costs 10, and slower touches cost
            // nothing.
            if(Mathf.Abs(velocity.x) >1.8f ||Mathf.Abs (velocity.z )>1.8f)
			{
			  SaveController.car_hp -= 20;
			
			  UpdateHpBar();
			}else if(Mathf.Abs(velocity.x) >0.8f ||Mathf.Abs (velocity.z )>0.8f){
			  SaveController.car_hp -= 10;
			
			   UpdateHpBar();
			}
            
			
		
		}
			
	}
	
	private void UpdateHpBar()
	{
		
		if(SaveController.car_hp  <= 0 )
			SaveController.car_hp = 0;
		
		HUD.hp.GetComponent<UnityEngine.UI.Slider>().value = (float)SaveController.car_hp/100;

		
		if(SaveController.car_hp <= 0)
		{
		    HUD.ShowCrashScreen();
		}
		
		CarSound sound = GetComponent<CarSound> ();
		sound.PlayOneTime(sound.CrashSound, Camera.main.transform.position, 1);
			
		
	}
	
	
}
