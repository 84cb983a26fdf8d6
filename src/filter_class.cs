/*
 * Serializable filter of a layer: the source it reads (type: height, steepness, direction, image,
 * raw heightmap, random, splatmap, raycast, ...), the curves that shape that input, how the result
 * is combined into the layer (output) and its subfilters. A new filter has one curve running from
 * 0 to 1 in precurve_list. last_value_x, last_value_y and last_pos_x keep earlier results for the
 * smooth and lerp subfilters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class filter_class {
	public condition_type_enum type=condition_type_enum.Height;
	public device2_type_enum type2;
	public filter_devices_enum device=filter_devices_enum.Standard;
	public condition_output_enum output=condition_output_enum.add;
	public change_mode_enum change_mode;
	public bool active=true;
	public bool foldout=true;
	public bool linked;
	public float strength=1;
	public float curve_position;
	public float range_start;
	public float range_end=1000;
	public bool combine;
	public int color_output_index;
	public int splatmap;
	public int splat_index;

	public List<animation_curve_class> precurve_list=new List<animation_curve_class>();
	public animation_curve_class prerandom_curve=new animation_curve_class();
	public animation_curve_class precurve_x_left=new animation_curve_class();
	public animation_curve_class precurve_x_right=new animation_curve_class();
	public animation_curve_class precurve_y=new animation_curve_class();
	public animation_curve_class precurve_z_left=new animation_curve_class();
	public animation_curve_class precurve_z_right=new animation_curve_class();
	public image_class preimage=new image_class();
	public raw_class raw=new raw_class();
	public presubfilter_class presubfilter=new presubfilter_class();
	public bool sub_strength_set;

	public raycast_mode_enum raycast_mode;
	public float cast_height=1000;
	public float ray_radius=1;
	public Vector3 ray_direction=new Vector3(0,-1,0);
	public float ray_length=2000;
	public int layerMask=-1;

	[NonSerialized]
	public float[] last_value_x;
	[NonSerialized]
	public float[] last_value_y;
	public float last_pos_x;
	public bool last_value_declared;

	public Texture2D preview_texture;
	public Color color_filter=new Color(2,2,2,1);
	public string swap_text="S";
	public bool swap_select;
	public bool copy_select;

	public filter_class(){
		precurve_list.Add(new animation_curve_class());
	}
}
