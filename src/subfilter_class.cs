/*
 * Serializable subfilter of a filter. It reads a source like a filter does (type) and, in mode
 * strength, combines the result into the filter's subfilter value (output); in mode smooth or lerp
 * it smooths the filter input with earlier results instead. A new subfilter has one curve running
 * from 0 to 1 in precurve_list.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class subfilter_class {
	public condition_type_enum type=condition_type_enum.Height;
	public subfilter_mode_enum mode=subfilter_mode_enum.strength;
	public subfilter_output_enum output=subfilter_output_enum.max;
	public bool active=true;
	public bool foldout=true;
	public bool linked;
	public float strength=1;
	public float curve_position;
	public float range_start;
	public float range_end=1000;
	public int range_count;
	public int output_count;
	public int output_max=100;
	public float output_count_min=0.5f;
	public bool from_tree;
	public int splatmap;
	public int splat_index;

	public List<animation_curve_class> precurve_list=new List<animation_curve_class>();
	public animation_curve_class precurve=new animation_curve_class();
	public animation_curve_class prerandom_curve=new animation_curve_class();
	public image_class preimage=new image_class();
	public raw_class raw=new raw_class();

	public raycast_mode_enum raycast_mode;
	public float cast_height=1000;
	public float ray_radius=1;
	public Vector3 ray_direction=new Vector3(0,-1,0);
	public float ray_length=2000;
	public int layerMask=-1;

	public Color color_subfilter=new Color(2,2,2,1);
	public string swap_text="S";
	public bool swap_select;
	public bool copy_select;

	public subfilter_class(){
		precurve_list.Add(new animation_curve_class());
	}
}
