/*
 * A trigger volume whose object name is the prefix "lightPoint" followed by a number. When a
 * collider tagged Player enters, it parses that number and passes it to the CheckpointLogic on its
 * parent, which Start looks up.
 */
using UnityEngine;
using System.Collections;

public class Checkpoint : MonoBehaviour {
    private CheckpointLogic logic;
    private string prefix_obj = "lightPoint";
	public static int curCarIdx = 0;
	void OnTriggerEnter(Collider other) {
        if (other.tag == "Player") {
			int _idx = GetIdx();
            logic.DoCheckpoint(_idx);
		}
	}

    IEnumerator DestroyCurCar(Vector3 localPos, Vector3 eulerAngles) {

        yield return new WaitForSeconds(0.1f);
		curCarIdx++;
		// Car indices cycle 0, 1, 2 and then wrap to 0.
		if(curCarIdx > 2) {
			curCarIdx = 0;
		}
		GameObject go = Instantiate(VersionController.instance.RunningCars[curCarIdx]) as GameObject;
		go.transform.parent = GameObject.Find("CarStartPostion").transform;
		go.transform.localPosition = localPos;
		go.transform.localEulerAngles = eulerAngles;
        GameSelectScene._instanced.edyMobileCtrl.car_control = go.GetComponent<CarControl>();
    }

    private int GetIdx() {
        string objName = gameObject.name;
        // For "lightPoint3" this gives 3. A non-numeric suffix falls back to 0, and a name shorter
        // than the prefix makes Substring throw.
        string suffix = objName.Substring(prefix_obj.Length);
        int idx = 0;
        if (!int.TryParse(suffix, out idx)) {
            idx = 0;
        }
        Debug.Log("_idx_obj================" + idx);
        return idx;
	}

    // Use this for initialization
    void Start () {
        logic = transform.parent.GetComponent<CheckpointLogic>();
	}
}
