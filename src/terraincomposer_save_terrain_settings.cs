/*
 * Keeps a list of Unity terrains and the per-terrain copies of their settings in step, and pushes
 * generated output into terrainData. set_area_resolution turns a terrain's map resolutions into a
 * sampling step and resolution for its area. get_terrain_parameter_settings reads rendering
 * parameters from either the Terrain component or a TerrainDetail component, chosen by
 * settings_editor, and each set_terrain_* method writes one parameter back to that same place, for
 * one terrain or for every entry in terrains. set_terrain_settings and set_all_terrain_settings
 * apply stored resolutions and sizes to terrainData, rescale the area and hand off to
 * get_terrain_settings. terrain_apply writes colour, splat, grass, height and tree buffers into a
 * terrain and flushes it; the remaining methods copy tree filters and collect objects from a
 * search hierarchy.
 */
using System;
using UnityEngine;

public partial class terraincomposer_save : MonoBehaviour
{
	/// <summary>
	/// Sets the area's step in world units per sample along x and z, and the matching resolution,
	/// from the resolution_mode. Sizes are floats, so the division is floating point. Example:
	/// Heightmap mode with size.x 1000 and heightmapResolution 513 gives a step of 1000 / 512 ≈
	/// 1.953. Heightmap samples sit on both edges, so the size spans resolution - 1 intervals; the
	/// other maps divide by the full resolution. If the terrain or its terrainData is missing, the
	/// area is left as it was.
	/// </summary>
	public void set_area_resolution(terrain_class preterrain1, area_class prearea)
	{
		if(preterrain1.terrain && preterrain1.terrain.terrainData)
		{
			if(prearea.resolution_mode == resolution_mode_enum.Heightmap)
			{
				prearea.step.x = preterrain1.terrain.terrainData.size.x / (preterrain1.terrain.terrainData.heightmapResolution - 1);
				prearea.step.y = preterrain1.terrain.terrainData.size.z / (preterrain1.terrain.terrainData.heightmapResolution - 1);
				prearea.conversion_step = prearea.step;
				// The resolution comes from the stored terrain_class value, not from terrainData,
				// so it can differ from the live heightmap if the stored value has not been
				// applied yet.
				prearea.resolution = preterrain1.heightmap_resolution;
			}
			else if(prearea.resolution_mode == resolution_mode_enum.Colormap)
			{
				prearea.step.x = preterrain1.terrain.terrainData.size.x / colormap_resolution;
				prearea.step.y = preterrain1.terrain.terrainData.size.z / colormap_resolution;
				// Colormap mode also writes the terrain's splatmap_conversion and
				// splatmap_resolution, so it changes terrain state and not only the area. The
				// conversion divides by colormap_resolution - 1 while the step divides by
				// colormap_resolution: with size 1000 and resolution 1024, the step is about 0.977
				// and the conversion about 0.978.
				preterrain1.splatmap_conversion.x = preterrain1.terrain.terrainData.size.x / (colormap_resolution - 1);
				preterrain1.splatmap_conversion.y = preterrain1.terrain.terrainData.size.z / (colormap_resolution - 1);
				preterrain1.splatmap_resolution = colormap_resolution;
				prearea.conversion_step = prearea.step;
				prearea.resolution = colormap_resolution;
			}
			else if(prearea.resolution_mode == resolution_mode_enum.Splatmap)
			{
				prearea.step.x = preterrain1.terrain.terrainData.size.x / preterrain1.terrain.terrainData.alphamapResolution;
				prearea.step.y = preterrain1.terrain.terrainData.size.z / preterrain1.terrain.terrainData.alphamapResolution;
				prearea.conversion_step = prearea.step;
				prearea.resolution = preterrain1.splatmap_resolution;
			}
			else if(prearea.resolution_mode == resolution_mode_enum.Detailmap)
			{
				prearea.step.x = preterrain1.terrain.terrainData.size.x / preterrain1.terrain.terrainData.detailResolution;
				prearea.step.y = preterrain1.terrain.terrainData.size.z / preterrain1.terrain.terrainData.detailResolution;
				prearea.conversion_step = prearea.step;
				prearea.resolution = preterrain1.detail_resolution;
			}
			else if(prearea.resolution_mode == resolution_mode_enum.Tree)
			{
				prearea.step.x = preterrain1.terrain.terrainData.size.x / prearea.tree_resolution;
				prearea.step.y = preterrain1.terrain.terrainData.size.z / prearea.tree_resolution;
				prearea.conversion_step = prearea.step;
				prearea.resolution = prearea.tree_resolution;
			}
			else if(prearea.resolution_mode == resolution_mode_enum.Object)
			{
				prearea.step.x = preterrain1.terrain.terrainData.size.x / prearea.object_resolution;
				prearea.step.y = preterrain1.terrain.terrainData.size.z / prearea.object_resolution;
				prearea.conversion_step = prearea.step;
				prearea.resolution = prearea.object_resolution;
			}
			else if(prearea.resolution_mode == resolution_mode_enum.Units)
			{
				// Units mode samples once per world unit. Only size.x sets the resolution, so a
				// 1000 by 500 terrain gets resolution 1000.
				prearea.step.x = 1f;
				prearea.step.y = 1f;
				prearea.conversion_step = prearea.step;
				prearea.resolution = preterrain1.terrain.terrainData.size.x;
			}
			else if(prearea.resolution_mode == resolution_mode_enum.Custom)
			{
				// Custom mode keeps the step as given and derives the resolution from it. Example:
				// size.x 1000 and step.x 2 give resolution 500. A step.x of 0 yields an infinite
				// float rather than an exception.
				prearea.resolution = preterrain1.terrain.terrainData.size.x / prearea.step.x;
				prearea.conversion_step = prearea.step;
			}
		}
	}
	
	/// <summary>
	/// First copies preterrain1's settings_editor and settings_runtime flags to every entry,
	/// including entries with no terrain. Then, for each entry that has a terrain, it refreshes the
	/// stored parameters from the live source those flags select. preterrain1 takes part too if it
	/// is in the list.
	/// </summary>
	public void get_terrain_parameter_settings(terrain_class preterrain1)
	{
		for(int e = 0; e < terrains.Count; e++)
		{
			terrains[e].settings_editor = preterrain1.settings_editor;
			terrains[e].settings_runtime = preterrain1.settings_runtime;
			
			if(terrains[e].terrain && terrains[e].terrain.terrainData)
			{
				if(terrains[e].settings_editor)
				{
					terrains[e].heightmapPixelError = terrains[e].terrain.heightmapPixelError;
					terrains[e].heightmapMaximumLOD = terrains[e].terrain.heightmapMaximumLOD;
					terrains[e].basemapDistance = terrains[e].terrain.basemapDistance;
					terrains[e].castShadows = terrains[e].terrain.castShadows;
					// The editor path reads draw from editor_draw rather than from the Terrain.
					// set_terrain_draw hides a terrain in editor mode by zeroing its distances and
					// records that state in editor_draw.
					terrains[e].draw = terrains[e].editor_draw;
					terrains[e].treeDistance = terrains[e].terrain.treeDistance;
					terrains[e].detailObjectDistance = terrains[e].terrain.detailObjectDistance;
					terrains[e].detailObjectDensity = terrains[e].terrain.detailObjectDensity;
					terrains[e].treeBillboardDistance = terrains[e].terrain.treeBillboardDistance;
					terrains[e].treeCrossFadeLength = terrains[e].terrain.treeCrossFadeLength;
					terrains[e].treeMaximumFullLODCount = terrains[e].terrain.treeMaximumFullLODCount;
				}
				else
				{
					// Finds the TerrainDetail on the terrain's GameObject and adds one if there is
					// none, so this call can attach new components. It fills script_terrainDetail,
					// which the set_terrain_* methods dereference without a check when
					// settings_editor is false.
					terrains[e].script_terrainDetail = (TerrainDetail)terrains[e].terrain.gameObject.GetComponent(typeof(TerrainDetail));
					if(!terrains[e].script_terrainDetail)
					{
						terrains[e].script_terrainDetail = (TerrainDetail)terrains[e].terrain.gameObject.AddComponent(typeof(TerrainDetail));
					}
					
					terrains[e].heightmapPixelError = terrains[e].script_terrainDetail.heightmapPixelError;
					terrains[e].heightmapMaximumLOD = terrains[e].script_terrainDetail.heightmapMaximumLOD;
					terrains[e].basemapDistance = terrains[e].script_terrainDetail.basemapDistance;
					terrains[e].castShadows = terrains[e].script_terrainDetail.castShadows;
					terrains[e].draw = terrains[e].script_terrainDetail.draw;
					terrains[e].treeDistance = terrains[e].script_terrainDetail.treeDistance;
					terrains[e].detailObjectDistance = terrains[e].script_terrainDetail.detailObjectDistance;
					terrains[e].detailObjectDensity = terrains[e].script_terrainDetail.detailObjectDensity;
					terrains[e].treeBillboardDistance = terrains[e].script_terrainDetail.treeBillboardDistance;
					terrains[e].treeCrossFadeLength = terrains[e].script_terrainDetail.treeCrossFadeLength;
					terrains[e].treeMaximumFullLODCount = terrains[e].script_terrainDetail.treeMaximumFullLODCount;
				}
			}
		}
	}
	
	/// <summary>
	/// Copies preterrain2's stored parameters straight onto preterrain1's live Terrain, whatever
	/// settings_editor says. preterrain1.terrain must be assigned. Draw state and the wind settings
	/// are not part of this copy.
	/// </summary>
	public void set_terrain_parameters(terrain_class preterrain1, terrain_class preterrain2)
	{
		preterrain1.terrain.heightmapPixelError = preterrain2.heightmapPixelError;
		preterrain1.terrain.heightmapMaximumLOD = preterrain2.heightmapMaximumLOD;
		preterrain1.terrain.basemapDistance = preterrain2.basemapDistance;
		preterrain1.terrain.castShadows = preterrain2.castShadows;
		preterrain1.terrain.treeDistance = preterrain2.treeDistance;
		preterrain1.terrain.detailObjectDistance = preterrain2.detailObjectDistance;
		preterrain1.terrain.detailObjectDensity = preterrain2.detailObjectDensity;
		preterrain1.terrain.treeBillboardDistance = preterrain2.treeBillboardDistance;
		preterrain1.terrain.treeCrossFadeLength = preterrain2.treeCrossFadeLength;
		preterrain1.terrain.treeMaximumFullLODCount = preterrain2.treeMaximumFullLODCount;
	}
	
	/// <summary>
	/// Single mode writes the terrain's own stored value to its live target. All mode copies
	/// preterrain1's value into each entry's stored field and live target. The target, Terrain or
	/// TerrainDetail, is picked by preterrain1.settings_editor rather than each entry's own flag;
	/// the two agree once get_terrain_parameter_settings has copied the flag to all entries.
	/// </summary>
	public void set_terrain_pixelerror(terrain_class preterrain1, bool all_terrain)
	{
		if(!all_terrain)
		{
			if(preterrain1.terrain)
			{
				if(preterrain1.settings_editor)
				{
					preterrain1.terrain.heightmapPixelError = preterrain1.heightmapPixelError;
				}
				else
				{
					preterrain1.script_terrainDetail.heightmapPixelError = preterrain1.heightmapPixelError;
				}
			}
		}
		else
		{
			for(int e = 0; e < terrains.Count; e++)
			{
				if(terrains[e].terrain)
				{
					// In this method the stored copy is updated only for entries that have a
					// terrain.
					terrains[e].heightmapPixelError = preterrain1.heightmapPixelError;
					if(preterrain1.settings_editor)
					{
						terrains[e].terrain.heightmapPixelError = preterrain1.heightmapPixelError;
					}
					else
					{
						terrains[e].script_terrainDetail.heightmapPixelError = preterrain1.heightmapPixelError;
					}
				}
			}
		}	
	}
	
	/// <summary>
	/// Follows the same single-or-all pattern as set_terrain_pixelerror, for heightmapMaximumLOD.
	/// </summary>
	public void set_terrain_heightmap_lod(terrain_class preterrain1, bool all_terrain)
	{
		if(!all_terrain)
		{
			if(preterrain1.terrain)
			{
				if(preterrain1.settings_editor)
				{
					preterrain1.terrain.heightmapMaximumLOD = preterrain1.heightmapMaximumLOD;
				}
				else
				{
					preterrain1.script_terrainDetail.heightmapMaximumLOD = preterrain1.heightmapMaximumLOD;
				}
			}
		}
		else
		{
			for(int e = 0; e < terrains.Count; e++)
			{
				if(terrains[e].terrain)
				{
					terrains[e].heightmapMaximumLOD = preterrain1.heightmapMaximumLOD;
					if(preterrain1.settings_editor)
					{
						terrains[e].terrain.heightmapMaximumLOD = preterrain1.heightmapMaximumLOD;
					}
					else
					{
						terrains[e].script_terrainDetail.heightmapMaximumLOD = preterrain1.heightmapMaximumLOD;
					}
				}
			}
		}		
	}
	
	/// <summary>
	/// In editor mode, hiding sets the live detail and tree distances to 0 and showing writes the
	/// stored distances back. The stored fields are never zeroed, so they hold the values to
	/// restore. Example: with a stored treeDistance of 2000, hiding sets Terrain.treeDistance to 0
	/// and showing sets it back to 2000. In TerrainDetail mode only its draw flag is set.
	/// </summary>
	public void set_terrain_draw(terrain_class preterrain1, bool all_terrain, bool draw)
	{
		if(!all_terrain)
		{
			if(preterrain1.terrain)
			{
				if(draw)
				{
					if(preterrain1.settings_editor)
					{
						preterrain1.terrain.detailObjectDistance = preterrain1.detailObjectDistance;
						preterrain1.terrain.treeDistance = preterrain1.treeDistance;
						preterrain1.editor_draw = true;
					}
					else
					{
						preterrain1.script_terrainDetail.draw = true;
					}
				}
				else
				{
					if(preterrain1.settings_editor)
					{
						preterrain1.terrain.detailObjectDistance = 0f;
						preterrain1.terrain.treeDistance = 0f;
						preterrain1.editor_draw = false;
					}
					else
					{
						preterrain1.script_terrainDetail.draw = false;
					}
				}
			}
		}
		else
		{
			for(int e = 0; e < terrains.Count; e++)
			{
				if(terrains[e].terrain)
				{
					if(draw)
					{
						if(preterrain1.settings_editor)
						{
							// In all mode each terrain is restored with preterrain1's stored
							// distances, not its own.
							terrains[e].terrain.detailObjectDistance = preterrain1.detailObjectDistance;
							terrains[e].terrain.treeDistance = preterrain1.treeDistance;
							terrains[e].editor_draw = true;
						}
						else
						{
							terrains[e].script_terrainDetail.draw = true;
						}
					}
					else
					{
						if(preterrain1.settings_editor)
						{
							terrains[e].terrain.detailObjectDistance = 0f;
							terrains[e].terrain.treeDistance = 0f;
							terrains[e].editor_draw = false;
						}
						else
						{
							terrains[e].script_terrainDetail.draw = false;
						}
					}
				}
			}
		}	
	}
	
	/// <summary>
	/// Same single-or-all pattern, for basemapDistance; the stored copy is updated only for entries
	/// with a terrain.
	/// </summary>
	public void set_terrain_basemap_distance(terrain_class preterrain1, bool all_terrain)
	{
		if(!all_terrain)
		{
			if(preterrain1.terrain)
			{
				if(preterrain1.settings_editor)
				{
					preterrain1.terrain.basemapDistance = preterrain1.basemapDistance;
				}
				else
				{
					preterrain1.script_terrainDetail.basemapDistance = preterrain1.basemapDistance;
				}
			}
		}
		else
		{
			for(int e = 0; e < terrains.Count; e++)
			{
				if(terrains[e].terrain)
				{
					terrains[e].basemapDistance = preterrain1.basemapDistance;
					if(preterrain1.settings_editor)
					{
						terrains[e].terrain.basemapDistance = preterrain1.basemapDistance;
					}
					else
					{
						terrains[e].script_terrainDetail.basemapDistance = preterrain1.basemapDistance;
					}
				}
			}
		}					
	}
	
	/// <summary>
	/// Same pattern, for detailObjectDistance.
	/// </summary>
	public void set_terrain_detail_distance(terrain_class preterrain1, bool all_terrain)
	{
		if(!all_terrain)
		{
			if(preterrain1.terrain)
			{
				if(preterrain1.settings_editor)
				{
					preterrain1.terrain.detailObjectDistance = preterrain1.detailObjectDistance;
				}
				else
				{
					preterrain1.script_terrainDetail.detailObjectDistance = preterrain1.detailObjectDistance;
				}
			}
		}
		else
		{
			for(int e = 0; e < terrains.Count; e++)
			{
				// Here the stored copy is written for every entry before the terrain check, so
				// entries without a terrain still get the new value.
				terrains[e].detailObjectDistance = preterrain1.detailObjectDistance;
				if(terrains[e].terrain)
				{
					if(preterrain1.settings_editor)
					{
						terrains[e].terrain.detailObjectDistance = preterrain1.detailObjectDistance;
					}
					else
					{
						terrains[e].script_terrainDetail.detailObjectDistance = preterrain1.detailObjectDistance;
					}
				}
			}
		}		
	}
	
	/// <summary>
	/// Same pattern, for detailObjectDensity; stored copies change only for entries with a terrain.
	/// </summary>
	public void set_terrain_detail_density(terrain_class preterrain1, bool all_terrain)
	{
		if(!all_terrain)
		{
			if(preterrain1.terrain)
			{
				if(preterrain1.settings_editor)
				{
					preterrain1.terrain.detailObjectDensity = preterrain1.detailObjectDensity;
				}
				else
				{
					preterrain1.script_terrainDetail.detailObjectDensity = preterrain1.detailObjectDensity;
				}
			}
		}
		else
		{
			for(int e = 0; e < terrains.Count; e++)
			{
				if(terrains[e].terrain)
				{
					terrains[e].detailObjectDensity = preterrain1.detailObjectDensity;
					if(preterrain1.settings_editor)
					{
						terrains[e].terrain.detailObjectDensity = preterrain1.detailObjectDensity;
					}
					else
					{
						terrains[e].script_terrainDetail.detailObjectDensity = preterrain1.detailObjectDensity;
					}
				}
			}
		}		
	}
	
	/// <summary>
	/// Same pattern, for treeDistance; stored copies are written for all entries, including those
	/// without a terrain.
	/// </summary>
	public void set_terrain_tree_distance(terrain_class preterrain1, bool all_terrain)
	{
		if(!all_terrain)
		{
			if(preterrain1.terrain)
			{
				if(preterrain1.settings_editor)
				{
					preterrain1.terrain.treeDistance = preterrain1.treeDistance;
				}
				else
				{
					preterrain1.script_terrainDetail.treeDistance = preterrain1.treeDistance;
				}
			}
		}
		else
		{
			for(int e = 0; e < terrains.Count; e++)
			{
				terrains[e].treeDistance = preterrain1.treeDistance;
				if(terrains[e].terrain)
				{
					if(preterrain1.settings_editor)
					{
						terrains[e].terrain.treeDistance = preterrain1.treeDistance;
					}
					else
					{
						terrains[e].script_terrainDetail.treeDistance = preterrain1.treeDistance;
					}
				}
			}
		}		
	}
	
	/// <summary>
	/// Same pattern, for treeBillboardDistance; stored copies are written for all entries.
	/// </summary>
	public void set_terrain_tree_billboard_distance(terrain_class preterrain1, bool all_terrain)
	{
		if(!all_terrain)
		{
			if(preterrain1.terrain)
			{
				if(preterrain1.settings_editor)
				{
					preterrain1.terrain.treeBillboardDistance = preterrain1.treeBillboardDistance;
				}
				else
				{
					preterrain1.script_terrainDetail.treeBillboardDistance = preterrain1.treeBillboardDistance;
				}
			}
		}
		else
		{
			for(int e = 0; e < terrains.Count; e++)
			{
				terrains[e].treeBillboardDistance = preterrain1.treeBillboardDistance;
				if(terrains[e].terrain)
				{
					if(preterrain1.settings_editor)
					{
						terrains[e].terrain.treeBillboardDistance = preterrain1.treeBillboardDistance;
					}
					else
					{
						terrains[e].script_terrainDetail.treeBillboardDistance = preterrain1.treeBillboardDistance;
					}
				}
			}
		}		
	}
	
	/// <summary>
	/// Same pattern, for treeCrossFadeLength; stored copies change only for entries with a terrain.
	/// </summary>
	public void set_terrain_tree_billboard_fade_length(terrain_class preterrain1, bool all_terrain)
	{
		if(!all_terrain)
		{
			if(preterrain1.terrain)
			{
				if(preterrain1.settings_editor)
				{
					preterrain1.terrain.treeCrossFadeLength = preterrain1.treeCrossFadeLength;
				}
				else
				{
					preterrain1.script_terrainDetail.treeCrossFadeLength = preterrain1.treeCrossFadeLength;
				}
			}
		}
		else
		{
			for(int e = 0; e < terrains.Count; e++)
			{
				if(terrains[e].terrain)
				{
					terrains[e].treeCrossFadeLength = preterrain1.treeCrossFadeLength;
					if(preterrain1.settings_editor)
					{
						terrains[e].terrain.treeCrossFadeLength = preterrain1.treeCrossFadeLength;
					}
					else
					{
						terrains[e].script_terrainDetail.treeCrossFadeLength = preterrain1.treeCrossFadeLength;
					}
				}
			}
		}		
	}
	
	/// <summary>
	/// Same pattern, for treeMaximumFullLODCount; stored copies are written for all entries.
	/// </summary>
	public void set_terrain_tree_max_mesh(terrain_class preterrain1, bool all_terrain)
	{
		if(!all_terrain)
		{
			if(preterrain1.terrain)
			{
				if(preterrain1.settings_editor)
				{
					preterrain1.terrain.treeMaximumFullLODCount = preterrain1.treeMaximumFullLODCount;
				}
				else
				{
					preterrain1.script_terrainDetail.treeMaximumFullLODCount = preterrain1.treeMaximumFullLODCount;
				}
			}
		}
		else
		{
			for(int e = 0; e < terrains.Count; e++)
			{
				terrains[e].treeMaximumFullLODCount = preterrain1.treeMaximumFullLODCount;
				if(terrains[e].terrain)
				{
					if(preterrain1.settings_editor)
					{
						terrains[e].terrain.treeMaximumFullLODCount = preterrain1.treeMaximumFullLODCount;
					}
					else
					{
						terrains[e].script_terrainDetail.treeMaximumFullLODCount = preterrain1.treeMaximumFullLODCount;
					}
				}
			}
		}		
	}	
	
	/// <summary>
	/// Same pattern, for castShadows; stored copies are written for all entries.
	/// </summary>
	public void set_terrain_shadow(terrain_class preterrain1, bool all_terrain)
	{
		if(!all_terrain)
		{
			if(preterrain1.terrain)
			{
				if(preterrain1.settings_editor)
				{
					preterrain1.terrain.castShadows = preterrain1.castShadows;
				}
				else
				{
					preterrain1.script_terrainDetail.castShadows = preterrain1.castShadows;
				}
			}
		}
		else
		{
			for(int e = 0; e < terrains.Count; e++)
			{
				terrains[e].castShadows = preterrain1.castShadows;
				if(terrains[e].terrain)
				{
					if(preterrain1.settings_editor)
					{
						terrains[e].terrain.castShadows = preterrain1.castShadows;
					}
					else
					{
						terrains[e].script_terrainDetail.castShadows = preterrain1.castShadows;
					}
				}
			}		
		}
	}
	
	/// <summary>
	/// Acts only when all_terrain is true; a single-terrain call does nothing. It gives every entry
	/// with a terrain the materialTemplate of preterrain1's live Terrain, so preterrain1.terrain
	/// must be assigned.
	/// </summary>
	public void set_terrain_material(terrain_class preterrain1, bool all_terrain)
	{
		if(all_terrain)
		{
			for(int e = 0; e < terrains.Count; e++)
			{
				if(terrains[e].terrain)
				{
					terrains[e].terrain.materialTemplate = preterrain1.terrain.materialTemplate;
				}
			}
		}
	}

	/// <summary>
	/// The wind and grass settings live on terrainData and have no TerrainDetail path, so
	/// settings_editor plays no part here. Single mode writes the terrain's own stored value. All
	/// mode also copies preterrain1's value into each entry's stored field.
	/// </summary>
	public void set_terrain_wind_speed(terrain_class preterrain1, bool all_terrain)
	{
		if(!all_terrain)
		{
			if(preterrain1.terrain)
			{
				preterrain1.terrain.terrainData.wavingGrassSpeed = preterrain1.wavingGrassSpeed;
			}
		}
		else
		{
			for(int e = 0; e < terrains.Count; e++)
			{
				if(terrains[e].terrain)
				{
					terrains[e].terrain.terrainData.wavingGrassSpeed = preterrain1.wavingGrassSpeed;
					terrains[e].wavingGrassSpeed = preterrain1.wavingGrassSpeed;
				}
			}
		}
	}
	
	/// <summary>
	/// Same pattern as set_terrain_wind_speed, for wavingGrassAmount.
	/// </summary>
	public void set_terrain_wind_amount(terrain_class preterrain1, bool all_terrain)
	{
		if(!all_terrain)
		{
			if(preterrain1.terrain)
			{
				preterrain1.terrain.terrainData.wavingGrassAmount = preterrain1.wavingGrassAmount;
			}
		}
		else
		{
			for(int e = 0; e < terrains.Count; e++)
			{
				if(terrains[e].terrain)
				{
					terrains[e].terrain.terrainData.wavingGrassAmount = preterrain1.wavingGrassAmount;
					terrains[e].wavingGrassAmount = preterrain1.wavingGrassAmount;
				}
			}
		}
	}
	
	/// <summary>
	/// Same pattern, for wavingGrassStrength.
	/// </summary>
	public void set_terrain_wind_bending(terrain_class preterrain1, bool all_terrain)
	{
		if(!all_terrain)
		{
			if(preterrain1.terrain)
			{
				preterrain1.terrain.terrainData.wavingGrassStrength = preterrain1.wavingGrassStrength;
			}
		}
		else
		{
			for(int e = 0; e < terrains.Count; e++)
			{
				if(terrains[e].terrain)
				{
					terrains[e].terrain.terrainData.wavingGrassStrength = preterrain1.wavingGrassStrength;
					terrains[e].wavingGrassStrength = preterrain1.wavingGrassStrength;
				}
			}
		}
	}
	
	/// <summary>
	/// Same pattern, for wavingGrassTint.
	/// </summary>
	public void set_terrain_grass_tint(terrain_class preterrain1, bool all_terrain)
	{
		if(!all_terrain)
		{
			if(preterrain1.terrain)
			{
				preterrain1.terrain.terrainData.wavingGrassTint = preterrain1.wavingGrassTint;
			}
		}
		else
		{
			for(int e = 0; e < terrains.Count; e++)
			{
				if(terrains[e].terrain)
				{
					terrains[e].terrain.terrainData.wavingGrassTint = preterrain1.wavingGrassTint;
					terrains[e].wavingGrassTint = preterrain1.wavingGrassTint;
				}
			}
		}
	}
	
	/// <summary>
	/// Flags are found by substring search, so "(siz)", "(res)" and "(all)" can appear in any order
	/// and combination, and "(all)" turns on both branches. The resolution branch runs before the
	/// size branch. Nothing happens when preterrain1 has no terrain.
	/// </summary>
	public void set_terrain_settings(terrain_class preterrain1, string command)
	{
		if(preterrain1.terrain)
		{
			bool size_command = false;
			bool all_command = false;
			bool resolution_command = false;
			
			if(command.IndexOf("(siz)") != -1)
			{
				size_command = true;
			}
			if(command.IndexOf("(res)") != -1)
			{
				resolution_command = true;
			}
			if(command.IndexOf("(all)") != -1)
			{
				all_command = true;
			}	
			
			if(resolution_command || all_command)
			{
				// Size is assigned again right after the heightmap resolution changes, so the
				// terrain keeps preterrain1.size after the change.
				if(preterrain1.terrain.terrainData.heightmapResolution != preterrain1.heightmap_resolution)
				{
					preterrain1.terrain.terrainData.heightmapResolution = (int)preterrain1.heightmap_resolution;
					preterrain1.terrain.terrainData.size = preterrain1.size;
				}
				if(preterrain1.terrain.terrainData.alphamapResolution != preterrain1.splatmap_resolution)
				{
					preterrain1.terrain.terrainData.alphamapResolution = (int)preterrain1.splatmap_resolution;
				}
				if(preterrain1.terrain.terrainData.baseMapResolution != preterrain1.basemap_resolution)
				{
					preterrain1.terrain.terrainData.baseMapResolution = (int)preterrain1.basemap_resolution;
				}
				
				// The detail resolution is set on every resolution or all command, with no
				// comparison against the current value, unlike the maps above.
				preterrain1.terrain.terrainData.SetDetailResolution((int)preterrain1.detail_resolution, (int)preterrain1.detail_resolution_per_patch);
			}
			if(size_command || all_command)
			{
				// old_size is taken before the new size is assigned so the area can be scaled by
				// the ratio. Example: old 1000 x 1000 and new 2000 x 500 give a factor of (2,
				// 0.5). An area x range of 100..400 becomes 200..800, and a z range of 100..400
				// becomes 50..200. An old size of 0 on an axis makes that factor infinite.
				Vector3 old_size = preterrain1.terrain.terrainData.size;
				if(preterrain1.terrain.terrainData.size != preterrain1.size)
				{
					preterrain1.terrain.terrainData.size = preterrain1.size;
				}
				Vector2 size_convert;
				size_convert = new Vector2();
				size_convert.x = preterrain1.size.x / old_size.x;
				size_convert.y = preterrain1.size.z / old_size.z;
				
				// area_max is reset to the full terrain extent in local coordinates starting at
				// the origin, with the Rect's y standing for world z.
				preterrain1.prearea.area_max.xMin = 0f;
				preterrain1.prearea.area_max.yMin = 0f;
				preterrain1.prearea.area_max.xMax = preterrain1.terrain.terrainData.size.x;
				preterrain1.prearea.area_max.yMax = preterrain1.terrain.terrainData.size.z;
				
				preterrain1.prearea.area.xMin = preterrain1.prearea.area.xMin * size_convert.x;
				preterrain1.prearea.area.xMax = preterrain1.prearea.area.xMax * size_convert.x;
				preterrain1.prearea.area.yMin = preterrain1.prearea.area.yMin * size_convert.y;
				preterrain1.prearea.area.yMax = preterrain1.prearea.area.yMax * size_convert.y;
			}
			
			// Runs whenever the terrain exists, even if the command has no recognised flag. The
			// command is passed on with "(con)" in front.
			get_terrain_settings(preterrain1, "(con)" + command);
		}
	}
	
	public void setTerrainAreaMax(terrain_class preterrain1)
	{
		if(preterrain1.terrain && preterrain1.terrain.terrainData)
		{
			// Rect is a struct, so area receives its own copy of area_max; changing area later
			// leaves area_max unchanged.
			preterrain1.prearea.area_max = new Rect(0f, 0f, preterrain1.terrain.terrainData.size.x, preterrain1.terrain.terrainData.size.z);
			preterrain1.prearea.area = preterrain1.prearea.area_max;
		}
	}
	
	/// <summary>
	/// Copies preterrain1's area setup to every entry and marks each with a fixed light green
	/// color_terrain. The area is copied as absolute world coordinates, so a terrain of a different
	/// size gets the same rectangle, not a proportional one. The step is copied, not recomputed
	/// through set_area_resolution. set_resolution_mode_text runs after the mode has been copied.
	/// </summary>
	public void set_all_terrain_area(terrain_class preterrain1)
	{
		for(int e = 0; e < terrains.Count; e++)
		{
			terrains[e].prearea.resolution_mode = preterrain1.prearea.resolution_mode;
			terrains[e].prearea.area = preterrain1.prearea.area;
			terrains[e].prearea.step = preterrain1.prearea.step;
			terrains[e].prearea.tree_resolution = preterrain1.prearea.tree_resolution;
			terrains[e].prearea.object_resolution = preterrain1.prearea.object_resolution;
			terrains[e].prearea.set_resolution_mode_text();
			terrains[e].color_terrain = new Color(0.5f, 1f, 0.5f, 1f);
		}
	}
	
	/// <summary>
	/// Only "(siz)" and "(res)" decide which stored values are copied from preterrain1. With just
	/// "(all)", nothing is copied, but set_terrain_settings still applies each terrain's own stored
	/// size and resolutions. For each entry the order is: copy stored values, apply them, then call
	/// get_terrain_settings with the plain command. This comes after set_terrain_settings has
	/// already called it with "(con)" added.
	/// </summary>
	public void set_all_terrain_settings(terrain_class preterrain1, string command)
	{
		bool size_command = false;
		bool resolution_command = false;
		
		if(command.IndexOf("(siz)") != -1)
		{
			size_command = true;
		}
		if(command.IndexOf("(res)") != -1)
		{
			resolution_command = true;
		}
		
		for(int e = 0; e < terrains.Count; e++)
		{
			if(size_command)
			{
				terrains[e].size = preterrain1.size;
			}
			if(resolution_command)
			{
				terrains[e].heightmap_resolution = preterrain1.heightmap_resolution;
				terrains[e].splatmap_resolution = preterrain1.splatmap_resolution;
				terrains[e].detail_resolution = preterrain1.detail_resolution;
				terrains[e].basemap_resolution = preterrain1.basemap_resolution;
				terrains[e].detail_resolution_per_patch = preterrain1.detail_resolution_per_patch;
			}
			terrains[e].color_terrain = new Color(0.5f, 1f, 0.5f, 1f);

			// set_terrain_settings skips entries without a terrain, but the get_terrain_settings
			// call after it runs for every entry.
			set_terrain_settings(terrains[e], command);
			get_terrain_settings(terrains[e], command);
		}
	}
	
	/// <summary>
	/// Activates every GameObject in placedObjects when object_output is set, then empties the list
	/// so a second call does not touch them again.
	/// </summary>
	public void object_apply()
	{
		if(object_output)
		{
			if(placedObjects.Count > 0)
			{
				for(int i = 0; i < placedObjects.Count; i++)
				{
					placedObjects[i].SetActive(true);
				}
				placedObjects.Clear();
			}	
		}
	}
	
	public void terrain_apply(terrain_class preterrain1)
	{
		// The global colour texture is uploaded only in runtime or direct_colormap mode.
		if(runtime || settings.direct_colormap)
		{
			if(color_output)
			{
				preterrain1.ColorGlobal.Apply();
			}
		}
		// && binds tighter than ||, so this reads splat_output || (color_output && !button_export
		// && !direct_colormap). After each splat texture is uploaded, the 1 by 1 alphamap block at
		// (0, 0) is read and written back unchanged.
		if(splat_output || color_output && !button_export && !settings.direct_colormap)
		{
			for(int i = 0; i < preterrain1.splat_alpha.Length; i++)
			{
				preterrain1.splat_alpha[i].Apply();
			}
			preterrain1.terrain.terrainData.SetAlphamaps(0, 0, preterrain1.terrain.terrainData.GetAlphamaps(0, 0, 1, 1));
		}
		if(grass_output)
		{
			// Each grass layer i is written from grass_detail[i], and that buffer is then zeroed
			// over detail_resolution by detail_resolution. This way the next terrain starts from
			// an empty layer. grass_detail needs at least preterrain1.grass.Length entries.
			for(int i = 0; i < preterrain1.grass.Length; i++)
			{
				preterrain1.terrain.terrainData.SetDetailLayer(0, 0, i, grass_detail[i].detail);
				for(int e = 0; e < preterrain1.detail_resolution; e++)
				{
					for(int t = 0; t < preterrain1.detail_resolution; t++)
					{
						grass_detail[i].detail[t, e] = 0;
					}
				}		
			}
		}
		if(heightmap_output)
		{
			// The whole shared heights array is written from (0, 0). Smoothing runs only after the
			// new heights are in terrainData.
			preterrain1.terrain.terrainData.SetHeights(0, 0, heights);
			if(smooth_command)
			{
				smooth_terrain(preterrain1, smooth_tool_layer_strength);
			}
		}
		if(tree_output)
		{
			// The terrain's tree list is replaced outright by the contents of tree_instances, not
			// merged with existing trees.
			preterrain1.terrain.terrainData.treeInstances = new TreeInstance[tree_instances.Count];
			preterrain1.terrain.terrainData.treeInstances = tree_instances.ToArray();
		}
		preterrain1.terrain.Flush();
	}
	
	/// <summary>
	/// Flushes only entries that have a terrain and are marked active.
	/// </summary>
	public void FlushTerrains()
	{
		for(int e = 0; e < terrains.Count; e++)
		{
			if(terrains[e].terrain != null && terrains[e].active)
			{
				terrains[e].terrain.Flush();
			}			
		}	
	}
	
	/// <summary>
	/// Each splat_alpha texture packs four layers into its RGBA channels. Example: alpha_index 6
	/// gives image 1 and channel 6 - 4 = 2, the blue channel. An alpha_index beyond the available
	/// textures throws.
	/// </summary>
	public float get_terrain_alpha(terrain_class preterrain1, int local_x, int local_y, int alpha_index)
	{
		int image_index = alpha_index / 4;
		
		return(preterrain1.splat_alpha[image_index].GetPixel(local_x, local_y)[alpha_index - (image_index * 4)]);
	}
	
	/// <summary>
	/// For every tree that is active, or all of them when all is set, the tree's prefilter is
	/// erased and replaced with a copy of tree_number's; the source tree keeps its own.
	/// tree_value.active needs at least tree.Count entries.
	/// </summary>
	public void set_all_tree_filters(tree_output_class tree_output, int tree_number, bool all)
	{
		for(int e = 0; e < tree_output.tree.Count; e++)
		{
			if(tree_output.tree_value.active[e] || all)
			{																
				if(e != tree_number)
				{
					erase_filters(tree_output.tree[e].prefilter);
					tree_output.tree[e].prefilter = copy_prefilter(tree_output.tree[tree_number].prefilter);
				}
				// Each affected tree's colour is raised by 0.5 per channel while red is below 1.5.
				// Example: red 1.0 becomes 1.5 and then stops rising, while red 0.5 takes two
				// calls to reach 1.5.
				if(tree_output.tree[e].color_tree[0] < 1.5f)
				{
					tree_output.tree[e].color_tree = tree_output.tree[e].color_tree + new Color(0.5f, 0.5f, 0.5f, 0.5f);
				}
			}
		}	
	}
	
	/// <summary>
	/// Same walk as set_all_tree_filters, but it copies precolor_range and erases nothing first.
	/// </summary>
	public void set_all_tree_precolor_range(tree_output_class tree_output, int tree_number, bool all)
	{
		for(int e = 0; e < tree_output.tree.Count; e++)
		{
			if(tree_output.tree_value.active[e] || all)
			{																
				if(e != tree_number)
				{
					tree_output.tree[e].precolor_range = copy_precolor_range(tree_output.tree[tree_number].precolor_range);
				}
				if(tree_output.tree[e].color_tree[0] < 1.5f)
				{
					tree_output.tree[e].color_tree = tree_output.tree[e].color_tree + new Color(0.5f, 0.5f, 0.5f, 0.5f);
				}
			}
		}		
	}
	
	/// <summary>
	/// Returns false when there is no search object or it has no children. Otherwise it returns
	/// true after adding an object entry for each child with a new name.
	/// </summary>
	public bool set_auto_object(object_output_class object_output)
	{
		bool done;
		if(!object_output.search_object || object_output.search_object.childCount == 0)
		{
			done = false;
		}
		else
		{
			// GetComponentsInChildren returns the root's own Transform first, so index 1 is the
			// first descendant. Inactive children are not included by default.
			Transform[] object_array = object_output.search_object.GetComponentsInChildren<Transform>();
			
			add_object(object_output, object_output.@object.Count);
			// add_object is called with the current count, and the entry at Count - 1 is then
			// filled with the GameObject.
			object_output.@object[object_output.@object.Count - 1].object1 = object_array[1].gameObject;
			
			string object_name = object_array[1].name;
			
			// A transform counts as a duplicate only when its name matches the last kept name.
			// Example: in the order A, A, B, A, the second A is a duplicate but the fourth A gets
			// its own entry.
			for(int e = 2; e < object_array.Length; e++)
			{
				// A transform destroyed earlier in this loop, such as the child of a destroyed
				// duplicate, compares as null and is skipped.
				if(!object_array[e]) {continue;}
				if(object_array[e].name != object_name)
				{
					add_object(object_output, object_output.@object.Count);
					object_output.@object[object_output.@object.Count - 1].object1 = object_array[e].gameObject;
					object_name = object_array[e].name;
					
				}
				else
				{
					if(object_output.search_erase_doubles)
					{
						DestroyImmediate(object_array[e].gameObject);
					}
				}
			}
			done = true;
		}
		return done;
	}
}
