/*
 * Ends the level when a PlayerBox-tagged collider enters this trigger. If a CheckpointLogic
 * instance exists, its isAllLightEnd check must pass first, otherwise the entry is ignored.
 */
using UnityEngine;

public class FinishTrigger : MonoBehaviour {
	private HUDController HUD;
	void Awake(){
		HUD = GameObject.Find ("HUDController").GetComponent<HUDController>();
	}
	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "PlayerBox")
		{
		
			if(CheckpointLogic._instanceTrigger !=null)
			{
				if(CheckpointLogic._instanceTrigger.isAllLightEnd())
				   HUD.LevelFinished();
			}
			else
			{
				HUD.LevelFinished();
			}

		}

	}
}
