/*
 * Serializable layer of a prelayer: what it outputs (heightmap, color, splat, tree, grass or
 * object), how strongly, its filters and one output settings object per kind, of which the one
 * named by output is used. The small output classes for color, splat and grass follow; the tree
 * and object outputs have files of their own.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class layer_class {
	public layer_output_enum output=layer_output_enum.heightmap;
	public bool active=true;
	public bool foldout=true;
	public float strength=1;
	public bool nonOverlap;
	public bool positionSeed;
	public bool smooth;
	public Vector2 offset;
	public Vector2 offset_middle;
	public float zoom=1;
	public float software_id;
	public prefilter_class prefilter=new prefilter_class();
	public color_output_class color_output=new color_output_class();
	public splat_output_class splat_output=new splat_output_class();
	public tree_output_class tree_output=new tree_output_class();
	public grass_output_class grass_output=new grass_output_class();
	public object_output_class object_output=new object_output_class();
	public List<distance_class> objects_placed=new List<distance_class>();
	public string text_placed=string.Empty;
	public Color color_layer=new Color(2,2,2,1);
	public string swap_text="S";
	public bool swap_select;
	public bool copy_select;
}

/// <summary>
/// Color output: the color ranges the filters of the layer paint with; a new one holds one empty
/// precolor range.
/// </summary>
[System.Serializable]
public class color_output_class {
	public List<precolor_range_class> precolor_range=new List<precolor_range_class>();

	public color_output_class(){
		precolor_range.Add(new precolor_range_class(0,false));
	}
}

/// <summary>
/// Splat output: the splat textures painted (positions in the terrain's splat prototypes), their
/// weights, one curve each over the position that splat_value gives, and custom mixes of textures.
/// </summary>
[System.Serializable]
public class splat_output_class {
	public List<int> splat=new List<int>();
	public value_class splat_value=new value_class();
	public List<animation_curve_class> curves=new List<animation_curve_class>();
	public List<splat_custom_class> splat_custom=new List<splat_custom_class>();

	public void erase_splat(int splat_number){
		if(splat.Count>0){
			splat.RemoveAt(splat_number);
			splat_value.erase_value(splat_number);
			if(splat_number<curves.Count){curves.RemoveAt(splat_number);}
			if(splat_number<splat_custom.Count){splat_custom.RemoveAt(splat_number);}
		}
	}

	// gives every splat a custom mix with one value for each of length textures
	public void SyncSplatCustom(int length){
		while(splat_custom.Count<splat.Count){splat_custom.Add(new splat_custom_class());}
		for(int i=0;i<splat_custom.Count;i++){
			splat_custom_class custom=splat_custom[i];
			while(custom.value.Count<length){custom.value.Add(0);}
			if(custom.value.Count>length){custom.value.RemoveRange(length,custom.value.Count-length);}
			custom.totalValue=0;
			for(int k=0;k<length;k++){custom.totalValue+=custom.value[k];}
		}
	}
}

/// <summary>
/// Grass output: the detail prototypes painted, their weights, one curve each and the last
/// density calculated for each (grass_calc).
/// </summary>
[System.Serializable]
public class grass_output_class {
	public List<grass_class> grass=new List<grass_class>();
	public value_class grass_value=new value_class();
	public List<animation_curve_class> curves=new List<animation_curve_class>();
	public List<float> grass_calc=new List<float>();

	public void erase_grass(int grass_number){
		if(grass.Count>0){
			grass.RemoveAt(grass_number);
			grass_value.erase_value(grass_number);
			if(grass_number<curves.Count){curves.RemoveAt(grass_number);}
			if(grass_number<grass_calc.Count){grass_calc.RemoveAt(grass_number);}
		}
	}
}

[System.Serializable]
public class grass_class {
	public int prototypeindex;
}
