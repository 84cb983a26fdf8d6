/*
 * Serializable weights of the items of one output (trees, objects, splats, grass, color ranges).
 * Each item has a value and an active flag; calc_value splits the input range 0..1 into one piece
 * per active item, as wide as its share of the active values, and builds curve so that
 * floor(curve.Evaluate(input)*count) is the index of the item whose piece holds the input, rising
 * linearly from index/count to (index+1)/count across that piece. select_value holds the middle
 * of each item's piece, the input that picks that item.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class value_class {
	public List<float> value=new List<float>();
	public List<bool> active=new List<bool>();
	public List<float> select_value=new List<float>();
	public AnimationCurve curve=new AnimationCurve();

	public void add_value(int value_number,float value1){
		value.Insert(value_number,value1);
		active.Insert(value_number,true);
		calc_value();
	}

	public void erase_value(int value_number){
		value.RemoveAt(value_number);
		active.RemoveAt(value_number);
		calc_value();
	}

	// brings the active flags to one for each value and recalculates
	public void SyncValueMulti(){
		while(active.Count<value.Count){active.Add(true);}
		if(active.Count>value.Count){active.RemoveRange(value.Count,active.Count-value.Count);}
		calc_value();
	}

	public void calc_value(){
		int count=value.Count;
		float total=0;
		for(int i=0;i<count;i++){if(active[i]&&value[i]>0){total+=value[i];}}
		select_value.Clear();
		List<Keyframe> keys=new List<Keyframe>();
		float pos=0;
		for(int i=0;i<count;i++){
			float width=(active[i]&&value[i]>0)?value[i]/total:0;
			select_value.Add(pos+width/2);
			if(width>0){
				float start=pos;
				// a piece after skipped items starts just past the previous key
				if(keys.Count>0&&keys[keys.Count-1].time>=start){start+=Mathf.Min(0.0001f,width/2);}
				keys.Add(new Keyframe(start,(float)i/count));
				keys.Add(new Keyframe(pos+width,(float)(i+1)/count));
			}
			pos+=width;
		}
		curve=linear_curve(keys);
	}

	// a curve through the keys with straight lines between them
	public static AnimationCurve linear_curve(List<Keyframe> keys){
		for(int i=0;i<keys.Count;i++){
			Keyframe key=keys[i];
			if(i>0){key.inTangent=(key.value-keys[i-1].value)/(key.time-keys[i-1].time);}
			if(i<keys.Count-1){key.outTangent=(keys[i+1].value-key.value)/(keys[i+1].time-key.time);}
			keys[i]=key;
		}
		return new AnimationCurve(keys.ToArray());
	}
}
