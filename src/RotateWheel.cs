/*
 * Every frame copies the followed transform's local rotation onto this one, and does nothing while
 * no target is set.
 */
using UnityEngine;
public class RotateWheel : MonoBehaviour {
	public Transform followTran;
	// Use this for initialization
	void Start () {
		
	}
	// Update is called once per frame
	void Update () {
		if (followTran != null) {
			this.transform.localEulerAngles = followTran.localEulerAngles;
		}
		
	}
}
