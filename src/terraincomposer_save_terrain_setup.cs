/*
 * Builds, finds and lays out a grid of Unity terrain tiles held in the shared `terrains` list, and
 * loads saved tree and grass data for the tile being generated. New tiles are either made from
 * `terrains[0]` as a template or collected from scene objects. Each tile then gets an integer grid
 * cell (tile_x, tile_z), which drives its world position around the origin and the
 * left/top/right/bottom neighbour links. During generation, `prelayer.count_terrain` is the
 * cursor: find_terrain skips inactive tiles from it and sizes the height and grass buffers for the
 * next active one. The tree and grass loaders then fill `tree_instances` and `grass_detail` for
 * that tile.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

public partial class terraincomposer_save : MonoBehaviour
{
	#region CREATE_TERRAIN
	/// <summary>
	/// Builds a tiles.x by tiles.y grid row by row, z outer and x inner, using terrains[0] as the
	/// template. For tiles (2,2) the list ends in the order (0,0),(1,0),(0,1),(1,1). Tile (0,0)
	/// adds no entry and is written into the current last entry; every other tile appends a copy of
	/// terrains[0].
	/// </summary>
	public void create_terrain(terrain_class preterrain, Vector2 tiles)
	{
		int index = 0;

		DeleteTerrain(terrains[0]);
		clear_terrain_list(true);

		// Zero size components fall back to 1000 wide, 500 high and 1000 deep. Every tile's
		// TerrainData takes this size.
		if (terrains[0].size.x == 0) terrains[0].size.x = 1000;
		if (terrains[0].size.y == 0) terrains[0].size.y = 500;
		if (terrains[0].size.z == 0) terrains[0].size.z = 1000;

		for (int t_z = 0; t_z < tiles.y; t_z++)
		{
			for (int t_x = 0; t_x < tiles.x; t_x++)
			{
				if (t_x != 0 || t_z != 0) terrains.Add(new terrain_class());
				index = terrains.Count - 1;

				if (t_x != 0 || t_z != 0) terrains[index] = copy_terrain(terrains[0]);

				terrains[index].tile_x = t_x;
				terrains[index].tile_z = t_z;
				terrains[index].tiles = tiles;
				terrains[index].index = index;

				GameObject g = new GameObject();
				if (terrain_parent) g.transform.parent = terrain_parent;

				Terrain terrain = (Terrain)g.AddComponent(typeof(Terrain));
				TerrainCollider terrainCollider = (TerrainCollider)g.AddComponent(typeof(TerrainCollider));
				
				// A tile at column 1, row 0 is named terrain_scene_name + "_x1_y0".
				string postfix = "_x" + t_x.ToString() + "_y" + t_z.ToString();
				terrain.name = terrain_scene_name + postfix;

				TerrainData terrainData = new TerrainData();
				terrainData.size = terrains[0].size;

				// The Terrain and its collider share one TerrainData object, so later height edits
				// also change the collision surface.
				terrain.terrainData = terrainData;
				terrainCollider.terrainData = terrainData;

				terrains[index].terrain = terrain;
				set_terrain_splat_textures(terrains[index], terrains[index]);
				set_terrain_trees(terrains[index]);
				set_terrain_details(terrains[index]);
				set_terrain_settings(terrains[index], "(all)");

				// For tile (0,0) this reads back its own material, because terrains[0].terrain was
				// set to this tile just above.
				if (settings.copy_terrain_material) terrain.materialTemplate = terrains[0].terrain.materialTemplate;

				set_terrain_parameters(terrains[index], terrains[0]);
				get_terrain_parameter_settings(terrains[index]);

				terrains[index].foldout = false;

				if (terrains[0].rtp_script) assign_rtp_single(terrains[index]);
			}
		}

		// Positions are only set here, after every tile exists, by placing each tile from its
		// tile_x/tile_z and the template size.
		FitTerrainTiles(preterrain, true);
	}

	/// <summary>
	/// Creates `length` single terrains numbered from name_number. The first is stored at list
	/// index name_number - 1, and each list index is one below the number in its scene name.
	/// Resolutions come from preterrain1, and zero size components default to 1000, 500 and 1000.
	/// </summary>
	public void create_terrain2(terrain_class preterrain1, int length, int name_number)
	{
		for (int i = 0; i < length; i++)
		{
			TerrainData terrainData = new TerrainData();
			terrainData.heightmapResolution = (int)preterrain1.heightmap_resolution;
			terrainData.baseMapResolution = (int)preterrain1.basemap_resolution;
			terrainData.alphamapResolution = (int)preterrain1.splatmap_resolution;
			terrainData.SetDetailResolution((int)preterrain1.detail_resolution, (int)preterrain1.detail_resolution_per_patch);
			
			if (preterrain1.size.x == 0) preterrain1.size.x = 1000;
			if (preterrain1.size.y == 0) preterrain1.size.y = 500;
			if (preterrain1.size.z == 0) preterrain1.size.z = 1000;
			terrainData.size = preterrain1.size;
			
			GameObject g = Terrain.CreateTerrainGameObject(terrainData);
			if (preterrain1.parent) g.transform.parent = preterrain1.parent;

			Terrain _terrain = (Terrain)g.GetComponent(typeof(Terrain));
			_terrain.name = terrain_scene_name + (i + name_number);
			
			// When the target index is past the end, the list grows by one entry.
			if (terrains.Count < i + name_number) set_terrain_length(terrains.Count + 1);
			terrains[i + name_number - 1].terrain = _terrain;

			// The first created terrain copies parameters from its own entry; later ones copy from
			// that first created entry, terrains[name_number - 1].
			if (i != 0) set_terrain_parameters(terrains[i + name_number - 1], terrains[name_number - 1]);
			else set_terrain_parameters(terrains[i + name_number - 1], terrains[i + name_number - 1]);

			get_terrain_settings(terrains[i + name_number - 1], "(res)(con)(fir)");
			terrains[i + name_number - 1].tile_x = 0;
			terrains[i + name_number - 1].tile_z = 0;
			terrains[i + name_number - 1].tiles = new Vector2(1, 1);
			
			// Each terrain is centred on the world origin, so several created in one call overlap.
			// For a 1000 by 1000 size the position is (-500, 0, -500).
			terrains[i + name_number - 1].terrain.transform.position = new Vector3(-preterrain1.size.x / 2, 0, -preterrain1.size.z / 2);
			terrains[i + name_number - 1].prearea.max();
		}

		// List-wide area, splat, alpha, tree and detail setup runs once after all terrains in this
		// call exist.
		set_all_terrain_area(preterrain1);
		set_all_terrain_splat_textures(preterrain1, true, true);
		assign_all_terrain_splat_alpha();
		set_all_terrain_trees(preterrain1);
		set_all_terrain_details(preterrain1);
	}

	public void assign_all_terrain_splat_alpha()
	{
		for (int i = 0; i < terrains.Count; i++)
		{
			assign_terrain_splat_alpha(terrains[i]);
		}
	}
	
	/// <summary>
	/// Stores the terrain's alphamap textures in splat_alpha. It reads them only when the terrain
	/// has data and at least one splat prototype. The property is looked up by reflection,
	/// non-public first and public second; if neither is found an error is logged and splat_alpha
	/// is left unchanged.
	/// </summary>
	public void assign_terrain_splat_alpha(terrain_class preterrain1)
	{
		if (preterrain1.terrain && preterrain1.terrain.terrainData && preterrain1.terrain.terrainData.splatPrototypes.Length >= 1)
		{
			Type type = (preterrain1.terrain.terrainData).GetType();

			PropertyInfo splatMapObj = type.GetProperty ("alphamapTextures", BindingFlags.NonPublic | BindingFlags.Instance);
			if (splatMapObj == null) splatMapObj = type.GetProperty ("alphamapTextures", BindingFlags.Public | BindingFlags.Instance);

			if (splatMapObj != null)
			{
				preterrain1.splat_alpha = splatMapObj.GetValue(preterrain1.terrain.terrainData, null) as Texture2D[];
			}
			else Debug.LogError("Can't access alphamapTexture directly...");
		}
	}

	/// <summary>
	/// Seeding the global Unity random generator first makes the same seed give the same offsets.
	/// offset.x and offset.y are the minimum and maximum of the range, used for both axes. Only
	/// layers of prelayers[0] whose output matches are changed, and offset_middle is set to the new
	/// offset.
	/// </summary>
	public void randomize_layer_offset(layer_output_enum layer_output, Vector2 offset, int seed)
	{
		UnityEngine.Random.seed = seed;

		for (int i = 0; i < prelayers[0].layer.Count; i++)
		{
			if (prelayers[0].layer[i].output == layer_output)
			{
				prelayers[0].layer[i].offset = new Vector2(UnityEngine.Random.Range(offset.x, offset.y), UnityEngine.Random.Range(offset.x, offset.y));
				prelayers[0].layer[i].offset_middle = prelayers[0].layer[i].offset;
			}
		}
	}
	#endregion
	#region TERRAIN

	/// <summary>
	/// Rebuilds the list from every Terrain in the scene whose name contains a digit. For example,
	/// "Terrain12" strips to "12" and is kept, while "Terrain" strips to an empty string, fails to
	/// parse and is skipped. The parsed number only filters; list order follows the order the
	/// objects are returned.
	/// </summary>
	public void set_auto_terrain()
	{
		Terrain[] terrain_objects = (Terrain[])FindObjectsOfType(typeof(Terrain));

		if (terrain_objects.Length > 0)
		{
			// The list is cleared only when at least one Terrain exists, so an empty scene leaves
			// it untouched.
			terrains.Clear();

			int i = 0;
			for (i = 0; i < terrain_objects.Length; i++ )
			{
				string temp_string = terrain_objects[i].name;
				string temp_number = Regex.Replace(temp_string, "[^0-9]", string.Empty);
				float result = 0;
				if (float.TryParse(temp_number, out result))
				{
					terrains.Add(new terrain_class());
					terrains[terrains.Count - 1].terrain = terrain_objects[i];
					terrains[terrains.Count - 1].name = terrains[terrains.Count - 1].terrain.name;
					terrains[terrains.Count - 1].index = terrains.Count - 1;

					get_terrain_settings(terrains[terrains.Count - 1], "(all)(fir)(spl)(tre)");
				}
			}
		}

		set_smooth_tool_terrain_popup();
		set_terrain_text();
	}

	/// <summary>
	/// Rebuilds the list from Terrains under terrainSearchParent, or from the whole scene when it
	/// is null, and orders them by grid cell. Grid counts and cells are found by dividing by
	/// terrain size, which assumes equal-sized tiles.
	/// </summary>
	public void AutoSearchTerrains()
	{
		Rect boundingRectangle = new Rect();

		Vector2 tile = new Vector2();
		Vector2 tiles = Vector2.zero;

		List<TempTerrain_Class> tempTerrains = new List<TempTerrain_Class>();
		Terrain[] terrainObjects;

		if (terrainSearchParent != null) terrainObjects = terrainSearchParent.GetComponentsInChildren<Terrain>();
		else terrainObjects = (Terrain[])FindObjectsOfType(typeof(Terrain));
		

		//tempTerrains search
		if (terrainObjects.Length > 0)
		{
			terrains.Clear();
			
			boundingRectangle = GetTerrainsArea(terrainObjects);
			
			// Tile counts use the first found terrain's size. Three 1000-wide terrains at x = 0,
			// 1000 and 2000 give a width of 3000, so tiles.x is 3.
			tiles.x = Mathf.Round(boundingRectangle.width / terrainObjects[0].terrainData.size.x);
			tiles.y = Mathf.Round(boundingRectangle.height / terrainObjects[0].terrainData.size.z);
			for (int i = 0; i < terrainObjects.Length; i++)
			{
				Terrain tempTerrain = terrainObjects[i];

				// The cell is the offset from the bounding box corner divided by tile size,
				// rounded. A terrain at x = 2000 with xMin 0 and size 1000 lands in column 2.
				tile.x = Mathf.Round((tempTerrain.transform.position.x - boundingRectangle.xMin) / tempTerrain.terrainData.size.x);
				tile.y = Mathf.Round((tempTerrain.transform.position.z - boundingRectangle.yMin) / tempTerrain.terrainData.size.z);
				
				tempTerrains.Add(new TempTerrain_Class(tempTerrain, tile));
			}



			// Cells are filled z outer, x inner. Only the first terrain found in a cell is added,
			// and empty cells add nothing.
			for (int tile_y_iterator = 0; tile_y_iterator < tiles.y; tile_y_iterator++)
			{
				for (int tile_x_iterator = 0; tile_x_iterator < tiles.x; tile_x_iterator++)
				{
					for (int t = 0; t < tempTerrains.Count; t++)
					{
						if (tile_x_iterator == tempTerrains[t].tile.x && tile_y_iterator == tempTerrains[t].tile.y)
						{
							terrains.Add(new terrain_class());
							terrains[terrains.Count - 1].terrain = tempTerrains[t].terrain;
							terrains[terrains.Count - 1].tile_x = tempTerrains[t].tile.x;
							terrains[terrains.Count - 1].tile_z = tempTerrains[t].tile.y;
							terrains[terrains.Count - 1].tiles = tiles;
							
							get_terrain_settings(terrains[terrains.Count - 1], "(all)(fir)(spl)(tre)");
							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Like AutoSearchTerrains, but re-tiles the entries already in the list. Tile size comes from
	/// the first entry that has a terrain and TerrainData.
	/// </summary>
	public void AutoSearchTiles()
	{
		Rect boundingRectangle = new Rect();
		
		Vector2 tile;
		Vector2 tiles = Vector2.zero;
		
		List<terrain_class> tempTerrains = new List<terrain_class>();
		int tempTerrainValue = -1;

		boundingRectangle = GetTerrainsArea();

		for (int i = 0; i < terrains.Count; i++)
		{
			terrain_class tempTerrain = terrains[i];
			if (tempTerrain.terrain != null && tempTerrain.terrain.terrainData != null)
			{
				tempTerrainValue = i;
				break;
			}
		}


		//tempTerrains search
		if (tempTerrainValue != -1)
		{
			tiles.x = Mathf.Round(boundingRectangle.width / terrains[tempTerrainValue].terrain.terrainData.size.x);
			tiles.y = Mathf.Round(boundingRectangle.height / terrains[tempTerrainValue].terrain.terrainData.size.z);

			for (int i = 0; i < terrains.Count; i++)
			{
				terrain_class tempTerrain = terrains[i];
				
				// Every entry gets the new tile counts. Entries without a terrain keep their old
				// tile_x and tile_z.
				tempTerrain.tiles = tiles;
				tempTerrains.Add(terrains[i]);

				if (tempTerrain.terrain != null && tempTerrain.terrain.terrainData != null)
				{
					tempTerrain.tile_x = Mathf.Round((tempTerrain.terrain.transform.position.x - boundingRectangle.xMin) / tempTerrain.terrain.terrainData.size.x);
					tempTerrain.tile_z = Mathf.Round((tempTerrain.terrain.transform.position.z - boundingRectangle.yMin) / tempTerrain.terrain.terrainData.size.z);
				}
			}

			// The list is rebuilt in z-then-x cell order. Entries whose cell is outside the grid,
			// and later entries sharing a cell, are dropped.
			terrains.Clear();
			for (int tile_y_iterator = 0; tile_y_iterator < tiles.y; tile_y_iterator++)
			{
				for (int tile_x_iterator = 0; tile_x_iterator < tiles.x; tile_x_iterator++)
				{
					for (int t = 0; t < tempTerrains.Count; t++)
					{
						if (tile_x_iterator == tempTerrains[t].tile_x && tile_y_iterator == tempTerrains[t].tile_z)
						{
							terrains.Add(tempTerrains[t]);
							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the x/z bounding box of the given terrains as a Rect: x is the minimum world x, y is
	/// the minimum world z. Terrains at (0,0) and (1000,0), each 1000 square, give Rect(0, 0, 2000,
	/// 1000). Terrains without TerrainData are ignored, and with none at all the width and height
	/// come out negative.
	/// </summary>
	public Rect GetTerrainsArea(Terrain[] terrainObjects)
	{
		float tempXMin = 100000000000;
		float tempXMax = -100000000000;
		float tempZMin = 100000000000;
		float tempZMax = -100000000000;

		Vector3 tempSize = new Vector3();

		for (int i = 0; i < terrainObjects.Length; i++)
		{
			if (terrainObjects[i].terrainData != null)
			{
				tempSize = terrainObjects[i].terrainData.size;

				if (terrainObjects[i].transform.position.x <= tempXMin) 
					tempXMin = terrainObjects[i].transform.position.x;

				if (terrainObjects[i].transform.position.z <= tempZMin)
					tempZMin = terrainObjects[i].transform.position.z;

				if (terrainObjects[i].transform.position.x + tempSize.x >= tempXMax) 
					tempXMax = terrainObjects[i].transform.position.x + tempSize.x;

				if (terrainObjects[i].transform.position.z + tempSize.z >= tempZMax) 
					tempZMax = terrainObjects[i].transform.position.z + tempSize.z;
			}
		}

		Rect boundingRectangle = new Rect(tempXMin, tempZMin, tempXMax - tempXMin, tempZMax - tempZMin);

		return boundingRectangle;
	}

	/// <summary>
	/// Same bounding box as the overload above, taken over list entries that have both a terrain
	/// and TerrainData.
	/// </summary>
	public Rect GetTerrainsArea() 
	{
		float tempXMin = 100000000000;
		float tempXMax = -100000000000;
		float tempZMin = 100000000000;
		float tempZMax = -100000000000;

		Vector3 tempSize = new Vector3();

		for (int i = 0; i < terrains.Count; i++)
		{
			if (terrains[i].terrain != null && terrains[i].terrain.terrainData != null)
			{
				tempSize = terrains[i].terrain.terrainData.size;
				
				if (terrains[i].terrain.transform.position.x <= tempXMin) 
					tempXMin = terrains[i].terrain.transform.position.x;
				
				if (terrains[i].terrain.transform.position.z <= tempZMin)
					tempZMin = terrains[i].terrain.transform.position.z;
				
				if (terrains[i].terrain.transform.position.x + tempSize.x >= tempXMax) 
					tempXMax = terrains[i].terrain.transform.position.x + tempSize.x;
				
				if (terrains[i].terrain.transform.position.z + tempSize.z >= tempZMax) 
					tempZMax = terrains[i].terrain.transform.position.z + tempSize.z;
			}
		}

		Rect boundingRectangle = new Rect(tempXMin, tempZMin, tempXMax - tempXMin, tempZMax - tempZMin);
		
		return boundingRectangle;
	}
	#endregion
	#region MESH//OBJECT
	/// <summary>
	/// Rebuilds `meshes` from MeshFilters under object_search, or the whole scene when it is null,
	/// keeping only objects on layer meshes_layer. The collider field is filled only when a
	/// MeshCollider is on the same object. The mesh is the filter's shared mesh.
	/// </summary>
	public void set_auto_mesh()
	{
		MeshFilter[] mesh_objects;

		if (object_search == null) mesh_objects = (MeshFilter[])FindObjectsOfType(typeof(MeshFilter));
		else mesh_objects = object_search.GetComponentsInChildren<MeshFilter>();

		if (mesh_objects != null && mesh_objects.Length > 0)
		{
			meshes.Clear();
			for (int i = 0; i < mesh_objects.Length; i++)
			{
				if (mesh_objects[i].gameObject.layer == meshes_layer)
				{
					meshes.Add(new mesh_class());
					meshes[meshes.Count - 1].gameObject = mesh_objects[i].gameObject;
					meshes[meshes.Count - 1].transform = mesh_objects[i].transform;
					meshes[meshes.Count - 1].collider = (MeshCollider)mesh_objects[i].GetComponent(typeof(MeshCollider));
					meshes[meshes.Count - 1].meshFilter = (MeshFilter)mesh_objects[i].GetComponent(typeof(MeshFilter));
					meshes[meshes.Count - 1].mesh = meshes[meshes.Count - 1].meshFilter.sharedMesh;
				}
			}
		}
	}

	#endregion
	#region TERRAIN_SAVE

	/// <summary>
	/// Returns how many entries are strictly smaller than list[number]; equal values share a rank.
	/// For [5, 2, 8] with number 0 the result is 1.
	/// </summary>
	public int get_rank_in_list(List<int> list, int number)
	{
		int result = 0;
		for (int i = 0; i < list.Count; i++ )
		{
			if (list[number] > list[i]) result++;
		}
		return result;
	}

	/// <summary>
	/// An empty list returns true.
	/// </summary>
	public bool check_terrains_assigned()
	{
		for (int i = 0; i < terrains.Count; i++)
		{
			if (!terrains[i].terrain) return false;
			if (!terrains[i].terrain.terrainData) return false;
		}
		return true;
	}

	/// <summary>
	/// True while the mesh cursor prelayer.count_terrain is still below the mesh count.
	/// </summary>
	public bool find_mesh()
	{
		if (prelayer.count_terrain >= meshes.Count)
		{
			return false;
		}
		else return true;
	}

	/// <summary>
	/// Advances from prelayer.count_terrain to the next active terrain and prepares its buffers.
	/// Each inactive entry passed increments the cursor. The active one returns true without moving
	/// the cursor, and false means no active terrain remains.
	/// </summary>
	public bool find_terrain(bool first)
	{
		ulong pow;

		for (int i = prelayer.count_terrain; i < terrains.Count; i++)
		{
			if (terrains[i].active)
			{
				// Tree instances are cleared per terrain, so several treemaps add to one fresh
				// list.
				tree_instances.Clear();

				for (int t = 0; t < settings.treemap.Count; t++ )
				{
					if (tree_output && settings.treemap[t].load && settings.treemap[t].map)
					{
						load_tree(t, i);
					}
				}

				if (runtime || settings.direct_colormap)
				{
					if (color_output && terrains[i].rtp_script)
					{
						Type type = (terrains[i].rtp_script).GetType();
						
						// The RTP global color texture is read by reflection from the public field
						// ColorGlobal on the terrain's rtp_script.
						FieldInfo fi = type.GetField("ColorGlobal");
						terrains[i].ColorGlobal = fi.GetValue(terrains[i].rtp_script) as Texture2D;
					}
				}

				if (object_output && settings.parentObjectsTerrain)
				{
					// A new "Objects" child is made under the terrain on each call that reaches
					// this point.
					terrains[i].objectParent = new GameObject();
					terrains[i].objectParent.transform.parent = terrains[i].terrain.transform;
					terrains[i].objectParent.name = "Objects";
				}
				
				if (!first)
				{
					if (heightmap_output)
					{
						// The heights buffer is reallocated only when its element count differs.
						// For a heightmap resolution of 513 that is 513 × 513 = 263169.
						pow = (ulong)(terrains[i].heightmap_resolution * terrains[i].heightmap_resolution);
						if (pow != (ulong)heights.Length)
						{
							heights = new float[(int)terrains[i].heightmap_resolution, (int)terrains[i].heightmap_resolution];
						}
					}

					if (grass_output)
					{
						// The grass buffer array grows to the terrain's detail prototype count but
						// never shrinks. Each layer is then sized resolution × resolution.
						if (terrains[i].terrain.terrainData.detailPrototypes.Length > grass_detail.Length) grass_detail = new detail_class[terrains[i].terrain.terrainData.detailPrototypes.Length];

						for (int t = 0; t < grass_detail.Length; t++)
						{
							if (grass_detail[t] == null) grass_detail[t] = new detail_class();

							if (grass_detail[t].detail != null)
							{
								if ((terrains[i].detail_resolution * terrains[i].detail_resolution) != grass_detail[t].detail.Length)
								{
									grass_detail[t].detail = new int[(int)terrains[i].detail_resolution, (int)terrains[i].detail_resolution];
								}
							}
							else grass_detail[t].detail = new int[(int)terrains[i].detail_resolution, (int)terrains[i].detail_resolution];

						}
					}
				}


				//grass
				for (int t = 0; t < settings.grassmap.Count; t++)
				{
					if (grass_output && settings.grassmap[t].load && settings.grassmap[t].map)
					{
						load_grass(t, i);
					}
				}

				// The image mode is set only from the second cursor position onwards.
				if (prelayer.count_terrain > 0) set_image_terrain_mode(i);

				return true;
			}
			else prelayer.count_terrain++;
		}

		return false;
	}

	/// <summary>
	/// Adds saved trees for one terrain from a treemap's save_trees component. It does nothing when
	/// the save has no entry for terrain_index.
	/// </summary>
	public void load_tree(int treemap_index, int terrain_index)
	{
		tree_script = settings.treemap[treemap_index].map.GetComponent(typeof(save_trees)) as save_trees;
		if (tree_script.tree_save.Count - 1 >= terrain_index)
		{
			int length = tree_script.tree_save[terrain_index].treeInstances.Count;

			TreeInstance instance = new TreeInstance();
			int type = 0;

			Vector3 terrain_size = terrains[terrain_index].terrain.terrainData.size;
			
			for (int i = 0; i < length; i++)
			{
				type = tree_script.tree_save[terrain_index].treeInstances[i].prototypeIndex;


				// Each saved tree is kept with a chance equal to its prototype's density. A
				// density of 1 keeps all, and 0.5 keeps about half.
				if (UnityEngine.Random.Range(0f, 1f) <= settings.treemap[treemap_index].tree_param[type].density)
				{
					instance.position = tree_script.tree_save[terrain_index].treeInstances[i].position;

					// Saved x and z are normalized 0..1. GetInterpolatedHeight returns a height in
					// world units, and dividing by the terrain height gives the normalized y that
					// TreeInstance positions use.
					float myY = terrains[terrain_index].terrain.terrainData.GetInterpolatedHeight(instance.position.x, instance.position.z) / terrain_size.y;
					Vector3 temp_vec3 = instance.position;
					temp_vec3.y = myY;
					
					instance.position = temp_vec3;

					instance.widthScale = tree_script.tree_save[terrain_index].treeInstances[i].widthScale * settings.treemap[treemap_index].tree_param[type].scale;
					instance.heightScale = tree_script.tree_save[terrain_index].treeInstances[i].heightScale * settings.treemap[treemap_index].tree_param[type].scale;
					instance.color = tree_script.tree_save[terrain_index].treeInstances[i].color;
					instance.lightmapColor = tree_script.tree_save[terrain_index].treeInstances[i].lightmapColor;
					// The saved prototype index is remapped through tree_param. Since TreeInstance
					// is a struct, adding the reused `instance` stores a copy.
					instance.prototypeIndex = settings.treemap[treemap_index].tree_param[type].prototype;

					tree_instances.Add(instance);
				}
			}
		}
	}

	/// <summary>
	/// Adds one grassmap's saved detail layers into the grass_detail buffers for a terrain. Saved
	/// layer i goes to buffer grass_param[i].prototype, and later grassmaps add on top of earlier
	/// ones.
	/// </summary>
	public void load_grass(int grassmap_index, int terrain_index)
	{
		grass_script = settings.grassmap[grassmap_index].map.GetComponent(typeof(save_grass)) as save_grass;

		if (grass_script.grass_save.Count - 1 >= terrain_index)
		{
			int resolution = grass_script.grass_save[terrain_index].resolution;
			int width = 0;
			int length = grass_script.grass_save[terrain_index].details.Count;
			// multi is the squared ratio of saved to terrain detail resolution, used to step
			// through the flat saved array. Saved 1024 against terrain 512 gives a ratio of 2 and
			// multi 4, so target t = 1 reads saved sample 4.
			float multi = resolution / terrains[terrain_index].detail_resolution * (resolution / terrains[terrain_index].detail_resolution);
			int pow = 0;


			for (int i = 0; i < length; i++)
			{
				// Saved layers beyond the terrain's detail prototype count are ignored.
				if (i > terrains[terrain_index].terrain.terrainData.detailPrototypes.Length - 1) break;

				pow = grass_detail[settings.grassmap[grassmap_index].grass_param[i].prototype].detail.Length;
				width = (int)terrains[terrain_index].detail_resolution;

				for (int t = 0; t < pow; t++)
				{
					// The flat index t maps to [t mod width, t / width]. With width 512, t = 513
					// writes [1, 1]. The saved value is scaled by density, added and truncated to
					// int.
					grass_detail[settings.grassmap[grassmap_index].grass_param[i].prototype].detail[t - (t / width) * width, (t / width)] = 
						(int)(grass_detail[settings.grassmap[grassmap_index].grass_param[i].prototype].detail[t - (t / width) * width, (t / width)] +
						grass_script.grass_save[terrain_index].details[i].detail[(int)(t * multi)] * 
						settings.grassmap[grassmap_index].grass_param[i].density);
				}
			}
		}
	}

	#endregion
	#region RTP

	/// <summary>
	/// With active true, each terrain entry gets assign_rtp_single; with false its rtp_script is
	/// cleared. Entries without a terrain are skipped.
	/// </summary>
	public void assign_rtp(bool active, bool open_link)
	{
		for (int i = 0; i < terrains.Count; i++)
		{
			if (terrains[i].terrain)
			{
				if (active) assign_rtp_single(terrains[i]);
				else terrains[i].rtp_script = null;
			}
		}
	}
	
	public void assign_rtp_single(terrain_class terrain1)
	{
	}

	#endregion
	#region POSITION

	/// <summary>
	/// Centres the terrain on the world origin in x and z. A 1000 × 1000 terrain goes to (-500, 0,
	/// -500).
	/// </summary>
	public void center_terrain_position(terrain_class preterrain1)
	{
		if (preterrain1.terrain && preterrain1.terrain.terrainData) 
			preterrain1.terrain.transform.position = new Vector3(-preterrain1.terrain.terrainData.size.x / 2, 0, -preterrain1.terrain.terrainData.size.z / 2);
	}
	#endregion
	#region TILES

	/// <summary>
	/// True when the terrain count is a perfect square. 4 and 9 pass, 6 fails, and an empty list
	/// passes.
	/// </summary>
	public bool check_terrains_square()
	{
		float length = terrains.Count;
		float root_result = Mathf.Round(Mathf.Sqrt(length));
		
		if (root_result == Mathf.Sqrt(length)) 
			return true;
		else 
			return false;
	}

	/// <summary>
	/// Places every tile from its tile_x/tile_z and preterrain1's size and tile counts, on a grid
	/// centred on the origin. It always returns 1.
	/// </summary>
	public int FitTerrainTiles(terrain_class preterrain1, bool refit)
	{
		int result;
		Vector3 size = preterrain1.size;
		Vector2 tiles = preterrain1.tiles;

		result = 1;

		// Grid corner: size 1000 with 2 × 2 tiles starts at (-1000, 0, -1000), so tile (1, 0) goes
		// to (0, 0, -1000).
		Vector3 position = new Vector3(-(size.x * tiles.x) / 2, 0, -(size.z * tiles.y) / 2);
		Vector3 temp_vec3 = new Vector3();

		set_all_terrain_settings(preterrain1, "(siz)");

		if (refit)
		{
			for (int i = 0; i < terrains.Count; i++)
			{
				temp_vec3 = position + new Vector3(terrains[i].tile_x * size.x, 0, terrains[i].tile_z * size.z);
				// Each tile's color_terrain is set to the same light green.
				terrains[i].color_terrain = new Color(0.5f, 1, 0.5f);

				if (terrains[i].terrain != null)
				{
					terrains[i].terrain.transform.position = temp_vec3;
				}
			}
		}

		// tile_resolution is the total grid width in world units, tiles.x × size.x.
		tile_resolution = (int)(tiles.x * size.x);
		terrains[0].SetAllNeighbors(terrains);
		set_neighbor2(1);

		return result;
	}

	/// <summary>
	/// Lays out a square grid whose side is the square root of the terrain count. Return codes: 1
	/// for done or a single terrain, -2 when an entry lacks a terrain or TerrainData, and -3 when
	/// the count is not square, in which case reset_terrains_tiles runs.
	/// </summary>
	public int fit_terrain_tiles(terrain_class preterrain1, bool refit)
	{
		int result;
		Vector3 size = preterrain1.size;
		int length = terrains.Count;
		float tiles = Mathf.Round(Mathf.Sqrt(length));

		Vector3 temp_vec3 = new Vector3();
		Vector3 position = new Vector3();

		if (length < 2)
		{
			center_terrain_position(terrains[0]);
			result = 1;
		}

		else if (!check_terrains_assigned()) result = -2;
		
		else 
		{
			if (tiles != Mathf.Sqrt(length))
			{
				reset_terrains_tiles(this);
				result = -3;
			}

			else
			{
				result = 1;
				
				set_all_terrain_settings(preterrain1, "(siz)");
				
				for (float i = 0; i < tiles; i++)
				{
					for (float j = 0; j < tiles; j++)
					{
						// Entries are taken column by column: i is the column, and j counts rows
						// down from the top, so tile_z = tiles - j - 1.
						float counter = i * tiles + j;

						if (counter < terrains.Count)
						{
							position = new Vector3();
							temp_vec3 = new Vector3();

							if (tiles == 2)
							{
								temp_vec3.z = (tiles - j - 2);
								position.z = temp_vec3.z * size.z;

								temp_vec3.x = -tiles + i + 1;
								position.x = temp_vec3.x * size.x;

								position.y = 0;
							}
							else
							{
								// For 3 × 3 tiles of size 1000, column 0 is at x = -1500 and row j
								// = 0 at z = 500. The grid spans -1500 to 1500 on both axes.
								temp_vec3.z = (tiles - j * 2 - 2) / 2;
								position.z = temp_vec3.z * size.z;
								
								temp_vec3.x = (-tiles + i * 2) / 2;
								position.x = temp_vec3.x * size.x;
								
								position.y = 0;
							}
							
							// Without refit, only tile indices and colour are updated and
							// positions are kept.
							if (refit) terrains[(int)counter].terrain.transform.position = position;
							terrains[(int)counter].tile_x = i;
							terrains[(int)counter].tile_z = tiles - j - 1;
							terrains[(int)counter].tiles.x = tiles;
							terrains[(int)counter].tiles.y = tiles;
							terrains[(int)counter].color_terrain = new Color(0.5f, 1, 0.5f);
						
						}
					}
				}

				tile_resolution = (int)(tiles * size.x);
				terrains[0].SetAllNeighbors(terrains);
				set_neighbor2(1);
			}
		}

		return result;
	}

	/// <summary>
	/// Mode 1 adds TerrainNeighbors where missing and points it at the four adjacent tiles found by
	/// search_tile. Mode -1 removes the component, and other modes change nothing.
	/// </summary>
	public void set_neighbor2(int mode)
	{
		int search = 0;
		for (int i = 0; i < terrains.Count; i++)
		{
			if (terrains[i].terrain)
			{
				TerrainNeighbors script = (TerrainNeighbors)(terrains[i].terrain.GetComponent(typeof(TerrainNeighbors)));
					
				if (mode == 1)
				{
					if (!script) script = (TerrainNeighbors)(terrains[i].terrain.gameObject.AddComponent(typeof(TerrainNeighbors)));

					// Links are cleared first, so a tile on the grid edge ends with null on that
					// side instead of a stale neighbour.
					script.left = null;
					script.top = null;
					script.right = null;
					script.bottom = null;

					// Left is x - 1, top is z + 1, right is x + 1 and bottom is z - 1.
					search = search_tile((int)(terrains[i].tile_x - 1), (int)(terrains[i].tile_z));
					if (search != -1) { script.left = terrains[search].terrain; }

					search = search_tile((int)(terrains[i].tile_x), (int)(terrains[i].tile_z + 1));
					if (search != -1) { script.top = terrains[search].terrain; }

					search = search_tile((int)(terrains[i].tile_x + 1), (int)(terrains[i].tile_z));
					if (search != -1) { script.right = terrains[search].terrain; }

					search = search_tile((int)(terrains[i].tile_x), (int)(terrains[i].tile_z - 1));
					if (search != -1) { script.bottom = terrains[search].terrain; }
				}

				if (mode == -1 && script) DestroyImmediate(script);
			}
		}
	}

	/// <summary>
	/// Mode 1 makes sure each terrain has a TerrainDetail component, and mode -1 removes it.
	/// </summary>
	public void set_detail_script(int mode)
	{
		for (int i = 0; i < terrains.Count; i++)
		{
			if (terrains[i].terrain)
			{
				TerrainDetail script = terrains[i].terrain.GetComponent(typeof(TerrainDetail)) as TerrainDetail;
				if (mode == 1)
				{
					if (!script)
						script = (TerrainDetail)(terrains[i].terrain.gameObject.AddComponent(typeof(TerrainDetail)));
				}
				if (mode == -1 && script)
					DestroyImmediate(script);
			}
		}
	}

	/// <summary>
	/// Returns the first list index whose tile is at (tile_x, tile_z), or -1. Bounds come from
	/// terrains[0].tiles, so with 3 × 3 tiles a request for column 3 or -1 returns -1 without
	/// searching.
	/// </summary>
	public int search_tile(int tile_x, int tile_z)
	{
		int result;

		if (tile_x > terrains[0].tiles.x - 1 || tile_x < 0) result = -1;
		else if (tile_z > terrains[0].tiles.y - 1 || tile_z < 0) result = -1;
		else
		{
			for (int i = 0; i < terrains.Count; i++)
			{
				if (terrains[i].tile_x == tile_x && terrains[i].tile_z == tile_z)
					return i;
			}
			result = -1;
		}

		return result;
	}
	#endregion
	#region UPDATE_TERRAIN_SETTINGS
	/// <summary>
	/// Copies the bend factor of prototype tree_number to all tree prototypes of this terrain.
	/// </summary>
	public void set_all_trees_settings_terrain(terrain_class preterrain1, int tree_number)
	{
		for (int i = 0; i < preterrain1.treePrototypes.Count; i++ )
		{
			preterrain1.treePrototypes[i].bendFactor = preterrain1.treePrototypes[tree_number].bendFactor;
		}

		// The colour rises by (0.5, 1, 0.5, 0.5) only while red is below 1.5. Starting from red
		// 0.5 it goes to 1.0 and then 1.5, after which it stops changing.
		if (preterrain1.color_terrain[0] < 1.5f) preterrain1.color_terrain += new Color(0.5f, 1, 0.5f, 0.5f);
	}
	/// <summary>
	/// Copies the bend factor of preterrain1's prototype tree_number to every terrain, only at
	/// prototype indices that terrain has. Each terrain then gets the same tree sync check and
	/// capped colour step.
	/// </summary>
	public void set_all_trees_settings_terrains(terrain_class preterrain1, int tree_number)
	{
		for (int i = 0; i < terrains.Count; i++)
		{
			for (int j = 0; j < preterrain1.treePrototypes.Count; j++)
			{
				if (terrains[i].treePrototypes.Count - 1 >= j)
				{
					terrains[i].treePrototypes[j].bendFactor = preterrain1.treePrototypes[tree_number].bendFactor;
				}
			}

			check_synchronous_terrain_trees(terrains[i]);

			if (terrains[i].color_terrain[0] < 1.5f) terrains[i].color_terrain += new Color(0.5f, 1, 0.5f, 0.5f);
		}
	}
	#endregion
}
