/*
 * Serializable range of colors from color_start to color_end (one_color: only color_start) that an
 * image filter looks for. invert selects the colors outside the range. output is the value given
 * for a matching color, or select_output the item of the layer's output it selects; curve maps the
 * position of a color inside the range.
 */
using UnityEngine;

[System.Serializable]
public class color_range_class {
	public Color color_start=Color.black;
	public Color color_end=Color.white;
	public bool one_color;
	public bool invert;
	public float output;
	public int select_output;
	public AnimationCurve curve=AnimationCurve.Linear(0,0,1,1);
	public Color color_color_range=new Color(2,2,2,1);
	public string swap_text="S";
	public bool swap_select;
	public bool copy_select;
}
