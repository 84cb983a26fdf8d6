/*
 * Serializable curve of a filter or subfilter with the settings that say how it changes the
 * filter input: Normal maps the input through curve, Random adds a random offset up to the curve
 * value, and Perlin adds perlin noise of the given frequency, detail (octaves), detail_strength
 * (frequency factor per octave) and offset, scaled by the curve value and strength. A new curve
 * runs linearly from 0 to 1; set_as_default keeps a copy of the current curve in default_curve.
 */
using UnityEngine;

[System.Serializable]
public class animation_curve_class {
	public AnimationCurve curve;
	public AnimationCurve default_curve;
	public string curve_text="Curve";
	public bool active=true;
	public curve_type_enum type=curve_type_enum.Normal;
	public bool abs;
	public bool rotation;
	public float rotation_value;
	public Vector2 offset;
	public float frequency=256;
	public float detail=1;
	public float detail_strength=2;
	public float strength=1;

	public animation_curve_class(){
		curve=AnimationCurve.Linear(0,0,1,1);
		set_as_default();
	}

	public void set_as_default(){
		default_curve=new AnimationCurve(curve.keys);
	}
}
