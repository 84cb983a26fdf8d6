/*
 * Serializable line of a line placement: the points it runs through and how many it has.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class line_list_class {
	public List<Vector3> points=new List<Vector3>();
	public int point_length;
}
