/*
 * Dialog button handlers: one quits the application, the other only hides this dialog.
 */
using UnityEngine;

public class ExitDialog : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}

	public void ExitGame(){
		
		Application.Quit();
		
	}

	public void Cancel(){
		
		gameObject.SetActive(false);
	}

}
