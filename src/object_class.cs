/*
 * Serializable object of an object output: the prefab placed (object1) and the last copy placed
 * (object2), where placed copies go (parent, or combined under new parents per material), the
 * ranges their position, rotation and scale are drawn from, the distance kept to other placed
 * items, an optional raycast, and an optional prelayer generated around every copy, whose objects
 * become object_child. The rotation map and material settings follow.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class object_class {
	public GameObject object1;
	[NonSerialized]
	public GameObject object2;
	public string name=string.Empty;
	public bool objectStream;
	public Transform parent;
	public string parent_name=string.Empty;
	public bool parent_set;
	public bool parent_clear;
	public Vector3 parent_rotation;
	public List<object_class> object_child=new List<object_class>();
	public bool prelayer_created;
	public int prelayer_index=-1;

	public int placed;
	public int placed_prelayer;
	[NonSerialized]
	public object_class placed_reference;
	public bool place_maximum;
	public bool place_maximum_total;
	public int place_max=1;

	public Vector3 position_start;
	public Vector3 position_end;
	public bool random_position=true;
	public bool terrain_height=true;
	public bool terrain_rotate;
	public bool pivot_center;
	public float slopeY;
	public float sphereOverlapRadius;
	public float sphereOverlapHeight;

	public Vector3 rotation_start;
	public Vector3 rotation_end=new Vector3(0,360,0);
	public bool rotation_steps;
	public Vector3 rotation_step;
	public bool look_at_parent;
	public Transform lookAtObject;
	public rotation_map_class rotation_map=new rotation_map_class();

	public Vector3 scale_start=new Vector3(1,1,1);
	public Vector3 scale_end=new Vector3(2,2,2);
	public float unlink_y;
	public float unlink_z;
	public bool includeScale;

	public distance_level_enum distance_level=distance_level_enum.This;
	public Vector3 min_distance;
	public bool distance_include_scale;
	public bool distance_include_scale_group;
	public distance_mode_enum distance_mode;
	public rotation_mode_enum distance_rotation_mode;
	public List<distance_class> objects_placed=new List<distance_class>();

	public bool raycast;
	public raycast_mode_enum raycast_mode;
	public float cast_height=1000;
	public float ray_radius=1;
	public Vector3 ray_direction=new Vector3(0,-1,0);
	public float ray_length=2000;
	public int layerMask=-1;

	public object_material_class object_material=new object_material_class();
	public bool combine;
	public bool combine_total;
	public int mesh_combine=100;
	public string combine_parent_name=string.Empty;

	public Color color_object=new Color(2,2,2,1);
	public bool foldout;
	public bool data_foldout;
	public bool transform_foldout;
	public bool settings_foldout;
	public bool distance_foldout;
	public bool rotation_foldout;
	public bool rotation_map_foldout;
	public string swap_text="S";
	public bool swap_select;
	public bool copy_select;
}

/// <summary>
/// Rotation map of an object: when active, the y rotation of a placed copy is read from an image,
/// the red channel from 0 to 1 giving 0 to 360 degrees.
/// </summary>
[System.Serializable]
public class rotation_map_class {
	public bool active;
	public image_class preimage=new image_class();

	public float calc_rotation(Color color){
		return color.r*360;
	}
}

/// <summary>
/// Materials of an object and, per material, how many copies hang under the current combine
/// parent; a new one has one slot.
/// </summary>
[System.Serializable]
public class object_material_class {
	public bool active;
	public List<Material> material=new List<Material>();
	public List<int> combine_count=new List<int>();
	public List<GameObject> combine_parent=new List<GameObject>();

	public object_material_class(){
		combine_count.Add(0);
		combine_parent.Add(null);
	}
}
