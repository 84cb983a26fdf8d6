/*
 * Serializable settings of the tool: whether it generates on terrains or meshes, the global
 * height and steepness corrections, the smoothing used when measuring steepness, grass density,
 * tree and grass maps loaded before generating, colormap options, the min and max height and
 * steepness measured, and counters filled while checking the database. The grass map class
 * follows.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class settings_class {
	public bool showTerrains=true;
	public bool showMeshes;
	public Rect area_max=new Rect(0,0,1000,1000);
	public float global_height_strength=1;
	public float global_height_level;
	public float global_degree_strength=1;
	public float global_degree_level;
	public int smooth_angle=1;
	public float round_angle;
	public float grass_density=1;
	public bool parentObjectsTerrain;
	public bool copy_terrain_material=true;
	public Material mesh_material;

	public bool colormap;
	public bool direct_colormap;
	public bool colormap_auto_assign;
	public bool normalmap_auto_assign;
	public splatPrototype_class[] color_splatPrototypes=new splatPrototype_class[0];

	public List<tree_map_class> treemap=new List<tree_map_class>();
	public List<grass_map_class> grassmap=new List<grass_map_class>();

	public float terrainMinHeight;
	public float terrainMaxHeight;
	public float terrainMinDegree;
	public float terrainMaxDegree;
	public int editor_basemap_distance_max;
	public int runtime_basemap_distance_max;

	public int prelayers_linked;
	public int filters_linked;
	public int subfilters_linked;
}

/// <summary>
/// A saved grass map (an object with a save_grass script) loaded into the grass output before
/// generating; grass_param gives the prototype and density for each saved detail layer.
/// </summary>
[System.Serializable]
public class grass_map_class {
	public GameObject map;
	public bool load=true;
	public List<tree_parameter_class> grass_param=new List<tree_parameter_class>();
}
