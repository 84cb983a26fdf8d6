/*
 * Result of measuring a mesh under a point: whether a ray hit it, the height, steepness (degree,
 * 0 flat to 1 vertical) and normal there, and the transform hit.
 */
using UnityEngine;

[System.Serializable]
public class mesh_measure_class {
	public bool hit;
	public float height;
	public float degree;
	public Vector3 normal;
	public Transform transform;
}
