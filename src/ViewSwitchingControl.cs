/*
 * Switches a vehicle between inside and outside views. SetViewPoint shows the inner model and
 * camera for first person and the outer ones otherwise, so only one camera is active at a time.
 */
using UnityEngine;

public class ViewSwitchingControl : MonoBehaviour {
	public bool IsFirstPerson = false;
	public GameObject VehicleInnerObj;
	public GameObject VehicleOuterObj;
    public GameObject InnerCamera;
    public GameObject OuterCamera;
    public Transform SteeringWheel;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

	}
	 
	public void SetViewPoint(bool isFirstPerson){
		IsFirstPerson = isFirstPerson;

		// Each reference is optional, and unassigned ones are skipped, so a vehicle without an
		// interior model still switches cameras.
		if( VehicleInnerObj != null)
		{
			VehicleInnerObj.SetActive(IsFirstPerson);
		}

        if (InnerCamera != null)
        {
            InnerCamera.SetActive(IsFirstPerson);
	    }
        
		if( VehicleOuterObj != null)
		{
			VehicleOuterObj.SetActive(!IsFirstPerson);
		}

        if (OuterCamera != null)
        {
            OuterCamera.SetActive(!IsFirstPerson);
        }
    }
}
