/*
 * Serializable image source of a filter, subfilter or placement tool: the image list with the one
 * in use, how an image is laid over the terrains (image_mode, tiling, offset, flip, rotation,
 * clamp), the color ranges it looks for and the last result (output, output_pos, output_alpha). A
 * new image_class holds one empty image slot. set_image_auto_scale sets conversion_step, the world
 * units per image pixel, so that the image covers its terrain, all tiles or the area.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class image_class {
	public List<Texture2D> image=new List<Texture2D>();
	public int image_number;
	public image_mode_enum image_mode=image_mode_enum.Terrain;
	public list_condition_enum image_list_mode=list_condition_enum.Terrain;
	public bool short_list;
	public bool image_auto_scale=true;
	public Vector2 conversion_step=new Vector2(1,1);
	public float tile_x=1;
	public float tile_y=1;
	public float tile_offset_x;
	public float tile_offset_y;
	public bool flip_x;
	public bool flip_y;
	public bool rotation;
	public float rotation_value;
	public bool clamp;
	public Color image_color=Color.white;
	public bool splatmap;
	public bool includeAlpha;
	public bool rgb;
	public bool edge_blur;
	public float edge_blur_radius=1;
	public select_mode_enum select_mode=select_mode_enum.free;
	public precolor_range_class precolor_range=new precolor_range_class(0,false);
	public bool output;
	public float output_pos;
	public float output_alpha;

	public image_class(){
		image.Add(null);
	}

	public void set_image_auto_scale(terrain_class preterrain1,Rect area,int image_index){
		if(image_index>=image.Count||!image[image_index]){return;}
		float width=image[image_index].width;
		float height=image[image_index].height;
		if(image_mode==image_mode_enum.MultiTerrain){
			conversion_step.x=preterrain1.size.x*preterrain1.tiles.x/width;
			conversion_step.y=preterrain1.size.z*preterrain1.tiles.y/height;
		}
		else if(image_mode==image_mode_enum.Terrain){
			conversion_step.x=preterrain1.size.x/width;
			conversion_step.y=preterrain1.size.z/height;
		}
		else{
			conversion_step.x=area.width/width;
			conversion_step.y=area.height/height;
		}
	}
}
