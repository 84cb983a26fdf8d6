/*
 * Gathers helpers for terrain work: slope sampling across tile borders, finding terrains by
 * position, tile or name, tile index arithmetic, time formatting, stepwise object placement, and
 * turning terrains into meshes with seam-aware normals. generate_object is called repeatedly.
 * Between calls it keeps its scan position in prelayer3.y, break_x_value, the prelayer field and
 * prelayer_stack, and it reports 1, 2 or 3 for continue, area finished or child prelayer opened.
 * convert_terrains_to_mesh builds each active tile's mesh first and only then computes normals,
 * because the border normals read vertices from neighbouring tiles.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class terraincomposer_save : MonoBehaviour {

    /// <summary>
    /// Returns a slope in degrees at local point (x, y) by comparing heights at the four corners of
    /// a square whose half-width is smooth heightmap samples. A corner index that leaves the tile
    /// is carried onto a neighbour from neighbors[] when one exists; otherwise the square is slid
    /// back inside so its width stays 2*smooth.
    /// </summary>
    public float calc_terrain_angle(terrain_class preterrain1, float x, float y, int smooth) {
        Vector3 size = preterrain1.terrain.terrainData.size;
        float resolution = preterrain1.terrain.terrainData.heightmapResolution;
        // World units per heightmap sample. For example, width 1000 at resolution 513 gives
        // 1000/512 ≈ 1.953, so x = 100 maps to sample 51 after the cast truncates.
        float pixelSize = size.x / (resolution - 1);
        short x1 = (short) (x / pixelSize);
        short y1 = (short) (y / pixelSize);
        bool border = false;
        // Corner 2 is (x-smooth, y+smooth), 3 is (x+smooth, y+smooth), 4 is (x-smooth, y-smooth)
        // and 5 is (x+smooth, y-smooth). Each corner starts on preterrain1 and is moved only if
        // its index leaves the grid.
        short x2 = (short) (x1 - smooth);
        short y2 = (short) (y1 + smooth);
        terrain_class preterrain2 = preterrain1;
        short x3 = (short) (x1 + smooth);
        short y3 = (short) (y1 + smooth);
        terrain_class preterrain3 = preterrain1;
        short x4 = (short) (x1 - smooth);
        short y4 = (short) (y1 - smooth);
        terrain_class preterrain4 = preterrain1;
        short x5 = (short) (x1 + smooth);
        short y5 = (short) (y1 - smooth);
        terrain_class preterrain5 = preterrain1;
        
        // Each axis is handled by one if/else-if, so only one side per axis is corrected. With
        // smooth 2 at sample 1, x2 = -1 becomes 511 on neighbors[3] for resolution 513. Without
        // that neighbour, x3 is pushed right by 1 and x2 is clamped to 0.
        if (x2 < 0) {
            if (preterrain1.neighbors[3] != null) {
                preterrain2 = preterrain1.neighbors[3];
                preterrain4 = preterrain2;
                x2 = (short) (resolution - 1 + x2);
                x4 = x2;
                border = true;
            } else { x3 -= x2; x5 = x3; x2 = 0; x4 = x2;}
            
        } else if (x3 > resolution - 1) {
            // Mirror case for the far x side: the overshoot past res-1 is carried onto
            // neighbors[1], or else the window slides back by that overshoot and x3 is pinned at
            // res-1.
            if (preterrain1.neighbors[1] != null) {
                preterrain3 = preterrain1.neighbors[1];
                preterrain5 = preterrain3;
                x3 = (short) (x3 - (resolution - 1));
                x5 = x3;
                border = true;
            } else { x2 = (short) (x2 - (x3 - (resolution - 1))); x4 = x2; x3 = (short) (resolution - 1); x5 = x3;}
        }
        
        // The y checks take neighbours from preterrain2 and preterrain3, which the x step may
        // already have switched, so a square past a tile corner reaches the diagonal tile in two
        // hops. A corner whose second neighbour is missing keeps the terrain chosen by the x step.
        if (y4 < 0) {
            if (preterrain2.neighbors[0] != null) {
                preterrain4 = preterrain2.neighbors[0];
                if (preterrain3.neighbors[0] != null) preterrain5 = preterrain3.neighbors[0];
                y4 = (short) (resolution - 1 + y4);
                y5 = y4;
                border = true;
            } else { y2 -= y4; y3 = y2; y4 = 0; y5 = y4;}
        } else if (y2 > resolution - 1) {
            if (preterrain3.neighbors[2] != null) {
                if (preterrain2.neighbors[2] != null) preterrain2 = preterrain2.neighbors[2];
                preterrain3 = preterrain3.neighbors[2];
                y2 = (short) (y2 - (resolution - 1));
                y3 = y2;
                border = true;
            } else { y4 = (short) (y4 - (y2 - (resolution - 1))); y5 = y4; y2 = (short) (resolution - 1); y3 = y2;}
        }
        	
		float height1 = 0f;
		float height2 = 0f;
		float height3 = 0f;
		float height4 = 0f;

		// border is set when any index was carried onto a neighbour; without it, all four reads
		// come from preterrain1.
		if (border) {
			height1 = preterrain2.terrain.terrainData.GetHeight(x2, y2);
			height2 = preterrain3.terrain.terrainData.GetHeight(x3, y3);
			height3 = preterrain4.terrain.terrainData.GetHeight(x4, y4);
			height4 = preterrain5.terrain.terrainData.GetHeight(x5, y5);
		} else {
			height1 = preterrain1.terrain.terrainData.GetHeight(x2, y2);
			height2 = preterrain1.terrain.terrainData.GetHeight(x3, y3);
			height3 = preterrain1.terrain.terrainData.GetHeight(x4, y4);
			height4 = preterrain1.terrain.terrainData.GetHeight(x5, y5);
		}
        
      

        float minHeight = 0f;
        float maxHeight = 0f;


        // Only the spread between the highest and lowest of the four corner heights enters the
        // slope.
        if (height1 > height2) {
            maxHeight = height1;
            minHeight = height2;
        } else {
            maxHeight = height2;
            minHeight = height1;
        }

        if (height3 > maxHeight) {
            maxHeight = height3;
        }

        if (height4 > maxHeight) {
            maxHeight = height4;
        }

        if (height3 < minHeight) {
            minHeight = height3;
        }

        if (height4 < minHeight) {
            minHeight = height4;
        }
        // Rounds the spread to steps of 1/(101 - round_angle). round_angle 1 rounds to 0.01 units;
        // round_angle 100 rounds to whole units.
        float quantisize = Mathf.Round((maxHeight - minHeight) * (101 - settings.round_angle)) / (101 - settings.round_angle);
        // Horizontal run of the slope. For example, width 1000, resolution 513 and smooth 2 give
        // 1000/513*5 ≈ 9.75, so a spread of 9.75 yields atan(1) = 45 degrees.
        float distance = ((size.x / resolution) * (smooth * 2 + 1));

        return Mathf.Atan(quantisize / distance) * Rad2Deg;
    }


    /// <summary>
    /// Returns the index of the first terrain whose rect holds the point's x and z (y is ignored),
    /// or -1 when none does; with overlapping rects, the earlier entry wins.
    /// </summary>
    public int find_terrain_by_position(Vector3 position) {
		for (int i = 0; i < terrains.Count; i++) {
			if (terrains[i].rect.Contains(new Vector2(position.x, position.z))) {
				return i;
			}
		}
		return -1;
    }
    /// <summary>
    /// Matches on tile_x and tile_z. A miss logs and resets all tile data only while generate_error
    /// is false, and generate_object clears it again when an area finishes. A miss returns 0, not
    /// -1, so callers get the first terrain.
    /// </summary>
    public int find_terrain(int tile_x, int tile_y) {
		for (int i = 0; i < terrains.Count; i++) {
			if (terrains[i].tile_x == tile_x && terrains[i].tile_z == tile_y) {
				return i;
			}
		}
		if (!generate_error) {
			Debug.Log("The order of the terrains has been changed! If you have more terrains please shift click <Fit All> in Terrain List -> Data -> Size.");
			generate_error = true;
			reset_terrains_tiles(script_base);
		}
		return 0;
    }
    

    /// <summary>
    /// terrainInstances is the per-axis difference between the wanted grid and the first terrain's
    /// tiles. terrain_instances counts the missing tiles; for example, a 3x3 grid with 4 terrains
    /// listed gives 9 - 4 = 5.
    /// </summary>
    public void calc_terrain_needed_tiles() {
        terrainInstances = new Vector2((terrainTiles.x - terrains[0].tiles.x), (terrainTiles.y - terrains[0].tiles.y));
        terrain_instances = (int)((terrainTiles.x * terrainTiles.y) - (terrains.Count));
    }

    /// <summary>
    /// Stores one more than the first terrain's column count, then recomputes the needed tile
    /// counts.
    /// </summary>
    public void calc_terrain_one_more_tile() {
        terrain_tiles = (int)(terrains[0].tiles.x + 1);
		calc_terrain_needed_tiles();
    }
    /// <summary>
    /// Splits a row-major index into column and row for a grid tiles.x wide. For example, index 7
    /// with 3 columns gives y = 2 and x = 7 - 6 = 1. calc_terrain_index2 reverses this: 1 + 2*3 =
    /// 7.
    /// </summary>
    public tile_class calc_terrain_tile(int terrain_index, tile_class tiles) {
    	tile_class tile = new tile_class();
    	tile.y = terrain_index / tiles.x;
		tile.x = terrain_index - tile.y * tiles.x;
		
		return tile;
    }
    public int calc_terrain_index2(tile_class tile, tile_class tiles) {
    	return tile.x + tile.y * tiles.x;
    }
    /// <summary>
    /// Entries with no Terrain assigned are skipped; the first name match wins, and -1 means none
    /// matched.
    /// </summary>
    public int find_terrain_by_name(Terrain terrain) {
    	//returns the terrain index by terrain name
    	string terrain_name = terrain.name;
        for (int i = 0; i < terrains.Count; i++) {
            if (terrains[i].terrain) {
            	if (terrains[i].terrain.name == terrain_name) {
                	return i;
            	}
            }
        }
        return -1;
    }
    /// <summary>
    /// Resets each tile to a single 1x1 tile at 0,0. The loop count comes from this instance's
    /// terrains, while the writes go to script_save's list, so that list must be at least as long.
    /// </summary>
    public void reset_terrains_tiles(terraincomposer_save script_save) {
        for (int i = 0; i < terrains.Count; i++) {
            script_save.terrains[i].tiles = new Vector2(1f, 1f);
            script_save.terrains[i].tile_x = 0;
            script_save.terrains[i].tile_z = 0;
        }
    }
    /// <summary>
    /// Under a minute, this gives seconds with two decimals, so 45.678 gives "45.68". Otherwise it
    /// gives minutes, a colon and two-digit seconds, plus two truncated hundredths when
    /// display_seconds is set; for example, 125.5 gives "2:05.50" or "2:05".
    /// </summary>
    public string sec_to_timeMin(float seconds, bool display_seconds) {
		int minutes = (int)(seconds / 60f);
		
		seconds -= (minutes * 60);
		if (minutes == 0) {
			return seconds.ToString("F2");
		}
		else {
			int intseconds = (int)seconds;
			seconds -= intseconds;
			int milliseconds = (int)(seconds * 100);
			if (display_seconds == false) {
				return minutes.ToString() + ":" + intseconds.ToString("D2");	
			}
			else {
				return minutes.ToString() + ":" + intseconds.ToString("D2") + "." + milliseconds.ToString("D2");
			}
		}
    }
    
    /// <summary>
    /// Finds the scene object by name, then its component by type name. When the object is absent,
    /// rtpLod_script keeps its previous value.
    /// </summary>
    public void get_rtp_lodmanager() {
        RTP_LODmanager1 = GameObject.Find("_RTP_LODmanager") as GameObject;
        if (RTP_LODmanager1) {
            rtpLod_script = RTP_LODmanager1.GetComponent("RTP_LODmanager");
        }
    }



    /// <summary>
    /// Runs one slice of object placement over the current prelayer's area, scanning rows downward
    /// from prelayer3.y and each row along x. It returns 1 after generate_speed + 1 rows with the
    /// area unfinished. It returns 2 when the area is done, whether a child was popped or the
    /// terrain or world finished. It returns 3 when a placed object opened a child prelayer.
    /// </summary>
    public int generate_object(prelayer_class prelayer3) {
    	//generate object automatically depending on generate_speed paramater
        frames = 1f / (Time.realtimeSinceStartup - auto_speed_time);
        // frames is the call rate: one over the seconds since the previous call, whose time is
        // stored here for the next call.
        auto_speed_time = Time.realtimeSinceStartup;
        break_x = false;
        row_object_count = 0;

        prelayer3.counter_y = prelayer3.y;
        // Visits rows from prelayer3.y down to generate_speed steps below it. For example, y =
        // 100, step 2 and generate_speed 3 visit 100, 98, 96 and 94.
        while ((prelayer3.counter_y) >= prelayer3.y - (generate_speed * (prelayer.prearea.step.y))) {
        
	        generate_call_time = Time.realtimeSinceStartup;
	        
	        float counter_z = prelayer3.counter_y;
	        int t;

	        // A row below the area's yMin means the area is finished, and the else branch handles
	        // that.
	        if (prelayer3.counter_y >= prelayer3.prearea.area.yMin) {

	            //Marks the terrains on the current row
	            if (generate_world_mode || prelayer3.index > 0) { 
	                // on_row marks each terrain whose rect contains this row at the x of its own
	                // prearea; the marking happens only in world mode or for a nested prelayer.
	                for (t = 0; t < terrains.Count; t++) {
	                    if (terrains[t].rect.Contains(new Vector2(terrains[t].prearea.area.x, counter_z))) {
	                        terrains[t].on_row = true;
	                    } else {
	                        terrains[t].on_row = false;
	                    }
	                }
	            }

	            // The row restarts break_x_value past its start; that offset is nonzero only when
	            // resuming a row a child prelayer interrupted.
	            prelayer3.x = prelayer3.prearea.area.x + prelayer3.break_x_value;
	            for (; prelayer3.x <= prelayer3.prearea.area.xMax; prelayer3.x += prelayer3.prearea.step.x) {
	            
	                float counter_x = prelayer3.x;
	                float counter_z2 = prelayer3.counter_y;
	
	                // In world mode or a nested prelayer, the first terrain containing the point
	                // becomes preterrain, and points on no terrain are skipped. Otherwise,
	                // preterrain stays as it was before the call. The terrain is picked from the
	                // unrotated point, and rotation is applied afterwards.
	                if (generate_world_mode || prelayer3.index > 0) {
	                    bool outside_terrains = true;
	                    for (t = 0; t < terrains.Count; t++) {
	                        if (terrains[t].rect.Contains(new Vector2(counter_x, counter_z2))) {
	                            outside_terrains = false;
	                            preterrain = terrains[t];
	                            break;
	                        }
	                    }
	
	                    //Skip positions outside all terrains, rotate the others if needed
	                    if (outside_terrains == false) {
	
	                        if (prelayer3.prearea.rotation_active) {
	                            //Rotate the pixel around the prearea center
	                            Vector2 pixel_new = calc_rotation_pixel(counter_x, counter_z2,
	                                prelayer3.prearea.center.x, prelayer3.prearea.center.y, prelayer3.prearea.rotation.y);
	                            counter_x = pixel_new.x;
	                            counter_z2 = pixel_new.y;
	                        }
	                    } else {
	                        continue;
	                    }
	                }
	
	                // Coordinates local to the chosen terrain's rect; the rest of the placement
	                // reads the _rot pair.
	                local_x = counter_x - preterrain.rect.x;
	                local_y = counter_z2 - preterrain.rect.y;
	                local_x_rot = counter_x - preterrain.rect.x;
	                local_y_rot = counter_z2 - preterrain.rect.y;
	                // degree and height are refreshed only while showTerrains is on. height
	                // divides the sample by the terrain's height size, so it runs from 0 at the
	                // base to 1 at full height before strength and level are applied.
	                if (settings.showTerrains) {
	                    degree = (calc_terrain_angle(preterrain, local_x_rot, local_y_rot, 
	                        settings.smooth_angle)) * settings.global_degree_strength + settings.global_degree_level;
	                    height = (((preterrain.terrain.terrainData.GetHeight((int)(local_x_rot / preterrain.heightmap_conversion.x),
	                    (int)(local_y_rot / preterrain.heightmap_conversion.y)))) / preterrain.size.y) * settings.global_height_strength + settings.global_height_level;
	                }
	                random_range = UnityEngine.Random.Range(0f, 1000f);
	
	                int z;
	                for (z = 0; z < prelayer3.layer.Count; z++) {	
	                
	                    current_layer = prelayer3.layer[z];
	                    // Only object layers with at least one object take part.
	                    if (current_layer.output != layer_output_enum.@object || current_layer.object_output.@object.Count == 0) {
	                        continue;
	                    }
	
	
	                    // Reset per layer before the layer's filters run in filter_index order.
	                    filter_value = 0f;
	                    filter_strength = 1f;
	                    layer_x = local_x_rot;
	                    layer_y = local_y_rot;
	
	                for (int a = 0; a < current_layer.prefilter.filter_index.Count; a++) {
	                    calc_filter_value(filter[current_layer.prefilter.filter_index[a]], counter_z2, counter_x);
	                }
	  
	                // The product of subfilter_value, layer strength and filter_strength is the
	                // placement chance. Zero or less skips the layer before any random draw.
	                if (subfilter_value * current_layer.strength * filter_strength <= 0f) {
	                    continue;
	                }
	
	                // The curve maps filter_value to a fraction of the object list. With 4
	                // objects, a curve value of 0.6 gives int(2.4) = 2, while 1.0 gives 4, which
	                // is clamped to 3.
	                int rnd = (int)(current_layer.object_output.object_value.curve.Evaluate(filter_value) * current_layer.object_output.@object.Count);
	                if (rnd > current_layer.object_output.@object.Count - 1) {
	                    rnd = current_layer.object_output.@object.Count - 1;
	                }
	                object_class obj_out = current_layer.object_output.@object[rnd];
	
	                // positionSeed reseeds the global generator from position and layer so a point
	                // draws the same values each run. If either coordinate is 0, the plain product
	                // would be 0 along that whole line, so both are offset by 1 and 10000000 per
	                // layer is added. For example, x 0, z 5 and layer 0 give seed - 10 + 6 +
	                // 10000000.
	                if (current_layer.positionSeed) {
	                    if (counter_z2 == 0f || counter_x == 0f) {
	                        UnityEngine.Random.seed = (int)(seed - 10 + ((counter_z2 + 1) * (counter_x + 1)) + 10000000 * (z + 1));
	                    } else {
	                        UnityEngine.Random.seed = (int)(seed - 10 + counter_z2 * counter_x * (z + 1));
	                    }
	                }
	
	                random_range2 = UnityEngine.Random.Range(0f, 1f);
	
	                // A uniform draw above the chance skips the object, so the chance acts as a
	                // probability, and values of 1 or more always place.
	                if (random_range2 > subfilter_value * current_layer.strength * filter_strength) {
	                    continue;
	                }
	
	                place = true;
	                Quaternion rotation = Quaternion.identity;
	                int count = 0;
	
	                position = new Vector3(counter_x, 0f, counter_z2);
	
	                //Random range position
	                Vector3 position_start = obj_out.position_start;
	                Vector3 position_end = obj_out.position_end;
	                Vector3 posrange = new Vector3();
	
	                // Per-axis offset drawn between position_start and position_end.
	                posrange.x = UnityEngine.Random.Range(position_start.x, position_end.x);
	                posrange.y = UnityEngine.Random.Range(position_start.y, position_end.y);
	                posrange.z = UnityEngine.Random.Range(position_start.z, position_end.z);
	
	                //Random offset position
	                if (obj_out.random_position) {
	                    // random_position adds up to one scan step of jitter on x and z in either
	                    // direction.
	                    posrange.x += UnityEngine.Random.Range(-prelayer3.prearea.step.x, prelayer3.prearea.step.x);
	                    posrange.z += UnityEngine.Random.Range(-prelayer3.prearea.step.y, prelayer3.prearea.step.y);
	                } //end random offset position
	
	                position += posrange;
	
	                //Rotate to terrain normal
	                if (obj_out.terrain_rotate) {
	                    // The normal is sampled at the offset point in 0..1 terrain coordinates.
	                    // Scaling its x and z by 2/3 makes the object tilt less than the ground.
	                    Vector3 normal = preterrain.terrain.terrainData.GetInterpolatedNormal((local_x_rot + posrange.x) / preterrain.size.x,
	                        (local_y_rot + posrange.z) / preterrain.size.z);
	                    normal.x = normal.x / 3 * 2;
	                    normal.z = normal.z / 3 * 2;
	                    rotation = Quaternion.FromToRotation(Vector3.up, normal);
	                } //end terrain normals
	
	                //Random range rotation
	                rotation *= Quaternion.AngleAxis(UnityEngine.Random.Range(obj_out.rotation_start.x, obj_out.rotation_end.x), Vector3.right);
	                // The random angles about x, then y, then z are multiplied on after the
	                // terrain tilt, and parent_rotation comes last; each rotation acts in the
	                // frame left by the previous ones.
	                rotation *= Quaternion.AngleAxis(UnityEngine.Random.Range(obj_out.rotation_start.y, obj_out.rotation_end.y), Vector3.up);
	                rotation *= Quaternion.AngleAxis(UnityEngine.Random.Range(obj_out.rotation_start.z, obj_out.rotation_end.z), Vector3.forward);
	                //end random range rotation
	
	                //Rotate parent
	                rotation *= Quaternion.Euler(obj_out.parent_rotation);
	
	                //Terrain height
	                if (obj_out.terrain_height) {
	                    // Reads the height at the same offset point; posrange.y is added again
	                    // because this assignment replaces the earlier y.
	                    height_interpolated = preterrain.terrain.terrainData.GetInterpolatedHeight((local_x_rot + posrange.x) / preterrain.size.x, (local_y_rot + posrange.z) / preterrain.size.z);
	                    position.y = height_interpolated + preterrain.terrain.transform.position.y + posrange.y;
	                }
	                //Random range scale
	
	                float scale_width_diff = obj_out.scale_end.x - obj_out.scale_start.x;
	
	                // scale.x is drawn freely; its fraction along the x range (diff2) then sets
	                // the centre of the y and z ranges.
	                scale.x = UnityEngine.Random.Range(obj_out.scale_start.x, obj_out.scale_end.x);
	
	                float diff1 = scale.x - obj_out.scale_start.x;
	                // diff2 is 0 when the x range is empty, which avoids dividing by zero.
	                float diff2 = scale_width_diff == 0f ? 0f : diff1 / scale_width_diff;
	
	                float scale_height_diff = obj_out.scale_end.y - obj_out.scale_start.y;
	                float scale_y = scale_height_diff * diff2;
	                // The y window is the centre ± unlink_y * diff1, clamped to
	                // scale_start.y..scale_end.y. For example, x range 1..3, y range 1..5 and x =
	                // 2 give diff1 1, diff2 0.5 and centre 3; unlink_y 0.5 then gives 2.5..3.5,
	                // and unlink_y 0 makes y follow x exactly.
	                float scale_y_low = scale_y - obj_out.unlink_y * diff1 + obj_out.scale_start.y;
	
	                if (scale_y_low < obj_out.scale_start.y) {
	                    scale_y_low = obj_out.scale_start.y;
	                }
	
	                float scale_y_high = scale_y + obj_out.unlink_y * diff1 + obj_out.scale_start.y;
	
	                if (scale_y_high > obj_out.scale_end.y) {
	                    scale_y_high = obj_out.scale_end.y;
	                }
	
	                scale.y = UnityEngine.Random.Range(scale_y_low, scale_y_high);
	
	                // Depth uses the same rule with unlink_z.
	                float scale_depth_diff = obj_out.scale_end.z - obj_out.scale_start.z;
	                float scale_z = scale_depth_diff * diff2;
	                float scale_z_low = scale_z - obj_out.unlink_z * diff1 + obj_out.scale_start.z;
	
	                if (scale_z_low < obj_out.scale_start.z) {
	                    scale_z_low = obj_out.scale_start.z;
	                }
	
	                float scale_z_high = scale_z + obj_out.unlink_z * diff1 + obj_out.scale_start.z;
	
	                if (scale_z_high > obj_out.scale_end.z) {
	                    scale_z_high = obj_out.scale_end.z;
	                }
	
	                scale.z = UnityEngine.Random.Range(scale_z_low, scale_z_high);
	                //end random range scale
	
	                //Raycast
	                if (obj_out.raycast && Physics.SphereCast(position + new Vector3(0, obj_out.cast_height, 0), obj_out.ray_radius, obj_out.ray_direction, out hit, obj_out.ray_length)) {
	                    // The sphere cast starts cast_height above the point. The hit object's
	                    // layer becomes its mask bit (layer 8 gives 256), and y snaps to the hit
	                    // only when that bit is in layerMask.
	                    layerHit = (int)Mathf.Pow(2, hit.transform.gameObject.layer);
	                    if ((layerHit & obj_out.layerMask) != 0) {
	                        position.y = hit.point.y;
	                    }
	                }
	
	                //Pivot middle
	                if (obj_out.pivot_center) {
	                    // Lifts the object by half its height scale, before the master scale below
	                    // is applied.
	                    position.y = position.y + scale.y / 2;
	                }
	
	                //object master scale
	                scale = scale * current_layer.object_output.scale;
	
	                if (!place) {
	                    continue;
	                }
	
	                // Counts the object per object, per object within this prelayer and per layer;
	                // row_object_count restarts on each call.
	                obj_out.placed += 1;
	                obj_out.placed_prelayer += 1;
	                current_layer.object_output.placed = current_layer.object_output.placed + 1;
	                row_object_count++;
	
	                //Prelayer
	                if (obj_out.prelayer_created && prelayers[obj_out.prelayer_index].prearea.active) {
	                    // An object with its own active prelayer suspends this scan. The next x,
	                    // or the next row with the offset reset when past xMax, is saved in
	                    // prelayer3.y and break_x_value so the parent resumes after this object.
	                    set_object_child(obj_out, rotation.eulerAngles);
	                    prelayer3.x += prelayer3.prearea.step.x;
	                    prelayer3.y = prelayer3.counter_y;
	
	                    if (prelayer3.x <= prelayer.prearea.area.xMax) {
	                        prelayer3.break_x_value = (prelayer3.x - prelayer3.prearea.area.x);
	                    } else {
	                        prelayer3.y -= prelayer3.prearea.step.y;
	                        prelayer3.break_x_value = 0f;
	                    }
	
	                    // The child is pushed and becomes prelayer. Its area is area_old scaled by
	                    // the object's x and z scale and offset from the object's position, and
	                    // its scan starts at the area's yMax.
	                    prelayer_stack.Add(obj_out.prelayer_index);
	
	                    prelayer = prelayers[obj_out.prelayer_index];
	
	                    prelayer.prearea.area.x = position.x + prelayer.prearea.area_old.x * scale.x;
	                    prelayer.prearea.area.y = position.z + prelayer.prearea.area_old.y * scale.z;
	                    prelayer.prearea.area.width = prelayer.prearea.area_old.width * scale.x;
	                    prelayer.prearea.area.height = prelayer.prearea.area_old.height * scale.z;
	                    // rotation.y is the quaternion's y component, not an angle in degrees.
	                    if (rotation.y != 0f) {
	                        prelayer.prearea.rotation = rotation.eulerAngles;
	                        prelayer.prearea.rotation_active = true;
	                    }
	
	
	                    // Both child steps become half the diagonal of step_old; for example, (4,
	                    // 3) gives 5 / 2 = 2.5.
	                    prelayer.prearea.step.y = Mathf.Sqrt(Mathf.Pow(prelayer.prearea.step_old.x, 2) +
	                        Mathf.Pow(prelayer.prearea.step_old.y, 2)) / 2;
	                    prelayer.prearea.step.x = prelayer.prearea.step.y;
	                    prelayer.prearea.center = new Vector2(position.x, position.z);
	
	                    prelayer.y = prelayer.prearea.area.yMax;
	
	
	                    return 3;
	                }
	                } //end layer loop
	            } //end x loop
	            // Moves to the next row down, using the step of the current prelayer field.
	            prelayer3.counter_y -= prelayer.prearea.step.y;
	
	        } else { //if counter_y < area.yMin
	            // With a child on the stack, it is popped and the parent is restored, resuming
	            // from the y and break_x_value saved when the child opened.
	            if (prelayer_stack.Count > 1) {
	                prelayer_stack.RemoveAt(prelayer_stack.Count - 1);
	                prelayer = prelayers[prelayer_stack[prelayer_stack.Count - 1]];
	                generate_error = false;
	                return 2;
	            } else {
	
	                // Finishing the base area in world mode ends generation and applies every
	                // terrain.
	                if (generate_world_mode) {
	                    generate = false;
	                    for (t = 0; t < terrains.Count; t++) {
	                        terrain_apply(terrains[t]);
	                    }
	                }
	
	
	                generate_time = Time.realtimeSinceStartup - generate_time_start;
	                // Otherwise, while generating, count_terrain advances, and find_terrain(false)
	                // decides whether another terrain starts or generation is marked done.
	                if (generate) {
	                    prelayer3.count_terrain++;
	                    if (find_terrain(false)) {
	                        preterrain = terrains[prelayer3.count_terrain];
	                        generate_terrain_start();
	                    } else {
	                        generate = false;
	                        generateDone = true;
	                    }
	                }
	                generate_error = false;
	                return 2;
	            }
	        }
	    } //end y-axis
	
        // The next call starts below the last row this call handled.
        prelayer3.y -= ((generate_speed + 1) * prelayer.prearea.step.y);
        generate_time = Time.realtimeSinceStartup - generate_time_start;
        return 1;
    }

    /// <summary>
    /// Builds a mesh object for each active terrain under a new parent and gives the meshes normals
    /// and tangents that blend across tile seams. Returns an error text for a terrain lacking
    /// Terrain or TerrainData, for a heightmap above 129, or when none is active. 129 x 129 = 16641
    /// vertices fits within the 65535 of Unity's default 16-bit mesh index, while 257 (66049) would
    /// not.
    /// </summary>
    public string convert_terrains_to_mesh() {
        List<vertex_class> terrain_vertex = new List<vertex_class>();
        int res = 0;
        int yCount = 0;
        int t = 0;
        List<Mesh> terrainmeshes = new List<Mesh>();
        int count = 0;
        terrain_class preterrain1 = terrains[0];
        Vector3 size1 = new Vector3();
        int terrains_selected = 0;
        t = 0;
        while (t < terrains.Count) {
            if (!terrains[t].terrain) {
                return "All terrains must be assigned";
            }
            if (!terrains[t].terrain.terrainData) {
                return "All terrainData's must be assigned";
            }
            if (terrains[t].terrain.terrainData.heightmapResolution > 129) {
                return "Can only convert 33, 65 and 129 heightmap resolution at the moment";
            }
            if (terrains[t].active) {
                terrains_selected++;
            }
            t++;
        }
        if (terrains_selected == 0) {
            return "Please activate at least 1 terrain";
        }
        terrains_selected = 0;
        GameObject terrain_parent = new GameObject();
        terrain_parent.name = "Terrains Mesh";
        // Meshes and vertex lists are stored only for active terrains, in order. index records the
        // terrain's list position for the border normal code. size1 takes its size from the first
        // terrain and its resolution from the current one.
        for (t = 0; t < terrains.Count; t++) {
            if (terrains[t].active) {
                res = terrains[t].terrain.terrainData.heightmapResolution;
                size1.x = preterrain1.terrain.terrainData.size.x / (res - 1);
                size1.z = preterrain1.terrain.terrainData.size.z / (res - 1);
                size1.y = preterrain1.terrain.terrainData.size.y;
                terrains[t].index = t;
                terrainmeshes.Add(convert_terrain_to_mesh(terrains[t], terrain_parent));
                terrain_vertex.Add(new vertex_class());
                terrain_vertex[terrains_selected].vertices = terrainmeshes[terrains_selected].vertices;
                terrains_selected++;
            }
        }
        set_terrains_neighbor();
        // The border normals read the vertex list by terrain index; an inactive tile has no mesh
        // and its side is read as an open edge.
        List<vertex_class> tile_vertex = new List<vertex_class>();
        terrains_selected = 0;
        for (t = 0; t < terrains.Count; t++) {
            tile_vertex.Add(terrains[t].active ? terrain_vertex[terrains_selected++] : null);
        }
        Func<int, int> active_tile = tile => tile > -1 && terrains[tile].active ? tile : -1;
        terrains_selected = 0;
        for (t = 0; t < terrains.Count; t++) {
            if (!terrains[t].active) continue;
            neighbor_class neighbor = terrains[t].neighbor;
            neighbor.left = active_tile(neighbor.left); neighbor.right = active_tile(neighbor.right);
            neighbor.top = active_tile(neighbor.top); neighbor.bottom = active_tile(neighbor.bottom);
            neighbor.top_left = active_tile(neighbor.top_left); neighbor.top_right = active_tile(neighbor.top_right);
            neighbor.bottom_left = active_tile(neighbor.bottom_left); neighbor.bottom_right = active_tile(neighbor.bottom_right);
            res = terrains[t].terrain.terrainData.heightmapResolution;
            Vector3 size = terrains[t].terrain.terrainData.size;
            Vector3[] normals = new Vector3[res * res];
            Vector4[] tangents = new Vector4[res * res];
            // Splits each vertex into column x and row yCount. Rows 0 and res-1, corners included,
            // go to the bottom and top border routines, and columns 0 and res-1 of inner rows go
            // to the left and right ones. All other vertices use calc_normal on this tile's own
            // vertices.
            for (count = 0; count < res * res; count++) {
                int x = count % res;
                yCount = count / res;
                normal_class normal;
                if (yCount == 0) { normal = calc_normal_border_bottom(terrains[t], size1.x, tile_vertex, x, res, size); }
                else if (yCount == res - 1) { normal = calc_normal_border_top(terrains[t], size1.x, tile_vertex, x, res, size); }
                else if (x == 0) { normal = calc_normal_border_left(terrains[t], size1.x, tile_vertex, yCount, res, size); }
                else if (x == res - 1) { normal = calc_normal_border_right(terrains[t], size1.x, tile_vertex, yCount, res, size); }
                else { normal = calc_normal(size1.x, tile_vertex[t], count, res); }
                normals[count] = normal.normal;
                tangents[count] = normal.tangent;
            }
            // Uses the active-tile counter, which matches the order the meshes were created in.
            terrainmeshes[terrains_selected].normals = normals;
            terrainmeshes[terrains_selected].tangents = tangents;
            terrains_selected++;
        }
        return "Converting " + 0 + " terrains to meshes done";
    }
    
    
    
    /// <summary>
    /// Builds a res x res vertex grid spaced size/(res-1) apart, with heights from GetHeight, x
    /// along its first index and z along its second. It puts the mesh in a new child object at the
    /// terrain's position with settings.mesh_material and returns it, or null when the terrain or
    /// its data is missing. Normals are left to the caller.
    /// </summary>
    public Mesh convert_terrain_to_mesh(terrain_class preterrain1, GameObject parent) {
        if (preterrain1.terrain && preterrain1.terrain.terrainData) {
            int res = preterrain1.terrain.terrainData.heightmapResolution;
            Vector3[] vertices = new Vector3[res * res];
            int pos = 0;
            Vector2[] uvs = new Vector2[vertices.Length];
            float size_x = preterrain1.terrain.terrainData.size.x / (res - 1);
            float size_z = preterrain1.terrain.terrainData.size.z / (res - 1);
            int yCount = 0;
            int xCount = 0;
            for (yCount = 0; yCount < res; yCount++) {
                for (xCount = 0; xCount < res; xCount++) {
                    vertices[pos] = new Vector3(xCount * size_x, preterrain1.terrain.terrainData.GetHeight(xCount, yCount), yCount * size_z);
                    // UVs step by 1/res, so the last vertex in a row gets (res-1)/res rather than
                    // 1.
                    uvs[pos++] = new Vector2((float)xCount * 1f / res, (float)yCount * 1f / res);
                }
            }
            // Each cell adds two triangles; for example, res 3 and cell 0 give (1, 0, 3) and (1,
            // 3, 4).
            int[] triangles = new int[vertices.Length * 6];
            int index = 0;
            int tmpIndex = 0;
            for (yCount = 0; yCount < res - 1; yCount++) {
                for (xCount = 0; xCount < res - 1; xCount++) {
                    tmpIndex = yCount * res + xCount;
                    triangles[index++] = tmpIndex + 1;
                    triangles[index++] = tmpIndex;
                    triangles[index++] = tmpIndex + res;
                    triangles[index++] = tmpIndex + 1;
                    triangles[index++] = tmpIndex + res;
                    triangles[index++] = tmpIndex + res + 1;
                }
            }
            GameObject plane = new GameObject();
            plane.transform.position = preterrain1.terrain.transform.position;
            plane.transform.parent = parent.transform;
            plane.name = preterrain1.name;
            Mesh m = new Mesh();
            MeshFilter meshFilter = (MeshFilter)plane.AddComponent(typeof(MeshFilter));
            MeshRenderer meshRenderer1 = (MeshRenderer)plane.AddComponent(typeof(MeshRenderer));
            meshRenderer1.material = settings.mesh_material;
            meshFilter.mesh = m;
            m.vertices = vertices;
            m.triangles = triangles;
            m.uv = uvs;
            return m;
        }
        return null;
    }

    /// <summary>
    /// Computes an interior vertex normal by pairing the eight neighbours of pos in cyclic order,
    /// summing their cross products about the centre, averaging and normalizing. pos must not lie
    /// on the grid border, so that every pos ± resolution ± 1 exists.
    /// </summary>
    public normal_class calc_normal(float space, vertex_class vertex, int pos, int resolution) {
        normal_class result = new normal_class();
        Vector3 left_up = new Vector3();
        Vector3 up_up = new Vector3();
        Vector3 right_up = new Vector3();

        Vector3 left = new Vector3();
        Vector3 center = new Vector3();
        Vector3 right = new Vector3();

        Vector3 left_down = new Vector3();
        Vector3 down_down = new Vector3();
        Vector3 right_down = new Vector3();

        Vector3 normalSide1 = new Vector3();
        float height_left = 0f;
        float height_right = 0f;

        center = vertex.vertices[pos];
        left_up = vertex.vertices[pos - resolution - 1];
        up_up = vertex.vertices[pos - resolution];
        right_up = vertex.vertices[pos - resolution + 1];

        left = vertex.vertices[pos - 1];
        right = vertex.vertices[pos + 1];

        left_down = vertex.vertices[pos + resolution - 1];
        down_down = vertex.vertices[pos + resolution];
        right_down = vertex.vertices[pos + resolution + 1];


        normalSide1 = Vector3.Cross(left_up - center, up_up - center);
        normalSide1 = normalSide1 + Vector3.Cross(up_up - center, right_up - center);
        normalSide1 = normalSide1 + Vector3.Cross(left - center, left_up - center);
        normalSide1 = normalSide1 + Vector3.Cross(right_up - center, right - center);
        normalSide1 = normalSide1 + Vector3.Cross(left_down - center, left - center);
        normalSide1 = normalSide1 + Vector3.Cross(right - center, right_down - center);
        normalSide1 = normalSide1 + Vector3.Cross(down_down - center, left_down - center);
        normalSide1 = normalSide1 + Vector3.Cross(right_down - center, down_down - center);
        normalSide1 = (normalSide1 / 8).normalized;
        // With this winding, a flat patch gives products like (0, -s², 0), so negating y makes the
        // normal point up.
        normalSide1.y = normalSide1.y * -1;

        result.normal = normalSide1;

        height_left = left.y;
        height_right = right.y;
        // The tangent runs from the left to the right neighbour's height over a step of space. It
        // is normalized as a four-component vector with -space as w, and the cast then keeps only
        // x, y and z.
        result.tangent = (Vector3)new Vector4(-space, height_right - height_left, 0, -space).normalized;

        return result;
    }
    /// <summary>
    /// Computes the normal for column 0 of row y, where 0 &lt; y &lt; res-1 as the caller
    /// guarantees. It reads this tile's vertices at its terrain index and, when present, the left
    /// neighbour's.
    /// </summary>
    public normal_class calc_normal_border_left(terrain_class preterrain1, float space, List<vertex_class> vertex, int y, int resolution, Vector3 size) {
        normal_class result = new normal_class();
        Vector3 left_up = new Vector3();
        Vector3 up_up = new Vector3();
        Vector3 right_up = new Vector3();

        Vector3 left = new Vector3();
        Vector3 center = new Vector3();
        Vector3 right = new Vector3();

        Vector3 left_down = new Vector3();
        Vector3 down_down = new Vector3();
        Vector3 right_down = new Vector3();

        bool calc1 = true;
        bool calc2 = true;
        bool calc3 = true;
        bool calc4 = true;
        bool calc5 = true;
        bool calc6 = true;
        bool calc7 = true;

        Vector3 normalSide1 = Vector3.zero;
        float height_left = 0f;
        float height_right = 0f;
        int assign = 0;

        center = vertex[preterrain1.index].vertices[y * resolution];

        if (preterrain1.neighbor.left > -1) {
            // Column res-2 is used because the neighbour's last column coincides with this tile's
            // column 0; subtracting size.x moves those points into this tile's frame.
            left_up = vertex[preterrain1.neighbor.left].vertices[(resolution - 2) + (y - 1) * resolution] - new Vector3(size.x, 0, 0);
            left = vertex[preterrain1.neighbor.left].vertices[(resolution - 2) + (y) * resolution] - new Vector3(size.x, 0, 0);
            left_down = vertex[preterrain1.neighbor.left].vertices[(resolution - 2) + (y + 1) * resolution] - new Vector3(size.x, 0, 0);
        } else {
            // Without a left tile, these flags remove every product that uses a left point, plus
            // the down/right-down one, so three of the eight products remain and assign is 3.
            calc1 = false;
            calc4 = false;
            calc6 = false;
        }


        up_up = vertex[preterrain1.index].vertices[(y - 1) * resolution];
        right_up = vertex[preterrain1.index].vertices[1 + (y - 1) * resolution];
        down_down = vertex[preterrain1.index].vertices[(y + 1) * resolution];
        right_down = vertex[preterrain1.index].vertices[1 + (y + 1) * resolution];
        right = vertex[preterrain1.index].vertices[1 + y * resolution];
        if (calc1 && calc2) {
            normalSide1 = Vector3.Cross(left_up - center, up_up - center);
            assign++;
        }
        if (calc2 && calc3) {
            normalSide1 = normalSide1 + Vector3.Cross(up_up - center, right_up - center);
            assign++;
        }
        if (calc4 && calc1) {
            normalSide1 = normalSide1 + Vector3.Cross(left - center, left_up - center);
            assign++;
        }
        if (calc3) {
            normalSide1 = normalSide1 + Vector3.Cross(right_up - center, right - center);
            assign++;
        }
        if (calc5 && calc4) {
            normalSide1 = normalSide1 + Vector3.Cross(left_down - center, left - center);
            assign++;
        }
        if (calc7) {
            normalSide1 = normalSide1 + Vector3.Cross(right - center, right_down - center);
            assign++;
        }
        if (calc5 && calc6) {
            normalSide1 = normalSide1 + Vector3.Cross(down_down - center, left_down - center);
            assign++;
        }
        if (calc6 && calc7) {
            normalSide1 = normalSide1 + Vector3.Cross(right_down - center, down_down - center);
            assign++;
        }
        // Divides by assign, which is 8 with a left neighbour and 3 without, so only products
        // actually added are averaged.
        normalSide1 = (normalSide1 / assign).normalized;

        normalSide1.y = normalSide1.y * -1;

        result.normal = normalSide1;
        // Without a left point, the tangent uses the centre height, a one-sided difference over
        // the same space.
        if (calc4) {
            height_left = left.y;
        } else {
            height_left = center.y;
        }
        height_right = right.y;
        result.tangent = (Vector3)new Vector4(-space, height_right - height_left, 0, -space).normalized;

        return result;
    }
    
    
}
