/*
 * Keeps one persistent instance across scene loads and destroys later duplicates. It tracks pause
 * and resume with the flags handAd and homeAd and the time lastHomeTime.
 */
using UnityEngine;
using System.Collections;

public class HomeKey : MonoBehaviour
{
	public static HomeKey _instance;
	private bool homeAd = false;           //ad when come back home
	public static bool handAd = false;     //ad when touch 
	private float lastHomeTime;
    public int HomeDuration;
	void Awake ()
	{
		if (_instance != null) {
			Destroy (this.gameObject);
		} else {
			_instance = this;
			DontDestroyOnLoad (this);
		}
	}

	void OnApplicationPause (bool pause)
	{
		// On resume, a set handAd is cleared first. Otherwise homeAd flips, so successive plain
		// resumes alternate it between true and false.
		if (!pause) {
			if (handAd) {
				handAd = false;
			} else if (homeAd) {
				homeAd = false;
			} else {
				homeAd = true;
                if (Time.realtimeSinceStartup - lastHomeTime > HomeDuration) {
				}
			}
			lastHomeTime = Time.realtimeSinceStartup;
		} else {
			// On pause the time is recorded only when neither flag is set.
			if (!handAd && !homeAd)
				lastHomeTime = Time.realtimeSinceStartup;
		}
	}

	IEnumerator WaitSecond ()
	{
		// handAd is raised two seconds after this coroutine starts.
		yield return new WaitForSeconds (2);
		handAd = true;
	}

	void Update ()
	{
		if (Application.platform == RuntimePlatform.Android) {		
			if (!Input.GetKeyDown (KeyCode.Home) && Input.GetKeyDown (KeyCode.Menu)) {
			}
		}
	}
}
