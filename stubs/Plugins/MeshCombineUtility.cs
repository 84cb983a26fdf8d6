/*
 * Stand-in for the mesh combining utility: appends each instance's vertices, moved by its matrix,
 * and its submesh's triangles into one mesh.
 */
using System.Collections.Generic;
using UnityEngine;

public class MeshCombineUtility
{
	public struct MeshInstance
	{
		public Mesh mesh;
		public int subMeshIndex;
		public Matrix4x4 transform;
	}

	/// <summary>
	/// generateStrips is ignored, and tangents, colours and second UVs are dropped, while the
	/// standard asset copies them and can build strips.
	/// </summary>
	public static Mesh Combine(MeshInstance[] combines, bool generateStrips)
	{
		List<Vector3> vertices = new List<Vector3>(), normals = new List<Vector3>();
		List<Vector2> uv = new List<Vector2>();
		List<int> triangles = new List<int>();
		foreach (MeshInstance combine in combines)
		{
			if (combine.mesh == null) continue;
			int offset = vertices.Count;
			Mesh mesh = combine.mesh;
			foreach (Vector3 v in mesh.vertices) vertices.Add(combine.transform.MultiplyPoint(v));
			for (int i = 0; i < mesh.vertices.Length; i++)
			{
				normals.Add(i < mesh.normals.Length ? combine.transform.MultiplyVector(mesh.normals[i]).normalized : Vector3.up);
				uv.Add(i < mesh.uv.Length ? mesh.uv[i] : Vector2.zero);
			}
			foreach (int t in mesh.GetTriangles(combine.subMeshIndex)) triangles.Add(t + offset);
		}
		Mesh result = new Mesh();
		result.name = "Combined Mesh";
		result.vertices = vertices.ToArray();
		result.normals = normals.ToArray();
		result.uv = uv.ToArray();
		result.triangles = triangles.ToArray();
		return result;
	}
}
