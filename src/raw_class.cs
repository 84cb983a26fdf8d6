/*
 * Serializable raw heightmap source of a filter or subfilter: the raw files it uses, as positions
 * in the tool's raw_files list, which one is read (raw_number, per terrain tile or random), how it
 * is laid over the terrains (raw_mode, tiling, offset, flip, rotation, clamp) and the last height
 * read (output_pos). set_raw_auto_scale sets conversion_step, the world units per raw sample, so
 * that the file covers its terrain, all tiles or the area.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class raw_class {
	public List<int> file_index=new List<int>();
	public int raw_number;
	public list_condition_enum raw_list_mode=list_condition_enum.Terrain;
	public image_mode_enum raw_mode=image_mode_enum.Terrain;
	public bool flipTotalX;
	public bool flipTotalY;
	public bool flip_x;
	public bool flip_y;
	public bool rotation;
	public float rotation_value;
	public bool clamp;
	public Vector2 conversion_step=new Vector2(1,1);
	public float tile_x=1;
	public float tile_y=1;
	public float tile_offset_x;
	public float tile_offset_y;
	public float output_pos;

	public void set_raw_auto_scale(terrain_class preterrain1,Rect area,List<raw_file_class> raw_files,int raw_index){
		if(raw_index>=file_index.Count||file_index[raw_index]<0||file_index[raw_index]>=raw_files.Count){return;}
		Vector2 resolution=raw_files[file_index[raw_index]].resolution;
		if(raw_mode==image_mode_enum.MultiTerrain){
			conversion_step.x=preterrain1.size.x*preterrain1.tiles.x/(resolution.x-1);
			conversion_step.y=preterrain1.size.z*preterrain1.tiles.y/(resolution.y-1);
		}
		else if(raw_mode==image_mode_enum.Terrain){
			conversion_step.x=preterrain1.size.x/(resolution.x-1);
			conversion_step.y=preterrain1.size.z/(resolution.y-1);
		}
		else{
			conversion_step.x=area.width/(resolution.x-1);
			conversion_step.y=area.height/(resolution.y-1);
		}
	}
}
