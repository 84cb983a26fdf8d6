/*
 * Serializable settings and working buffers of one terrain tile of the tool: its Terrain, tile
 * position in the grid, resolutions and their list indices, conversion steps from world units to
 * map pixels, prototype lists, per-pixel output buffers and the terrain parameters copied to and
 * from the Terrain. neighbors holds the four grid neighbours (0 z-1, 1 x+1, 2 z+1, 3 x-1) that
 * SetAllNeighbors finds by tile_x and tile_z; neighbor holds the eight neighbour indices in the
 * terrains list that set_terrains_neighbor fills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class terrain_class {
	public Terrain terrain;
	public string name=string.Empty;
	public int index;
	public int index_old;
	public bool active=true;
	public bool foldout=true;
	public Transform parent;
	public Color color_terrain=new Color(2,2,2,1);
	public Rect rect;
	public bool on_row;

	public float tile_x;
	public float tile_z;
	public Vector2 tiles=new Vector2(1,1);
	public neighbor_class neighbor=new neighbor_class();
	[NonSerialized]
	public terrain_class[] neighbors=new terrain_class[4];

	public Vector3 size;
	public Vector3 scale;
	public area_class prearea=new area_class();
	public int raw_file_index=-1;

	// resolutions and their positions in the resolution popups
	public float heightmap_resolution=513;
	public float splatmap_resolution=512;
	public float detail_resolution=512;
	public float basemap_resolution=1024;
	public float detail_resolution_per_patch=8;
	public int heightmap_resolution_list=3;
	public int splatmap_resolution_list=2;
	public int detailmap_resolution_list=2;
	public int basemap_resolution_list=1;
	public int detail_resolution_per_patch_list=0;
	public Vector2 heightmap_conversion;
	public Vector2 splatmap_conversion;
	public Vector2 detailmap_conversion;

	public List<splatPrototype_class> splatPrototypes=new List<splatPrototype_class>();
	public List<treePrototype_class> treePrototypes=new List<treePrototype_class>();
	public List<detailPrototype_class> detailPrototypes=new List<detailPrototype_class>();
	public splatPrototype_class colormap=new splatPrototype_class();
	public float detail_scale=1;
	public bool splats_foldout;
	public bool trees_foldout;
	public bool details_foldout;
	public bool size_synchronous=true;
	public bool resolutions_synchronous=true;
	public bool splat_synchronous=true;
	public bool tree_synchronous=true;
	public bool detail_synchronous=true;

	// generation buffers
	public int splat_length;
	public int color_length;
	public float[] splat;
	public float[] splat_calc;
	public float[] splat_layer;
	public float[] color;
	public float[] color_layer;
	public float[] grass;
	[NonSerialized]
	public float[,,] map;
	[NonSerialized]
	public Texture2D[] splat_alpha;
	public Texture2D ColorGlobal;
	public Component rtp_script;
	public GameObject objectParent;

	// terrain parameters
	public bool settings_editor=true;
	public bool settings_runtime;
	public TerrainDetail script_terrainDetail;
	public float heightmapPixelError=5;
	public int heightmapMaximumLOD;
	public float basemapDistance=1000;
	public bool castShadows=true;
	public bool draw=true;
	public bool editor_draw=true;
	public float treeDistance=5000;
	public float detailObjectDistance=80;
	public float detailObjectDensity=1;
	public float treeBillboardDistance=50;
	public float treeCrossFadeLength=5;
	public int treeMaximumFullLODCount=50;
	public float wavingGrassSpeed=0.5f;
	public float wavingGrassAmount=0.5f;
	public float wavingGrassStrength=0.5f;
	public Color wavingGrassTint=new Color(0.7f,0.6f,0.5f,1);

	public void add_splatprototype(int splat_number){
		splatPrototypes.Insert(splat_number,new splatPrototype_class());
	}

	public void erase_splatprototype(int splat_number){
		if(splatPrototypes.Count>0){splatPrototypes.RemoveAt(splat_number);}
	}

	// links every terrain of the list to its grid neighbours
	public void SetAllNeighbors(List<terrain_class> terrains){
		for(int i=0;i<terrains.Count;i++){
			terrain_class t=terrains[i];
			t.neighbors=new terrain_class[4];
			for(int j=0;j<terrains.Count;j++){
				terrain_class n=terrains[j];
				if(n==t){continue;}
				if(n.tile_x==t.tile_x&&n.tile_z==t.tile_z-1){t.neighbors[0]=n;}
				else if(n.tile_x==t.tile_x+1&&n.tile_z==t.tile_z){t.neighbors[1]=n;}
				else if(n.tile_x==t.tile_x&&n.tile_z==t.tile_z+1){t.neighbors[2]=n;}
				else if(n.tile_x==t.tile_x-1&&n.tile_z==t.tile_z){t.neighbors[3]=n;}
			}
		}
	}
}

/// <summary>
/// Positions in the terrains list of the eight surrounding tiles and of the tile itself, -1 where
/// there is none.
/// </summary>
[System.Serializable]
public class neighbor_class {
	public int left=-1;
	public int right=-1;
	public int top=-1;
	public int bottom=-1;
	public int top_left=-1;
	public int top_right=-1;
	public int bottom_left=-1;
	public int bottom_right=-1;
	public int self=-1;
}
