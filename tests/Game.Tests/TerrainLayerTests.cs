/*
 * The terrain tool's prototypes (T3), layer stack (T4) and saved pieces (T10), run through its
 * start; then the index and link bookkeeping they rest on: erasing and swapping relink filters,
 * subfilters and prelayers, copies are independent, saved object prelayers keep their own filters.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the terrain tool through text commands given to Run, then reads Tool directly to check
/// terrain prototypes, the layer stack, saved templates and the index links between layers,
/// filters, subfilters and prelayers. Most tests start from Stack, which builds prelayers whose
/// filters sit at known list positions. They then change that stack with further commands and end
/// with AssertLinked, which checks that each filter, subfilter and extra prelayer is still
/// referenced exactly once and that layer groups list their layers in order. Filters and TreeFilter
/// follow those indices, so asserts can name a filter by its type rather than its position.
/// </summary>
public class TerrainLayerTests : TerrainToolTest
{
	/// <summary>
	/// Setup shared by the tests that need real terrains. Terrain 0 gets a 100 by 50 by 100 size
	/// and small heightmap, splatmap and detail resolutions, then create_terrain is called with
	/// 2,1; after that the tests use terrains[0] and terrains[1].
	/// </summary>
	static readonly string[] Tiles = { "call add_terrain 0", "set terrains[0].size 100,50,100", "set terrains[0].heightmap_resolution 33",
		"set terrains[0].splatmap_resolution 16", "set terrains[0].detail_resolution 8", "call create_terrain terrains[0] 2,1" };

	// group 0 of prelayer 0: a tree layer whose tree has a Direction filter, an object layer whose
	// object makes prelayer 1 (a tree layer, its tree with a Random filter) and a heightmap layer
	// with a Steepness filter that has a subfilter
	void Stack()
	{
		// Commands name filters by list position, so this order fixes the indices. The three
		// add_layer calls come before filter[2] is set to Steepness as the heightmap layer's
		// filter. The first tree's added filter is then filter[3] and prelayer 1's tree filter is
		// filter[4]. The object's link to prelayer 1 is set by hand, through prelayer_created and
		// prelayer_index, right after add_prelayer creates that prelayer. Moving any call shifts
		// these indices, and the later set lines then change the wrong filter.
		Run("call add_terrain 0", "call new_layers", "call add_layer prelayer 0 tree 0 0 true true false",
			"call add_layer prelayer 1 object 0 1 true true false", "call add_layer prelayer 2 heightmap 0 2 true true false",
			"set filter[2].type Steepness", "call add_subfilter 0 filter[2].presubfilter", "set subfilter[0].type Image",
			"call prelayer.layer[0].tree_output.tree.Add new", "call prelayer.layer[0].tree_output.tree_value.add_value 0 50",
			"call add_filter 0 prelayer.layer[0].tree_output.tree[0].prefilter", "set filter[3].type Direction",
			"call add_object prelayer.layer[1].object_output 0", "call add_prelayer false",
			"set prelayer.layer[1].object_output.object[0].prelayer_created true", "set prelayer.layer[1].object_output.object[0].prelayer_index 1",
			"call add_layer prelayers[1] 0 tree 0 0 false true false", "call prelayers[1].layer[0].tree_output.tree.Add new",
			"call prelayers[1].layer[0].tree_output.tree_value.add_value 0 50",
			"call add_filter 0 prelayers[1].layer[0].tree_output.tree[0].prefilter", "set filter[4].type Random");
	}

	/// <summary>
	/// Lists every filter index a layer holds: its own prefilter first, then each tree's prefilter
	/// in tree order. Concat keeps duplicates, so a filter referenced twice is counted twice and
	/// fails the once-only checks in AssertLinked.
	/// </summary>
	static IEnumerable<int> Filters(layer_class l)
	{
		return l.prefilter.filter_index.Concat(l.tree_output.tree.SelectMany(t => t.prefilter.filter_index));
	}

	// each layer is listed once by the groups, in order; each filter, subfilter and prelayer
	// above 0 is used once
	void AssertLinked()
	{
		// Flattened in group order, each prelayer's description groups must give exactly 0 to
		// layer count minus 1, ascending. With three layers, groups {0,1} and {2} pass, while {2}
		// and {0,1}, a missing 1 or a repeated 0 fail.
		foreach (prelayer_class p in Tool.prelayers)
			Assert.Equal(Enumerable.Range(0, p.layer.Count), p.predescription.description.SelectMany(d => d.layer_index));
		List<layer_class> layers = Tool.prelayers.SelectMany(p => p.layer).ToList();
		// Sorting the referenced indices and comparing them with 0 to Count minus 1 catches both a
		// filter that no layer uses and an index past the end. With five filters the sorted list
		// must read 0,1,2,3,4.
		Assert.Equal(Enumerable.Range(0, Tool.filter.Count), layers.SelectMany(Filters).OrderBy(i => i));
		// The same once-only rule applies to subfilters, which are referenced only from the
		// filters' presubfilter lists.
		Assert.Equal(Enumerable.Range(0, Tool.subfilter.Count), Tool.filter.SelectMany(f => f.presubfilter.subfilter_index).OrderBy(i => i));
		// Prelayer 0 is the root and is made by no object, so only indices 1 upward must each be
		// claimed by exactly one object with prelayer_created set. With two prelayers the expected
		// list is just {1}.
		Assert.Equal(Enumerable.Range(1, Tool.prelayers.Count - 1), layers.SelectMany(l => l.object_output.@object)
			.Where(o => o.prelayer_created).Select(o => o.prelayer_index).OrderBy(i => i));
	}

	/// <summary>
	/// Reads the first filter of the layer's first tree, so the layer needs a tree with at least
	/// one filter index; otherwise the indexing throws.
	/// </summary>
	filter_class TreeFilter(layer_class l) { return Tool.filter[l.tree_output.tree[0].prefilter.filter_index[0]]; }

	[Fact]
	public void PrototypesAreSetOnCopiedBetweenSwappedInAndCheckedAgainstTheTerrains()
	{
		Run(Tiles);
		// Prototypes are set up on terrain 0 only, and the set_all_terrain_* calls spread them
		// from it to every tile.
		Run("call terrains[0].add_splatprototype 0", "call terrains[0].add_splatprototype 1", "set terrains[0].splatPrototypes[0].texture new",
			"set terrains[0].splatPrototypes[1].texture new", "set terrains[0].splatPrototypes[1].tileSize 5,5",
			"call terrains[0].treePrototypes.Add new", "set terrains[0].treePrototypes[0].prefab new",
			"call terrains[0].detailPrototypes.Add new", "set terrains[0].detailPrototypes[0].prototypeTexture new",
			"call set_all_terrain_splat_textures terrains[0] true false", "call set_all_terrain_trees terrains[0]",
			"call set_all_terrain_details terrains[0]");
		terrain_class t0 = Tool.terrains[0], t1 = Tool.terrains[1];
		TerrainData d1 = t1.terrain.terrainData;
		// Terrain 1's TerrainData receives the same texture instance as terrain 0, and the 5,5
		// tile size reaches terrain 1's own prototype list.
		Assert.Same(t0.splatPrototypes[1].texture, d1.splatPrototypes[1].texture);
		Assert.Equal(new Vector2(5, 5), t1.splatPrototypes[1].tileSize);
		Assert.Same(t0.treePrototypes[0].prefab, t1.treePrototypes[0].prefab);
		Assert.NotNull(d1.detailPrototypes[0].prototypeTexture);
		Assert.Same(t0.detailPrototypes[0].prototypeTexture, d1.detailPrototypes[0].prototypeTexture);
		Assert.Same(t0.detailPrototypes[0].prototypeTexture, t1.detailPrototypes[0].prototypeTexture);
		// Trees and details were just copied from terrain 0, so terrain 1 is marked in sync for
		// both.
		Assert.True(t1.tree_synchronous && t1.detail_synchronous);

		// Swapping splats 0 and 1 on terrain 1 makes its order differ from terrain 0's, so the
		// check clears splat_synchronous. get_all_terrain_splat_textures then brings it back in
		// line, which the same-texture assert at index 0 confirms.
		Run("call swap_terrain_splat terrains[1] 0 1", "call check_synchronous_terrain_splat_textures terrains[1]");
		Assert.False(t1.splat_synchronous);
		Run("call get_all_terrain_splat_textures");
		Assert.True(t1.splat_synchronous);
		Assert.Same(t0.splatPrototypes[0].texture, t1.splatPrototypes[0].texture);

		Run("set terrains[0].colormap.texture new", "set terrains[1].colormap.texture new", "set settings.colormap true",
			"call set_colormap true true");
		// Enabling the colormap puts each terrain's colormap texture in front as splat 0. Terrain
		// 1's data therefore grows from two prototypes to three, and terrain 0's former splat 1
		// now sits at index 2.
		Assert.Equal(3, d1.splatPrototypes.Length);
		Assert.Same(t1.colormap.texture, d1.splatPrototypes[0].texture);
		// The colormap's tile size matches the 100 by 100 ground size set in Tiles, so it covers
		// the tile once.
		Assert.Equal(new Vector2(100, 100), d1.splatPrototypes[0].tileSize);
		Assert.Same(t0.splatPrototypes[2].texture, d1.splatPrototypes[2].texture);

		// Terrain 2 is added after the colormap change, so the splat copied from terrain 0 is
		// checked at index 2, past the colormap entry.
		Run("call add_terrain 2", "call copy_terrain_splats terrains[0] terrains[2]", "call copy_terrain_trees terrains[0] terrains[2]",
			"call copy_terrain_details terrains[0] terrains[2]");
		Assert.Same(t0.splatPrototypes[2].texture, Tool.terrains[2].splatPrototypes[2].texture);
		Assert.Same(t0.treePrototypes[0].prefab, Tool.terrains[2].treePrototypes[0].prefab);
		Assert.Same(t0.detailPrototypes[0].prototypeTexture, Tool.terrains[2].detailPrototypes[0].prototypeTexture);
	}

	[Fact]
	public void LayerGroupsAreCopiedSortedSwappedErasedAndCounted()
	{
		Stack();
		// Group 0 is copied into a new group 1, the layers are sorted, the two groups are swapped,
		// and whichever group then sits at index 1 is erased. Afterwards there are three layers,
		// two prelayers and an unbroken filter count. So the erase must take the group's layers,
		// their filters and the prelayer its object made along with it.
		Run("call prelayer.predescription.description.Add new", "call copy_description prelayer 0 prelayer 1",
			"call layers_sort prelayer", "call swap_description 0 1 prelayer", "call erase_description prelayer 1",
			"call count_layers");
		AssertLinked();
		Assert.Equal(new[] { layer_output_enum.heightmap, layer_output_enum.tree, layer_output_enum.@object }, Tool.prelayer.layer.Select(l => l.output));
		// count_layers counts across all prelayers: 1 heightmap, 2 trees (prelayer 0's and
		// prelayer 1's), 1 object, and no color, splat or grass.
		Assert.Equal(new[] { 1, 0, 0, 2, 0, 1 }, new[] { Tool.layer_heightmap, Tool.layer_color, Tool.layer_splat, Tool.layer_tree, Tool.layer_grass, Tool.layer_object });
		Assert.Equal(2, Tool.prelayers.Count);
		// After sorting, the heightmap layer is at index 0 and the tree layer at 1, and each still
		// reaches its own filter type. The filter indices therefore moved with their layers.
		Assert.Equal(condition_type_enum.Steepness, Tool.filter[Tool.prelayer.layer[0].prefilter.filter_index[0]].type);
		Assert.Equal(condition_type_enum.Direction, TreeFilter(Tool.prelayer.layer[1]).type);
		Assert.Equal(condition_type_enum.Random, TreeFilter(Tool.prelayers[1].layer[0]).type);
		Assert.Equal(condition_type_enum.Image, Tool.subfilter[0].type);
	}

	[Fact]
	public void ASavedLayerGroupLoadsBackWithItsFilters()
	{
		Stack();
		// A GameObject gets a save_template component and a copy of group 0 is added to its
		// prelayers. save_loop_layer then runs for each of the three layers, so their filters are
		// stored in the template.
		Run("set TerrainComposer_Parent new", "call TerrainComposer_Parent.AddComponent save_template", "call copy_layergroup prelayer 0 false",
			"call TerrainComposer_Parent.components[1].prelayers.Add result");
		for (int i = 0; i < 3; i++) Run("call save_loop_layer 0 " + i + " 0 " + i + " TerrainComposer_Parent.components[1]");
		save_template saved = (save_template)TerrainTool.Eval("TerrainComposer_Parent.components[1]");
		// The template holds two prelayers because the object layer's prelayer 1 is saved with the
		// group. It holds five filters, which is all of Stack's filters.
		Assert.Equal(2, saved.prelayers.Count);
		Assert.Equal(5, saved.filters.Count);

		Run("call new_layers");
		// Each saved layer comes back through a placeholder color layer. The placeholder is
		// replaced by a copy of the saved layer, and load_loop_layer then recreates that layer's
		// filters in Tool.
		for (int i = 0; i < 3; i++)
			Run("call add_layer prelayer " + i + " color 0 " + i + " false true false",
				"call copy_layer TerrainComposer_Parent.components[1].prelayers[0].layer[" + i + "] false false", "set prelayer.layer[" + i + "] result",
				"call load_loop_layer 0 " + i + " 0 " + i + " TerrainComposer_Parent.components[1]");
		AssertLinked();
		// There are still five filters after loading, so none were doubled. The saved order holds:
		// tree, object, heightmap, so the tree is layer 0 and the heightmap is layer 2.
		Assert.Equal(5, Tool.filter.Count);
		Assert.Equal(condition_type_enum.Steepness, Tool.filter[Tool.prelayer.layer[2].prefilter.filter_index[0]].type);
		Assert.Equal(condition_type_enum.Direction, TreeFilter(Tool.prelayer.layer[0]).type);
		Assert.Equal(condition_type_enum.Random, TreeFilter(Tool.prelayers[1].layer[0]).type);
		Assert.Equal(condition_type_enum.Image, Tool.subfilter[0].type);
	}

	[Fact]
	public void SavedTreesAndGrassArePutOnTheTerrains()
	{
		Run(Tiles);
		string trees = "settings.treemap[0].map.components[1].tree_save[0].treeInstances", grass = "settings.grassmap[0].map.components[1].grass_save[0]";
		Run("call terrains[0].treePrototypes.Add new", "set terrains[0].treePrototypes[0].prefab new", "call terrains[0].treePrototypes.Add new",
			"set terrains[0].treePrototypes[1].prefab new", "call terrains[0].detailPrototypes.Add new",
			"set terrains[0].detailPrototypes[0].prototypeTexture new", "call set_all_terrain_trees terrains[0]", "call set_all_terrain_details terrains[0]",
			"call new_layers", "set tree_output true", "set grass_output true",
			"call settings.treemap.Add new", "set settings.treemap[0].map new", "call settings.treemap[0].map.AddComponent save_trees",
			"call settings.treemap[0].tree_param.Add new", "set settings.treemap[0].tree_param[0].prototype 1", "set settings.treemap[0].tree_param[0].scale 2",
			"call settings.treemap[0].map.components[1].tree_save.Add new", "call " + trees + ".Add new",
			"set " + trees + "[0].position 0.25,0,0.75", "set " + trees + "[0].heightScale 1.5",
			"call settings.grassmap.Add new", "set settings.grassmap[0].map new", "call settings.grassmap[0].map.AddComponent save_grass",
			"call settings.grassmap[0].grass_param.Add new", "set settings.grassmap[0].grass_param[0].density 2",
			"call settings.grassmap[0].map.components[1].grass_save.Add new", "set " + grass + ".resolution 8", "call " + grass + ".details.Add new",
			"set " + grass + ".details[0].detail " + string.Join(",", Enumerable.Range(0, 64).Select(i => i == 9 ? 3 : 0)));
		Assert.Contains("generate_output = 2", Run("generate"));
		TerrainData d = Tool.terrains[0].terrain.terrainData;
		TreeInstance tree = Assert.Single(d.treeInstances);
		Assert.Equal(1, tree.prototypeIndex);
		Assert.Equal(new Vector3(0.25f, 0, 0.75f), tree.position);
		Assert.Equal(3, tree.heightScale);
		Assert.Equal(6, d.GetDetailLayer(0, 0, 8, 8, 0)[1, 1]);
		Assert.Equal(6, d.GetDetailLayer(0, 0, 8, 8, 0).Cast<int>().Sum());
		Assert.Empty(Tool.terrains[1].terrain.terrainData.treeInstances);
	}

	[Fact]
	public void CopiesAreIndependentOfTheirSource()
	{
		Stack();
		// Copying group 0 into a new group also copies its object layer. The copied object gets
		// its own prelayer, a third one, whose tree has a separate Random filter.
		Run("call prelayer.predescription.description.Add new", "call copy_description prelayer 0 prelayer 1",
			"call add_animation_curve filter[2].precurve_list 1 true");
		AssertLinked();
		Assert.Equal(3, Tool.prelayers.Count);
		Assert.Equal(condition_type_enum.Random, TreeFilter(Tool.prelayers[2].layer[0]).type);
		Assert.NotSame(TreeFilter(Tool.prelayers[1].layer[0]), TreeFilter(Tool.prelayers[2].layer[0]));
		// add_animation_curve put a second curve at index 1 of filter 2's list. Adding a key to it
		// leaves curve 0 at two keys, so the two entries do not share a curve.
		List<animation_curve_class> curves = Tool.filter[2].precurve_list;
		curves[1].curve.AddKey(new Keyframe(0.5f, 0));
		Assert.Equal(2, curves[0].curve.keys.Length);

		// a copied layer group gets its own filters
		Run("call copy_layergroup prelayer 1 true");
		// copy_layergroup leaves its copy in result, and it is read here without being added to
		// the stack.
		prelayer_class group = (prelayer_class)TerrainTool.Eval("result");
		Assert.Equal(condition_type_enum.Steepness, Tool.filter[Filters(group.layer.Single(l => l.output == layer_output_enum.heightmap)).Single()].type);
		// No filter index of the copied group is also used by prelayer 0's layers.
		Assert.Empty(group.layer.SelectMany(Filters).Intersect(Tool.prelayer.layer.SelectMany(Filters)));
	}

	[Fact]
	public void ErasingRelinksFiltersSubfiltersAndPrelayers()
	{
		Stack();
		// These commands add a second object that makes prelayer 2 with a grass layer whose filter
		// becomes filter 5, and add a Splatmap subfilter 1 on filter 2. They then erase object 0,
		// subfilter 0 and the first filter on the tree layer's own prefilter. Each erase shifts
		// list positions down, and the asserts below follow the indices rather than fixed
		// positions.
		Run("call add_object prelayer.layer[1].object_output 1", "call add_prelayer false",
			"set prelayer.layer[1].object_output.object[1].prelayer_created true", "set prelayer.layer[1].object_output.object[1].prelayer_index 2",
			"call add_layer prelayers[2] 0 grass 0 0 true true false", "set filter[5].type Current",
			"call add_subfilter 1 filter[2].presubfilter", "set subfilter[1].type Splatmap",
			"call erase_object prelayer.layer[1].object_output 0", "call erase_subfilter 0 filter[2].presubfilter",
			"call erase_filter 0 prelayer.layer[0].prefilter");
		AssertLinked();
		// With object 0 and its prelayer 1 gone, the remaining object, now at index 0, must point
		// at the grass prelayer. That prelayer is renumbered from 2 to 1, and its filter is still
		// the Current one.
		Assert.Equal(layer_output_enum.grass, Tool.prelayers[Tool.prelayer.layer[1].object_output.@object[0].prelayer_index].layer[0].output);
		Assert.Equal(condition_type_enum.Current, Tool.filter[Tool.prelayers[1].layer[0].prefilter.filter_index[0]].type);
		Assert.Equal(condition_type_enum.Splatmap, Tool.subfilter[Tool.filter[2].presubfilter.subfilter_index[0]].type);

		// references dropped by hand leave unlinked filters and subfilters that erase_unlinked_* remove
		Run("call erase_filter_reference prelayer.layer[1].prefilter 0", "call erase_subfilter_reference filter[2].presubfilter 0",
			"call reset_link_filter", "call reset_link_subfilter");
		for (int i = 0; i < Tool.filter.Count; i++) Run("call search_filter_index " + i);
		Run("call erase_unlinked_filter true");
		for (int i = 0; i < Tool.subfilter.Count; i++) Run("call search_subfilter_index " + i);
		Run("call erase_unlinked_subfilter true");
		AssertLinked();
		// Three filters remain, and the tree's Direction filter is still reached through its
		// renumbered index.
		Assert.Equal(3, Tool.filter.Count);
		Assert.Equal(condition_type_enum.Direction, TreeFilter(Tool.prelayer.layer[0]).type);
	}

	[Fact]
	public void SavedObjectPrelayersKeepTheirOwnFilters()
	{
		// object 0 makes prelayer 1, whose tree layer gets a second, object layer making prelayer 3;
		// object 1 makes prelayer 2 with a grass layer
		Stack();
		// Only layer 1 of group 0, the object layer, is saved, and it is loaded as layer 0 of a
		// fresh stack. Filters 5 and 6 are the grass and splat layers' filters. The loaded layer's
		// two objects must bring back their prelayers, including prelayer 3 nested inside prelayer
		// 1, each with its own filters.
		Run("call add_object prelayer.layer[1].object_output 1", "call add_prelayer false",
			"set prelayer.layer[1].object_output.object[1].prelayer_created true", "set prelayer.layer[1].object_output.object[1].prelayer_index 2",
			"call add_layer prelayers[2] 0 grass 0 0 true true false", "set filter[5].type Current",
			"call add_layer prelayers[1] 0 object 0 0 false true false", "call add_object prelayers[1].layer[0].object_output 0",
			"call add_prelayer false", "set prelayers[1].layer[0].object_output.object[0].prelayer_created true",
			"set prelayers[1].layer[0].object_output.object[0].prelayer_index 3", "call add_layer prelayers[3] 0 splat 0 0 true true false",
			"set filter[6].type RayCast",
			"set TerrainComposer_Parent new", "call TerrainComposer_Parent.AddComponent save_template", "call copy_prelayer prelayer false",
			"call TerrainComposer_Parent.components[1].prelayers.Add result", "call save_loop_layer 0 1 0 1 TerrainComposer_Parent.components[1]",
			"call new_layers", "call add_layer prelayer 0 color 0 0 false true false",
			"call copy_layer TerrainComposer_Parent.components[1].prelayers[0].layer[1] false false", "set prelayer.layer[0] result",
			"call load_loop_layer 0 0 0 1 TerrainComposer_Parent.components[1]");
		AssertLinked();
		List<object_class> objects = Tool.prelayer.layer[0].object_output.@object;
		// The loaded objects point at new prelayer indices, so the prelayers are reached through
		// prelayer_index. In the first one, the object layer was added at index 0, which pushed
		// the tree layer to index 1.
		prelayer_class first = Tool.prelayers[objects[0].prelayer_index], second = Tool.prelayers[objects[1].prelayer_index];
		Assert.Equal(condition_type_enum.Random, TreeFilter(first.layer[1]).type);
		Assert.Equal(condition_type_enum.Current, Tool.filter[second.layer[0].prefilter.filter_index[0]].type);
		prelayer_class nested = Tool.prelayers[first.layer[0].object_output.@object[0].prelayer_index];
		Assert.Equal(condition_type_enum.RayCast, Tool.filter[nested.layer[0].prefilter.filter_index[0]].type);
	}

	[Fact]
	public void LoopingThePrelayersFoldsOutStoresValuesAndFixesReferences()
	{
		Stack();
		// Stack made filters 0 to 4, so the new tree's filter is index 5, the number passed to
		// "(ff)". Only that second tree ends up folded out.
		Run("call prelayer.layer[0].tree_output.tree.Add new", "call prelayer.layer[0].tree_output.tree_value.add_value 1 50",
			"call add_filter 0 prelayer.layer[0].tree_output.tree[1].prefilter", "call loop_prelayer \"(ff)\" 5 true");
		Assert.True(Tool.prelayer.layer[0].tree_output.tree[1].foldout);
		Assert.False(Tool.prelayer.layer[0].tree_output.tree[0].foldout);

		// a subfilter that is not a strength declares the last values of its own filter
		Run("set subfilter[0].mode smooth", "set terrains[0].size 100,50,100", "set terrains[0].prearea.step 10,10",
			"call loop_prelayer \"(slv)\" 0 true");
		Assert.True(Tool.filter[2].last_value_declared);

		// references beyond the filter and subfilter lists are reported, then erased with what they leave unlinked
		Run("set prelayer.layer[1].prefilter.filter_index[0] 9", "set filter[2].presubfilter.subfilter_index[0] 9",
			"call loop_prelayer \"(inf)\" 0 true");
		Assert.Equal(new[] { 9 }, Tool.prelayer.layer[1].prefilter.filter_index);
		Assert.Equal(new[] { 9 }, Tool.filter[2].presubfilter.subfilter_index);
		Run("call loop_prelayer \"(fix)\" 0 true");
		Assert.Empty(Tool.prelayer.layer[1].prefilter.filter_index);
		// The heightmap layer's filter, found through its index after the fix, no longer lists a
		// subfilter. AssertLinked still passes, so nothing left unlinked stays in the lists.
		Assert.Empty(Tool.filter[Tool.prelayer.layer[2].prefilter.filter_index[0]].presubfilter.subfilter_index);
		AssertLinked();

		// erasing output 1 moves the outputs above it down by one
		filter_class image = Tool.filter[Tool.prelayer.layer[0].prefilter.filter_index[0]];
		image.type = condition_type_enum.Image;
		image.preimage.select_mode = select_mode_enum.select;
		image.preimage.precolor_range = new precolor_range_class(4, false);
		// Four colour ranges select outputs 0 to 3. Erasing output 1 drops the range on 1 and
		// lowers the others: [0,1,2,3] becomes [0,2,3], then [0,1,2].
		for (int i = 0; i < 4; i++) image.preimage.precolor_range.color_range[i].select_output = i;
		Run("call loop_prefilter_index prelayer.layer[0].prefilter 1");
		Assert.Equal(new[] { 0, 1, 2 }, image.preimage.precolor_range.color_range.Select(c => c.select_output));
	}

	[Fact]
	public void TheLastTerrainStaysAndAutoSearchesTakeTheirObjects()
	{
		Run(Tiles);
		// Erasing both tiles does not empty the list: one entry stays, with a null terrain.
		Run("call erase_terrain 1", "call erase_terrain 0");
		Assert.Null(Assert.Single(Tool.terrains).terrain);

		// children A, A (with a child of its own) and B, erasing doubles: the second A goes with its child
		Run("call new_layers", "call add_layer prelayer 0 object 0 0 true true false");
		object_output_class output = Tool.prelayer.layer[0].object_output;
		output.search_object = new GameObject("search").transform;
		// With no children under the search object, set_auto_object returns false and adds
		// nothing.
		Assert.False(Tool.set_auto_object(output));
		Assert.Empty(output.@object);
		GameObject a = new GameObject("A"), a2 = new GameObject("A"), b = new GameObject("B");
		foreach (GameObject g in new[] { a, a2, b }) g.transform.parent = output.search_object;
		new GameObject("c").transform.parent = a2.transform;
		// search_erase_doubles is set before the second search. The first A, which has no child,
		// is the one kept, and B follows in child order.
		output.search_erase_doubles = true;
		Assert.True(Tool.set_auto_object(output));
		Assert.Equal(new[] { a, b }, output.@object.Select(o => o.object1));

		// only the meshes on the chosen layer
		GameObject search = new GameObject("meshes");
		for (int i = 0; i < 3; i++)
		{
			GameObject m = new GameObject("m" + i);
			m.AddComponent<MeshFilter>();
			// The three meshes sit on layers 1, 3 and 0, so with meshes_layer 1 only m0 qualifies.
			m.layer = new[] { 1, 3, 0 }[i];
			m.transform.parent = search.transform;
		}
		Tool.object_search = search.transform;
		Tool.meshes_layer = 1;
		Tool.set_auto_mesh();
		Assert.Equal("m0", Assert.Single(Tool.meshes).gameObject.name);
	}
}
