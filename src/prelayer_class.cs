/*
 * Serializable prelayer: a list of layers generated together over one area, grouped by the
 * descriptions of predescription, with the position of the running generation (x, y, counter_y,
 * break_x_value, count_terrain). Prelayer 0 covers the terrains; the others are generated around
 * each placed copy of an object that created them. set_prelayer_text renews the foldout text with
 * the layer count. The description classes follow.
 */
using System.Collections.Generic;

[System.Serializable]
public class prelayer_class {
	public List<layer_class> layer=new List<layer_class>();
	public predescription_class predescription=new predescription_class();
	public area_class prearea=new area_class();
	public int index;
	public int level;
	public bool linked;
	public bool foldout=true;
	public string prelayer_text;
	public List<distance_class> objects_placed=new List<distance_class>();

	public int count_terrain;
	public float x;
	public float y;
	public float counter_y;
	public float break_x_value;

	public bool view_heightmap_layer=true;
	public bool view_color_layer=true;
	public bool view_splat_layer=true;
	public bool view_tree_layer=true;
	public bool view_grass_layer=true;
	public bool view_object_layer=true;

	// makes length layers in the first description
	public prelayer_class(int length,int index1){
		index=index1;
		for(int i=0;i<length;i++){
			layer.Add(new layer_class());
			predescription.add_layer_index(i,i,0);
		}
		set_prelayer_text();
	}

	public void set_prelayer_text(){
		if(index==0){prelayer_text="Layers("+layer.Count+")";}
		else{prelayer_text="Layer Level"+level+" ("+layer.Count+")";}
	}
}

/// <summary>
/// The descriptions (layer groups) of a prelayer; a new one holds one. Each lists the positions
/// in the prelayer's layer list of its layers, and the groups follow each other in that list.
/// </summary>
[System.Serializable]
public class predescription_class {
	public List<description_class> description=new List<description_class>();
	public string[] description_enum;

	public predescription_class(){
		description.Add(new description_class());
		set_description_enum();
	}

	// a layer was inserted at layer_number: later positions move up one and the new one is
	// listed at layer_index in the description
	public void add_layer_index(int layer_number,int layer_index,int description_number){
		for(int i=0;i<description.Count;i++){
			for(int j=0;j<description[i].layer_index.Count;j++){
				if(description[i].layer_index[j]>=layer_number){description[i].layer_index[j]++;}
			}
		}
		description[description_number].layer_index.Insert(layer_index,layer_number);
	}

	// the layer at layer_number, listed at layer_index in the description, was erased
	public void erase_layer_index(int layer_number,int layer_index,int description_number){
		description[description_number].layer_index.RemoveAt(layer_index);
		for(int i=0;i<description.Count;i++){
			for(int j=0;j<description[i].layer_index.Count;j++){
				if(description[i].layer_index[j]>layer_number){description[i].layer_index[j]--;}
			}
		}
	}

	public void erase_description(int description_number){
		description.RemoveAt(description_number);
		set_description_enum();
	}

	public void set_description_enum(){
		description_enum=new string[description.Count];
		for(int i=0;i<description.Count;i++){description_enum[i]=description[i].text;}
	}
}

[System.Serializable]
public class description_class {
	public string text="Layer Group";
	public bool edit;
	public bool foldout=true;
	public bool layers_active=true;
	public List<int> layer_index=new List<int>();
	public string swap_text="S";
	public bool swap_select;
	public bool copy_select;
}
