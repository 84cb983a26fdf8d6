/*
 * Computes one filter's contribution to a terrain layer at a single sample point and folds it into
 * shared state, plus two helpers that prepare object children. calc_filter_value picks a raw input
 * from the filter's source (height, current value, steepness, normal direction, image, raw
 * heightmap, random, splatmap, raycast or a sine/cosine), reshapes it through the filter's
 * precurves, and lets the listed subfilters set subfilter_value. It then merges the input into the
 * running filter_value by the output mode, and unless the filter is in combine mode it writes
 * weighted results into preterrain's color, splat or grass arrays or into heights. The caller must
 * set the per-sample fields it reads (height, degree, normal, layer_x, layer_y, map_x, map_y,
 * heightmap indices, current_layer, prelayer, preterrain) before each call. filter_value,
 * filter_combine and filter_combine_start carry over between successive filters of one layer, so
 * the order in which filters are called changes the result.
 */
using UnityEngine;

// class to save Terrain Composer data
public partial class terraincomposer_save : MonoBehaviour
{
	// object Child set
	public void set_object_child (object_class @object, Vector3 rotation) {
		// Walks every child of the object. Each child gets the given rotation as its parent
		// rotation, a possible reset of its placed count, and possibly a new parent transform.
		for (int i = 0; i < @object.object_child.Count; i++)
		{
			// Update rotation
			@object.object_child[i].parent_rotation = rotation;			
			// Reset placed count if place_maximum_total mode is off
			if (!@object.object_child[i].place_maximum_total) {
				// Zeroing here means the placed count does not carry over from an earlier call;
				// with place_maximum_total set, the existing count is kept and keeps growing.
				@object.object_child[i].placed_prelayer = 0;
			}
			// Set Parent for preview folder
			if (!@object.object_child[i].parent || @object.object_child[i].parent_set) {
				// A child is reparented to object2's transform when it has no parent yet, or when
				// parent_set shows this code assigned the parent earlier. A parent set elsewhere,
				// with parent_set false, is left alone.
				@object.object_child[i].parent = @object.object2.transform;
				// Marks the parent as assigned here, so later calls may keep replacing it with
				// object2's transform.
				@object.object_child[i].parent_set = true;
			}
		}
	}
	
	// object Child create list
	public void create_object_child_list (object_class @object) {
		// Only objects whose own prelayer has been created contribute children; otherwise the list
		// is left unchanged.
		if (@object.prelayer_created) {
			// Scans every layer of the prelayer at prelayer_index, but only layers whose output is
			// object add entries.
			for (int i = 0; i < prelayers[@object.prelayer_index].layer.Count; i++)
			{
				if (prelayers[@object.prelayer_index].layer[i].output == layer_output_enum.@object) {
					// Entries are appended without clearing the list or checking for duplicates,
					// so a second call adds every child again.
					for (int ii = 0; ii < prelayers[@object.prelayer_index].layer[i].object_output.@object.Count; ii++) {
						// Adding child object
						@object.object_child.Add(prelayers[@object.prelayer_index].layer[i].object_output.@object[ii]);
					}
				}
			}
		}
	}
	
	
	
	// ===========================
	// Filter
	// ===========================
	
	// calc_filter_value
	public void calc_filter_value (filter_class filter, float counter_y, float x) 
	{	
		// float
		float deviation = 0f;
		// Curve-derived scale for Perlin precurves, recomputed for each Perlin entry.
		float amplitude = 0f;
		
		// color
		Color value = new Color();
		// Stays transparent black unless the Image source fills it; the color, splat edge-blur and
		// image-rgb paths read it later.
		Color image_value = new Color();
		
		// ini variables
		filter_input = 0;			
		// filter_input starts at zero, so a source that sets nothing (Current on a non-heightmap
		// layer outside filter change mode, or RandomRange out of range) feeds 0 onward.
		// filter_strength is copied from the filter so RayCast can zero it for this call only.
		filter_strength = filter.strength;
		
		// ini only used for image conditions
		bool edge_blur_splatmap = false;
		
		
		// ======================================
		// Filter Devices
		// ======================================
		
		if (filter.device == filter_devices_enum.Standard) {
			
			// =================
			// Sources	
			// =================
			
			if (filter.type == condition_type_enum.Height) {
				// Uses the shared height field the caller set for this sample.
				filter_input = height;
			}
		
			else if (filter.type == condition_type_enum.Current) {
				// filter value
				// change mode
				if (filter.change_mode == change_mode_enum.filter) {
					// In filter change mode the input is the running filter_value built by earlier
					// filters of this layer.
					filter_input = filter_value;
				}
				// height change
				else if (current_layer.output == layer_output_enum.heightmap) {
					// On heightmap layers otherwise, the stored height at heightmap_y, heightmap_x
					// is added to the running filter value.
					filter_input = filter_value + heights[heightmap_y,heightmap_x];
				}
				
			}
			
			else if (filter.type == condition_type_enum.Always) {
				// The input is the constant curve_position, so the result depends only on the
				// precurves and output mode.
				filter_input = filter.curve_position;
			}
			
			else if (filter.type == condition_type_enum.Steepness) {
				// filter_input
				filter_input = degree * 1f/90f;
			}
		
			else if (filter.type == condition_type_enum.Direction) {
				// filter_input
				float x_value = 0;
				float y_value = 0;
				float z_value = 0;
				
				// Each horizontal axis of the normal goes through a separate curve for its
				// positive and negative side, so opposite-facing slopes can be weighted
				// differently.
				if (normal.x >= 0) {
					x_value = filter.precurve_x_right.curve.Evaluate(normal.x);
				} else {
					x_value = filter.precurve_x_left.curve.Evaluate(normal.x);
				}
				
				if (normal.z >= 0) {
					z_value = filter.precurve_z_right.curve.Evaluate(normal.z);
				} else {
					z_value = filter.precurve_z_left.curve.Evaluate(normal.z);
				}
				
				// The vertical component uses a single curve with no sign split.
				y_value = filter.precurve_y.curve.Evaluate(normal.y);
				
				// The three curve values are summed, not averaged, so the input can exceed 1; for
				// example 0.5 + 0.3 + 0.4 gives 1.2.
				float direction_value = x_value + y_value + z_value;
			
				filter_input = direction_value;

			} 
			
			else if (filter.type == condition_type_enum.Image) {
				// Condition Image
				image_value = calc_image_value(filter.preimage, layer_x, layer_y);
				// Splatmap images set edge_blur_splatmap, which later makes splat outputs use the
				// image's four channels directly instead of splat_calc. Alpha is zeroed unless
				// includeAlpha is set, so the fourth channel then contributes nothing.
				if (filter.preimage.splatmap) {
					edge_blur_splatmap = true;
					// first channel used
					if (!filter.preimage.includeAlpha) {image_value.a = 0;}
				}
				// Only with preimage.output set does the image drive filter_input through
				// output_pos. Otherwise the input stays 0 and the image acts only through
				// image_value.
				if (filter.preimage.output) {
					filter_input = filter.preimage.output_pos;
					}
			}
			
			else if (filter.type == condition_type_enum.RawHeightmap) {			
				// Condition Raw
				calc_raw_value(filter.raw, layer_x, layer_y);
				// calc_raw_value leaves its result in filter.raw.output_pos, which is read right
				// after the call.
				filter_input = filter.raw.output_pos;
			}
			
			else if (filter.type == condition_type_enum.Random) {
				// Float overload of Random.Range, so each call gives a fresh value between 0 and
				// 1.
				filter_input = Random.Range(0,1f);
			}
			
			else if (filter.type == condition_type_enum.RandomRange) {
				// Both bounds are exclusive. When the shared random_range lies outside them, the
				// input stays 0.
				if (random_range > filter.range_start && random_range < filter.range_end)
				{filter_input = Random.Range(0,1f);}
			}
			
			else if (filter.type == condition_type_enum.Splatmap) {
				// Condition Splatmap
				if (splat_output) {
					// current splat output average
					filter_input = preterrain.splat_layer[filter.splat_index];
						// With splat_output set, the layer's accumulated splat value is read.
						// Anything below curve_position is cut to zero, so curve_position works as
						// a threshold here.
						if (filter_input < filter.curve_position)
						{filter_input = 0;}
					}
				else {
					// Sets new splat for precalculation
					if (filter.splatmap < preterrain.splat_alpha.Length) {
						// Each splat_alpha texture holds four splats in its RGBA channels;
						// filter.splatmap picks the texture and splat_index - splatmap * 4 picks
						// the channel. For example, splat_index 6 with splatmap 1 reads channel 2
						// of the second texture.
						color = preterrain.splat_alpha [filter.splatmap].GetPixel (map_x, map_y);
						filter_input = color [filter.splat_index - filter.splatmap * 4];
							if (filter_input < filter.curve_position)
							{filter_input = 0;}
					} else {
							// When the requested texture index is past the end of splat_alpha, the
							// input is 1.
							filter_input = 1;
					}
				}
			}
			
			else if (filter.type == condition_type_enum.RayCast) {
				// Condition RayCast
				if (filter.raycast_mode == raycast_mode_enum.Hit) {
					// The sphere starts at the sample centre: x is shifted by half a step, y is
					// the height scaled by terrain size plus cast_height, and z is
					// prelayer.counter_y. The radius is half a step times ray_radius.
					if (Physics.SphereCast(new Vector3(x + prelayer.prearea.step.x/2, height * preterrain.size.y + filter.cast_height, prelayer.counter_y),
	                                         prelayer.prearea.step.x/2 * filter.ray_radius,
	                                         filter.ray_direction,
	                                         out hit,
	                                         filter.ray_length,
	                                         filter.layerMask)) {
							
						// if layer is in Layer Mask
						layerHit = (int)Mathf.Pow(2,hit.transform.gameObject.layer);			
						// layerHit turns the hit object's layer number into a bit, so layer 8
						// becomes 256. A hit on a masked layer gives 0, any other hit gives 1, and
						// no hit gives 1.
						if ((layerHit & filter.layerMask) != 0) {
							filter_input = 0;
						} else {
							filter_input = 1;
						}	
					} else {
						filter_input = 1;
					}
					
				} else if (filter.raycast_mode == raycast_mode_enum.Height) {
					// Height mode casts from the fixed cast_height at the sample centre, not from
					// the terrain height.
					if (Physics.Raycast(new Vector3(x + prelayer.prearea.step.x/2, filter.cast_height, prelayer.counter_y),
													 filter.ray_direction, 
													 out hit,
													 filter.ray_length,
													 filter.layerMask)) {
						
						// if layer is in Layer Mask
						layerHit = (int)Mathf.Pow(2,hit.transform.gameObject.layer);					
						if ((layerHit & filter.layerMask) != 0) {
							// The hit height is normalised by the terrain height; a hit at y 300
							// on a terrain 600 high gives 0.5.
							filter_input = hit.point.y/preterrain.terrain.terrainData.size.y;
						} else{
							// Without a usable hit the input stays 0 and filter_strength becomes
							// 0, so every weighted write of this filter adds nothing for this
							// sample.
							filter_strength = 0;
						}
					} else{
						filter_strength = 0;
					}
				
				}				
			}	
			
		} else if (filter.device == filter_devices_enum.Math) {
		
			// Math	
			device2_type_enum type2 = filter.type2;
			// The Math device ignores terrain data and uses only x. Sine and cosine of x/20 repeat
			// about every 125.7 units and range from -1 to 1 before the precurves.
			if (type2 == device2_type_enum.Sin) {
			filter_input = (Mathf.Sin(x*1f/20f));
			}
			else if (type2 == device2_type_enum.Cos) {
			filter_input = (Mathf.Cos(x*1f/20f));
			}
		}
		// ================= End Sources						

			
			
		// PreCurves
		// Loop to all curves
		for (int i = 0; i < filter.precurve_list.Count; i++) { 
		
			// Precurves run in list order, each on the input left by the previous one.
			curve_type_enum curve_type = filter.precurve_list[i].type;
			if (curve_type == curve_type_enum.Normal) {
				// A Normal curve simply remaps the input.
				filter_input = filter.precurve_list[i].curve.Evaluate(filter_input);
			
			} else if (curve_type == curve_type_enum.Random) {
				
				// A Random curve gives the maximum deviation for the current input. With abs the
				// offset is only upward; for deviation 0.2 the non-abs case adds a value between
				// -0.2 and 0.2.
				deviation = filter.precurve_list[i].curve.Evaluate(filter_input);
				if (!filter.precurve_list[i].abs) {
					filter_input = filter_input + Random.Range(-deviation, deviation);
				} else {
					filter_input = filter_input + Random.Range(0, deviation);
				}
					
			} else if (curve_type == curve_type_enum.Perlin) {
				Vector2 perlin_vector = new Vector2();

				// Pixel Rotation
				if (filter.precurve_list[i].rotation) {
					// With rotation on, the sample coordinates go through calc_rotation_pixel with
					// the negated rotation_value before noise lookup.
					perlin_vector = calc_rotation_pixel(x, counter_y, 0, 0, -filter.precurve_list[i].rotation_value);
				}
				else {
					perlin_vector = new Vector2(x, counter_y);	
				}
				
				// Check Noise values
				amplitude = filter.precurve_list[i].curve.Evaluate(filter_input);
				deviation = perlin_noise(perlin_vector.x, perlin_vector.y, filter.precurve_list[i].offset.x, filter.precurve_list[i].offset.y, filter.precurve_list[i].frequency, filter.precurve_list[i].detail, filter.precurve_list[i].detail_strength) * amplitude * filter.precurve_list[i].strength;
					
				if (!filter.precurve_list[i].abs) {
					// Without abs the noise is recentred. Noise 0.5 with amplitude 0.4 and
					// strength 1 gives deviation 0.2, so 0.4 - 0.4 = 0 is added.
					filter_input = filter_input + deviation * 2 - amplitude;
				} else {
					filter_input = filter_input + deviation;
				}	
			}
		}
		
		// Subfilter
		if (filter.presubfilter.subfilter_index.Count > 0) { 
			// sub_strength_set chooses whether subfilter_value starts at 0 or 1 before the
			// subfilters adjust it.
			if (filter.sub_strength_set) {
				subfilter_value = 0;
			} else {
				subfilter_value = 1;
			}
			for (int i = 0; i < filter.presubfilter.subfilter_index.Count; i++) { 

				// The indices point into the shared subfilter list. Each calc_subfilter_value call
				// works on the shared subfilter_value and filter_input, so subfilter order
				// matters.
				current_subfilter = subfilter[filter.presubfilter.subfilter_index[i]];
				calc_subfilter_value(filter, current_subfilter, counter_y, x);
				
			}
		
			// declaration for next filters
			if (filter.last_value_declared) {
				// pos is the column of x within the prearea; with xMin 0 and step 2, x = 10 gives
				// column 5.
				int pos = (int)((x - prelayer.prearea.area.xMin)/prelayer.prearea.step.x);
				
				// Stores the input as left after the subfilters, keyed by column, for later
				// filters to read.
				filter.last_value_y[pos] = filter_input;
				filter.last_pos_x = pos;
				filter.last_value_x[0] = filter_input;
			}
		} else {
			// With no subfilters the filter gets full weight.
			subfilter_value = 1;
		}
		

		// ===========================
		// Calculate filter output
		// ===========================
		
		// combine value addition
		if (!filter.combine) {
			// A non-combine filter absorbs the value accumulated by the preceding run of combine
			// filters, then resets the combine state for the next run.
			filter_input += filter_combine;
			filter_combine = 0;
			filter_combine_start = 0;
		} else if (filter_combine_start == 0 && filter_combine == 0) {
			// The first combine filter of a run records the current filter_value as a baseline;
			// later ones find the state non-zero and keep it.
			filter_combine_start = filter_value;
		}
		
		
		
		// calculate output before
		// calc splat ======================================================
		if (current_layer.output == layer_output_enum.splat) {
			// splat_calc is rebuilt unless the filter is an edge-blurred Image, in which case the
			// previous splat_calc is kept.
			if ((filter.type != condition_type_enum.Image || !filter.preimage.edge_blur)) {
				// clear current layer splat
				for (count_value = 0; count_value < preterrain.splat.Length; count_value++) {
					// Clears every slot before accumulating, so entries from earlier filters do
					// not leak in.
					preterrain.splat_calc[count_value] = 0;
				}
				
				for (count_value = 0; count_value < current_layer.splat_output.splat.Count; count_value++) {
					// The input passes through splat_value and then the entry's own curve. A
					// custom entry spreads that over all splats by value[i]/totalValue; values 1
					// and 3 with total 4 give shares of 25% and 75%.
					if (current_layer.splat_output.splat_custom[count_value].custom) {
						for (int i = 0; i < preterrain.splat.Length; i++) {
						preterrain.splat_calc[i] = preterrain.splat_calc[i] + current_layer.splat_output.curves[count_value].curve.Evaluate(current_layer.splat_output.splat_value.curve.Evaluate(filter_input)) * (current_layer.splat_output.splat_custom[count_value].value[i]/current_layer.splat_output.splat_custom[count_value].totalValue);
						}
					} else {
						// A plain entry adds its curve value only to the one splat index it names.
						int pos = current_layer.splat_output.splat[count_value];
						preterrain.splat_calc[pos] =  preterrain.splat_calc[pos] + current_layer.splat_output.curves[count_value].curve.Evaluate(current_layer.splat_output.splat_value.curve.Evaluate(filter_input));
					}

					
				}
			}
		// calc color ======================================================	
		} 
		// This is a separate check from the splat one above, so a color layer skips the splat
		// preparation.
		if (current_layer.output == layer_output_enum.color) {
			// An Image filter with rgb set uses the sampled pixel color directly, with no curves.
			if (filter.type == condition_type_enum.Image && filter.preimage.rgb) {
				// image rgb
				value = image_value;
			} else { 
				value = new Color();
				// Each RGB channel passes through the shared color range curve and then its own
				// channel curve; alpha is set to 0.
				value[0] = current_layer.color_output.precolor_range[filter.color_output_index].curve_red.Evaluate(current_layer.color_output.precolor_range[filter.color_output_index].color_range_value.curve.Evaluate(filter_input));
				value[1] = current_layer.color_output.precolor_range[filter.color_output_index].curve_green.Evaluate(current_layer.color_output.precolor_range[filter.color_output_index].color_range_value.curve.Evaluate(filter_input));
				value[2] = current_layer.color_output.precolor_range[filter.color_output_index].curve_blue.Evaluate(current_layer.color_output.precolor_range[filter.color_output_index].color_range_value.curve.Evaluate(filter_input));
				value[3] = 0;
			}
			
			// The advanced export path tints all four channels with export_color, then curves only
			// RGB through one shared curve or three per-channel curves.
			if (export_color_advanced) {
				value *= export_color;
				if (!export_color_curve_advanced) 
				{	
				value[0] = export_color_curve.Evaluate(value[0]);
				value[1] = export_color_curve.Evaluate(value[1]);
				value[2] = export_color_curve.Evaluate(value[2]);
				} else {
				value[0] = export_color_curve_red.Evaluate(value[0]);
				value[1] = export_color_curve_green.Evaluate(value[1]);
				value[2] = export_color_curve_blue.Evaluate(value[2]);
				}
			}
		}
		// calc grass ======================================================
		else if (current_layer.output == layer_output_enum.grass) {
			// Fills one grass_calc per entry through grass_value and then that entry's curve; the
			// results are written to preterrain.grass below.
			for (count_value = 0; count_value < current_layer.grass_output.grass_calc.Count; count_value++) {		
				current_layer.grass_output.grass_calc[count_value] = current_layer.grass_output.curves[count_value].curve.Evaluate(current_layer.grass_output.grass_value.curve.Evaluate(filter_input));
			}
		}
		
		// ======================================================
		// FILTER OUTPUT
		// ======================================================
		if (filter.output == condition_output_enum.add) 
		{
			// address filter_value
			// filter output height
			if (current_layer.output == layer_output_enum.heightmap) {
				// On heightmap layers the strength and subfilter weights apply here. Other outputs
				// add the raw input and apply the weights when writing their channels.
				filter_value += filter_input * filter_strength * subfilter_value;
			} else {
				filter_value += filter_input;
			}
			
			
			
			// filter combine value
			if (filter.combine) {
				// In combine mode only the change since the baseline is recorded and no channel is
				// written; the next non-combine filter adds it.
				filter_combine = filter_value - filter_combine_start;
			} 
			
			else {
			
			
			// output all preChannels
			// output color
				if (current_layer.output == layer_output_enum.color) {
					for (count_value = 0; count_value < 3; count_value++) {
					// Only the first three color channels are written, each weighted by layer
					// strength, filter strength and subfilter_value.
					preterrain.color[count_value] = preterrain.color[count_value] + value[count_value] * (current_layer.strength * filter_strength * subfilter_value);
					}
				
				} 
				
				// output splat
				if (current_layer.output == layer_output_enum.splat) {
				// calc substitution not used
					if (!edge_blur_splatmap) {
						for (count_value = 0; count_value < preterrain.splat.Length; count_value++) {
							// Adds the splat_calc values prepared above, scaled by the same three
							// weights.
							preterrain.splat[count_value] = preterrain.splat[count_value] + preterrain.splat_calc[count_value] * (current_layer.strength * filter_strength * subfilter_value);
						}
					
					} else {

						// With edge blur, image channel k goes to the splat named by
						// splat_output.splat[k]. The loop stops at four channels or at the number
						// of splats, whichever comes first.
						for (count_value = 0; count_value < 4; count_value++)
						{
							
							// break to keep splat_alpha * 4 in length
							if (count_value > preterrain.splat.Length-1) 
							break;
							preterrain.splat[current_layer.splat_output.splat[count_value]] = preterrain.splat[current_layer.splat_output.splat[count_value]] + image_value[count_value] * (current_layer.strength * filter_strength * subfilter_value);
						}
					}
				} else if (current_layer.output == layer_output_enum.grass) {

					for (count_value = 0; count_value < current_layer.grass_output.grass.Count; count_value++) {
						// Grass is weighted by layer strength and subfilter_value only, not by
						// filter_strength.
						preterrain.grass[current_layer.grass_output.grass[count_value].prototypeindex] = preterrain.grass[current_layer.grass_output.grass[count_value].prototypeindex] + current_layer.grass_output.grass_calc[count_value] * (current_layer.strength * subfilter_value);
					}
				}
			}
		}
			
		else if (filter.output == condition_output_enum.subtract) 
		// filter output subtract
		{	
			if (current_layer.output == layer_output_enum.heightmap) {
				// Mirrors the add case with subtraction.
				filter_value -= filter_input * filter_strength * subfilter_value;
			} else {
				filter_value -= filter_input;
			}
			
			
			// filter combine value
			if (filter.combine) {
				filter_combine = filter_value - filter_combine_start;
			} 
			
			else {
			
				// output all preChannels
				// output color
				if (current_layer.output == layer_output_enum.color) {
					for (count_value = 0; count_value < 3; count_value++) {
					// Subtracts the weighted color, so channels can go below zero.
					preterrain.color[count_value] = preterrain.color[count_value] - value[count_value] * (current_layer.strength * filter_strength * subfilter_value);
					}
				// output splat
				} else if (current_layer.output == layer_output_enum.splat) {
	
				// calc substitution not used
					if (!edge_blur_splatmap) {
						for (count_value = 0; count_value < preterrain.splat.Length; count_value++) {
							preterrain.splat[count_value] = preterrain.splat[count_value] - preterrain.splat_calc[count_value] * (current_layer.strength * filter_strength * subfilter_value);							

						}
					} else {
						for (count_value = 0; count_value < 4; count_value++)
						{
							
							// break to keep splat_alpha * 4 in length
							if (count_value > preterrain.splat.Length-1) 
							break;
							preterrain.splat[current_layer.splat_output.splat[count_value]] = preterrain.splat[current_layer.splat_output.splat[count_value]] - image_value[count_value] * (current_layer.strength * filter_strength * subfilter_value);
						}
					}
				} else if (current_layer.output == layer_output_enum.grass) {

					for (count_value = 0; count_value < current_layer.grass_output.grass.Count; count_value++) {
						preterrain.grass[current_layer.grass_output.grass[count_value].prototypeindex] = preterrain.grass[current_layer.grass_output.grass[count_value].prototypeindex] - current_layer.grass_output.grass_calc[count_value] * (current_layer.strength * subfilter_value);
					}
				}
			}
		}
		
		// filter output change
		else if (filter.output == condition_output_enum.change)
		{
			if (current_layer.output == layer_output_enum.heightmap) {
				// address filter_value
				if (filter.change_mode == change_mode_enum.filter) {
					// In filter change mode the running value blends toward the input by
					// subfilter_value times strength; 0.2 toward 1 at weight 0.5 gives 0.6.
					filter_value = filter_value * (1 - subfilter_value * filter_strength) + filter_input * (subfilter_value * filter_strength);

				} else {
					
					if (filter.combine) {
						filter_combine = filter_value - filter_combine_start;
						// In combine mode with non-filter change on a heightmap, the method exits
						// here without writing heights or any channel.
						return;
					} else
					
					heights[heightmap_y,heightmap_x] = (heights[heightmap_y,heightmap_x] + filter_value) * (1 - subfilter_value * filter_strength) + filter_input * (subfilter_value * filter_strength);

				}
			} else {
				// Non-heightmap layers blend by subfilter_value alone.
				filter_value = filter_value * (1 - subfilter_value) + filter_input * subfilter_value;

			}		
			
			// filter combine value
			if (filter.combine) {
				filter_combine = filter_value - filter_combine_start;
			} 
			
			else {
		    	
				// output all preChannels
				// output color
				if (current_layer.output == layer_output_enum.color) {
					// A Current filter only scales color down by (1 - subfilter_value) times the
					// strengths; filter mode acts on preterrain.color and other modes on
					// color_layer.
					if (filter.type == condition_type_enum.Current) {
						// filter value
						// change mode
						if (filter.change_mode == change_mode_enum.filter) {
							for (count_value = 0; count_value < 3; count_value++) {
							preterrain.color[count_value] = preterrain.color[count_value] - preterrain.color[count_value] * (1 - subfilter_value) * current_layer.strength * filter_strength;
							}
						} else {
							for (count_value = 0; count_value < 3; count_value++) {
							preterrain.color_layer[count_value] = preterrain.color_layer[count_value] - preterrain.color_layer[count_value] * (1 - subfilter_value) * current_layer.strength * filter_strength;
							}
						}
					} else {
					
						for (count_value = 0; count_value < 3; count_value++) {
						// Other sources blend color_layer toward the computed color by the
						// combined weight.
						preterrain.color_layer[count_value] = preterrain.color_layer[count_value] * (1 - subfilter_value * filter_strength * current_layer.strength) + value[count_value] * subfilter_value * filter_strength * current_layer.strength;
						}
					}
				}
				
				// output splat
				else if (current_layer.output == layer_output_enum.splat) {
					// Splat follows the color logic: a Current filter only scales splat or
					// splat_layer down.
					if (filter.type == condition_type_enum.Current) {
							// filter value
							// change mode
							if (filter.change_mode == change_mode_enum.filter) {
								for (count_value = 0; count_value < preterrain.splat.Length; count_value++) {
								preterrain.splat[count_value] = preterrain.splat[count_value] - preterrain.splat[count_value] * (1 - subfilter_value) * current_layer.strength * filter_strength;
								}
							} else {
							for (count_value = 0; count_value < preterrain.splat.Length; count_value++) {
								preterrain.splat_layer[count_value] = preterrain.splat_layer[count_value] - preterrain.splat_layer[count_value] * (1 - subfilter_value) * current_layer.strength * filter_strength;
								}
							}
					} else {
						if (filter.change_mode == change_mode_enum.filter) {
						
							// calc substitution not used
							if (!edge_blur_splatmap) {
								for (count_value = 0; count_value < preterrain.splat.Length; count_value++) {
									// Blends every splat toward splat_calc by the combined weight.
									preterrain.splat[count_value] = preterrain.splat[count_value] * (1 - filter_strength * current_layer.strength * subfilter_value) + preterrain.splat_calc[count_value] * subfilter_value * filter_strength * current_layer.strength;

								}
							} else

							for (count_value = 0; count_value < 4; count_value++)
							{
								
								// break to keep splat_alpha * 4 in length
								if (count_value > preterrain.splat.Length -1) 
								break;
								// The edge-blurred variant blends only the up to four mapped
								// splats toward the image channels.
								preterrain.splat[current_layer.splat_output.splat[count_value]] = preterrain.splat[current_layer.splat_output.splat[count_value]] * (1 - filter_strength * current_layer.strength * subfilter_value) + image_value[count_value] * (current_layer.strength * filter_strength * subfilter_value) ;
							}
						} else {
							
							for (count_value = 0; count_value < preterrain.splat.Length; count_value++) {
							// In non-filter change mode splat_layer is scaled down by the weight
							// and the new values are then added into splat, not into splat_layer.
							preterrain.splat_layer[count_value] = preterrain.splat_layer[count_value] * (1 - filter_strength * current_layer.strength * subfilter_value);
							}
							// calc substitution not used
							if (!edge_blur_splatmap) {

							
								for (count_value = 0; count_value < preterrain.splat.Length; count_value++) {
									preterrain.splat[count_value] = preterrain.splat[count_value] + preterrain.splat_calc[count_value] * subfilter_value * filter_strength * current_layer.strength;
								}
							} else
							for (count_value = 0; count_value < 4; count_value++)
							{
								
								// break to keep splat_alpha * 4 in length
								if (count_value > preterrain.splat.Length -1) 
								break;
								preterrain.splat[current_layer.splat_output.splat[count_value]] = preterrain.splat[current_layer.splat_output.splat[count_value]] + image_value[count_value] * (current_layer.strength * filter_strength * subfilter_value);
							}
						}
					}
				
				}
				
				
			} // End combine
		}
		
		
		// filter output multiply
		else if (filter.output == condition_output_enum.multiply) 
		{
			
			if (current_layer.output == layer_output_enum.heightmap) {
				// Multiply scales the running value. On heightmaps an input, strength or
				// subfilter_value of 0 drives it to 0.
				filter_value *= filter_input * filter_strength * subfilter_value;
			} else {
				filter_value *= filter_input;
			}
			
			// filter combine value
			if (filter.combine) {
				filter_combine = filter_value - filter_combine_start;
			} 
			
			else {
			
				// output all preChannels
				// output color
				if (current_layer.output == layer_output_enum.color) {
					for (count_value = 0; count_value < 3; count_value++) {
					// Color channels are multiplied by the weighted color, so a zero weight clears
					// them.
					preterrain.color[count_value] = preterrain.color[count_value] * (value[count_value] * (current_layer.strength * filter_strength * subfilter_value));
					}
				} 
				
				// output splat
				if (current_layer.output == layer_output_enum.splat) {
					// calc substitution not used
					if (!edge_blur_splatmap) {
						for (count_value = 0; count_value < preterrain.splat.Length; count_value++) {
							// Each splat is multiplied by its weighted splat_calc.
							preterrain.splat[count_value] = preterrain.splat[count_value] * (preterrain.splat_calc[count_value] * (current_layer.strength * filter_strength * subfilter_value));								
							}
					
					} else {

						for (count_value = 0; count_value < 4; count_value++)
						{
							
							// break to keep splat_alpha * 4 in length
							if (count_value > preterrain.splat.Length -1) 
							break;
							preterrain.splat[current_layer.splat_output.splat[count_value]] = preterrain.splat[current_layer.splat_output.splat[count_value]] * (image_value[count_value] * (current_layer.strength * filter_strength * subfilter_value));
						}
					}
				} else if (current_layer.output == layer_output_enum.grass) {

					for (count_value = 0; count_value < current_layer.grass_output.grass.Count; count_value++) {
						preterrain.grass[current_layer.grass_output.grass[count_value].prototypeindex] = preterrain.grass[current_layer.grass_output.grass[count_value].prototypeindex] * (current_layer.grass_output.grass_calc[count_value] * (current_layer.strength * subfilter_value));
					}
				}
			}
		}
		
		// filter output divide
		else if (filter.output == condition_output_enum.divide) 
		{
			if (current_layer.output == layer_output_enum.heightmap) {
				// The division is skipped when the divisor is zero, leaving the running value
				// unchanged.
				if (filter_input * filter_strength * subfilter_value != 0) {
				filter_value /= filter_input * filter_strength * subfilter_value;
				}
			} else {
				if (filter_input != 0) {
				filter_value /= filter_input;
				}
			}
			
			// filter combine value
			if (filter.combine) {
				filter_combine = filter_value - filter_combine_start;
			} 
			
			else {
			
				// output all preChannels
				// output color
				if (current_layer.output == layer_output_enum.color) {
					for (count_value = 0; count_value < 3; count_value++) {
						// zero check
						if (value[count_value] * (current_layer.strength * filter_strength * subfilter_value) != 0) {
						// Each color channel is divided only when its weighted divisor is
						// non-zero.
						preterrain.color[count_value] = preterrain.color[count_value] / (value[count_value] * (current_layer.strength * filter_strength * subfilter_value));
						}
					}
				} 
				
				// output splat
				if (current_layer.output == layer_output_enum.splat) {
					// calc substitution not used
					if (!edge_blur_splatmap) {
						for (count_value = 0; count_value < preterrain.splat.Length; count_value++) {
							// zero check
							if (preterrain.splat_calc[count_value] * (current_layer.strength * filter_strength * subfilter_value) != 0) {
								// Splat channels follow the same zero guard per splat.
								preterrain.splat[count_value] = preterrain.splat[count_value] / (preterrain.splat_calc[count_value] * (current_layer.strength * filter_strength * subfilter_value));
							}
						}
					
					} else { 
						for (count_value = 0; count_value < 4; count_value++)
						{
							
							// break to keep splat_alpha * 4 in length
							if (count_value > preterrain.splat.Length -1) 
							break;
							// zero check
							if (image_value[count_value] * (current_layer.strength * filter_strength * subfilter_value) != 0) {
							preterrain.splat[current_layer.splat_output.splat[count_value]] = preterrain.splat[current_layer.splat_output.splat[count_value]] / (image_value[count_value] * (current_layer.strength * filter_strength * subfilter_value));
							}
						}
					}
				} else if (current_layer.output == layer_output_enum.grass) {

					for (count_value = 0; count_value < current_layer.grass_output.grass.Count; count_value++) {
						// zero check
						if (current_layer.grass_output.grass_calc[count_value] * (current_layer.strength * subfilter_value) != 0) {
						preterrain.grass[current_layer.grass_output.grass[count_value].prototypeindex] = preterrain.grass[current_layer.grass_output.grass[count_value].prototypeindex] / current_layer.grass_output.grass_calc[count_value] * (current_layer.strength * subfilter_value);
						}
					}
				}
			}
		}
		// average
		else if (filter.output == condition_output_enum.average) 
		{
			if (current_layer.output == layer_output_enum.heightmap) {
				// Average divides each contribution by the number of filters in the layer
				// prefilter; three filters with input 0.6 at full weight sum to 0.6.
				filter_value += filter_input * filter_strength * subfilter_value / current_layer.prefilter.filter_index.Count;
			} else {
				filter_value += filter_input / current_layer.prefilter.filter_index.Count;
			}
			
			// filter combine value
			if (filter.combine) {
				filter_combine = filter_value - filter_combine_start;
			} 
			
			else {
			
				// output all preChannels
				// output color
				if (current_layer.output == layer_output_enum.color) {
					// Color filter use color output
					for (count_value = 0; count_value < 3; count_value++) {
					// Color and the other channels use the same division by filter count, so equal
					// inputs add up to one full-weight contribution.
					preterrain.color[count_value] = preterrain.color[count_value] + value[count_value] * (current_layer.strength * filter_strength * subfilter_value)/current_layer.prefilter.filter_index.Count;
					}
				} 
				
				// output splat
				if (current_layer.output == layer_output_enum.splat) {
					// calc substitution not used
					if (!edge_blur_splatmap) {
						for (count_value = 0; count_value < preterrain.splat.Length; count_value++) {
							preterrain.splat[count_value] = preterrain.splat[count_value] + preterrain.splat_calc[count_value] * (current_layer.strength * filter_strength * subfilter_value)/current_layer.prefilter.filter_index.Count;
							}
					
					} else {

						for (count_value = 0; count_value < 4; count_value++)
						{
							
							// break to keep splat_alpha * 4 in length
							if (count_value > preterrain.splat.Length -1) 
							break;
							preterrain.splat[current_layer.splat_output.splat[count_value]] = preterrain.splat[current_layer.splat_output.splat[count_value]] + image_value[count_value] * (current_layer.strength * filter_strength * subfilter_value)/current_layer.prefilter.filter_index.Count;
						}
					}
				} else if (current_layer.output == layer_output_enum.grass) {

					for (count_value = 0; count_value < current_layer.grass_output.grass.Count; count_value++) {
						preterrain.grass[current_layer.grass_output.grass[count_value].prototypeindex] = preterrain.grass[current_layer.grass_output.grass[count_value].prototypeindex] + current_layer.grass_output.grass_calc[count_value] * (current_layer.strength * subfilter_value)/current_layer.prefilter.filter_index.Count;
					}
				}
			}
		}
		
		// filter output difference
		else if (filter.output == condition_output_enum.difference) 
		{	
			
			if (current_layer.output == layer_output_enum.heightmap) {
				// Difference keeps the absolute gap; a running value of 0.3 against a weighted
				// input of 0.5 gives 0.2.
				filter_value = Mathf.Abs(filter_value - filter_input * filter_strength * subfilter_value);
			} else {
				filter_value = Mathf.Abs(filter_value - filter_input);
			}
			
			
			// filter combine value
			if (filter.combine) {
				filter_combine = filter_value - filter_combine_start;
			} 
			
			else {
				// output all preChannels
				// output color
				if (current_layer.output == layer_output_enum.color) {
					// Color filter use color output
					for (count_value = 0; count_value < 3; count_value++) {
					// The channels are set to their absolute difference from the weighted value.
					preterrain.color[count_value] = Mathf.Abs(preterrain.color[count_value] - value[count_value] * (current_layer.strength * filter_strength * subfilter_value));
					}
				} 
				
				// output splat
				if (current_layer.output == layer_output_enum.splat) {
					// calc substitution not used
					if (!edge_blur_splatmap) {
						for (count_value = 0; count_value < preterrain.splat.Length; count_value++) {
							preterrain.splat[count_value] = Mathf.Abs(preterrain.splat[count_value] - preterrain.splat_calc[count_value] * (current_layer.strength * filter_strength * subfilter_value));
						}
					
					} else {
						for (count_value = 0; count_value < 4; count_value++)
						{
							
							// break to keep splat_alpha * 4 in length
							if (count_value > preterrain.splat.Length -1) 
							break;
							preterrain.splat[current_layer.splat_output.splat[count_value]] = Mathf.Abs(preterrain.splat[current_layer.splat_output.splat[count_value]] - image_value[count_value] * (current_layer.strength * filter_strength * subfilter_value));
						}
					}
				} else if (current_layer.output == layer_output_enum.grass) {

					for (count_value = 0; count_value < current_layer.grass_output.grass.Count; count_value++) {
						preterrain.grass[current_layer.grass_output.grass[count_value].prototypeindex] = Mathf.Abs(preterrain.grass[current_layer.grass_output.grass[count_value].prototypeindex] - current_layer.grass_output.grass_calc[count_value] * (current_layer.strength * subfilter_value));
					}
				}
			}
		}
		
		//get maximum
		else if (filter.output == condition_output_enum.max) 
		{	
			
			// The weighted input is compared even on non-heightmap layers, where the raw input is
			// stored. An input of 0.8 at strength 0.5 is compared as 0.4 and, if it wins, stores
			// 0.8.
			if (filter_input * filter_strength * subfilter_value > filter_value) {
				
				if (current_layer.output == layer_output_enum.heightmap) {
					filter_value = filter_input * filter_strength * subfilter_value;
				} else {
					filter_value = filter_input;
				}
				
				// filter combine value
				if (filter.combine) {
					filter_combine = filter_value - filter_combine_start;
				} 
				
				else {
					// output all preChannels
					// output color
					if (current_layer.output == layer_output_enum.color) {
						// Color filter use color output
						for (count_value = 0; count_value < 3; count_value++) {
						// Max replaces the channels instead of accumulating, and writes them only
						// when a new maximum is found.
						preterrain.color[count_value] = value[count_value] * (current_layer.strength * filter_strength * subfilter_value);
						}
					}
					
					// output splat
					if (current_layer.output == layer_output_enum.splat) {
						// calc substitution not used
						if (!edge_blur_splatmap) {
							for (count_value = 0; count_value < preterrain.splat.Length; count_value++) {
								preterrain.splat[count_value] = preterrain.splat_calc[count_value] * (current_layer.strength * filter_strength * subfilter_value);
							}
						
						} else {
							for (count_value = 0; count_value < 4; count_value++)
							{
								
								// break to keep splat_alpha * 4 in length
								if (count_value > preterrain.splat.Length -1) 
								break;
								preterrain.splat[current_layer.splat_output.splat[count_value]] = image_value[count_value] * (current_layer.strength * filter_strength * subfilter_value);
							}
						}
					}
					
					// Grass is a separate check here, written only when this filter set a new
					// maximum.
					if (current_layer.output == layer_output_enum.grass) {

						for (count_value = 0; count_value < current_layer.grass_output.grass.Count; count_value++) {
							preterrain.grass[current_layer.grass_output.grass[count_value].prototypeindex] = current_layer.grass_output.grass_calc[count_value] * (current_layer.strength * subfilter_value);
						}
					}
				}
			}
		}
		
		// get minimum
		else if (filter.output == condition_output_enum.min) 
		{	
			
			// Mirrors max: a smaller weighted input replaces the value and overwrites the
			// channels.
			if (filter_input * filter_strength * subfilter_value < filter_value) {
				
				if (current_layer.output == layer_output_enum.heightmap) {
					filter_value = filter_input * filter_strength * subfilter_value;
				} else {
					filter_value = filter_input;
				}			
				
				// filter combine value
				if (filter.combine) {
					filter_combine = filter_value - filter_combine_start;
				} 
				
				else {
					// output all preChannels
					// output color
					if (current_layer.output == layer_output_enum.color) {
						// Color filter use color output
						for (count_value = 0; count_value < 3; count_value++) {
						// Channels are replaced by the weighted color only when a new minimum is
						// found.
						preterrain.color[count_value] = value[count_value] * (current_layer.strength * filter_strength * subfilter_value);
						}
					}

					// output splat
					if (current_layer.output == layer_output_enum.splat) {
						// calc substitution not used
						if (!edge_blur_splatmap) {
							for (count_value = 0; count_value < preterrain.splat.Length; count_value++) {
								preterrain.splat[count_value] = preterrain.splat_calc[count_value] * (current_layer.strength * filter_strength * subfilter_value);
							}
						
						} else {
							for (count_value = 0; count_value < 4; count_value++)
							{
								
								// break to keep splat_alpha * 4 in length
								if (count_value > preterrain.splat.Length -1) 
								break;
								preterrain.splat[current_layer.splat_output.splat[count_value]] = image_value[count_value] * (current_layer.strength * filter_strength * subfilter_value);
							}
						}
					}
					
					if (current_layer.output == layer_output_enum.grass) {

						for (count_value = 0; count_value < current_layer.grass_output.grass.Count; count_value++) {
							// Grass takes the weighted grass_calc directly, replacing the previous
							// count.
							preterrain.grass[current_layer.grass_output.grass[count_value].prototypeindex] = current_layer.grass_output.grass_calc[count_value] * (current_layer.strength * subfilter_value);
						}
					}
				}
			}
		}
	}
}
