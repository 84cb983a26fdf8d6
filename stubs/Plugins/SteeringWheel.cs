/*
 * Stand-in for the on-screen steering wheel asset: the wheel's angle is its own z rotation, turned
 * by a drag in the real asset and by the start here; turning it left (positive z) steers left.
 */
using UnityEngine;

public class SteeringWheel : MonoBehaviour
{
	public float maximumSteeringAngle = 200f;

	public float GetClampedValue()
	{
		float z = transform.localEulerAngles.z;
		if (z > 180f) z -= 360f;
		return Mathf.Clamp(-z / maximumSteeringAngle, -1f, 1f);
	}
}
