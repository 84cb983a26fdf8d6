/*
 * Turns this object smoothly toward the target's center of mass, or toward its position if it has
 * no rigidbody. It then places the object positionY above pos and positionZ along its newly turned
 * forward.
 */
using UnityEngine;

public class CamSmoothLookAtFromPos : MonoBehaviour 
{
	public Transform pos;
	public Transform target;
	public float damping = 6.0f;
	public float positionZ = -10f;
	public float positionY = 2f;
	
	void LateUpdate()
	{
  		if (target)
		{
			Vector3 worldPos = new Vector3();
   			if (target.rigidbody)
			{ 
    			worldPos = target.rigidbody.worldCenterOfMass;
			}
			else
			{
    			worldPos = target.position;
			}

			Quaternion lookRotation = Quaternion.LookRotation(worldPos - transform.position);
			transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, Time.deltaTime * damping);
		
			if (pos) {
				// With a negative positionZ, the camera sits behind pos along its own view
				// direction.
				transform.position = pos.transform.position + (Vector3.up * positionY) 
					+ (transform.forward * positionZ);
			}
  		}
 	}

	
	void  Start (){
		if(rigidbody)
		{
 			rigidbody.freezeRotation = true;
		}
 	}
}
