/*
 * Serializable tree of a tree output: the prototype placed, the ranges its height and width are
 * drawn from (unlink loosens width from height), its own filters and colors, the distance kept to
 * other placed items and an optional raycast that moves it onto what it hits. The constructor with
 * new_filter set gives it a first filter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class tree_class {
	public int prototypeindex;
	public float height_start=1;
	public float height_end=2;
	public float width_start=1;
	public float width_end=2;
	public float unlink;
	public float height;
	public bool random_position=true;
	public prefilter_class prefilter=new prefilter_class();
	public precolor_range_class precolor_range=new precolor_range_class(0,false);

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

	public int placed;
	[NonSerialized]
	public tree_class placed_reference;
	public Color color_tree=new Color(2,2,2,1);
	public bool foldout;
	public bool scale_foldout;
	public bool distance_foldout;
	public bool data_foldout;
	public string swap_text="S";
	public bool swap_select;
	public bool copy_select;

	public tree_class(terraincomposer_save script,bool new_filter){
		if(new_filter){script.add_filter(0,prefilter);}
	}
}
