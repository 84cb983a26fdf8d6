/*
 * Serializable object output of a layer: the objects it places, their weights (object_value), a
 * scale for all of them, the number placed (mirrored in placed_reference, the same output in the
 * base script), group rotation, line placement and the object search used to fill the list.
 * set_object_text renews the foldout text with the object count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class object_output_class {
	public List<object_class> @object=new List<object_class>();
	public value_class object_value=new value_class();
	public float scale=1;
	public bool objects_active=true;
	public bool objects_foldout;
	public bool foldout=true;
	public string object_text="Object(0)";
	public int placed;
	[NonSerialized]
	public object_output_class placed_reference;
	public object_mode_enum object_mode=object_mode_enum.SinglePlacement;
	public line_placement_class line_placement=new line_placement_class();

	public bool group_rotation;
	public bool group_rotation_steps;
	public Vector3 group_rotation_step;
	public float min_distance_x_rot;
	public float min_distance_z_rot;
	public List<Vector3> objects_placed=new List<Vector3>();
	public List<Vector3> objects_placed_rot=new List<Vector3>();

	public Transform search_object;
	public bool search_erase_doubles;

	public void set_object_text(){
		if(@object.Count>1){object_text="Objects("+@object.Count+")";}
		else{object_text="Object("+@object.Count+")";}
	}
}

/// <summary>
/// Line placement of an object output: the lines (a new one holds one) and the image they follow.
/// </summary>
[System.Serializable]
public class line_placement_class {
	public List<line_list_class> line_list=new List<line_list_class>();
	public image_class preimage=new image_class();

	public line_placement_class(){
		line_list.Add(new line_list_class());
	}
}
