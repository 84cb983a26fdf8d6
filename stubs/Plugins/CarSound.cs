/*
 * Stand-in for the vehicle asset's sound script: nothing is heard, a played clip is logged.
 */
using UnityEngine;

public class CarSound : MonoBehaviour
{
	public AudioClip CrashSound;

	public void PlayOneTime(AudioClip clip, Vector3 position, float volume)
	{
		Debug.Log("sound: " + (clip != null ? clip.name : "none"));
	}
}
