/*
 * Tracks progress through checkpointsSorted. In normal mode checkpoints must be hit in order: each
 * valid hit hides the current one, advances actualIndex and gives the next one the highlight
 * material. In free mode each hit shows one random other checkpoint alone and swaps the car for
 * the next of three models at one of the spawn points. Awake resets the static state, so a
 * reloaded scene starts from the first checkpoint.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CheckpointLogic : MonoBehaviour {
    public Transform[] checkpointsSorted;
    public int actualIndex;
	public static int curPointIdx;
    
    public GameObject[] points;

	public static CheckpointLogic _instanceTrigger;

    void Awake()
    {
        _instanceTrigger = this;
		curPointIdx = 0;
        actualIndex = 0;
        // Seeds the car cycle from the saved selection, so the first swap moves on to the next
        // model.
        curCarIdx = SaveController.GetSelectedVehicle();
    }

    void Start()
    {
        SetCurPointMaterial();
        // curPoint only supplies the highlight material, so the object itself is hidden.
        SetPathPoint.instance.curPoint.SetActive(false);
    }    


	public static int curCarIdx = 0;

	public void DoCheckpoint(int _collideIdx) {
        if (SaveController.IsFreeMode()) {

            GameObject prevObj = GameSelectScene._instanced.edyMobileCtrl.car_control.gameObject;
            SetCurPointMaterial();
            StartCoroutine(freeModeLogic(prevObj));
        } else {

            // A hit counts only if it is the next in order. With actualIndex 0, lightPoint1 is
            // accepted (1-0 = 1), while lightPoint2 or a repeat of a passed checkpoint is ignored.
            if (_collideIdx - actualIndex != 1) {
                return;
            }
            checkpointsSorted[actualIndex].gameObject.SetActive(false);
            actualIndex++;
            SetCurPointMaterial();
        }
    }

    IEnumerator SetCurPoint() {
        yield return null;
        int _idx = Random.Range(0, checkpointsSorted.Length);
        // Rerolls until the pick differs from the previous checkpoint.
        while (_idx == curPointIdx) {
            _idx = Random.Range(0, checkpointsSorted.Length);
        }
		curPointIdx = _idx;
        checkpointsSorted[curPointIdx].gameObject.SetActive(true);
        checkpointsSorted[curPointIdx].transform.GetComponentInChildren<MeshRenderer>().sharedMaterial = SetPathPoint.instance.curPoint.renderer.material;

        // Hides every other checkpoint, so only the chosen one can be driven through.
        for (int i = 0; i < checkpointsSorted.Length; i++) {
            if (i!=curPointIdx) {
                checkpointsSorted[i].gameObject.SetActive(false);
            }
        }
    }
    
    public void SetCurPointMaterial() {
        if (SaveController.IsFreeMode()) {
            StartCoroutine(SetCurPoint());
        } else {

            // Past the last checkpoint there is nothing left to highlight.
            if (actualIndex >= checkpointsSorted.Length) {
                return;
            }
            checkpointsSorted[actualIndex].transform.GetComponentInChildren<MeshRenderer>().sharedMaterial = SetPathPoint.instance.curPoint.renderer.material;            
        }
    }

    IEnumerator freeModeLogic(GameObject prevCar) {
        // The integer Random.Range excludes its upper bound, so this picks 0 to 3 and points needs
        // at least four entries.
        int _idx = Random.Range(0,4);
        Vector3 localPos = points[_idx].transform.localPosition;
        Vector3 eulerAngles = points[_idx].transform.localEulerAngles;
        SaveController.SetChangeCarState();
        yield return new WaitForSeconds(0.1f);
        // The old car is removed before the new one is created, with a short delay on each side;
        // the whole swap runs between SetChangeCarState and SetChangeCarNormalState.
        Destroy(prevCar);
        yield return new WaitForSeconds(0.1f);
        curCarIdx++;
        if (curCarIdx > 2) {
            curCarIdx = 0;
        }
        GameObject go = Instantiate(VersionController.instance.RunningCars[curCarIdx]) as GameObject;
        go.transform.parent = GameObject.Find("CarStartPostion").transform;
        go.transform.localPosition = localPos;
        go.transform.localEulerAngles = eulerAngles;
        // Points the mobile controller at the new car, so input drives it rather than the
        // destroyed one.
        GameSelectScene._instanced.edyMobileCtrl.car_control = go.GetComponent<CarControl>();
        SaveController.SetChangeCarNormalState();
    }

    public bool isAllLightEnd() {
        // actualIndex reaches the array length only after the last checkpoint in order has been
        // passed.
        if (actualIndex == checkpointsSorted.Length) {
            return true;
        }
        return false;
    }


}
