/*
 * Holds a RotateObject reference for a touch region; Touching does nothing.
 */
using UnityEngine;

public class TouchArea : MonoBehaviour {
	public RotateObject RotateInterface;

	public void Touching () {
	}
}
