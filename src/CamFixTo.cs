/*
 * After every frame's updates, copies Pos's position and rotation onto this object.
 */
using UnityEngine;

public class CamFixTo : MonoBehaviour 
{
	public Transform Pos;

	void LateUpdate()
	{
		transform.position = Pos.transform.position;
		transform.rotation = Pos.transform.rotation;
		
	}
}
