/*
 * Component that holds tool data to be copied or saved. The tool puts a prelayer, layer, filter,
 * curve or other part in a field and instantiates the object, so that the copy holds an
 * independent copy of that part; saved layers keep their filters and subfilters in filters and
 * subfilters.
 */
using System.Collections.Generic;
using UnityEngine;

public class save_template : MonoBehaviour {
	public List<prelayer_class> prelayers=new List<prelayer_class>();
	public List<filter_class> filters=new List<filter_class>();
	public List<subfilter_class> subfilters=new List<subfilter_class>();

	public prelayer_class prelayer;
	public layer_class layer;
	public filter_class filter;
	public subfilter_class subfilter;
	public terrain_class preterrain;
	public Terrain terrain;
	public splat_custom_class splat_custom;
	public animation_curve_class animation_curve;
	public color_range_class color_range;
	public precolor_range_class precolor_range;
	public tree_class tree;
	public object_class @object;
}
