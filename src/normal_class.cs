/*
 * Normal and tangent computed for one mesh vertex.
 */
using UnityEngine;

[System.Serializable]
public class normal_class {
	public Vector3 normal;
	public Vector4 tangent;
}
