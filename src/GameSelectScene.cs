/*
 * On wake, activates the saved level and picks its skybox. It then spawns the saved vehicle from
 * VersionController.instance.RunningCars under CarStartPostion and passes its CarControl to the
 * mobile controller. The spawned car is kept in obj so destory can remove it.
 */
using UnityEngine;

public class GameSelectScene : MonoBehaviour {

	public GameObject[] levels;
	public Material[] SkyBoxes;
	
	public GameObject obj;

	public EdyMobileController edyMobileCtrl;

    public static GameSelectScene _instanced;
	

	
	private int[] DesertLevelIndxs= {6,13,21,28,41,53,0,9,14,17,24,25,33,34,38,40,56,54,58,44};
	
	private int[] SnowLevelIndxs  = {3,8,16,23,31,45,57,5,10,19,20,27,30,36,46,48,50,51,59,42,43};
	
	public void destory()
	{
		Destroy(obj);
	}
	void Awake(){
		_instanced = this;
		
		int lindex = SaveController.GetSelectedLevel ();
		
		// Skybox 1 is used for DesertLevelIndxs and 2 for SnowLevelIndxs, otherwise 0; for
		// example, level 13 gives 1, level 8 gives 2 and level 1 gives 0.
		int skyBoxIndex = 0;
		
		foreach(int e in DesertLevelIndxs)
		{
			if(lindex == e)
			{	
				skyBoxIndex = 1;
				break;
				
			}
		}
		
		if(skyBoxIndex == 0)
		{
			foreach(int e in SnowLevelIndxs)
			{
				if(lindex == e)
				{	
						skyBoxIndex = 2;
						break;
				}
			}
		}
		
		
		// Free mode ignores the selected level and always uses levels[3] and skybox 2.
		if(SaveController.IsFreeMode()){
			levels[3].SetActive(true);	
			RenderSettings.skybox = SkyBoxes[2];
		}
		else{
		
			levels[SaveController.GetSelectedLevel()].SetActive(true);
			
			RenderSettings.skybox = SkyBoxes[skyBoxIndex];
		}
		
		obj = Instantiate(VersionController.instance.RunningCars[SaveController.GetSelectedVehicle()])as GameObject;
		obj.transform.parent = GameObject.Find("CarStartPostion").transform;
		// Zeroing the local position and rotation puts the car exactly on the start marker.
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.identity;
        
		edyMobileCtrl.car_control = obj.GetComponent<CarControl>();

	}
	
}
