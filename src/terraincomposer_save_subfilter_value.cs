/*
 * Samples one subfilter's input at a terrain point from one of several sources and folds it into
 * the running filter result. The sources are randomness, height, steepness, an image, a 16-bit raw
 * heightmap, splat maps or physics casts. calc_subfilter_value reaches calc_image_value, which
 * calls get_image_pixel, and calc_raw_value, which uses getRawTerrainTile and Fraq. Those helpers
 * report back through fields on the image or raw object and on this component, such as output_pos,
 * imagePosition and splat_calc, rather than through return values alone. Much state lives in
 * component fields (prelayer, preterrain, current_layer, subfilter_value, filter_input), so
 * callers must set them for the current point before calling. generate_filter renders a 128×128
 * grayscale preview, and set_image_terrain_mode points terrain-linked images at the current tile.
 */
using UnityEngine;

public partial class terraincomposer_save : MonoBehaviour {

	/// <summary>
	/// Works out a 0–1 style input from the subfilter's type, then reshapes it with every entry of
	/// precurve_list in order. In strength mode it combines the input into subfilter_value. In the
	/// other modes it blends filter_input toward the filter's previous values. counter_y and x are
	/// world coordinates of the sample; the Perlin precurve and the blend modes read them.
	/// </summary>
	public void calc_subfilter_value (filter_class filter, subfilter_class subfilter, float counter_y, float x){

		float input = 0f;
		// Drawn once per call so the Random and RandomRange cases share the same value.
		float random_value = Random.Range (0f, 1f);

		float curve_value = 0f;
		float perlin = 0f;


		int b = 0;

		switch (subfilter.type) {

			case condition_type_enum.RandomRange :
				// The test reads the component field random_range rather than the local draw.
				// range_count counts how many samples fell inside the window.
				if (random_range >= subfilter.range_start && random_range <= subfilter.range_end) {
					input = random_value;
					subfilter.range_count++;
				}	
				break;

			case condition_type_enum.Random :
				input = random_value;
				break;

			case condition_type_enum.Height :
				input = height;
				break;

			case condition_type_enum.Steepness :
				// Normalises a slope in degrees to 0–1, e.g. 45° gives 0.5.
				input = degree / 90f;
				break;

			case condition_type_enum.Always :
				// Always yields a constant input taken from curve_position.
				input = subfilter.curve_position;
				break;

			case condition_type_enum.Image :
				// calc_image_value also sets preimage.output and output_pos. Input stays 0 when no
				// colour range matched.
				color = calc_image_value(subfilter.preimage, layer_x, layer_y);
				if(subfilter.preimage.output){
					input = subfilter.preimage.output_pos;
					if(current_layer.output == layer_output_enum.tree && subfilter.from_tree){
						// For tree layers the raw RGB, scaled by strength, is passed through the
						// Normal precurves only. The same precurves later reshape input again.
						tree_color[0] = color[0] * subfilter.strength;
						tree_color[1] = color[1] * subfilter.strength;
						tree_color[2] = color[2] * subfilter.strength;
						for(b = 0; b < subfilter.precurve_list.Count; b++){
							switch(subfilter.precurve_list[b].type){				
								case curve_type_enum.Normal :
									tree_color[0] = subfilter.precurve_list[b].curve.Evaluate(tree_color[0]);
									tree_color[1] = subfilter.precurve_list[b].curve.Evaluate(tree_color[1]);
									tree_color[2] = subfilter.precurve_list[b].curve.Evaluate(tree_color[2]);
								break;
							}
						}
					}
				}
				break;

			case condition_type_enum.RawHeightmap:
				// calc_raw_value writes its bilinear height sample into raw.output_pos rather than
				// returning it.
				calc_raw_value(subfilter.raw, layer_x, layer_y);
				input = subfilter.raw.output_pos;
				break;

			case condition_type_enum.MaxCount:
				// When the cap is reached the subfilter zeroes the value and returns early, so no
				// precurve or output step runs. Below the cap, input stays 0 and a sample counts
				// only when the running value reaches output_count_min.
				if(subfilter.output_count >= subfilter.output_max){
					subfilter_value = 0f;
					return;
				}
				if(subfilter_value >= subfilter.output_count_min){
					subfilter.output_count++;
				}
				break;

			case condition_type_enum.Splatmap :
				if (splat_output) {
					// In splat output the layer weight comes straight from the terrain's
					// splat_layer array. Weights below curve_position are cut to 0.
					input = preterrain.splat_layer [subfilter.splat_index];
					if (input < subfilter.curve_position) {
						input = 0f;
					}
				} else {
					if (subfilter.splatmap < preterrain.splat_alpha.Length) {
						color = preterrain.splat_alpha [subfilter.splatmap].GetPixel (map_x, map_y);
						// Each alpha texture holds four layers in RGBA, so splat_index 6 with
						// splatmap 1 reads channel 2 (blue).
						input = color [subfilter.splat_index - (subfilter.splatmap * 4)];
						if (input < subfilter.curve_position) {
							input = 0f;
						}
					} else {
						// A splat map index past the available textures yields full input 1.
						input = 1f;
					}
				}
				break;

			case condition_type_enum.RayCast:
				switch(subfilter.raycast_mode){					
					case raycast_mode_enum.Hit:
						// The sphere starts half a step right of x, at the sampled height scaled
						// by terrain size plus cast_height, with radius half a step times
						// ray_radius. A hit on a masked layer gives 0 and anything else gives 1.
						if (Physics.SphereCast (new Vector3 (x + prelayer.prearea.step.x / 2f, height * preterrain.size.y + subfilter.cast_height, prelayer.counter_y), prelayer.prearea.step.x / 2f * subfilter.ray_radius, subfilter.ray_direction, out hit, subfilter.ray_length, subfilter.layerMask)) {
							// Turns the hit object's layer number into its bit, e.g. layer 8
							// becomes 256, for testing against layerMask.
							layerHit = (int)Mathf.Pow (2f, hit.transform.gameObject.layer);
							if ((layerHit & subfilter.layerMask) != 0) {
								input = 0f;
							} else {
								input = 1f;
							}
						}else{
							input = 1f;
						}
						break;
						
					case raycast_mode_enum.Height:
						if (Physics.Raycast (new Vector3 (x + prelayer.prearea.step.x / 2f, subfilter.cast_height, prelayer.counter_y), subfilter.ray_direction, out hit, subfilter.ray_length, subfilter.layerMask)) {
							layerHit = (int)Mathf.Pow (2f, hit.transform.gameObject.layer);
							if ((layerHit & subfilter.layerMask) != 0) {
								// Normalises the hit height by terrain height, e.g. a hit at y 250
								// on a 1000-high terrain gives 0.25.
								input = hit.point.y / preterrain.terrain.terrainData.size.y;
							} else {
								input = 0f;
							}
						} else {
							input = 0f;
						}	
						break;	
				}
				break;
		}
		// Precurves run in list order, each reading the result of the previous one.
		for(b = 0; b < subfilter.precurve_list.Count; b++){
			switch(subfilter.precurve_list[b].type){				
			case curve_type_enum.Normal :
				input = subfilter.precurve_list[b].curve.Evaluate(input);
				break;
			case curve_type_enum.Random :
				curve_value = subfilter.precurve_list[b].curve.Evaluate(input);
                if (!subfilter.precurve_list[b].abs) {
                    // Random adds noise whose spread is the curve's value at the current input.
                    // Without abs it is symmetric around the input, and with abs it only adds.
                    input += Random.Range(-curve_value, curve_value);
                }else{
					input += Random.Range(0f, curve_value);
				}
				break;
			case curve_type_enum.Perlin :
				Vector2 coord = new Vector2 ();
				if (subfilter.precurve_list[b].rotation) {
					// Rotated sampling turns the coordinate by the negative rotation_value so the
					// noise pattern appears rotated.
					coord = calc_rotation_pixel (x, counter_y, 0f, 0f, -subfilter.precurve_list[b].rotation_value);
				} else {
					coord = new Vector2 (x, counter_y);
				}
				curve_value = subfilter.precurve_list[b].curve.Evaluate (input);
				perlin = perlin_noise (coord.x, coord.y, subfilter.precurve_list[b].offset.x, subfilter.precurve_list[b].offset.y, subfilter.precurve_list[b].frequency, subfilter.precurve_list[b].detail, subfilter.precurve_list[b].detail_strength) * curve_value * subfilter.precurve_list[b].strength;
                if (!subfilter.precurve_list[b].abs) {
                    // Without abs the noise is recentred around zero. With curve_value 0.4 and
                    // perlin 0.3 input rises by 0.2, and with perlin 0.1 it falls by 0.2.
                    input += (perlin * 2f - curve_value);
                }else{
					input += perlin;
				}
				break;
			}
		}

		if (subfilter.mode != subfilter_mode_enum.strength) {
			int cur_x;
			// Both blend directions start from the current filter_input and are averaged at the
			// end, so an untouched direction keeps filter_input as is.
			float output_x = filter_input;
			float output_y = filter_input;

			// Column index of x inside the area, counted in steps from area.xMin.
			cur_x = (int)((x - prelayer.prearea.area.xMin) / prelayer.prearea.step.x);				

			if(Mathf.Abs(cur_x - filter.last_pos_x) <= prelayer.prearea.step.x){
				if(subfilter.mode == subfilter_mode_enum.smooth){
					// The blend factor is 1 - input. Input 1 keeps the filter's last x value, and
					// input 0 keeps filter_input; the result is then scaled by strength.
					output_x = Mathf.SmoothStep(filter.last_value_x[0], output_x, 1f - input) * subfilter.strength;
				}
				if(subfilter.mode == subfilter_mode_enum.lerp){
					output_x = Mathf.Lerp(filter.last_value_x[0], output_x, 1f - input) * subfilter.strength;
				}
			}			
			
            for (int c = 0; c < terrains.Count; c++) {
                // The vertical blend runs only for the terrain whose index matches preterrain and
                // whose rect contains the point. x is snapped to the heightmap grid and counter_y
                // is shifted one heightmap step. last_value_y is read at column cur_x.
                if (terrains[c].rect.Contains(new Vector2(Mathf.Round(x / preterrain.heightmap_conversion.x) * preterrain.heightmap_conversion.x, counter_y + preterrain.heightmap_conversion.y)) && c == preterrain.index) {
                    if (subfilter.mode == subfilter_mode_enum.smooth) {
                        output_y = Mathf.SmoothStep(filter.last_value_y[cur_x], output_y, 1f - input) * subfilter.strength;
                    } else if (subfilter.mode == subfilter_mode_enum.lerp) {
						output_y = Mathf.Lerp(filter.last_value_y[cur_x], output_y, 1f - input) * subfilter.strength;
					}
				} 
			}
			// Averages the horizontal and vertical blends, e.g. 0.6 and 0.4 give 0.5.
			filter_input = (output_x + output_y) / 2f;					
		} else {
			switch(subfilter.output){
				case subfilter_output_enum.add :
					subfilter_value = subfilter_value + input * subfilter.strength;
					break;
				case subfilter_output_enum.subtract :
					subfilter_value = subfilter_value - input * subfilter.strength;
					break;
				case subfilter_output_enum.min :
					if (input * subfilter.strength < subfilter_value) {
						// Min and max only act when the scaled input beats the current value, and
						// then they blend by strength. Strength 0.5, input 0.4 and value 0.8 give
						// 0.2 + 0.4 = 0.6.
						subfilter_value = input * subfilter.strength + subfilter_value * (1f - subfilter.strength);
					}	
					break;
				case subfilter_output_enum.max :
					if (input * subfilter.strength > subfilter_value) {
						subfilter_value = input * subfilter.strength + subfilter_value * (1f - subfilter.strength);
					}
					break;
				case subfilter_output_enum.average :
					// Divides by the number of subfilters listed on the filter. With four entries,
					// input 1 at strength 1 adds 0.25.
					subfilter_value = subfilter_value + input * subfilter.strength / filter.presubfilter.subfilter_index.Count;
					break;
			}
		}
	}

	/// <summary>
	/// Picks which raw file in file_index belongs to the current terrain tile, mirroring the tile
	/// order in x and/or y across the tile grid. Indices past the list fall back to 0.
	/// </summary>
	public void getRawTerrainTile(raw_class raw){
		if (raw.flipTotalY) {
			// Counts tiles from the far end. On a 3×3 grid tile 0 becomes 8, and the row mirror
			// below then turns 8 into 6, giving a pure vertical flip.
			raw.raw_number = (int)(preterrain.tiles.x * preterrain.tiles.y - (preterrain.index_old + 1));
			if (!raw.flipTotalX) {
				int step = (int)(Mathf.Floor (raw.raw_number / preterrain.tiles.x) * preterrain.tiles.x);
				// Mirrors within the row that begins at step: on a 3-wide grid tile 3 (row start
				// 3) becomes 3 + 3 + 3 - 4 = 5.
				raw.raw_number = (int)(step + step + preterrain.tiles.x - (raw.raw_number + 1));
			}
		} else {
			raw.raw_number = preterrain.index_old;
			if (raw.flipTotalX) {
				int step = (int)(Mathf.Floor (raw.raw_number / preterrain.tiles.x) * preterrain.tiles.x);
				raw.raw_number = (int)(step + step + preterrain.tiles.x - (raw.raw_number + 1));
			}
		}
		if (raw.raw_number > raw.file_index.Count - 1) {
			raw.raw_number = 0;
		}
	}

	/// <summary>
	/// Fractional part that stays in [0,1) for negatives too: 1.25 gives 0.25 and -0.25 gives 0.75.
	/// </summary>
	public float Fraq(float v){
		return v - Mathf.Floor(v);
	}

	/// <summary>
	/// Maps a local terrain position to raw heightmap pixels and bilinearly samples four 16-bit
	/// heights into raw.output_pos as 0–1. raw_number must index file_index, and file_index entries
	/// must index raw_files.
	/// </summary>
	public void calc_raw_value(raw_class raw, float local_x, float local_y){
		if (raw.raw_list_mode == list_condition_enum.Terrain) {
			getRawTerrainTile (raw);
		}
		if (raw.raw_number > raw.file_index.Count - 1) {
			raw.raw_number = 0;	
		}
		Vector2 coord = new Vector2 ();
		Vector2 floor = new Vector2 ();
		Vector2 ceil = new Vector2 ();

		float tileOffsetX = 0f;
		float tileOffsetY = 0f;

		float flip_x = 1f;
		float flip_y = 1f;

		float offset_x = 0f;
		float offset_y = 0f;
		raw_file_class preraw = raw_files [raw.file_index [raw.raw_number]];

		if (raw.flip_x) {
			flip_x = -1f;
			// Mirroring uses resolution - 1 so that pixel 0 maps to the last pixel.
			offset_x = (raw_files [raw.file_index [raw.raw_number]].resolution.x - 1);
		}
		if (!raw.flip_y) {
			flip_y = -1f;
			offset_y = (raw_files [raw.file_index [raw.raw_number]].resolution.y - 1);
		}
		
		if (raw.raw_mode == image_mode_enum.MultiTerrain) {
			if (settings.showMeshes) {
				coord.x = Mathf.Round (((raw_files [raw.file_index [raw.raw_number]].resolution.x - 1) / meshes_area.area.width * (prelayer.x - meshes_area.area.xMin) * flip_x - raw.tile_offset_x + offset_x) / raw.tile_x);
				coord.y = Mathf.Round (((raw_files [raw.file_index [raw.raw_number]].resolution.y - 1) / meshes_area.area.height * (prelayer.counter_y - meshes_area.area.yMin) * flip_y - raw.tile_offset_y + offset_y) / raw.tile_y);
			} else {
				// Offsets into a shared raw spanning all tiles, e.g. resolution 1025 over 4 tiles
				// at tile_x 2 starts 512 pixels in.
				tileOffsetX = (raw_files [raw.file_index [raw.raw_number]].resolution.x - 1) / preterrain.tiles.x * preterrain.tile_x;
				tileOffsetY = (raw_files [raw.file_index [raw.raw_number]].resolution.y - 1) / preterrain.tiles.y * preterrain.tile_z;
				coord.x = Mathf.Round (((local_x / raw.conversion_step.x + tileOffsetX) * flip_x - raw.tile_offset_x + offset_x) / raw.tile_x);
				coord.y = Mathf.Round (((local_y / raw.conversion_step.y + tileOffsetY) * flip_y - raw.tile_offset_y + offset_y) / raw.tile_y);
			}
		}else if (raw.raw_mode == image_mode_enum.Terrain) {
			if (settings.showMeshes) {
				coord.x = Mathf.Round (((raw_files [raw.file_index [raw.raw_number]].resolution.x - 1) / premesh.area.width * (prelayer.x - premesh.area.xMin) * flip_x - raw.tile_offset_x + offset_x) / raw.tile_x);
				coord.y = Mathf.Round (((raw_files [raw.file_index [raw.raw_number]].resolution.y - 1) / premesh.area.height * (prelayer.counter_y - premesh.area.yMin) * flip_y - raw.tile_offset_y + offset_y) / raw.tile_y);
			} else {
				// No rounding here, so a fractional coordinate survives for the bilinear weights.
				// The rounded branches sample with zero fraction.
				coord.x = (local_x / raw.conversion_step.x * flip_x - raw.tile_offset_x + offset_x) / raw.tile_x;
				coord.y = (local_y / raw.conversion_step.y * flip_y - raw.tile_offset_y + offset_y) / raw.tile_y;
			}
		}else {
			if (settings.showMeshes) {
				coord.x = Mathf.Round (((raw_files [raw.file_index [raw.raw_number]].resolution.x - 1) / premesh.area.width * (prelayer.x - premesh.area.xMin) * flip_x - raw.tile_offset_x + offset_x) / raw.tile_x);
				coord.y = Mathf.Round (((raw_files [raw.file_index [raw.raw_number]].resolution.y - 1) / premesh.area.height * (prelayer.counter_y - premesh.area.yMin) * flip_y - raw.tile_offset_y + offset_y) / raw.tile_y);
			} else {
				coord.x = ((local_x - (prelayer.prearea.area_old.x)) / raw.conversion_step.x * flip_x - raw.tile_offset_x + offset_x) / raw.tile_x;
				coord.y = ((local_y - (prelayer.prearea.area_old.y)) / raw.conversion_step.y * flip_y - raw.tile_offset_y + offset_y) / raw.tile_y;
			}
		}
		if (raw.rotation) {
			// Rotation pivots around the file's centre expressed in sample units.
			coord = calc_rotation_pixel (coord.x, coord.y, raw_files [raw.file_index [raw.raw_number]].resolution.x / 2f / raw.conversion_step.x, raw_files [raw.file_index [raw.raw_number]].resolution.y / 2f / raw.conversion_step.y, raw.rotation_value);
		}
		floor.x = Mathf.Floor (coord.x);
		floor.y = Mathf.Floor (coord.y);
		ceil.x = Mathf.Ceil (coord.x);
		ceil.y = Mathf.Ceil (coord.y);
		float fracX = coord.x - floor.x;
		float fracY = coord.y - floor.y;

		// With clamp any corner outside the file gives 0 and stops. Otherwise the corners wrap
		// around, so -1 on a 512-wide file becomes 511.
		if (raw.clamp) {
			if (floor.x < 0 || floor.x >= preraw.resolution.x) {
				raw.output_pos = 0f;
				return;
			}
			if (floor.y < 0 || floor.y >= preraw.resolution.y) {
				raw.output_pos = 0f;
				return;
			}
			if (ceil.x < 0 || ceil.x >= preraw.resolution.x) {
				raw.output_pos = 0f;
				return;
			}
			if (ceil.y < 0 || ceil.y >= preraw.resolution.y) {
				raw.output_pos = 0f;
				return;
			}
		} else {
			floor = new Vector2 (Mathf.Round (Fraq(floor.x / preraw.resolution.x) * preraw.resolution.x), Mathf.Round (Fraq(floor.y / preraw.resolution.y) * preraw.resolution.y));
			ceil = new Vector2 (Mathf.Round (Fraq(ceil.x / preraw.resolution.x) * preraw.resolution.x), Mathf.Round (Fraq(ceil.y / preraw.resolution.y) * preraw.resolution.y));
		}

		// Two bytes per sample in row-major order: resolution x 4 and corner (1,2) start at
		// (2*4+1)*2 = 18.
		int lt = (int)((floor.y * raw_files [raw.file_index [raw.raw_number]].resolution.x) * 2 + floor.x * 2);
		int rt = (int)((floor.y * raw_files [raw.file_index [raw.raw_number]].resolution.x) * 2 + ceil.x * 2);
		int lb = (int)((ceil.y * raw_files [raw.file_index [raw.raw_number]].resolution.x) * 2 + floor.x * 2);
		int rb = (int)((ceil.y * raw_files [raw.file_index [raw.raw_number]].resolution.x) * 2 + ceil.x * 2);

		// The second byte of the highest corner must fit in the array. Otherwise the expected and
		// actual sizes are logged and sampling is abandoned.
		if (Mathf.Max (Mathf.Max (lt, rt), Mathf.Max (lb, rb)) + 1 > raw_files [raw.file_index [raw.raw_number]].bytes.Length - 1) {
			Debug.Log ("The Raw Heightmap file '" + raw_files [raw.file_index [raw.raw_number]].file + "' has a lower resolution than selected. Please check the File size. It should be X*Y*2 = " + raw_files [raw.file_index [raw.raw_number]].resolution.x + "*" + raw_files [raw.file_index [raw.raw_number]].resolution.y 
				+ "*2 = " + raw_files [raw.file_index [raw.raw_number]].resolution.x * raw_files [raw.file_index [raw.raw_number]].resolution.y * 2 
				+ " Bytes (" + raw_files [raw.file_index [raw.raw_number]].resolution.x + "*" + raw_files [raw.file_index [raw.raw_number]].resolution.y + " resolution)." 
				+ " But the File size is " + raw_files [raw.file_index [raw.raw_number]].bytes.Length + " Bytes ("
				+ Mathf.Round(Mathf.Sqrt(raw_files [raw.file_index [raw.raw_number]].bytes.Length / 2)) + "x" + Mathf.Round(Mathf.Sqrt(raw_files [raw.file_index [raw.raw_number]].bytes.Length / 2))
				+ " resolution).");
			// Moves the shared sweep position far beyond any area and clears generate.
			prelayer.x = 1e+12f;
			prelayer.counter_y = -1e+11f;
			generate = false;
		}else {
			float height_lt = 0f;
			float height_rt = 0f;
			float height_lb = 0f;
			float height_rb = 0f;

			if (raw_files [raw.file_index [raw.raw_number]].mode == raw_mode_enum.Mac) {
				// Mac files store the high byte first and Windows files the low byte first. Either
				// way the 16-bit value is divided by 65535 into 0–1.
				height_lt = (raw_files [raw.file_index [raw.raw_number]].bytes [lt] * 256 + raw_files [raw.file_index [raw.raw_number]].bytes [lt + 1]) / 65535f;
				height_rt = (raw_files [raw.file_index [raw.raw_number]].bytes [rt] * 256 + raw_files [raw.file_index [raw.raw_number]].bytes [rt + 1]) / 65535f;
				height_lb = (raw_files [raw.file_index [raw.raw_number]].bytes [lb] * 256 + raw_files [raw.file_index [raw.raw_number]].bytes [lb + 1]) / 65535f;
				height_rb = (raw_files [raw.file_index [raw.raw_number]].bytes [rb] * 256 + raw_files [raw.file_index [raw.raw_number]].bytes [rb + 1]) / 65535f;
			}else if (raw_files [raw.file_index [raw.raw_number]].mode == raw_mode_enum.Windows) {
				height_lt = (raw_files [raw.file_index [raw.raw_number]].bytes [lt] + raw_files [raw.file_index [raw.raw_number]].bytes [lt + 1] * 256) / 65535f;
				height_rt = (raw_files [raw.file_index [raw.raw_number]].bytes [rt] + raw_files [raw.file_index [raw.raw_number]].bytes [rt + 1] * 256) / 65535f;
				height_lb = (raw_files [raw.file_index [raw.raw_number]].bytes [lb] + raw_files [raw.file_index [raw.raw_number]].bytes [lb + 1] * 256) / 65535f;
				height_rb = (raw_files [raw.file_index [raw.raw_number]].bytes [rb] + raw_files [raw.file_index [raw.raw_number]].bytes [rb + 1] * 256) / 65535f;
			}
			// Bilinear blend: with fracX 0.25, lt 0.2 and rt 0.6 the top row gives 0.3, and fracY
			// then mixes top and bottom.
			float top = height_lt + (height_rt - height_lt) * fracX;
			float bottom = height_lb + (height_rb - height_lb) * fracX;
			raw.output_pos = top + (bottom - top) * fracY;
		}	
	}

	/// <summary>
	/// Fills the filter's preview texture with a 128×128 grid of grayscale filter values across the
	/// first terrain's area.
	/// </summary>
	public void generate_filter(filter_class filter){
		Rect area = terrains[0].prearea.area;
		Vector2 filter_step = new Vector2(area.width/128,area.height/128);
		Color pixel = new Color(1,1,1,1);

		layer_class layer = new layer_class();
		// A fresh heightmap layer replaces current_layer, so layer-specific branches such as tree
		// colours and splat selection tables are not taken while previewing.
		current_layer = layer;
		current_layer.output = layer_output_enum.heightmap;

		for(float i = area.yMin; i<area.yMax; i+=filter_step.y){
			for(float e = area.xMin; e<area.xMax; e+=filter_step.x){
				filter_value = 0f;
				// Each pixel resets filter_value and lets calc_filter_value accumulate into it,
				// passing the row coordinate i before the column e.
				calc_filter_value(filter, i, e);
				pixel[0] = filter_value;
				pixel[1] = filter_value;
				pixel[2] = filter_value;
				filter.preview_texture.SetPixel((int)((e - area.xMin) / filter_step.x), (int)((i - area.yMin) / filter_step.y), pixel);
			}
		}
		// SetPixel changes only take effect on the texture after Apply.
		filter.preview_texture.Apply();
	}

	/// <summary>
	/// For every filter and subfilter whose image list follows terrains, selects the image matching
	/// the terrain's index_old. Numbers past the list are capped to the last image. Short-list
	/// images are left alone.
	/// </summary>
	public void set_image_terrain_mode(int terrain_index){
		for (int f = 0; f < filter.Count; f++) {
			if (filter[f].type == condition_type_enum.Image) {
				if (filter [f].preimage.image_list_mode == list_condition_enum.Terrain) {
					if (!filter[f].preimage.short_list) {
						filter [f].preimage.image_number = terrains [terrain_index].index_old;
						if (filter [f].preimage.image_number > filter [f].preimage.image.Count - 1) {
							filter [f].preimage.image_number = filter [f].preimage.image.Count - 1;
						}
					}
				}
			}
		}

		foreach (subfilter_class sub in subfilter) {
			if (sub.type == condition_type_enum.Image) {
				if (sub.preimage.image_list_mode == list_condition_enum.Terrain) {
					if (!sub.preimage.short_list) {
						sub.preimage.image_number = terrains [terrain_index].index_old;
						if (sub.preimage.image_number > sub.preimage.image.Count - 1) {
							sub.preimage.image_number = sub.preimage.image.Count - 1;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Converts a local position to a pixel of the selected image, storing it in the shared
	/// imagePosition that the edge blur in calc_image_value reads afterwards. Returns that pixel
	/// tinted by image_color.
	/// </summary>
	public Color get_image_pixel(image_class preimage, float local_x, float local_y){
		// A missing or destroyed texture tests false under Unity's object conversion and gives
		// opaque black.
		if (!preimage.image [preimage.image_number]) {
			return new Color (0,0,0);
		}

		float offset_x = 0f;
		float offset_y = 0f;

		float flip_x = 1f;
		float flip_y = 1f;

		Color pixel =  new Color ();

		// The layer area's image offset is removed before any scaling.
		local_x -= prelayer.prearea.image_offset.x;
		local_y -= prelayer.prearea.image_offset.y;

		if (preimage.flip_x) {
			flip_x = -1f;
			offset_x = (preimage.image [preimage.image_number].width - 1);
		}
		if (preimage.flip_y) {
			flip_y = -1f;
			offset_y = (preimage.image [preimage.image_number].height - 1);
		}

		if (settings.showMeshes) {
			if (preimage.image_mode == image_mode_enum.MultiTerrain) {
				// Mesh previews map the position across the whole mesh area in MultiTerrain mode,
				// or the current mesh's area otherwise, using width rather than width - 1.
				imagePosition.x = Mathf.Round (((preimage.image [preimage.image_number].width) / meshes_area.area.width * (prelayer.x - meshes_area.area.xMin) * flip_x - preimage.tile_offset_x + offset_x) / preimage.tile_x);
				imagePosition.y = Mathf.Round (((preimage.image [preimage.image_number].height) / meshes_area.area.height * (prelayer.counter_y - meshes_area.area.yMin) * flip_y - preimage.tile_offset_y + offset_y) / preimage.tile_y);
			} else {
				imagePosition.x = Mathf.Round (((preimage.image [preimage.image_number].width) / premesh.area.width * (prelayer.x - premesh.area.xMin) * flip_x - preimage.tile_offset_x + offset_x) / preimage.tile_x);
				imagePosition.y = Mathf.Round (((preimage.image [preimage.image_number].height) / premesh.area.height * (prelayer.counter_y - premesh.area.yMin) * flip_y - preimage.tile_offset_y + offset_y) / preimage.tile_y);
			}
		}else{
			if (preimage.image_mode == image_mode_enum.Terrain) {
				imagePosition.x = Mathf.Round ((local_x / preimage.conversion_step.x * flip_x - preimage.tile_offset_x + offset_x) / preimage.tile_x);
				imagePosition.y = Mathf.Round ((local_y / preimage.conversion_step.y * flip_y - preimage.tile_offset_y + offset_y) / preimage.tile_y);
			}else if(preimage.image_mode == image_mode_enum.MultiTerrain) {
				// As with raw files, MultiTerrain offsets by this tile's share of one large image.
				float tileOffsetX = (preimage.image[preimage.image_number].width) / preterrain.tiles.x * preterrain.tile_x;
				float tileOffsetY = (preimage.image[preimage.image_number].height) / preterrain.tiles.y * preterrain.tile_z;
				imagePosition.x = Mathf.Round ((((local_x / preimage.conversion_step.x) + tileOffsetX) * flip_x - preimage.tile_offset_x + offset_x) / preimage.tile_x);
				imagePosition.y = Mathf.Round ((((local_y / preimage.conversion_step.y) + tileOffsetY) * flip_y - preimage.tile_offset_y + offset_y) / preimage.tile_y);
			}else {
				// The remaining mode measures from the area's old origin and is not rounded. The
				// later int casts truncate instead.
				imagePosition.x = ((local_x - (prelayer.prearea.area_old.x)) / preimage.conversion_step.x * flip_x - preimage.tile_offset_x + offset_x) / preimage.tile_x;
				imagePosition.y = ((local_y - (prelayer.prearea.area_old.y)) / preimage.conversion_step.y * flip_y - preimage.tile_offset_y + offset_y) / preimage.tile_y;
			}
		}
		if (preimage.rotation) {
			imagePosition = calc_rotation_pixel (imagePosition.x, imagePosition.y, preimage.image [preimage.image_number].width / 2 / preimage.conversion_step.x, preimage.image [preimage.image_number].height / 2 / preimage.conversion_step.y, preimage.rotation_value);
		}
		if (preimage.clamp) {
			// With clamp, positions outside the image read black. Without it, GetPixel clamps or
			// repeats by the texture's wrap mode.
			if (imagePosition.x > preimage.image [preimage.image_number].width || imagePosition.x < 0 || imagePosition.y > preimage.image [preimage.image_number].height || imagePosition.y < 0) {
				pixel = Color.black;
			} else {
				pixel = preimage.image [preimage.image_number].GetPixel ((int)imagePosition.x, (int)imagePosition.y);
			}
		} else {
			pixel = preimage.image [preimage.image_number].GetPixel ((int)imagePosition.x, (int)imagePosition.y);
		}
		pixel *= preimage.image_color;
		return pixel;
	}

	/// <summary>
	/// Reads the pixel, then decides whether the image produces output and its value. This goes
	/// through the colour ranges, or for splat layers with edge_blur it builds splat weights from a
	/// window of neighbouring pixels. Returns the raw pixel either way.
	/// </summary>
	public Color calc_image_value(image_class preimage, float local_x, float local_y){
		Color pixel = get_image_pixel (preimage, local_x, local_y);	
		float output_value = 0f;
		int s = 0;
		int c = 0;

		preimage.output = true;
		// With no colour ranges the red channel is the output.
		preimage.output_pos = pixel[0];
		if (!preimage.edge_blur || current_layer.output != layer_output_enum.splat) {
			if (preimage.precolor_range.color_range.Count > 0) {
				// Once ranges exist, output stays false until one matches. Ranges are checked in
				// order and a later match overwrites an earlier one.
				preimage.output = false;
				count_color_range = 0;
				while (count_color_range < preimage.precolor_range.color_range.Count) {
					Color color_start = preimage.precolor_range.color_range [count_color_range].color_start;
					Color color_end = preimage.precolor_range.color_range [count_color_range].color_end;

					if (preimage.select_mode == select_mode_enum.free) {
						// Free mode uses the range's own output. Otherwise select_output indexes
						// the current layer's selection table for its output type.
						output_value = preimage.precolor_range.color_range [count_color_range].output;
					} else {
						switch (current_layer.output) {
						case layer_output_enum.color:					
							output_value = current_layer.color_output.precolor_range [0].color_range_value.select_value [preimage.precolor_range.color_range [count_color_range].select_output];
							break;
						case layer_output_enum.splat:						
							if (current_layer.splat_output.splat.Count > 0) {
								output_value = current_layer.splat_output.splat_value.select_value [preimage.precolor_range.color_range [count_color_range].select_output];
							}
							break;
						case layer_output_enum.tree:						
							output_value = current_layer.tree_output.tree_value.select_value [preimage.precolor_range.color_range [count_color_range].select_output];
							break;
						case layer_output_enum.grass:						
							output_value = current_layer.grass_output.grass_value.select_value [preimage.precolor_range.color_range [count_color_range].select_output];
							break;
						case layer_output_enum.@object:						
							output_value = current_layer.object_output.object_value.select_value [preimage.precolor_range.color_range [count_color_range].select_output];
							break;
						}
					}
					if (preimage.precolor_range.color_range [count_color_range].one_color) {
						// One-colour ranges need exact colour equality, or exact inequality when
						// inverted.
						if (preimage.precolor_range.color_range [count_color_range].color_start == pixel && !preimage.precolor_range.color_range [count_color_range].invert) {
							preimage.output_pos = output_value;
							preimage.output = true;
						} else if (preimage.precolor_range.color_range [count_color_range].color_start != pixel && preimage.precolor_range.color_range [count_color_range].invert) {
							preimage.output_pos = output_value;	
							preimage.output = true;
						}
					} else if (color_in_range (pixel, color_start, color_end)) {
						if (!preimage.precolor_range.color_range [count_color_range].invert) {
							if (preimage.select_mode == select_mode_enum.free) {
								// Free mode reshapes the pixel's position inside the range through
								// the range's curve. Select mode keeps the table value and stores
								// that position as alpha and filter_strength.
								preimage.output_pos = preimage.precolor_range.color_range [count_color_range].curve.Evaluate (calc_color_pos (pixel, color_start, color_end));
							} else {
								preimage.output_pos = output_value;
								preimage.output_alpha = calc_color_pos (pixel, color_start, color_end);
								filter_strength = calc_color_pos (pixel, color_start, color_end);
							}
							preimage.output = true;
						}
					} else if (preimage.precolor_range.color_range [count_color_range].invert) {
						if (preimage.select_mode == select_mode_enum.free) {
							// An inverted free range outside its colours outputs 1 minus the curve
							// value. The inverted select case records values but leaves output
							// unchanged.
							preimage.output_pos = 1 - preimage.precolor_range.color_range [count_color_range].curve.Evaluate (calc_color_pos (pixel, color_start, color_end));
							preimage.output = true;
						} else {
							preimage.output_pos = output_value;
							preimage.output_alpha = calc_color_pos (pixel, color_start, color_end);
						}
					}
					count_color_range++;
				}
			}
		} else {
			float out_alpha = 0f;
			float edge_blur = preimage.edge_blur_radius;
			// Blur window width is 2r+1, so radius 2 gives a 5×5 block of 25 pixels around the
			// position.
			float edge_diameter = (edge_blur*2) + 1;
			
			imagePosition.x = imagePosition.x - edge_blur;
			imagePosition.y = imagePosition.y - edge_blur;

			if(imagePosition.x < 0){
				imagePosition.x = 0;
				// Each side that hits an image edge shrinks the window by r, keeping the block
				// inside the texture.
				edge_diameter -= edge_blur;
			}
			if(imagePosition.y < 0){
				imagePosition.y = 0;
				edge_diameter -= edge_blur;
			}
			if(imagePosition.x > preimage.image[preimage.image_number].width-edge_diameter-1){
				imagePosition.x = preimage.image[preimage.image_number].width-edge_diameter-1;
				edge_diameter -= edge_blur;
			}
			if(imagePosition.y > preimage.image[preimage.image_number].height-edge_diameter-1){
				imagePosition.y = preimage.image[preimage.image_number].height-edge_diameter-1;
				edge_diameter -= edge_blur;
			}
			// Reads the block starting at the shifted imagePosition left by get_image_pixel, so
			// that call must come first.
			Color[] average = preimage.image[preimage.image_number].GetPixels((int)imagePosition.x, (int)imagePosition.y, (int)edge_diameter, (int)edge_diameter);

			// Weights restart at zero on every call for each of preterrain.splat's entries.
			for(c=0; c<preterrain.splat.Length; c++){
				preterrain.splat_calc[c] = 0f;
			}
			
			for(s = 0; s < average.Length; s++){
				if(current_layer.splat_output.splat.Count > 0){
					count_color_range = 0;
					while(count_color_range < preimage.precolor_range.color_range.Count){
						if(average[s] == preimage.precolor_range.color_range[count_color_range].color_start){
							if(preimage.select_mode == select_mode_enum.free){
								c = (int)preimage.precolor_range.color_range[count_color_range].output;
							}else{
								c = preimage.precolor_range.color_range[count_color_range].select_output;
							}
							if(!current_layer.splat_output.splat_custom[c].custom){
								output_value = current_layer.splat_output.splat[c];
								// Each pixel matching a range's start colour adds 1/N to the splat
								// it selects, so 10 matches in a 25-pixel block give 0.4.
								preterrain.splat_calc[(int)output_value] = preterrain.splat_calc[(int)output_value] + 1f / (average.Length * 1f);
							}else{
								for(int x = 0; x<preterrain.splat_calc.Length; x++){
                                    // Custom splats spread the same 1/N share across every splat
                                    // in proportion to value[x] / totalValue.
                                    preterrain.splat_calc[x] = preterrain.splat_calc[x] + 1f / (average.Length * 1f) * (current_layer.splat_output.splat_custom[c].value[x] / current_layer.splat_output.splat_custom[c].totalValue);
								}
							}
						}
						count_color_range++;
					}
				}
			}	
		}
		return pixel;
	}

}
