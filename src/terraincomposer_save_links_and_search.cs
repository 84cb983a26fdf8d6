/*
 * Bookkeeping helpers for the layer, filter and subfilter graph, and for terrain settings.
 * Prelayers refer to filters through index lists, and filters refer to subfilters the same way.
 * The link helpers walk those lists: reset clears the linked flags, search sets them for indices
 * that are still referenced, and erase removes or logs whatever stayed unlinked, so erase relies
 * on a reset and a search having run before it. The swap and copy searches scan the same
 * structures for the first element the user flagged and then store or return it. The resolution
 * helpers translate between pixel resolutions and list indices, and get_terrain_settings refreshes
 * a terrain_class from its Unity TerrainData according to tokens in a command string.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class terraincomposer_save : MonoBehaviour {

	//Rotation check
	public int check_object_rotate(List<Vector3> objects_placed, List<Vector3> objects_placed_rot, Vector3 position, int min_distance_rot_x, int min_distance_rot_z) {

		// Returns the index of the first placed position whose x and z offsets both fall within
		// the given limits, a box test that ignores y, or -1 when none is that close; with limits
		// 2 and 2, an offset of (1, 5, -2) matches.
		Vector3 rot_check = new Vector3();
		
		for (int i = 0; i < objects_placed.Count; i++) {
				
			rot_check = position - objects_placed[i];
			
			if (Mathf.Abs(rot_check.x) <= min_distance_rot_x && Mathf.Abs(rot_check.z) <= min_distance_rot_z) {

				return i;
			}
		}
		
		return -1;
	}

	//Distance check
	public bool check_object_distance(List<distance_class> object_placed_list) {

		float distance = 0;
		
		// A candidate is rejected only when it is closer than both its own and the placed object's
		// min_distance.x: at distance 3, with minimums 5 and 2, it is accepted. Scanning runs from
		// the newest placement back.
		for (int i = object_placed_list.Count-1; i >= 0; i--) {
			
			distance = Vector3.Distance(object_info.position, object_placed_list[i].position);
				
			if (distance < object_info.min_distance.x && distance < object_placed_list[i].min_distance.x) {
				return false;
			}
		}

		// On acceptance the candidate's object_info values are recorded as a new entry, so later
		// checks against this list also test against it.
		object_placed_list.Add(new distance_class());
		
		object_placed_list[object_placed_list.Count-1].position = object_info.position;
		object_placed_list[object_placed_list.Count-1].rotation = object_info.rotation;
		object_placed_list[object_placed_list.Count-1].min_distance = object_info.min_distance;
		object_placed_list[object_placed_list.Count-1].min_distance_rotation_group = object_info.min_distance_rotation_group;
		object_placed_list[object_placed_list.Count-1].distance_rotation = object_info.distance_rotation;
		object_placed_list[object_placed_list.Count-1].distance_mode = object_info.distance_mode;
		object_placed_list[object_placed_list.Count-1].rotation_group = object_info.rotation_group;
		
		return true;
	}
	
	//Relink Subfilter Function
	public void relink_subfilter_index(int subfilter_index) {
		// Rewrites the first subfilter reference equal to subfilter.Count, one past the last valid
		// index, to subfilter_index and stops; any further references holding that value stay as
		// they are.
		for (int a = 0; a < filter.Count; ++a) {
			for (int e = 0; e < filter[a].presubfilter.subfilter_index.Count; ++e) {
				if (filter[a].presubfilter.subfilter_index[e] == subfilter.Count) {
					filter[a].presubfilter.subfilter_index[e] = subfilter_index;
					return;
				}
			}
		}
	}
	
	//Relink Filter
	public void relink_filter_index(int filter_index) {
		// Same rewrite for filter references equal to filter.Count, looking first in each layer's
		// own filter list and then in its trees' lists; only the first match changes.
		for (int a = 0; a < prelayers.Count; ++a) {
			for (int e = 0; e < prelayers[a].layer.Count; ++e) {
				for (int i = 0; i < prelayers[a].layer[e].prefilter.filter_index.Count; ++i) {
					if (prelayers[a].layer[e].prefilter.filter_index[i] == filter.Count) {
						prelayers[a].layer[e].prefilter.filter_index[i] = filter_index;
						return;
					}
				}
				
				for (int i = 0; i < prelayers[a].layer[e].tree_output.tree.Count; ++i) {
					for (int o = 0; o < prelayers[a].layer[e].tree_output.tree[i].prefilter.filter_index.Count; ++o) {
						if (prelayers[a].layer[e].tree_output.tree[i].prefilter.filter_index[o] == filter.Count) {
							prelayers[a].layer[e].tree_output.tree[i].prefilter.filter_index[o] = filter_index;
							return;
						}
					}
				}
				
			}
		}
	}
	

	//Search for filters
	public bool search_filter_index(int filter_index) {
		// Sets linked only on a hit and never clears it, so reset_link_filter must run first or
		// flags from an earlier pass survive; a filter referenced only from a tree still counts as
		// linked.
		for (int a = 0; a < prelayers.Count; ++a) {
			for (int e = 0; e < prelayers[a].layer.Count; ++e) {
				for (int i = 0; i < prelayers[a].layer[e].prefilter.filter_index.Count; ++i) {
					if (prelayers[a].layer[e].prefilter.filter_index[i] == filter_index) {
						filter[filter_index].linked = true;
						return true;
					}
				}
				
				for (int i = 0; i < prelayers[a].layer[e].tree_output.tree.Count; ++i) {
					for (int o = 0; o < prelayers[a].layer[e].tree_output.tree[i].prefilter.filter_index.Count; ++o) {
						if (prelayers[a].layer[e].tree_output.tree[i].prefilter.filter_index[o] == filter_index) {
							filter[filter_index].linked = true;
							return true;
						}
					}
				}

			}
		}
		return false;
	}

	//Search for subfilters
	public bool search_subfilter_index(int subfilter_index) {
		
		// Marks the subfilter linked at its first reference from any filter; when nothing refers
		// to it the flag is left as it was.
		for (int a = 0; a < filter.Count; ++a) {
			for (int e = 0; e < filter[a].presubfilter.subfilter_index.Count; ++e) {
				if (filter[a].presubfilter.subfilter_index[e] == subfilter_index) {
					subfilter[subfilter_index].linked = true;
					return true;
				}
			}
		}
		
		return false;
	}

	
	//Reset prelayer linking
	public void reset_link_prelayer() {
		for (int a = 0; a < prelayers.Count; ++a) {
			prelayers[a].linked = false;
		}
	}
	//Reset filter linking
	public void reset_link_filter() {
		for (int a = 0; a < filter.Count; ++a) {
			filter[a].linked = false;
		}
	}

	//Reset subfilter linking
	public void reset_link_subfilter() {
		for (int a = 0; a < subfilter.Count; ++a) {
			subfilter[a].linked = false;
		}
	}
	
	//Erase all unlinked prelayers
	public void erase_unlinked_prelayer(bool erase) {
		
		// Starts at 1, so prelayer 0 is never erased or reported.
		for (int a = 1; a < prelayers.Count; ++a) {
			if (!prelayers[a].linked) {
				if (erase) {
					Debug.Log("Erasing unlinked Prelayer -> " + a);
					erase_prelayer(a);
					// Steps back so index a is checked again, where the following entry lands once
					// the current one is removed.
					--a;
				} else {
					Debug.Log("Unlinked Prelayer -> " + a);
				}
			}
		}
	}
	
	//Erase all unlinked filters
	public void erase_unlinked_filter(bool erase) {
		
		// With erase false this only logs, so the same call previews which filters would go.
		for (int a = 0; a < filter.Count; ++a) {
			if (!filter[a].linked) {
				if (erase) {
					Debug.Log("Erasing unlinked Filter -> " + a);
					erase_filter_unlinked(a);
					--a;
				} else {
					Debug.Log("Unlinked Filter -> " + a);
				}
			}
		}
	}
	
	//Erase all unlinked subfilters
	public void erase_unlinked_subfilter(bool erase) {

		for (int a = 0; a < subfilter.Count; ++a) {
			if (!subfilter[a].linked) {
				if (erase) {
					Debug.Log("Erasing unlinked Subfilter -> " + a);
					erase_subfilter_unlinked(a);
					// Same step back as for filters, so consecutive unlinked subfilters are all
					// visited.
					--a;
				} else {
					Debug.Log("Unlinked subfilter -> " + a);
				}
			}
		}
	}
	
	//Select a random image from the list
	public void select_image_prelayer() {
		
		// Rerolls the image choice of every filter and subfilter the current prelayer references;
		// tree layers also reroll the filters attached to each tree.
		for (int j = 0; j < prelayer.layer.Count; ++j) {
			//Filter
			for (int i = 0; i < prelayer.layer[j].prefilter.filter_index.Count; ++i) {
				filter_class current_filter = filter[prelayer.layer[j].prefilter.filter_index[i]];

				select_image_filter(current_filter);
				select_image_subfilter(current_filter);
			}
			
			//Tree Filter
			if (prelayer.layer[j].output == layer_output_enum.tree) {
				for (int a = 0; a < prelayer.layer[j].tree_output.tree.Count; ++a) {
					for (int i = 0; i < prelayer.layer[j].tree_output.tree[a].prefilter.filter_index.Count; ++i) {
						filter_class current_filter = filter[prelayer.layer[j].tree_output.tree[a].prefilter.filter_index[i]];
						
						select_image_filter(current_filter);
						select_image_subfilter(current_filter);
					}
				}
			}
		}
		
	}
	
	//Select Image filter
	public void select_image_filter(filter_class current_filter1) {
		if (current_filter1.type == condition_type_enum.Image && current_filter1.preimage.image_list_mode == list_condition_enum.Random) {
			// Random.Range with ints excludes the upper bound, giving 0 to Count-1; an empty image
			// list yields 0.
			current_filter1.preimage.image_number = Random.Range(0, current_filter1.preimage.image.Count);
		}
	}
	
	//Select image subfilter
	public void select_image_subfilter(filter_class current_filter1) {
		// Subfilters are reached only through a filter's index list, so a subfilter no filter
		// references keeps its current image.
		for (int i = 0; i < current_filter1.presubfilter.subfilter_index.Count; ++i) {
			subfilter_class current_subfilter = subfilter[current_filter1.presubfilter.subfilter_index[i]];
			if (current_subfilter.type == condition_type_enum.Image && current_subfilter.preimage.image_list_mode == list_condition_enum.Random) {
				current_subfilter.preimage.image_number = Random.Range(0, current_subfilter.preimage.image.Count);
			}
		}
	}
	
	//Search swap filter
	public int search_filter_swap() {
		
		// Returns the first flagged filter; when several are flagged, the later ones are ignored,
		// and -1 means none.
		for (int i = 0; i < filter.Count; ++i) {
			if (filter[i].swap_select) {
				return(i);
			}
		}
		
		return(-1);
	}

	//Search copy filter
	public int search_filter_copy() {
		
		for (int i = 0; i < filter.Count; ++i) {
			if (filter[i].copy_select) {
				return(i);
			}
		}
		
		return(-1);
	}
	
	//Search swap subfilter
	public int search_subfilter_swap() {
		
		for (int i = 0; i < subfilter.Count; ++i) {
			if (subfilter[i].swap_select) {
				return(i);
			}
		}
		
		return(-1);
	}
	
	//Search copy subfilter
	public int search_subfilter_copy() {
		
		for (int i = 0; i < subfilter.Count; ++i) {
			if (subfilter[i].copy_select) {
				return(i);
			}
		}
		
		// Unlike the filter search, a failed subfilter copy search also clears
		// copy_subfilter_select.
		copy_subfilter_select = false;
		
		return(-1);
	}
	
	//Search for layer that needs to be changed
	public void search_layer_swap() {
		
		// Stores the first flagged layer's prelayer and layer indices; when nothing is flagged,
		// the previous swap indices are left unchanged.
		for (int i = 0; i < prelayers.Count; ++i) {
			for (int j = 0; j < prelayers[i].layer.Count; ++j) {
				if (prelayers[i].layer[j].swap_select) {
					swap_prelayer_index = i;
					swap_layer_index = j;
					return;
				}
			}
		}
	}
	
	//Search for layer that needs to be copied
	public void search_layer_copy() {
		
		// Same scan for the copy flag; with no flag the previous copy indices remain.
		for (int i = 0; i < prelayers.Count; ++i) {
			for (int j = 0; j < prelayers[i].layer.Count; ++j) {
				if (prelayers[i].layer[j].copy_select) {
					copy_prelayer_index = i;
					copy_layer_index = j;
					return;
				}
			}
		}
	}

	//Search for description that needs to be changed
	public void search_description_swap() {
		
		// Descriptions are located by prelayer index and position within that prelayer's
		// description list.
		for (int i = 0; i < prelayers.Count; ++i) {
			for (int j = 0; j < prelayers[i].predescription.description.Count; ++j) {
				if (prelayers[i].predescription.description[j].swap_select) {
					swap_description_prelayer_index = i;
					swap_description_position = j;
					return;
				}
			}
		}
	}
	
	//Search for description that needs to be copied
	public void search_description_copy() {
		
		for (int i = 0; i < prelayers.Count; ++i) {
			for (int j = 0; j < prelayers[i].predescription.description.Count; ++j) {
				if (prelayers[i].predescription.description[j].copy_select) {
					copy_description_prelayer_index = i;
					copy_description_position = j;
					return;
				}
			}
		}
	}
	
	//Search for Object which needs to change
	public void search_object_swap() {
		
		for (int i = 0; i < prelayers.Count; ++i) {
			for (int j = 0; j < prelayers[i].layer.Count; ++j) {
				for (int a = 0; a < prelayers[i].layer[j].object_output.@object.Count; ++a) {
					if (prelayers[i].layer[j].object_output.@object[a].swap_select) {
						// Keeps the whole object_output and the object's position in it, not the
						// object itself, so the swap can work on the list.
						swap_object_output = prelayers[i].layer[j].object_output;
						swap_object_number = a;
						return;
					}
				}
			}
		}
	}
	
	//Search for Object which needs to be copied
	public object_class search_object_copy() {
		
		for (int i = 0; i < prelayers.Count; ++i) {
			for (int j = 0; j < prelayers[i].layer.Count; ++j) {
				for (int a = 0; a < prelayers[i].layer[j].object_output.@object.Count; ++a) {
					if (prelayers[i].layer[j].object_output.@object[a].copy_select) {
						return(prelayers[i].layer[j].object_output.@object[a]);
					}
				}
			}
		}

		// With nothing flagged a new default object_class is returned rather than null, so a
		// caller cannot detect a miss with a null check.
		return(new object_class());
	}
	
	//Search for Tree which needs to change
	public void search_tree_swap() {
		
		for (int i = 0; i < prelayers.Count; ++i) {
			for (int j = 0; j < prelayers[i].layer.Count; ++j) {
				for (int a = 0; a < prelayers[i].layer[j].tree_output.tree.Count; ++a) {
					if (prelayers[i].layer[j].tree_output.tree[a].swap_select) {
						// As with objects, the owning tree_output and the position are kept.
						swap_tree_output = prelayers[i].layer[j].tree_output;
						swap_tree_position = a;
						return;
					}
				}
			}
		}
	}
	
	//Search for tree which needs to be copied
	public tree_class search_tree_copy() {
		
		for (int i = 0; i < prelayers.Count; ++i) {
			for (int j = 0; j < prelayers[i].layer.Count; ++j) {
				for (int a = 0; a < prelayers[i].layer[j].tree_output.tree.Count; ++a) {
					if (prelayers[i].layer[j].tree_output.tree[a].copy_select) {
						return(prelayers[i].layer[j].tree_output.tree[a]);
					}
				}
			}
		}
		
		// A miss returns a new tree_class built with script and false.
		return(new tree_class(script, false));
	}
	
	//Search for color that needs to be changed
	public void search_color_range_swap() {
		
		// The search order sets the priority when several ranges are flagged: layer color outputs,
		// that layer's tree color ranges, then filters, subfilters, pattern tool patterns and the
		// texture tool. The target is stored as its owning precolor_range plus the index key.
		int key = 0;
		
		//Prelayers
		for (int i = 0; i < prelayers.Count; ++i) {
			for (int j = 0; j < prelayers[i].layer.Count; ++j) {
				for (int a = 0; a < prelayers[i].layer[j].color_output.precolor_range.Count; ++a) {
					for (key = 0; key < prelayers[i].layer[j].color_output.precolor_range[a].color_range.Count; ++key) {
						if (prelayers[i].layer[j].color_output.precolor_range[a].color_range[key].swap_select) {
							swap_precolor_range = prelayers[i].layer[j].color_output.precolor_range[a];
							swap_color_range_number = key;
							return;
						}
					}
				}

				for (int a = 0; a < prelayers[i].layer[j].tree_output.tree.Count; ++a) {
					for (key = 0; key < prelayers[i].layer[j].tree_output.tree[a].precolor_range.color_range.Count; ++key) {
						if (prelayers[i].layer[j].tree_output.tree[a].precolor_range.color_range[key].swap_select) {
							swap_precolor_range = prelayers[i].layer[j].tree_output.tree[a].precolor_range;
							swap_color_range_number = key;
							return;
						}
					}
				}
			}
		}

		//Filters
		for (int i = 0; i < filter.Count; ++i) {
			// Filters and subfilters are searched through the color ranges of their image
			// settings.
			for (key = 0; key < filter[i].preimage.precolor_range.color_range.Count; ++key) {
				if (filter[i].preimage.precolor_range.color_range[key].swap_select) {
					swap_precolor_range = filter[i].preimage.precolor_range;
					swap_color_range_number = key;
					return;
				}
			}
		}

		//Subfilters
		for (int i = 0; i < subfilter.Count; ++i) {
			for (key = 0; key < subfilter[i].preimage.precolor_range.color_range.Count; ++key) {
				if (subfilter[i].preimage.precolor_range.color_range[key].swap_select) {
					swap_precolor_range = subfilter[i].preimage.precolor_range;
					swap_color_range_number = key;
					return;
				}
			}
		}

		//Pattern Tool
		for (int i = 0; i < pattern_tool.patterns.Count; ++i) {
			for (key = 0; key < pattern_tool.patterns[i].precolor_range.color_range.Count; ++key) {
				if (pattern_tool.patterns[i].precolor_range.color_range[key].swap_select) {
					swap_precolor_range = pattern_tool.patterns[i].precolor_range;
					swap_color_range_number = key;
					return;
				}
			}
		}

		//Texture Tool
		for (key = 0; key < texture_tool.precolor_range.color_range.Count; ++key) {
			if (texture_tool.precolor_range.color_range[key].swap_select) {
				swap_precolor_range = texture_tool.precolor_range;
				swap_color_range_number = key;
				return;
			}
		}
	}
	
	//Search for color range which needs to be copied
	public color_range_class search_color_range_copy() {
		
		// Same search order as the swap search, so the copy and swap priorities match.
		int key = 0;
		
		//Prelayer
		for (int i = 0; i < prelayers.Count; ++i) {
			for (int j = 0; j < prelayers[i].layer.Count; ++j) {
				for (int a = 0; a < prelayers[i].layer[j].color_output.precolor_range.Count; ++a) {
					for (key = 0; key < prelayers[i].layer[j].color_output.precolor_range[a].color_range.Count; ++key) {
						if (prelayers[i].layer[j].color_output.precolor_range[a].color_range[key].copy_select) {
							return(prelayers[i].layer[j].color_output.precolor_range[a].color_range[key]);
						}
					}
				}
				
				for (int a = 0; a < prelayers[i].layer[j].tree_output.tree.Count; ++a) {
					for (key = 0; key < prelayers[i].layer[j].tree_output.tree[a].precolor_range.color_range.Count; ++key) {
						if (prelayers[i].layer[j].tree_output.tree[a].precolor_range.color_range[key].copy_select) {
							return(prelayers[i].layer[j].tree_output.tree[a].precolor_range.color_range[key]);
						}
					}
				}
			}
		}

		//Filter
		for (int a = 0; a < filter.Count; ++a) {
			for (key = 0; key < filter[a].preimage.precolor_range.color_range.Count; ++key) {
				if (filter[a].preimage.precolor_range.color_range[key].copy_select) {
					return(filter[a].preimage.precolor_range.color_range[key]);
				}
			}
		}
		
		//Subfilter
		for (int a = 0; a < subfilter.Count; ++a) {
			for (key = 0; key < subfilter[a].preimage.precolor_range.color_range.Count; ++key) {
				if (subfilter[a].preimage.precolor_range.color_range[key].copy_select) {
					return(subfilter[a].preimage.precolor_range.color_range[key]);
				}
			}
		}
		
		//Pattern Tool
		for (int i = 0; i < pattern_tool.patterns.Count; ++i) {
			for (key = 0; key < pattern_tool.patterns[i].precolor_range.color_range.Count; ++key) {
				if (pattern_tool.patterns[i].precolor_range.color_range[key].copy_select) {
					return(pattern_tool.patterns[i].precolor_range.color_range[key]);
				}
			}
		}
		
		//Texture Tool
		for (key = 0; key < texture_tool.precolor_range.color_range.Count; ++key) {
			if (texture_tool.precolor_range.color_range[key].copy_select) {
				return(texture_tool.precolor_range.color_range[key]);
			}
		}
		
		// A miss returns a new color_range_class rather than null.
		return(new color_range_class());
	}
	
	//Resolution to list functions
	public int get_import_resolution_to_list(int resolution) {
		// Maps powers of two from 32 to 4096 to list positions 0 to 7; 512 gives 4, and any other
		// value gives -1.
		int resolution_nr = -1;
		if(resolution == 32) {
			resolution_nr = 0;
		} else if(resolution == 64) {
			resolution_nr = 1;
		} else if(resolution == 128) {
			resolution_nr = 2;
		} else if(resolution == 256) {
			resolution_nr = 3;
		} else if(resolution == 512) {
			resolution_nr = 4;
		} else if(resolution == 1024) {
			resolution_nr = 5;
		} else if(resolution == 2048) {
			resolution_nr = 6;
		} else if(resolution == 4096) {
			resolution_nr = 7;
		}
		
		return(resolution_nr);
	}
	
	//Resolution from list to function
	public int set_import_resolution_from_list(int resolution_index) {
		// Inverse of the mapping above: 4 gives 512, and an index outside 0 to 7 gives -1.
		int resolution_nr = -1;
		if (resolution_index == 0) {
			resolution_nr = 32;
		} else if (resolution_index == 1) {
			resolution_nr = 64;
		} else if (resolution_index == 2) {
			resolution_nr = 128;
		} else if (resolution_index == 3) {
			resolution_nr = 256;
		} else if (resolution_index == 4) {
			resolution_nr = 512;
		} else if (resolution_index == 5) {
			resolution_nr = 1024;
		} else if (resolution_index == 6) {
			resolution_nr = 2048;
		} else if (resolution_index == 7) {
			resolution_nr = 4096;
		}

		return (  resolution_nr  );
	}
	
	//Resolution to list functions
	public void get_terrain_resolution_to_list (terrain_class preterrain1) {
	
		//Heightmap Resolution
		if      (preterrain1.heightmap_resolution == 4097) { preterrain1.heightmap_resolution_list = 0;
		} else if(preterrain1.heightmap_resolution == 2049) {preterrain1.heightmap_resolution_list = 1;
		} else if(preterrain1.heightmap_resolution == 1025) {	preterrain1.heightmap_resolution_list = 2;
		} else if(preterrain1.heightmap_resolution == 513) {	preterrain1.heightmap_resolution_list = 3;
		} else if(preterrain1.heightmap_resolution == 257) {	preterrain1.heightmap_resolution_list = 4;
		} else if(preterrain1.heightmap_resolution == 129) {	preterrain1.heightmap_resolution_list = 5;
		} else if(preterrain1.heightmap_resolution == 65) {	preterrain1.heightmap_resolution_list = 6;
		} else if(preterrain1.heightmap_resolution == 33) {	preterrain1.heightmap_resolution_list = 7;}

		//Splatmap Resolution
		if      (preterrain1.splatmap_resolution == 2048) {	preterrain1.splatmap_resolution_list = 0;
		} else if(preterrain1.splatmap_resolution == 1024) {preterrain1.splatmap_resolution_list = 1;
		} else if(preterrain1.splatmap_resolution == 512) {preterrain1.splatmap_resolution_list = 2;
		} else if(preterrain1.splatmap_resolution == 256) {preterrain1.splatmap_resolution_list = 3;
		} else if(preterrain1.splatmap_resolution == 128) {preterrain1.splatmap_resolution_list = 4;
		} else if(preterrain1.splatmap_resolution == 64) {preterrain1.splatmap_resolution_list = 5;
		} else if(preterrain1.splatmap_resolution == 32) {preterrain1.splatmap_resolution_list = 6;
		} else if(preterrain1.splatmap_resolution == 16) {preterrain1.splatmap_resolution_list = 7;}
		
		//Basemap Resolution
		if      (preterrain1.basemap_resolution == 2048) {preterrain1.basemap_resolution_list = 0;
		} else if(preterrain1.basemap_resolution == 1024) {preterrain1.basemap_resolution_list = 1;
		} else if(preterrain1.basemap_resolution == 512) {preterrain1.basemap_resolution_list = 2;
		} else if(preterrain1.basemap_resolution == 256) {preterrain1.basemap_resolution_list = 3;
		} else if(preterrain1.basemap_resolution == 128) {preterrain1.basemap_resolution_list = 4;
		} else if(preterrain1.basemap_resolution == 64) {preterrain1.basemap_resolution_list = 5;
		} else if(preterrain1.basemap_resolution == 32) {preterrain1.basemap_resolution_list = 6;
		} else if(preterrain1.basemap_resolution == 16) {preterrain1.basemap_resolution_list = 7;}

		//Detail Resolution per patch
		if      (preterrain1.detail_resolution_per_patch == 128) {preterrain1.detail_resolution_per_patch_list = 4;
		} else if(preterrain1.detail_resolution_per_patch == 64) {preterrain1.detail_resolution_per_patch_list = 3;
		} else if(preterrain1.detail_resolution_per_patch == 32) {preterrain1.detail_resolution_per_patch_list = 2;
		} else if(preterrain1.detail_resolution_per_patch == 16) {preterrain1.detail_resolution_per_patch_list = 1;
		} else if(preterrain1.detail_resolution_per_patch == 8) {preterrain1.detail_resolution_per_patch_list = 0;}
	}

	//Resolution from list to function
	public void set_terrain_resolution_from_list (terrain_class preterrain1) {
		// Heightmap list positions run from largest to smallest, 0 being 4097 and 7 being 33,
		// matching get_terrain_resolution_to_list; an index outside 0 to 7 leaves the current
		// value.
		if 		(preterrain1.heightmap_resolution_list == 0) {preterrain1.heightmap_resolution = 4097;
		} else if (preterrain1.heightmap_resolution_list == 1) {preterrain1.heightmap_resolution = 2049;
		} else if (preterrain1.heightmap_resolution_list == 2) {preterrain1.heightmap_resolution = 1025;
		} else if (preterrain1.heightmap_resolution_list == 3) {preterrain1.heightmap_resolution = 513;
		} else if (preterrain1.heightmap_resolution_list == 4) {preterrain1.heightmap_resolution = 257;
		} else if (preterrain1.heightmap_resolution_list == 5) {preterrain1.heightmap_resolution = 129;
		} else if (preterrain1.heightmap_resolution_list == 6) {preterrain1.heightmap_resolution = 65;
		} else if (preterrain1.heightmap_resolution_list == 7) {preterrain1.heightmap_resolution = 33;}

		// Splatmap and basemap lists also run downward, 0 being 2048 and 7 being 16.
		if 		(preterrain1.splatmap_resolution_list == 0) {preterrain1.splatmap_resolution = 2048;
		} else if (preterrain1.splatmap_resolution_list == 1) {preterrain1.splatmap_resolution = 1024;
		} else if (preterrain1.splatmap_resolution_list == 2) {preterrain1.splatmap_resolution = 512;
		} else if (preterrain1.splatmap_resolution_list == 3) {preterrain1.splatmap_resolution = 256;
		} else if (preterrain1.splatmap_resolution_list == 4) {preterrain1.splatmap_resolution = 128;
		} else if (preterrain1.splatmap_resolution_list == 5) {preterrain1.splatmap_resolution = 64;
		} else if (preterrain1.splatmap_resolution_list == 6) {preterrain1.splatmap_resolution = 32;
		} else if (preterrain1.splatmap_resolution_list == 7) {preterrain1.splatmap_resolution = 16;}
		
		if 		(preterrain1.basemap_resolution_list == 0) {preterrain1.basemap_resolution = 2048;
		} else if (preterrain1.basemap_resolution_list == 1) {preterrain1.basemap_resolution = 1024;
		} else if (preterrain1.basemap_resolution_list == 2) {preterrain1.basemap_resolution = 512;
		} else if (preterrain1.basemap_resolution_list == 3) {preterrain1.basemap_resolution = 256;
		} else if (preterrain1.basemap_resolution_list == 4) {preterrain1.basemap_resolution = 128;
		} else if (preterrain1.basemap_resolution_list == 5) {preterrain1.basemap_resolution = 64;
		} else if (preterrain1.basemap_resolution_list == 6) {preterrain1.basemap_resolution = 32;
		} else if (preterrain1.basemap_resolution_list == 7) {preterrain1.basemap_resolution = 16;}
		
		// Detail per patch runs the other way: index 0 is 8 and index 4 is 128.
		if 		(preterrain1.detail_resolution_per_patch_list == 0) {preterrain1.detail_resolution_per_patch = 8;
		} else if (preterrain1.detail_resolution_per_patch_list == 1) {preterrain1.detail_resolution_per_patch = 16;
		} else if (preterrain1.detail_resolution_per_patch_list == 2) {preterrain1.detail_resolution_per_patch = 32;
		} else if (preterrain1.detail_resolution_per_patch_list == 3) {preterrain1.detail_resolution_per_patch = 64;
		} else if (preterrain1.detail_resolution_per_patch_list == 4) {preterrain1.detail_resolution_per_patch = 128;}
	}
	
	//Check for terrain position
	public void get_terrains_position() {

		// The Rect's x and y hold the terrain's world x and z, and its size comes from
		// TerrainData.size x and z, the same XZ layout the mesh areas use.
		for (int a = 0; a < terrains.Count; ++a) {
			terrains[a].rect.x = terrains[a].terrain.transform.position.x;
			terrains[a].rect.y = terrains[a].terrain.transform.position.z;
			terrains[a].rect.width = terrains[a].terrain.terrainData.size.x;
			terrains[a].rect.height = terrains[a].terrain.terrainData.size.z;
		}

		// The slice tool rect is refreshed only when both slice_tool and slice_tool_terrain are
		// set.
		if (slice_tool && slice_tool_terrain) {
			slice_tool_rect.x = slice_tool_terrain.transform.position.x;
			slice_tool_rect.y = slice_tool_terrain.transform.position.z;
			slice_tool_rect.width = slice_tool_terrain.terrainData.size.x;
			slice_tool_rect.height = slice_tool_terrain.terrainData.size.z;
		}
	}

	//Max distance for basemap compare
	public void set_basemap_max(bool editor) {
		// Reads only terrains[0], so terrains must not be empty; with several terrains the
		// distance spans a row of tiles, so 4 tiles of 1000 give 4000, otherwise it is one
		// terrain's width.
		if (terrains.Count > 1) {
			if (editor) {
				settings.editor_basemap_distance_max = (int)(terrains[0].tiles.x * terrains[0].size.x);
			} else {
				settings.runtime_basemap_distance_max = (int)(terrains[0].tiles.x * terrains[0].size.x);
			}
		} else {
			if (editor) {
				settings.editor_basemap_distance_max = (int)terrains[0].size.x;
			} else {
				settings.runtime_basemap_distance_max = (int)terrains[0].size.x;
			}
		}
	}

	//Check Terrain parameters and terrain arrays
	public void get_all_terrain_settings(string command) {
		
		for (int i = 0; i < terrains.Count; ++i) {

			// For every terrain the settings are read with the same command, and then the size
			// sync check runs even when the command holds no size token.
			get_terrain_settings(terrains[i], command);
			check_synchronous_terrain_size(terrains[i]);
		}
	}
	
	public void get_terrain_settings(terrain_class preterrain1, string command) {
		
		// A terrain_class with no Unity terrain or no TerrainData is skipped entirely.
		if(preterrain1.terrain && preterrain1.terrain.terrainData) {
			bool check_in_size = false;
			bool check_in_resolutions = false;
			bool check_in_convertion = false;
			bool check_in_all = false;
			bool check_in_parameters = false;
			bool check_in_splatmaps = false;
			bool check_in_trees = false;
			bool check_in_details = false;
			
			// Tokens are found anywhere in the string and combine freely, as in "(res)(spl)";
			// (all) covers size, resolutions and conversion only, not parameters, splatmaps, trees
			// or details.
			if(command.IndexOf("(siz)") != -1) {check_in_size = true;}
			if(command.IndexOf("(res)") != -1) {check_in_resolutions = true;}
			if(command.IndexOf("(con)") != -1) {check_in_convertion = true;}
			if(command.IndexOf("(all)") != -1) {check_in_all = true;}
			if(command.IndexOf("(fir)") != -1) {check_in_parameters = true;}
			if(command.IndexOf("(spl)") != -1) {check_in_splatmaps = true;}
			if(command.IndexOf("(tre)") != -1) {check_in_trees = true;}
			if(command.IndexOf("(gra)") != -1) {check_in_details = true;}

			// The splat count and the name are refreshed on every call, whatever tokens are given.
			preterrain1.splat_length = preterrain1.terrain.terrainData.splatPrototypes.Length;
			preterrain1.name = preterrain1.terrain.name;

			//Check size and area
			if (check_in_size || check_in_all) {
				preterrain1.size = preterrain1.terrain.terrainData.size;
				check_synchronous_terrain_size(preterrain1);

				// Scale divides by the sample count, so 1000 / 513 is about 1.949, while the
				// conversion values below divide by the count minus one.
				preterrain1.scale.x =  preterrain1.size.x/preterrain1.terrain.terrainData.heightmapResolution;	
				preterrain1.scale.y =  preterrain1.size.y/preterrain1.terrain.terrainData.heightmapResolution;	
				preterrain1.scale.z =  preterrain1.size.z/preterrain1.terrain.terrainData.heightmapResolution;
			}
			
			//Check Resolutions
			if (check_in_resolutions || check_in_all) {
				preterrain1.heightmap_resolution = preterrain1.terrain.terrainData.heightmapResolution;
				preterrain1.splatmap_resolution = preterrain1.terrain.terrainData.alphamapResolution;
				preterrain1.detail_resolution = preterrain1.terrain.terrainData.detailResolution;
				preterrain1.basemap_resolution = preterrain1.terrain.terrainData.baseMapResolution;
				get_terrain_resolution_to_list (preterrain1);
				check_synchronous_terrain_resolutions(preterrain1);
			}

			//Calculate convertion entities
			if (check_in_convertion || check_in_all) {
				// Spacing between samples: a terrain 1000 wide at resolution 513 gives 1000 / 512
				// = 1.953125 per sample.
				preterrain1.heightmap_conversion.x = (preterrain1.terrain.terrainData.size.x)/(preterrain1.terrain.terrainData.heightmapResolution-1);
				preterrain1.heightmap_conversion.y = (preterrain1.terrain.terrainData.size.z)/(preterrain1.terrain.terrainData.heightmapResolution-1);
				
				preterrain1.splatmap_conversion.x = (preterrain1.terrain.terrainData.size.x)/(preterrain1.terrain.terrainData.alphamapResolution-1);
				preterrain1.splatmap_conversion.y = (preterrain1.terrain.terrainData.size.z)/(preterrain1.terrain.terrainData.alphamapResolution-1);
				
				preterrain1.detailmap_conversion.x = (preterrain1.terrain.terrainData.size.x)/(preterrain1.terrain.terrainData.detailResolution-1);
				preterrain1.detailmap_conversion.y = (preterrain1.terrain.terrainData.size.z)/(preterrain1.terrain.terrainData.detailResolution-1);
				
				set_area_resolution(preterrain1, preterrain1.prearea);
			}
			
			//Check Parameers
			if (check_in_parameters) {
				// The parameters token resets the terrain's area to the full terrain, discarding
				// any smaller area set before.
				preterrain1.prearea.area_max = new Rect(0, 0, preterrain1.terrain.terrainData.size.x, preterrain1.terrain.terrainData.size.z);
				preterrain1.prearea.area = preterrain1.prearea.area_max;
				preterrain1.prearea.set_resolution_mode_text();
				
				get_terrain_parameter_settings(preterrain1);
			}
			
			// Any of these tokens reapplies the step resolution to the terrain's own area and to
			// every prelayer's area.
			if (check_in_size || check_in_all || check_in_convertion || check_in_resolutions || check_in_parameters) {
				set_area_resolution(preterrain1, preterrain1.prearea);
				set_area_resolution_prelayers(preterrain1);
			}
			
			// Clamps only the far edges of the area to the terrain size; the min edges are not
			// touched.
			if (preterrain1.prearea.area.xMax > preterrain1.terrain.terrainData.size.x) {
				preterrain1.prearea.area.xMax = preterrain1.terrain.terrainData.size.x;
			}
			
			if (preterrain1.prearea.area.yMax > preterrain1.terrain.terrainData.size.z) {
				preterrain1.prearea.area.yMax = preterrain1.terrain.terrainData.size.z;
			}

			//Check splatmaps
			if (check_in_splatmaps) {
				get_terrain_splat_textures(preterrain1);
				check_synchronous_terrain_splat_textures(preterrain1);
			}
			
			//Check for trees
			if (check_in_trees) {
				get_terrain_trees(preterrain1);
				check_synchronous_terrain_trees(preterrain1);
			}
			
			//Check for details
			if (check_in_details) {
				get_terrain_details(preterrain1);
				check_synchronous_terrain_detail(preterrain1);
			}
		}
	}

	//Set up area for a prelayer
	public void set_area_resolution_prelayers(terrain_class preterrain1) {
		// Every prelayer's area is set from this one terrain.
		for (int i = 0; i < prelayers.Count; ++i) {
			set_area_resolution(preterrain1, prelayers[i].prearea);
		}
	}

	public void set_area_resolution(area_class prearea) {

		// Step in both axes, conversion step and resolution all come from object_resolution.
		prearea.step.x = object_resolution;
		prearea.step.y = object_resolution;
		prearea.conversion_step = prearea.step;
		prearea.resolution = object_resolution;
	}
	
}
