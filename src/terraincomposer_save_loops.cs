/*
 * Traversal routines over the prelayer → layer → prefilter → filter → subfilter hierarchy, where
 * prefilters and presubfilters hold indices into the shared filter and subfilter lists.
 * loop_prelayer turns tokens in a command string into flags, walks every prelayer and layer, and
 * calls loop_prefilter for each tree's prefilter and then for the layer's own prefilter. The walk
 * counters count_prelayer, count_layer, count_tree, count_filter and count_subfilter, and
 * call_from, are shared fields, so loop_prefilter reads them to reach the enclosing prelayer,
 * layer and tree. In database check mode, link flags and counters are reset first, marked during
 * the walk, and unlinked entries are erased only after it ends. The other methods erase inactive
 * entries and keep select indices aligned, reset swap, copy and placed state, link placed counts
 * to script_base, unload textures, clear spawned objects, and copy or erase prelayers created by
 * objects.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class terraincomposer_save : MonoBehaviour
{
	/// <summary>
	/// The command is a string of parenthesised tokens, and each token switches on one action, so
	/// several actions can run in one pass; for example "(caf)(rsc)" closes all foldouts and also
	/// resets swap and copy selections. index is passed to loop_prefilter to find the filter or
	/// subfilter whose foldout should open. loop_inactive makes inactive layers, objects and
	/// filters get processed as well.
	/// </summary>
	public void loop_prelayer(string command, int index, bool loop_inactive)
	{
		bool link_reference_values = false, image_auto_scale = false, texture_resize_null = false, edit = false, set_values = false, unload_texture = false,
		foldout_layer = false, object_child_reset = false, render_reset = false, fix_database = false, info_database = false, check_heightmap_output = false,
		swap_select_reset = false, check_measure_normal = false, close_all_foldout = false, foldout_filter = false, foldout_subfilter = false,
		set_as_default = false, splatSync = false;

		layer_output_enum layer_output_type = layer_output_enum.heightmap;
		bool foldout_command = false;

		int ct1 = 0, ct2 = 0;

		// Tokens are matched as substrings, so their order and position in the command do not
		// matter.
		if (command.Contains("(ssc)")) { splatSync = true; }

		if (command.IndexOf("(gfc)") != -1) { }
		if (command.IndexOf("(cmn)") != -1) { check_measure_normal = true; }
		if (command.IndexOf("(rsc") != -1) { swap_select_reset = true; }
		if (command.IndexOf("(ias)") != -1) { image_auto_scale = true; }
		if (command.IndexOf("(trn)") != -1) { texture_resize_null = true; }
		if (command.IndexOf("(ed)") != -1) { edit = true; }
		if (command.IndexOf("(slv)") != -1) { set_values = true; }
		if (command.IndexOf("(ut)") != -1) { unload_texture = true; }
		if (command.IndexOf("(ocr)") != -1) { object_child_reset = true; }
		if (command.IndexOf("(asr)") != -1) { render_reset = true; }
		if (command.IndexOf("(cpo)") != -1) { link_reference_values = true; }
		if (command.IndexOf("(inf)") != -1) { info_database = true; }
		if (command.IndexOf("(eho)") != -1) { check_heightmap_output = true; }
		if (command.IndexOf("(caf)") != -1) { close_all_foldout = true; }
		if (command.IndexOf("(ff)") != -1) { foldout_filter = true; }
		if (command.IndexOf("(fs)") != -1) { foldout_subfilter = true; }
		if (command.IndexOf("(sad)") != -1) { set_as_default = true; }
		if (command.IndexOf("(fix)") != -1) { fix_database = true; }

		// Link flags and counters are reset before the walk, so the marks set during it show only
		// the references that exist now; the erase_unlinked calls at the end rely on this.
		if (fix_database || info_database)
		{
			reset_link_filter();
			reset_link_subfilter();

			settings.prelayers_linked = 0;
			settings.filters_linked = 0;
			settings.subfilters_linked = 0;
		}

		// For example "(fl)(splat)(false)" opens splat layers and closes the foldouts of every
		// other processed layer, while "(true)" closes the matching ones too. With no type token,
		// the type stays heightmap.
		if (command.IndexOf("(fl)") != -1)
		{
			if (command.IndexOf("(heightmap)") != -1) { layer_output_type = layer_output_enum.heightmap; }
			else if (command.IndexOf("(color)") != -1) { layer_output_type = layer_output_enum.color; }
			else if (command.IndexOf("(splat)") != -1) { layer_output_type = layer_output_enum.splat; }
			else if (command.IndexOf("(tree)") != -1) { layer_output_type = layer_output_enum.tree; }
			else if (command.IndexOf("(grass)") != -1) { layer_output_type = layer_output_enum.grass; }
			else if (command.IndexOf("(object)") != -1) { layer_output_type = layer_output_enum.@object; }

			if (command.IndexOf("(true)") != -1) { foldout_command = true; }
			else if (command.IndexOf("(false)") != -1) { foldout_command = false; }

			foldout_layer = true;
		}

		// count_prelayer and count_layer are fields, not locals, because loop_prefilter indexes
		// prelayers[count_prelayer].layer[count_layer] to open foldouts.
		for (count_prelayer = 0; count_prelayer < prelayers.Count; count_prelayer++)
		{
			prelayer_class current_prelayer = prelayers[count_prelayer];

			// Recomputes each prelayer's area resolution, using terrains[0] when terrains are
			// shown and the mesh variant when they are not. It then stores area_old and step_old,
			// which the later auto-scale calls in this same pass read.
			if (render_reset)
			{
				if (settings.showTerrains)
				{
					if (prelayers[count_prelayer].prearea.resolution_mode == resolution_mode_enum.Automatic) { select_automatic_step_resolution(terrains[0], prelayers[count_prelayer].prearea); }
					set_area_resolution(terrains[0], prelayers[count_prelayer].prearea);
					prelayers[count_prelayer].prearea.area_old = prelayers[count_prelayer].prearea.area;
					prelayers[count_prelayer].prearea.step_old = prelayers[count_prelayer].prearea.step;
				}
				else
				{
					select_automatic_step_resolution_mesh(prelayers[count_prelayer].prearea);
					set_area_resolution(prelayers[count_prelayer].prearea);
					prelayers[count_prelayer].prearea.area_old = prelayers[count_prelayer].prearea.area;
					prelayers[count_prelayer].prearea.step_old = prelayers[count_prelayer].prearea.step;
				}
			}

			if (swap_select_reset || close_all_foldout)
			{
				for (int ct4 = 0; ct4 < prelayers[count_prelayer].predescription.description.Count; ct4++)
				{
					if (swap_select_reset)
					{
						prelayers[count_prelayer].predescription.description[ct4].swap_text = "S";
						prelayers[count_prelayer].predescription.description[ct4].swap_select = false;
						prelayers[count_prelayer].predescription.description[ct4].copy_select = false;
					}

					if (close_all_foldout) { prelayers[count_prelayer].predescription.description[ct4].foldout = false; }
				}
			}

			if (close_all_foldout) { prelayers[count_prelayer].prearea.foldout = false; }

			for (count_layer = 0; count_layer < current_prelayer.layer.Count; count_layer++)
			{
				layer_class current_layer = current_prelayer.layer[count_layer];

				// In edit mode a layer is erased when it is inactive or when the global switch for
				// its output type (color_output, splat_output and the rest) is off. The chained
				// ifs set deactive unless the layer's output matches an enabled switch; for
				// example, a splat layer is erased while splat_output is false.
				if (edit)
				{
					bool deactive = false;

					if (!current_layer.active) { deactive = true; }
					else if (current_layer.output != layer_output_enum.color || !color_output) if (current_layer.output != layer_output_enum.splat || !splat_output) if (current_layer.output != layer_output_enum.tree || !tree_output) if (current_layer.output != layer_output_enum.grass || !grass_output) if (current_layer.output != layer_output_enum.@object || !object_output) if (current_layer.output != layer_output_enum.heightmap || !heightmap_output) { deactive = true; }

					if (deactive)
					{
						erase_layer(current_prelayer, count_layer, 0, 0, false, true, false);
						// Steps back after erasing, so the layer that shifts into this slot is not
						// skipped.
						count_layer--;
						continue;
					}
					else
					{
						if (current_layer.output == layer_output_enum.color)
						{
							// Each inactive color range is erased, and loop_prefilter_index
							// removes or renumbers the image-filter select entries that pointed at
							// that output slot. ct-- then revisits the shifted slot.
							for (int ct1_1 = 0; ct1_1 < current_layer.color_output.precolor_range.Count; ct1_1++) for (int ct = 0; ct < current_layer.color_output.precolor_range[ct1_1].color_range.Count; ct++) if (!current_layer.color_output.precolor_range[ct1_1].color_range_value.active[ct])
									{
										current_layer.color_output.precolor_range[ct1_1].erase_color_range(ct);
										loop_prefilter_index(current_layer.prefilter, ct);
										ct--;
									}
						}
						else if (current_layer.output == layer_output_enum.splat)
						{
							for (ct1 = 0; ct1 < current_layer.splat_output.splat.Count; ct1++)
							{
								// A splat entry is also removed when its prototype index is past
								// terrains[0]'s splat prototypes; with 3 prototypes, a value of 3
								// exceeds 2 and is erased.
								if (!current_layer.splat_output.splat_value.active[ct1] || current_layer.splat_output.splat[ct1] > terrains[0].terrain.terrainData.splatPrototypes.Length - 1)
								{
									current_layer.splat_output.erase_splat(ct1);
									loop_prefilter_index(current_layer.prefilter, ct1);
									ct1--;
								}
							}
						}
						else if (current_layer.output == layer_output_enum.grass)
						{
							for (int ct3 = 0; ct3 < current_layer.grass_output.grass_value.active.Count; ct3++)
							{
								// Same rule for grass against detailPrototypes; the loop bound is
								// the count of the active flags list.
								if (!current_layer.grass_output.grass_value.active[ct3] || current_layer.grass_output.grass[ct3].prototypeindex > terrains[0].terrain.terrainData.detailPrototypes.Length - 1)
								{
									current_layer.grass_output.erase_grass(ct3);
									loop_prefilter_index(current_layer.prefilter, ct3);
									ct3--;
								}
							}
						}
					}
				}

				// Passes the master terrain's splat prototype count to each layer's custom splat
				// data.
				if (splatSync) { current_layer.splat_output.SyncSplatCustom(masterTerrain.splatPrototypes.Count); }

				// Clears selection state, the placed counts and placed text for the layer, its
				// trees and its objects, whether the layer is active or not.
				if (swap_select_reset)
				{
					current_layer.swap_text = "S";
					current_layer.swap_select = false;
					current_layer.copy_select = false;

					current_layer.tree_output.placed = 0;
					current_layer.object_output.placed = 0;
					current_layer.text_placed = string.Empty;

					for (ct1 = 0; ct1 < current_layer.tree_output.tree.Count; ct1++)
					{
						current_layer.tree_output.tree[ct1].placed = 0;
					}

					for (ct2 = 0; ct2 < current_layer.object_output.@object.Count; ct2++)
					{
						current_layer.object_output.@object[ct2].placed = 0;
					}
				}

				if (close_all_foldout)
				{
					current_layer.foldout = false;
					current_layer.tree_output.foldout = false;

					for (ct1 = 0; ct1 < current_layer.tree_output.tree.Count; ct1++)
					{
						current_layer.tree_output.tree[ct1].foldout = false;
						current_layer.tree_output.tree[ct1].scale_foldout = false;
						current_layer.tree_output.tree[ct1].distance_foldout = false;
						current_layer.tree_output.tree[ct1].data_foldout = false;
						current_layer.tree_output.tree[ct1].precolor_range.foldout = false;
					}

					current_layer.object_output.foldout = false;

					for (ct2 = 0; ct2 < current_layer.object_output.@object.Count; ct2++)
					{
						current_layer.object_output.@object[ct2].foldout = false;
						current_layer.object_output.@object[ct2].data_foldout = false;
						current_layer.object_output.@object[ct2].transform_foldout = false;
						current_layer.object_output.@object[ct2].settings_foldout = false;
						current_layer.object_output.@object[ct2].distance_foldout = false;
						current_layer.object_output.@object[ct2].rotation_foldout = false;
						current_layer.object_output.@object[ct2].rotation_map_foldout = false;
					}
				}

				// Everything below runs only for active layers, unless loop_inactive is set.
				if (current_layer.active || loop_inactive)
				{
					// heightmap_output_layer and smooth_command are only ever set to true here, so
					// they record whether any processed heightmap layer exists, or any such layer
					// with smoothing.
					if (check_heightmap_output)
					{
						if (current_layer.output == layer_output_enum.heightmap)
						{
							if (current_layer.smooth) { smooth_command = true; }
							heightmap_output_layer = true;
						}
					}

					if (foldout_layer) { if (current_layer.output == layer_output_type) { if (foldout_command) { current_layer.foldout = false; } else { current_layer.foldout = true; } } else { current_layer.foldout = false; } }

					// Trees are walked for every layer, whatever its output type. In edit mode a
					// tree is kept only if it is active and its prototype index fits terrains[0]'s
					// tree prototypes; otherwise it is erased, its select entries are fixed up,
					// and ct1-- with continue revisits the slot.
					for (ct1 = 0; ct1 < current_layer.tree_output.tree.Count; ct1++)
					{
						if (edit)
						{
							if (current_layer.tree_output.tree_value.active[ct1] && current_layer.tree_output.tree[ct1].prototypeindex <= terrains[0].terrain.terrainData.treePrototypes.Length - 1)
							{
								erase_deactive_color_range(current_layer.tree_output.tree[ct1].precolor_range);
							}
							else
							{
								current_layer.tree_output.erase_tree(ct1, this);
								loop_prefilter_index(current_layer.prefilter, ct1);
								ct1--;
								continue;
							}
						}

						// call_from = 1 and count_tree let loop_prefilter open this tree's foldout
						// when the searched filter is found in the tree's prefilter.
						call_from = 1; count_tree = ct1;
						loop_prefilter(current_layer.tree_output.tree[ct1].prefilter, index, fix_database, info_database, loop_inactive, image_auto_scale, texture_resize_null, unload_texture, edit, set_values, swap_select_reset, check_measure_normal, close_all_foldout, foldout_filter, foldout_subfilter, set_as_default);
					}

					if (current_layer.output == layer_output_enum.@object)
					{
						for (ct2 = 0; ct2 < current_layer.object_output.@object.Count; ct2++)
						{
							if (edit)
							{
								// Objects are erased in edit mode when inactive or when object1 is
								// missing, which Unity's overloaded bool test reports as false.
								if (!current_layer.object_output.object_value.active[ct2] || !current_layer.object_output.@object[ct2].object1)
								{
									erase_object(prelayers[count_prelayer].layer[count_layer].object_output, ct2);
									loop_prefilter_index(current_layer.prefilter, ct2);
									ct2--;
									continue;
								}
							}

							object_class current_object1 = current_layer.object_output.@object[ct2];

							// Checks objects that created a prelayer. An index past the prelayer
							// list is logged and cleared to -1 only in fix mode. A valid index
							// marks that prelayer linked in fix mode, or increments
							// prelayers_linked in info mode.
							if (fix_database || info_database)
							{
								if (current_object1.prelayer_created)
								{
									if (current_object1.prelayer_index > prelayers.Count - 1)
									{
										if (!info_database)
										{
											Debug.Log("Prelayer reference -> " + current_object1.prelayer_index + " not found, erasing reference entry...");
											current_object1.prelayer_created = false;
											current_object1.prelayer_index = -1;
										}
									}
									else
									{
										if (!info_database) { prelayers[current_object1.prelayer_index].linked = true; }
										else { settings.prelayers_linked += 1; }
									}
								}
							}

							//Apply changes to scene objects 
							if (current_layer.object_output.object_value.active[ct2] && object_output || loop_inactive)
							{
								// Reached when the object entry is active and object_output is on,
								// or whenever loop_inactive is set, because && binds before ||.
								if (link_reference_values)
								{
									if (object_child_reset) { create_object_child_list(current_object1); }
									if (current_object1.parent_clear || loop_inactive) { clear_parent_object(current_object1); }
								}
							}

							// Uses the prelayer's area_old, which render_reset refreshed earlier
							// in this same pass when that token was given.
							if (current_object1.rotation_map.active) { current_object1.rotation_map.preimage.set_image_auto_scale(terrains[0], prelayers[count_prelayer].prearea.area_old, 0); }
						}
					}

					// call_from is reset so the layer's own prefilter is not treated as a tree's
					// prefilter when foldouts are opened.
					call_from = 0;
					loop_prefilter(current_layer.prefilter, index, fix_database, info_database, loop_inactive, image_auto_scale, texture_resize_null, unload_texture, edit, set_values, swap_select_reset, check_measure_normal, close_all_foldout, foldout_filter, foldout_subfilter, set_as_default);
				}
			}
		}

		// Runs only after the whole walk, since filters, subfilters and prelayers are marked
		// linked during it; fix_database is passed on to each erase call.
		if (info_database || fix_database)
		{
			erase_unlinked_prelayer(fix_database);
			erase_unlinked_filter(fix_database);
			erase_unlinked_subfilter(fix_database);
		}
	}

	/// <summary>
	/// Walks the filter indices of one prefilter and, for each processed filter, its subfilter
	/// indices. The parameters mirror loop_prelayer's flags: erase_deactive is edit,
	/// store_last_values is set_values, and reset_swap_copy is swap_select_reset. The foldout steps
	/// read count_prelayer, count_layer, count_tree and call_from, so those must be set by the
	/// caller.
	/// </summary>
	public void loop_prefilter(prefilter_class prefilter1, int index, bool fix_database, bool info_database, bool loop_inactive, bool image_auto_scale, bool texture_resize_null, bool unload_texture, bool erase_deactive, bool store_last_values, bool reset_swap_copy, bool check_measure_normal, bool close_all_foldout, bool foldout_filter, bool foldout_subfilter, bool set_as_default)
	{
		if (close_all_foldout) { prefilter1.foldout = false; }

		for (count_filter = 0; count_filter < prefilter1.filter_index.Count; count_filter++)
		{
			// An index past the filter list yields null rather than throwing here.
			filter_class current_filter1 = prefilter1.filter_index[count_filter] < filter.Count ? filter[prefilter1.filter_index[count_filter]] : null;

			// An inactive filter is removed from this prefilter, and count_filter-- makes the next
			// filter, which shifts into the slot, get processed. Active filters lose their
			// inactive color ranges and curves.
			if (erase_deactive)
			{
				if (!current_filter1.active) { erase_filter(count_filter, prefilter1); count_filter--; continue; }
				else { erase_deactive_color_range(current_filter1.preimage.precolor_range); erase_deactive_animation_curve(current_filter1.precurve_list); }
			}

			// A dangling index is logged; fix mode erases the reference, while info mode just
			// skips it. A filter already marked linked is shared by two prefilters, so fix mode
			// appends a copy and points this prefilter at it. For example, if two prefilters both
			// list filter 5, the second one ends up with a new index of filter.Count - 1.
			if (fix_database || info_database)
			{
				if (prefilter1.filter_index[count_filter] > filter.Count - 1)
				{
					Debug.Log("Filter reference -> " + prefilter1.filter_index[count_filter] + " not found, erasing reference entry...");
					if (!info_database) { erase_filter_reference(prefilter1, count_filter); count_filter--; }
					continue;
				}
				else
				{
					if (filter[prefilter1.filter_index[count_filter]].linked)
					{
						Debug.Log("Filter double linked -> " + prefilter1.filter_index[count_filter]);
						if (fix_database)
						{
							filter.Add(new filter_class());
							filter[filter.Count - 1] = copy_filter(filter[prefilter1.filter_index[count_filter]], true);
							prefilter1.filter_index[count_filter] = filter.Count - 1;
							continue;
						}
					}
					else
					{
						filter[prefilter1.filter_index[count_filter]].linked = true;

						if (filter[prefilter1.filter_index[count_filter]].linked) { settings.filters_linked += 1; }
					}
				}
			}

			// When this filter's index equals the searched index, every enclosing foldout is
			// opened (description group, prelayer, layer, tree when reached from a tree, prefilter
			// and filter), so the filter becomes visible.
			if (foldout_filter)
				if (prefilter1.filter_index[count_filter] == index)
				{
					// A result of -1 means no description entry is opened.
					int description_index = get_layer_description(prelayers[count_prelayer], count_layer);
					if (description_index != -1) { prelayers[count_prelayer].predescription.description[description_index].foldout = true; }
					prelayers[count_prelayer].foldout = true;
					prelayers[count_prelayer].layer[count_layer].foldout = true;
					if (call_from == 1) { prelayers[count_prelayer].layer[count_layer].tree_output.foldout = true; prelayers[count_prelayer].layer[count_layer].tree_output.tree[count_tree].foldout = true; }
					prefilter1.foldout = true;
					current_filter1.foldout = true;
				}

			if (set_as_default) { for (int ct3 = 0; ct3 < current_filter1.precurve_list.Count; ct3++) { current_filter1.precurve_list[ct3].set_as_default(); } }

			if (close_all_foldout)
			{
				filter[prefilter1.filter_index[count_filter]].foldout = false;
				filter[prefilter1.filter_index[count_filter]].presubfilter.foldout = false;
			}

			if (reset_swap_copy)
			{
				filter[prefilter1.filter_index[count_filter]].swap_text = "S";
				filter[prefilter1.filter_index[count_filter]].swap_select = false;
				filter[prefilter1.filter_index[count_filter]].copy_select = false;
			}

			// measure_normal is only set to true here, when an active Direction filter is seen.
			if (check_measure_normal)
			{
				if (current_filter1.active && !measure_normal)
				{
					if (current_filter1.type == condition_type_enum.Direction) { measure_normal = true; }
				}
			}

			// The rest runs only for active filters, unless loop_inactive is set.
			if (current_filter1.active || loop_inactive)
			{
				// Image auto-scale uses terrains[0]'s area_old when the prelayer's area is
				// inactive, and the prelayer's own area_old otherwise.
				if (image_auto_scale)
					if (current_filter1.preimage.image_auto_scale)
						if (settings.showTerrains)
						{
							if (!prelayers[count_prelayer].prearea.active) current_filter1.preimage.set_image_auto_scale(terrains[0], terrains[0].prearea.area_old, 0);
							else current_filter1.preimage.set_image_auto_scale(terrains[0], prelayers[count_prelayer].prearea.area_old, 0);
						}

				// Null image slots are skipped by Unity's bool test before Resources.UnloadAsset.
				if (unload_texture) if (current_filter1.preimage.image.Count > 0) for (int i1 = 0; i1 < current_filter1.preimage.image.Count; i1++) if (current_filter1.preimage.image[i1])
						{
							Resources.UnloadAsset(current_filter1.preimage.image[i1]);
						}

				// Cleared before the subfilter loop and set again below if any processed subfilter
				// is in strength mode, so it is recomputed on each pass.
				current_filter1.sub_strength_set = false;

				// Subfilters follow the same erase, check, foldout and reset steps as filters,
				// against the shared subfilter list.
				for (count_subfilter = 0; count_subfilter < current_filter1.presubfilter.subfilter_index.Count; count_subfilter++)
				{
					subfilter_class current_subfilter1 = current_filter1.presubfilter.subfilter_index[count_subfilter] < subfilter.Count ? subfilter[current_filter1.presubfilter.subfilter_index[count_subfilter]] : null;

					if (erase_deactive)
					{
						if (!current_subfilter1.active) { erase_subfilter(count_subfilter, current_filter1.presubfilter); count_subfilter--; continue; }
						else
						{
							erase_deactive_animation_curve(current_subfilter1.precurve_list);
							erase_deactive_color_range(current_subfilter1.preimage.precolor_range);
						}
					}

					if (fix_database || info_database)
					{
						if (current_filter1.presubfilter.subfilter_index[count_subfilter] > subfilter.Count - 1)
						{
							Debug.Log("Subfilter reference -> " + current_filter1.presubfilter.subfilter_index[count_subfilter] + " not found, erasing reference entry...");
							if (!info_database) { erase_subfilter_reference(current_filter1.presubfilter, count_subfilter); count_subfilter--; }
							continue;
						}
						else
						{
							if (subfilter[current_filter1.presubfilter.subfilter_index[count_subfilter]].linked)
							{
								Debug.Log("Subfilter double linked -> " + current_filter1.presubfilter.subfilter_index[count_subfilter]);

								if (fix_database)
								{
									subfilter.Add(new subfilter_class());
									subfilter[subfilter.Count - 1] = copy_subfilter(subfilter[current_filter1.presubfilter.subfilter_index[count_subfilter]]);
									current_filter1.presubfilter.subfilter_index[count_subfilter] = subfilter.Count - 1;
									continue;
								}
							}
							else
							{
								subfilter[current_filter1.presubfilter.subfilter_index[count_subfilter]].linked = true;
								if (filter[prefilter1.filter_index[count_filter]].linked) { settings.subfilters_linked += 1; }
							}
						}
					}

					if (foldout_subfilter)
						if (current_filter1.presubfilter.subfilter_index[count_subfilter] == index)
						{
							int description_index = get_layer_description(prelayers[count_prelayer], count_layer);
							if (description_index != -1) { prelayers[count_prelayer].predescription.description[description_index].foldout = true; }
							prelayers[count_prelayer].foldout = true;
							prelayers[count_prelayer].layer[count_layer].foldout = true;
							if (call_from == 1) { prelayers[count_prelayer].layer[count_layer].tree_output.foldout = true; prelayers[count_prelayer].layer[count_layer].tree_output.tree[count_tree].foldout = true; }
							prefilter1.foldout = true;
							current_subfilter1.foldout = true;
							current_filter1.foldout = true;
							current_filter1.presubfilter.foldout = true;
						}

					if (set_as_default) { current_subfilter1.precurve.set_as_default(); current_subfilter1.prerandom_curve.set_as_default(); }

					if (close_all_foldout)
					{
						subfilter[current_filter1.presubfilter.subfilter_index[count_subfilter]].foldout = false;
					}

					if (check_measure_normal)
					{
						if (current_subfilter1.active && !measure_normal)
						{
							if (current_subfilter1.type == condition_type_enum.Direction) { measure_normal = true; }
						}
					}

					if (reset_swap_copy)
					{
						subfilter[current_filter1.presubfilter.subfilter_index[count_subfilter]].swap_text = "S";
						subfilter[current_filter1.presubfilter.subfilter_index[count_subfilter]].swap_select = false;
						subfilter[current_filter1.presubfilter.subfilter_index[count_subfilter]].copy_select = false;
					}

					// The foldout, default, swap-reset and measure-normal steps above still run
					// for inactive subfilters; only the steps below are skipped.
					if (!current_subfilter1.active && !loop_inactive)
					{
						continue;
					}

					if (image_auto_scale)
						if (current_subfilter1.preimage.image_auto_scale)
							if (settings.showTerrains)
							{
								if (!prelayers[count_prelayer].prearea.active) current_subfilter1.preimage.set_image_auto_scale(terrains[0], terrains[0].prearea.area_old, 0);
								else current_subfilter1.preimage.set_image_auto_scale(terrains[0], prelayers[count_prelayer].prearea.area_old, 0);
							}

					if (current_subfilter1.mode == subfilter_mode_enum.strength) { current_filter1.sub_strength_set = true; }

					// Buffers are allocated once per filter, guarded by last_value_declared, and
					// only for subfilters not in strength mode. In world mode the y length is area
					// width / step + 1, for example 1000 / 10 + 1 = 101; otherwise it is terrain
					// width / step + 2, for example 1000 / 10 + 2 = 102.
					if (store_last_values)
						if (current_subfilter1.mode != subfilter_mode_enum.strength)
							if (!current_filter1.last_value_declared)
							{
								current_filter1.last_value_x = new float[1];

								if (generate_world_mode)
								{
									current_filter1.last_value_y = new float[(int)(prelayers[count_prelayer].prearea.area.width / prelayers[count_prelayer].prearea.step.x + 1)];
								}
								else
								{
									current_filter1.last_value_y = new float[(int)(terrains[0].size.x / terrains[0].prearea.step.x + 2)];
								}
								current_filter1.last_pos_x = 4097f;
								current_filter1.last_value_declared = true;
							}

					if (unload_texture)
					{
						for (int i1 = 0; i1 < current_subfilter1.preimage.image.Count; i1++)
						{
							if (current_subfilter1.preimage.image[i1])
							{
								Resources.UnloadAsset(current_subfilter1.preimage.image[i1]);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Width is the terrain's x size and height its z size. A zero Rect is returned when the
	/// terrain or its data is missing.
	/// </summary>
	public Rect get_terrain_size(int terrain_index)
	{
		Rect size = new Rect();

		if (terrains[terrain_index].terrain && terrains[terrain_index].terrain.terrainData)
		{
			size.width = terrains[terrain_index].terrain.terrainData.size.x;
			size.height = terrains[terrain_index].terrain.terrainData.size.z;
		}

		return size;
	}

	/// <summary>
	/// Multiplies terrains[0]'s tile size by its tile counts, for example 500 × 4 tiles = 2000
	/// wide; the other terrains are not read.
	/// </summary>
	public Rect get_total_terrain_size()
	{
		Rect size = new Rect();

		if (terrains[0].terrain && terrains[0].terrain.terrainData)
		{
			size.width = terrains[0].terrain.terrainData.size.x * terrains[0].tiles.x;
			size.height = terrains[0].terrain.terrainData.size.z * terrains[0].tiles.y;
		}

		return size;
	}

	/// <summary>
	/// Called after output slot index is removed from a layer. In each image filter in select mode,
	/// color ranges that map to that slot are erased and those that map to higher slots are shifted
	/// down by one. For example, removing 1 erases the ranges at 1, renumbers 2→1 and 3→2, and
	/// leaves 0 alone.
	/// </summary>
	public void loop_prefilter_index(prefilter_class prefilter1, int index)
	{
		for (int ct1 = 0; ct1 < prefilter1.filter_index.Count; ct1++)
		{
			if (filter[prefilter1.filter_index[ct1]].type == condition_type_enum.Image)
				if (filter[prefilter1.filter_index[ct1]].preimage.select_mode == select_mode_enum.select)
					for (int ct2 = 0; ct2 < filter[prefilter1.filter_index[ct1]].preimage.precolor_range.color_range.Count; ct2++)
					{
						if (filter[prefilter1.filter_index[ct1]].preimage.precolor_range.color_range[ct2].select_output == index)
						{
							filter[prefilter1.filter_index[ct1]].preimage.precolor_range.erase_color_range(ct2);
							ct2--;
						}
						else
						{
							if (filter[prefilter1.filter_index[ct1]].preimage.precolor_range.color_range[ct2].select_output > index)
							{
								filter[prefilter1.filter_index[ct1]].preimage.precolor_range.color_range[ct2].select_output--;
							}
						}
					}
		}
	}

	/// <summary>
	/// Switches every filter in the prefilter to free select mode.
	/// </summary>
	public void disable_prefilter_select_mode(prefilter_class prefilter1)
	{
		for (int ct1 = 0; ct1 < prefilter1.filter_index.Count; ct1++)
		{
			filter[prefilter1.filter_index[ct1]].preimage.select_mode = select_mode_enum.free;
		}
	}

	/// <summary>
	/// Runs only when script_base is set. For active tree and object layers, it zeroes the placed
	/// counts and points each placed_reference at the entry with the same prelayer, layer and item
	/// indices in script_base, so script_base must have at least the same structure.
	/// </summary>
	public void link_placed_reference()
	{
		if (script_base)
		{
			int ct0 = 0, ct1 = 0, ct2 = 0;

			for (int ct = 0; ct < prelayers.Count; ct++)
			{
				for (ct0 = 0; ct0 < prelayers[ct].layer.Count; ct0++)
				{
					if (prelayers[ct].layer[ct0].active)
					{
						if (prelayers[ct].layer[ct0].output == layer_output_enum.tree)
						{
							prelayers[ct].layer[ct0].tree_output.placed = 0;
							prelayers[ct].layer[ct0].tree_output.placed_reference = script_base.prelayers[ct].layer[ct0].tree_output;

							for (ct1 = 0; ct1 < prelayers[ct].layer[ct0].tree_output.tree.Count; ct1++)
							{
								prelayers[ct].layer[ct0].tree_output.tree[ct1].placed = 0;
								prelayers[ct].layer[ct0].tree_output.tree[ct1].placed_reference = script_base.prelayers[ct].layer[ct0].tree_output.tree[ct1];
							}
						}

						if (prelayers[ct].layer[ct0].output == layer_output_enum.@object)
						{
							prelayers[ct].layer[ct0].object_output.placed = 0;
							prelayers[ct].layer[ct0].object_output.placed_reference = script_base.prelayers[ct].layer[ct0].object_output;

							// For line placement, the first line's points in script_base are
							// refilled with point_length zero vectors. Auto-scale uses the
							// prelayer's area in world mode or for prelayers after the first, and
							// terrains[0]'s area otherwise.
							if (prelayers[ct].layer[ct0].object_output.object_mode == object_mode_enum.LinePlacement)
							{
								script_base.prelayers[ct].layer[ct0].object_output.line_placement.line_list[0].points.Clear();

								for (int ct3 = 0; ct3 < prelayers[ct].layer[ct0].object_output.line_placement.line_list[0].point_length; ct3++) script_base.prelayers[ct].layer[ct0].object_output.line_placement.line_list[0].points.Add(new Vector3(0, 0, 0));

								if (prelayers[ct].layer[ct0].object_output.line_placement.preimage.image_auto_scale)
									if (settings.showTerrains)
									{
										if (generate_world_mode || ct > 0) prelayers[ct].layer[ct0].object_output.line_placement.preimage.set_image_auto_scale(terrains[0], prelayers[ct].prearea.area_old, 0);
										else prelayers[ct].layer[ct0].object_output.line_placement.preimage.set_image_auto_scale(terrains[0], terrains[0].prearea.area_old, 0);
									}

								line_output = true;
							}

							for (ct2 = 0; ct2 < prelayers[ct].layer[ct0].object_output.@object.Count; ct2++)
							{
								prelayers[ct].layer[ct0].object_output.@object[ct2].placed = 0;
								prelayers[ct].layer[ct0].object_output.@object[ct2].placed_reference = script_base.prelayers[ct].layer[ct0].object_output.@object[ct2];
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Erases inactive color ranges, stepping back after each one so the shifted entry is checked.
	/// </summary>
	public void erase_deactive_color_range(precolor_range_class precolor_range)
	{
		for (int ct = 0; ct < precolor_range.color_range.Count; ct++)
		{
			if (!precolor_range.color_range_value.active[ct])
			{
				precolor_range.erase_color_range(ct);
				ct--;
			}
		}
	}

	/// <summary>
	/// Same removal pattern for inactive animation curves.
	/// </summary>
	public void erase_deactive_animation_curve(List<animation_curve_class> precurve_list)
	{
		for (int ct = 0; ct < precurve_list.Count; ct++)
		{
			if (!precurve_list[ct].active)
			{
				erase_animation_curve(precurve_list, ct);
				ct--;
			}
		}
	}

	/// <summary>
	/// With parentObjectsTerrain, every child named "Objects" under every terrain is destroyed, and
	/// ct2-- accounts for the child list shrinking. Otherwise, when parent_clear is set, every
	/// descendant of the object's parent is destroyed, including inactive ones, while the parent
	/// itself is kept.
	/// </summary>
	public void clear_parent_object(object_class current_object1)
	{
		if (settings.parentObjectsTerrain)
		{
			for (int ct1 = 0; ct1 < terrains.Count; ct1++)
			{
				for (int ct2 = 0; ct2 < terrains[ct1].terrain.transform.childCount; ct2++)
				{
					Transform trans = terrains[ct1].terrain.transform.GetChild(ct2);

					if (trans.name == "Objects")
					{
						DestroyImmediate(trans.gameObject);
						ct2--;
					}
				}
			}
		}
		else
		{
			Transform root = current_object1.parent;

			if (root)
			{
				if (current_object1.parent_clear)
				{
					// GetComponentsInChildren includes the root's own Transform, so the root is
					// recognised by instance ID and kept.
					int instanceID = root.gameObject.GetInstanceID();

					Transform[] ts = root.GetComponentsInChildren<Transform>(true);


					if (!ReferenceEquals(ts, null))
					{
						IEnumerator enumerator = ts.GetEnumerator();

						while (enumerator.MoveNext())
						{
							object obj;
							object o = obj = enumerator.Current;

							if (!(o is Transform))
							{
								obj = Boo.Lang.Runtime.RuntimeServices.Coerce(o, typeof(Transform));
							}

							Transform trans = (Transform)obj;

							// A descendant already destroyed with an ancestor earlier in the array
							// tests false here and is skipped.
							if (trans)
							{
								if (trans.gameObject.GetInstanceID() != instanceID)
								{
									DestroyImmediate(trans.gameObject);
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Unloads every image of every filter and subfilter. When terrains are shown, it also drops
	/// the splat_alpha references of terrains that have splat prototypes.
	/// </summary>
	public void unload_textures1()
	{
		int ct0 = 0;
		for (int ct = 0; ct < filter.Count; ct++)
		{
			for (ct0 = 0; ct0 < filter[ct].preimage.image.Count; ct0++) { if (filter[ct].preimage.image[ct0]) { Resources.UnloadAsset(filter[ct].preimage.image[ct0]); } }
		}

		for (int ct = 0; ct < subfilter.Count; ct++)
		{
			for (ct0 = 0; ct0 < subfilter[ct].preimage.image.Count; ct0++) { if (subfilter[ct].preimage.image[ct0]) { Resources.UnloadAsset(subfilter[ct].preimage.image[ct0]); } }
		}

		if (settings.showTerrains)
		{
			for (int ct = 0; ct < terrains.Count; ct++)
				if (terrains[ct].terrain.terrainData.splatPrototypes.Length > 0)
					for (int ct1 = 0; ct1 < terrains[ct].splat_alpha.Length; ct1++)
						if (terrains[ct].splat_alpha[ct1]) { terrains[ct].splat_alpha[ct1] = null; }
		}
	}

	/// <summary>
	/// Command 1 gives each prelayer created by this layer's objects its own copy. add_prelayer
	/// appends a slot, the copy replaces it, the object and copy are re-indexed, and the copy's
	/// layers are recursed into so nested prelayers are copied too. Command -1 erases the
	/// referenced prelayers, and any other value does nothing.
	/// </summary>
	public void loop_layer(layer_class layer, int command)
	{
		for (int ct = 0; ct < layer.object_output.@object.Count; ct++)
		{
			if (layer.object_output.@object[ct].prelayer_created)
			{
				if (command == 1)
				{
					add_prelayer(false);
					// For example, with 3 prelayers the appended slot is index 3, so the copy goes
					// there and the object's prelayer_index becomes 3.
					int index = prelayers.Count - 1; prelayers[index] = copy_prelayer(prelayers[layer.object_output.@object[ct].prelayer_index], true); layer.object_output.@object[ct].prelayer_index = index; prelayers[index].index = index;
					prelayers[index].set_prelayer_text();

					for (int ct1 = 0; ct1 < prelayers[index].layer.Count; ct1++)
					{
						loop_layer(prelayers[index].layer[ct1], 1);
					}
				}
				else if (command == -1)
				{
					erase_prelayer(layer.object_output.@object[ct].prelayer_index);
				}
			}
		}
	}

	/// <summary>
	/// Resets selection and placed state through every layer of the prelayer that this object
	/// created.
	/// </summary>
	public void loop_object_copy(object_class @object)
	{
		if (@object.prelayer_created)
		{
			for (int ct = 0; ct < prelayers[@object.prelayer_index].layer.Count; ct++)
			{
				loop_layer_copy(prelayers[@object.prelayer_index].layer[ct]);
			}
		}
	}

	/// <summary>
	/// Clears swap and copy selection and placed counts for the layer's objects, color ranges,
	/// trees and the layer itself. It recurses into the layers of prelayers created by its objects.
	/// </summary>
	public void loop_layer_copy(layer_class layer)
	{
		for (int ct = 0; ct < layer.object_output.@object.Count; ct++)
		{
			layer.object_output.@object[ct].swap_select = false;
			layer.object_output.@object[ct].copy_select = false;
			layer.object_output.@object[ct].swap_text = "S";
			layer.object_output.@object[ct].placed = 0;
			layer.object_output.placed = 0;

			if (layer.object_output.@object[ct].prelayer_created)
			{
				int index = layer.object_output.@object[ct].prelayer_index;

				for (int ct1 = 0; ct1 < prelayers[index].layer.Count; ct1++)
				{
					loop_layer_copy(prelayers[index].layer[ct1]);
				}
			}
		}

		for (int ct = 0; ct < layer.color_output.precolor_range.Count; ct++) for (int ct1 = 0; ct1 < layer.color_output.precolor_range[ct].color_range.Count; ct1++)
			{
				layer.color_output.precolor_range[ct].color_range[ct1].swap_select = false;
				layer.color_output.precolor_range[ct].color_range[ct1].copy_select = false;
				layer.color_output.precolor_range[ct].color_range[ct1].swap_text = "S";
			}

		for (int ct = 0; ct < layer.tree_output.tree.Count; ct++)
		{
			layer.tree_output.tree[ct].swap_select = false;
			layer.tree_output.tree[ct].copy_select = false;
			layer.tree_output.tree[ct].swap_text = "S";
			layer.tree_output.placed = 0;
			layer.tree_output.tree[ct].placed = 0;
			layer.tree_output.tree[ct].placed = 0;
		}

		layer.swap_select = false;
		layer.copy_select = false;
		layer.swap_text = "S";
	}
}
