/*
 * Serializable mesh the tool generates on instead of a terrain: its object, mesh and collider and
 * its area on the ground plane.
 */
using UnityEngine;

[System.Serializable]
public class mesh_class {
	public bool active=true;
	public bool foldout;
	public GameObject gameObject;
	public Transform transform;
	public MeshFilter meshFilter;
	public Mesh mesh;
	public MeshCollider collider;
	public Rect area;
}
