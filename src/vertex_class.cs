/*
 * Serializable holder for one array of Vector3 vertices.
 */
using UnityEngine;

[System.Serializable]
public class vertex_class {
	public Vector3[] vertices;
}
