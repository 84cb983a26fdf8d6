/*
 * Holds an icon GameObject reference; Start and Click do no work, and WaitForRequest yields once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
 
public class HouseIconLoader : MonoBehaviour {

    public GameObject icon;

    void Start() {
      
    }

    IEnumerator WaitForRequest(WWW www) {
        yield return null;
    }

    public void Click() {
      
    }
}
