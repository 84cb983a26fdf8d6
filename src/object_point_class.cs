/*
 * A placed object with its position on the ground plane (x and z).
 */
using UnityEngine;

[System.Serializable]
public class object_point_class {
	public Vector2 position;
	public GameObject object1;

	public object_point_class(Vector2 position1,GameObject object2){
		position=position1;
		object1=object2;
	}
}
