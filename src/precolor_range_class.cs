/*
 * Serializable list of color ranges with their weights (color_range_value). The constructor makes
 * the given number of ranges with weight 50. set_precolor_range_curve builds curve_red, curve_green
 * and curve_blue over the positions that color_range_value.curve gives, running inside the piece
 * of each range from its start color to its end color.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class precolor_range_class {
	public List<color_range_class> color_range=new List<color_range_class>();
	public value_class color_range_value=new value_class();
	public bool one_color;
	public bool color_ranges_active=true;
	public bool foldout;
	public AnimationCurve curve_red;
	public AnimationCurve curve_green;
	public AnimationCurve curve_blue;

	public precolor_range_class(int length,bool one_color1){
		one_color=one_color1;
		for(int i=0;i<length;i++){
			color_range.Add(new color_range_class());
			color_range[i].one_color=one_color;
			color_range_value.value.Add(50);
			color_range_value.active.Add(true);
		}
		color_range_value.calc_value();
		set_precolor_range_curve();
	}

	public void erase_color_range(int color_range_number){
		if(color_range.Count>0){
			color_range.RemoveAt(color_range_number);
			color_range_value.erase_value(color_range_number);
			set_precolor_range_curve();
		}
	}

	public void set_precolor_range_curve(){
		List<Keyframe> red=new List<Keyframe>();
		List<Keyframe> green=new List<Keyframe>();
		List<Keyframe> blue=new List<Keyframe>();
		int count=color_range.Count;
		for(int i=0;i<count;i++){
			Color start=color_range[i].color_start;
			Color end=color_range[i].one_color?start:color_range[i].color_end;
			float t0=(float)i/count;
			float t1=(i==count-1)?1:(float)(i+1)/count-0.0001f;
			red.Add(new Keyframe(t0,start.r));red.Add(new Keyframe(t1,end.r));
			green.Add(new Keyframe(t0,start.g));green.Add(new Keyframe(t1,end.g));
			blue.Add(new Keyframe(t0,start.b));blue.Add(new Keyframe(t1,end.b));
		}
		curve_red=value_class.linear_curve(red);
		curve_green=value_class.linear_curve(green);
		curve_blue=value_class.linear_curve(blue);
	}
}
