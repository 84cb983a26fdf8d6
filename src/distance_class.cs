/*
 * Serializable record of a placed tree or object used in distance checks: where it stands, its
 * rotation and the distance it keeps to others.
 */
using UnityEngine;

[System.Serializable]
public class distance_class {
	public Vector3 position;
	public Vector3 rotation;
	public Vector3 min_distance;
	public Vector3 min_distance_rotation_group;
	public Vector3 rotation_group;
	public rotation_mode_enum distance_rotation;
	public distance_mode_enum distance_mode;
}
