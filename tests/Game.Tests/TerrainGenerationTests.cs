/*
 * Terrain tiles (T1), terrain settings (T2) and generation (T5) through the terrain tool's start on a
 * 2 x 2 grid of 100 x 50 x 100 terrains at heightmap resolution 33; then the filter sources, curves,
 * output modes and subfilters, the other outputs, trees and objects of a fixed scale or turned,
 * generate_object over two layers and generate_begin's error codes.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TerrainGenerationTests : TerrainToolTest
{
	void Grid()
	{
		// Tiles are 100 wide, with heightmap resolution 33 and splat and detail resolution 16. The
		// 2 x 2 grid spans -100 to 100 on x and z, with tile 0 at the lower left.
		Run("call clear_terrains", "set terrains[0].size 100,50,100", "set terrains[0].heightmap_resolution 33",
			"set terrains[0].splatmap_resolution 16", "set terrains[0].detail_resolution 16", "call create_terrain terrains[0] 2,2");
	}

	// a new layer stack (all outputs off) of one layer of the output with one filter of the type; that output on
	void Layer(string output, string type)
	{
		// new_layers leaves every output off, so without the last setting generate would report
		// -2.
		Run("call new_layers", "call add_layer prelayers[0] 0 " + output + " 0 0 true true false", "set filter[0].type " + type,
			"set " + output + "_output true");
	}

	// two textures on every terrain and a splat layer whose texture 1 takes the filter value
	void SplatLayer(string type)
	{
		// Two textures are needed; with only one, generate_begin returns -5, as the last tests
		// show.
		Run("call terrains[0].add_splatprototype 0", "call terrains[0].add_splatprototype 1", "set terrains[0].splatPrototypes[0].texture new",
			"set terrains[0].splatPrototypes[1].texture new", "call set_all_terrain_splat_textures terrains[0] true true");
		Layer("splat", type);
		string o = "call prelayers[0].layer[0].splat_output.";
		// Each of the two splats gets its index, a value of 50, a curve and a custom entry, so
		// both take part in the output.
		for (int i = 0; i < 2; i++) Run(o + "splat.Add " + i, o + "splat_value.add_value " + i + " 50", o + "curves.Add new", o + "splat_custom.Add new");
		// The first splat's curve runs from 1 to 0, so texture 0 gets the opposite of texture 1
		// and the two weights sum to 1, as T5 checks.
		Tool.prelayers[0].layer[0].splat_output.curves[0].curve = AnimationCurve.Linear(0, 1, 1, 0);
	}

	TerrainData Data(int t) { return Tool.terrains[t].terrain.terrainData; }
	/// <summary>
	/// Reads a single heightmap sample, normalised to 0..1 of the terrain height.
	/// </summary>
	float H(int t, int x, int y) { return Data(t).GetHeights(x, y, 1, 1)[0, 0]; }
	/// <summary>
	/// Reads the weight of one splat layer at a single alphamap sample.
	/// </summary>
	float A(int t, int x, int y, int layer) { return Data(t).GetAlphamaps(x, y, 1, 1)[0, 0, layer]; }

	[Fact]
	public void T1_CreateTerrainMakesAFittedGridWithNeighboursAndLookUps()
	{
		Grid();
		Assert.Equal(4, Tool.terrains.Count);
		for (int i = 0; i < 4; i++)
		{
			Terrain t = Tool.terrains[i].terrain;
			// Index i maps to column i % 2 and row i / 2, so i = 3 is Terrain_x1_y1 at position
			// (0, 0, 0).
			Assert.Equal("Terrain_x" + i % 2 + "_y" + i / 2, t.name);
			Assert.Equal(new Vector3(-100 + 100 * (i % 2), 0, -100 + 100 * (i / 2)), t.transform.position);
			Assert.Equal(new Vector3(100, 50, 100), t.terrainData.size);
			Assert.Equal(new Vector3(i % 2, i / 2, 2), new Vector3(Tool.terrains[i].tile_x, Tool.terrains[i].tile_z, Tool.terrains[i].tiles.y));
		}
		// Each tile must own its TerrainData; shared data would make four writes land on one
		// heightmap.
		Assert.Equal(4, Tool.terrains.Select(t => t.terrain.terrainData).Distinct().Count());
		TerrainNeighbors n = Tool.terrains[0].terrain.GetComponent<TerrainNeighbors>();
		// Tile 0 sits at the lower left, so it only has neighbours to the right and above.
		Assert.True(n.right == Tool.terrains[1].terrain && n.top == Tool.terrains[2].terrain && n.left == null && n.bottom == null);
		// neighbors[2] of tile 1 is tile 3, the tile above it.
		Assert.Same(Tool.terrains[3], Tool.terrains[1].neighbors[2]);
		Run("call set_terrains_neighbor");
		neighbor_class nb = Tool.terrains[0].neighbor;
		// Missing neighbours are -1. For tile 0 the diagonal up and right is 3 and self is 0.
		Assert.Equal(new[] { -1, 1, 2, -1, 3, 0 }, new[] { nb.left, nb.right, nb.top, nb.bottom, nb.top_right, nb.self });

		// Tile (1, 1) is index 3; (2, 0) lies outside the 2 x 2 grid, so the result is -1. Point
		// (10, 0, -10) falls in column 1, row 0, which is index 1. The area starts at -100 and is
		// 200 across.
		string o = Run("call search_tile 1 1", "call search_tile 2 0", "call find_terrain 0 1", "call GetTerrainsArea", "call get_terrains_position",
			"call find_terrain_by_position 10,0,-10", "call find_terrain_by_name terrains[3].terrain");
		Assert.Equal("search_tile = 3\nsearch_tile = -1\nfind_terrain = 2\nGetTerrainsArea = (x:-100, y:-100, width:200, height:200)\n"
			+ "called get_terrains_position\nfind_terrain_by_position = 1\nfind_terrain_by_name = 3\n", o);
		Tool.terrains.Reverse();
		// After the reversal, index 1 holds Terrain_x0_y1; AutoSearchTiles puts the list back in
		// row order.
		Run("call AutoSearchTiles");
		Assert.Equal("Terrain_x1_y0", Tool.terrains[1].terrain.name);
		Tool.terrains.Clear();
		// With the list emptied, AutoSearchTerrains finds the tiles in the scene, orders them by x
		// and then by row, and fills in their tile coordinates.
		Run("call AutoSearchTerrains");
		Assert.Equal(new[] { "Terrain_x0_y0", "Terrain_x1_y0", "Terrain_x0_y1", "Terrain_x1_y1" }, Tool.terrains.Select(t => t.terrain.name));
		Assert.Equal(new Vector2(1, 1), new Vector2(Tool.terrains[3].tile_x, Tool.terrains[3].tile_z));
	}

	[Fact]
	public void T2_SettingsSetOnOneOrAllTerrainsReachTheirDataAndTerrain()
	{
		Grid();
		// With false the pixel error stays on terrains[0], and terrains[1] keeps 5.
		Run("set terrains[0].heightmapPixelError 12", "call set_terrain_pixelerror terrains[0] false");
		Assert.Equal(new[] { 12f, 5f }, new[] { Tool.terrains[0].terrain.heightmapPixelError, Tool.terrains[1].terrain.heightmapPixelError });
		Run("set terrains[0].heightmapMaximumLOD 2", "set terrains[0].basemapDistance 300", "set terrains[0].detailObjectDistance 40",
			"set terrains[0].detailObjectDensity 0.5", "set terrains[0].treeDistance 700", "set terrains[0].treeBillboardDistance 70",
			"set terrains[0].treeCrossFadeLength 7", "set terrains[0].treeMaximumFullLODCount 9", "set terrains[0].castShadows false",
			"set terrains[0].wavingGrassSpeed 0.9", "set terrains[0].wavingGrassAmount 0.8", "set terrains[0].wavingGrassStrength 0.7",
			"set terrains[0].wavingGrassTint 1,0,0", "set terrains[0].terrain.materialTemplate new");
		// Each set_terrain_ call with true copies the setting from terrains[0] to every tile; tile
		// 3 is checked as the farthest copy.
		foreach (string m in "pixelerror heightmap_lod basemap_distance detail_distance detail_density tree_distance tree_billboard_distance tree_billboard_fade_length tree_max_mesh shadow wind_speed wind_amount wind_bending grass_tint material".Split(' '))
			Run("call set_terrain_" + m + " terrains[0] true");
		Terrain t = Tool.terrains[3].terrain;
		TerrainData d = t.terrainData;
		Assert.Equal(new object[] { 12f, 2, 300f, 40f, 0.5f, 700f, 70f, 7f, 9, false, 0.9f, 0.8f, 0.7f, Color.red, Tool.terrains[0].terrain.materialTemplate },
			new object[] { t.heightmapPixelError, t.heightmapMaximumLOD, t.basemapDistance, t.detailObjectDistance, t.detailObjectDensity, t.treeDistance,
				t.treeBillboardDistance, t.treeCrossFadeLength, t.treeMaximumFullLODCount, t.castShadows, d.wavingGrassSpeed, d.wavingGrassAmount,
				d.wavingGrassStrength, d.wavingGrassTint, t.materialTemplate });
		// Turning tree drawing off sets treeDistance to 0. Turning it back on restores the 700
		// kept on terrains[0].
		Run("call set_terrain_draw terrains[0] true false");
		Assert.Equal(0, t.treeDistance);
		Run("call set_terrain_draw terrains[0] true true");
		Assert.Equal(700, t.treeDistance);

		Run("set terrains[0].heightmap_resolution_list 6", "set terrains[0].splatmap_resolution_list 6", "call set_terrain_resolution_from_list terrains[0]",
			"call set_all_terrain_settings terrains[0] (res)");
		// List entry 6 gives a heightmap of 65 and an alphamap of 32. The conversion is size /
		// (resolution - 1) = 100 / 64.
		Assert.Equal(new[] { 65, 32 }, new[] { d.heightmapResolution, d.alphamapResolution });
		Assert.Equal(6, Tool.terrains[3].heightmap_resolution_list);
		Assert.Equal(100f / 64, Tool.terrains[3].heightmap_conversion.x);
		Run("set terrains[0].size 200,60,200", "call set_all_terrain_settings terrains[0] (siz)");
		Assert.Equal(new Vector3(200, 60, 200), d.size);
		// The area follows the new size, so it becomes 200 by 200 starting at 0.
		Assert.Equal(new Rect(0, 0, 200, 200), Tool.terrains[3].prearea.area);
		string[] check = { "call check_synchronous_terrain_size terrains[3]", "call check_synchronous_terrain_resolutions terrains[3]" };
		Run(check);
		Assert.True(Tool.terrains[3].size_synchronous && Tool.terrains[3].resolutions_synchronous);
		// Changing one tile's data behind the tool's back makes both checks report a mismatch.
		d.size = Vector3.one;
		d.heightmapResolution = 129;
		Run(check);
		Assert.False(Tool.terrains[3].size_synchronous || Tool.terrains[3].resolutions_synchronous);

		Run("set terrains[0].prearea.resolution_mode Splatmap", "call set_area_resolution terrains[0] terrains[0].prearea", "call set_all_terrain_area terrains[0]");
		// Splatmap mode steps by size / alphamap resolution, 200 / 32 = 6.25. set_all_terrain_area
		// copies the mode and the step to every tile.
		Assert.Equal(new Vector2(200f / 32, 200f / 32), Tool.terrains[0].prearea.step);
		Assert.Equal(resolution_mode_enum.Splatmap, Tool.terrains[3].prearea.resolution_mode);
		Assert.Equal(Tool.terrains[0].prearea.step, Tool.terrains[3].prearea.step);

		Run("set terrains[2].prearea.area 0,0,50,100", "set terrains[0].size 200,80,300", "call set_all_terrain_settings terrains[0] (siz)");
		// The area scales with the size: x stays 50 at 200 / 200, and z becomes 100 × 300 / 200 =
		// 150.
		Assert.Equal(new Rect(0, 0, 50, 150), Tool.terrains[2].prearea.area);
	}

	[Fact]
	public void T5_GenerateWritesTheFilteredHeightsAndSplatsOnEveryTile()
	{
		Grid();
		Layer("heightmap", "Always");
		Run("set filter[0].device Math");
		// The precurve halves the Math output, so heights stay in 0..0.5.
		Tool.filter[0].precurve_list[0].curve = AnimationCurve.Linear(0, 0, 1, 0.5f);
		// generate_begin returning 1 means the setup passed; the second line is generate_output's
		// result and step count.
		Assert.Equal("generate_begin = 1\ngenerate_output = 2 after 4 steps\n", Run("generate"));
		for (int t = 0; t < 4; t++)
			for (int x = 0; x < 33; x++)
				Assert.Equal(0.5f * Mathf.Clamp01(Mathf.Sin((-100 + 100 * (t % 2) + x * 3.125f) / 20)), H(t, x, x), 4);
		// Tile 1 starts at world x = 0, so its first height is 0.
		Assert.Contains("heights 33x33\n    0 0.0778 0.1537 ", Run("get terrains[1].terrain.terrainData"));

		SplatLayer("Height");
		Assert.Equal("generate_begin = 1\ngenerate_output = 2 after 4 steps\n", Run("generate"));
		for (int t = 0; t < 4; t++)
		{
			// Alphamap sample 4 (4 × 6.25) and heightmap sample 8 (8 × 3.125) both lie 25 units
			// into the tile, so texture 1's weight equals the height there.
			Assert.Equal(H(t, 8, 8), A(t, 4, 4, 1), 4);
			Assert.Equal(1, A(t, 4, 4, 0) + A(t, 4, 4, 1), 4);
		}
	}

	// what the filter adds to a heightmap layer at x,y for the height and steepness measured there
	float Value(filter_class f, float height = 0, float degree = 0)
	{
		// A layer is created only if none is set, so tests that prepared one keep it. filter_value
		// is reset so the result is this filter's part alone, at position 10, 10.
		Tool.current_layer = Tool.current_layer ?? new layer_class();
		Tool.prelayer = new prelayer_class(0, 0);
		Tool.height = height;
		Tool.degree = degree;
		Tool.filter_value = 0;
		Tool.calc_filter_value(f, 10, 10);
		return Tool.filter_value;
	}

	[Fact]
	public void FilterSourcesGiveTheirInputThroughTheirCurves()
	{
		filter_class f = new filter_class();
		// A default filter reads the height, so 0.3 comes back unchanged.
		Assert.Equal(0.3f, Value(f, 0.3f), 4);
		f.type = condition_type_enum.Steepness;
		// Steepness is scaled so that 45 degrees gives 0.5.
		Assert.Equal(0.5f, Value(f, 0, 45), 4);
		f.type = condition_type_enum.Always;
		f.curve_position = 0.7f;
		Assert.Equal(0.7f, Value(f), 4);
		f.precurve_list[0].curve = AnimationCurve.Linear(0, 1, 1, 0);
		// The inverted precurve turns 0.7 into 1 - 0.7 = 0.3, and strength 0.5 then halves it to
		// 0.15.
		Assert.Equal(0.3f, Value(f), 4);
		f.strength = 0.5f;
		Assert.Equal(0.15f, Value(f), 4);

		f = new filter_class { type = condition_type_enum.Direction };
		f.precurve_x_left.curve = AnimationCurve.Linear(-1, 1, 0, 0);
		f.precurve_y.curve = AnimationCurve.Linear(0, 0, 1, 0);
		Tool.normal = new Vector3(-0.6f, 0.8f, 0);
		// The x-left curve maps a normal x of -0.6 to 0.6, and the y curve gives 0. The mirrored
		// normal at +0.6 also yields 0.6.
		Assert.Equal(0.6f, Value(f), 4);
		Tool.normal = new Vector3(0.6f, 0.8f, 0);
		Assert.Equal(0.6f, Value(f), 4);

		f.type = condition_type_enum.Random;
		UnityEngine.Random.seed = 3;
		float r = Value(f);
		// The seed fixes the sequence, yet two calls still draw different values.
		Assert.True(r >= 0 && r < 1 && r != Value(f));
		f.type = condition_type_enum.RandomRange;
		f.range_end = 500;
		Tool.random_range = 700;
		// A random_range of 700 lies beyond range_end 500 and gives 0; 200 lies inside and gives
		// more than 0.
		Assert.Equal(0, Value(f));
		Tool.random_range = 200;
		Assert.True(Value(f) > 0);

		f.type = condition_type_enum.RayCast;
		Tool.preterrain = new terrain_class();
		// On an empty terrain_class the default ray-cast mode gives 1 and Height mode gives 0.
		Assert.Equal(1, Value(f));
		f.raycast_mode = raycast_mode_enum.Height;
		Assert.Equal(0, Value(f));
		f = new filter_class { device = filter_devices_enum.Math };
		// The Math device yields sin(0.5) by default and cos(0.5) with type2 Cos.
		Assert.Equal(Mathf.Sin(0.5f), Value(f), 4);
		f.type2 = device2_type_enum.Cos;
		Assert.Equal(Mathf.Cos(0.5f), Value(f), 4);
	}

	[Fact]
	public void FilterSourcesReadImagesSplatmapsRawFilesNoiseAndTheCurrentValue()
	{
		filter_class f = new filter_class { type = condition_type_enum.Image };
		f.preimage.image[0] = new Texture2D(2, 2);
		f.preimage.image[0].SetPixel(1, 0, new Color(0.8f, 0.8f, 0.8f));
		f.preimage.conversion_step = new Vector2(10, 10);
		Tool.layer_x = 10;
		// With conversion_step 10, layer_x 10 lands on pixel column 1, where the 0.8 grey was set.
		Assert.Equal(0.8f, Value(f), 4);
		f.preimage.precolor_range.color_range.Add(new color_range_class { color_end = new Color(0.5f, 0.5f, 0.5f) });
		// A range ending at 0.5 grey excludes 0.8, giving 0. Widening it to white with a falling
		// curve gives 1 - 0.8 = 0.2.
		Assert.Equal(0, Value(f));
		f.preimage.precolor_range.color_range[0].color_end = Color.white;
		f.preimage.precolor_range.color_range[0].curve = AnimationCurve.Linear(0, 1, 1, 0);
		Assert.Equal(0.2f, Value(f), 4);
		// an inverted one-colour range leaves that colour out
		f.preimage.precolor_range.color_range[0] = new color_range_class { one_color = true, invert = true, output = 1, color_start = new Color(0.8f, 0.8f, 0.8f) };
		Assert.Equal(0, Value(f));
		Tool.layer_x = 0;
		// At layer_x 0 the pixel is not the excluded grey, so the inverted range outputs 1.
		Assert.Equal(1, Value(f));

		f = new filter_class { type = condition_type_enum.Splatmap, splat_index = 1, curve_position = 0.3f };
		Run("call disable_outputs");
		Tool.preterrain = new terrain_class { splat_alpha = new[] { new Texture2D(2, 2) }, splat_layer = new[] { 0f, 0.6f } };
		Tool.preterrain.splat_alpha[0].SetPixel(0, 0, new Color(0, 0.4f, 0));
		// Splat index 1 reads the green channel, 0.4, with curve_position 0.3; at 0.5 the result
		// is 0.
		Assert.Equal(0.4f, Value(f), 4);
		f.curve_position = 0.5f;
		Assert.Equal(0, Value(f));
		Tool.splat_output = true;
		// With splat output on, the value comes from splat_layer[1], 0.6, instead of the alpha
		// texture.
		Assert.Equal(0.6f, Value(f), 4);

		f = new filter_class { type = condition_type_enum.RawHeightmap };
		f.raw.file_index.Add(0);
		Tool.raw_files.Add(new raw_file_class { resolution = new Vector2(2, 2), bytes = new byte[] { 0, 0, 0, 0, 0, 128, 0, 0 } });
		Tool.layer_x = 0;
		// Moving layer_x from 0 to 0.5 halves the read value, from 0.5 to 0.25. Mac mode gives 64
		// / 65535 for the same bytes.
		Assert.Equal(0.5f, Value(f), 3);
		Tool.layer_x = 0.5f;
		Assert.Equal(0.25f, Value(f), 3);
		Tool.raw_files[0].mode = raw_mode_enum.Mac;
		Assert.Equal(64 / 65535f, Value(f), 5);
		// a raw file shorter than its resolution stops generation
		Tool.raw_files[0].bytes = new byte[5];
		Tool.generate = true;
		Value(f);
		// generate is set beforehand so the test can see the read clear it.
		Assert.False(Tool.generate);

		f = new filter_class { type = condition_type_enum.Always, curve_position = 0.5f };
		f.precurve_list[0].type = curve_type_enum.Perlin;
		Assert.Equal(Mathf.PerlinNoise(12810 / 256f, 12810 / 256f), Value(f), 4);
		f.precurve_list[0].type = curve_type_enum.Random;
		f.precurve_list[0].abs = true;
		float r = Value(f);
		Assert.True(r >= 0.5f && r <= 1 && r != Value(f));

		Tool.current_layer = new layer_class();
		Tool.heights = new float[,] { { 0.25f } };
		filter_class current = new filter_class { type = condition_type_enum.Current };
		// The Always filter leaves 0.2 as the value before. The Current filter then gives 0.4 with
		// the 0.25 height.
		Value(new filter_class { type = condition_type_enum.Always, curve_position = 0.2f });
		Tool.calc_filter_value(current, 10, 10);
		Assert.Equal(0.4f, Tool.filter_value, 4);
		current.change_mode = change_mode_enum.layer;
		Tool.calc_filter_value(current, 10, 10);
		// In layer change mode the same filter adds 0.65 on top of the 0.4.
		Assert.Equal(0.4f + 0.65f, Tool.filter_value, 4);

		// a random image of a filter or its subfilter can be the last of the list
		f = new filter_class { type = condition_type_enum.Image };
		f.preimage.image_list_mode = list_condition_enum.Random;
		f.preimage.image.AddRange(new Texture2D[2]);
		subfilter_class s = new subfilter_class { type = condition_type_enum.Image };
		s.preimage.image_list_mode = list_condition_enum.Random;
		s.preimage.image.AddRange(new Texture2D[2]);
		Tool.subfilter.Add(s);
		f.presubfilter.subfilter_index.Add(Tool.subfilter.Count - 1);
		bool[] last = new bool[2];
		// Each list ends up with three images, so number 2 is the last one. Fifty random picks
		// must hit it for both the filter and its subfilter.
		for (int i = 0; i < 50; i++)
		{
			Tool.select_image_filter(f);
			Tool.select_image_subfilter(f);
			last[0] |= f.preimage.image_number == 2;
			last[1] |= s.preimage.image_number == 2;
		}
		Assert.Equal(new[] { true, true }, last);
	}

	static filter_class Always(float value, condition_output_enum output = condition_output_enum.add, bool combine = false)
	{
		return new filter_class { type = condition_type_enum.Always, curve_position = value, output = output, combine = combine };
	}

	[Fact]
	public void OutputModesCombineAFilterWithTheValueBefore()
	{
		Tool.current_layer = new layer_class();
		Tool.current_layer.prefilter.filter_index.AddRange(new[] { 0, 1 });
		// Each entry is output mode i applied to 0.6 before and 0.2 now. For example, index 0
		// gives 0.6 + 0.2 = 0.8, index 3 gives 0.6 × 0.2 = 0.12 and index 4 gives 0.6 / 0.2 = 3.
		float[] expected = { 0.8f, 0.4f, 0.2f, 0.12f, 3, 0.4f, 0.7f, 0.6f, 0.2f };
		for (int i = 0; i < expected.Length; i++)
		{
			// Value resets the total and applies 0.6 as the layer's first filter, so the next call
			// combines with exactly 0.6.
			Value(new filter_class { type = condition_type_enum.Always, curve_position = 0.6f });
			Tool.calc_filter_value(new filter_class { type = condition_type_enum.Always, curve_position = 0.2f, output = (condition_output_enum)i }, 10, 10);
			Assert.Equal(expected[i], Tool.filter_value, 4);
		}

		Tool.current_layer = new layer_class { output = layer_output_enum.color };
		Tool.current_layer.prefilter.filter_index.Add(0);
		precolor_range_class range = Tool.current_layer.color_output.precolor_range[0] = new precolor_range_class(1, false);
		range.color_range[0].color_start = Color.red;
		range.color_range[0].color_end = Color.blue;
		range.set_precolor_range_curve();
		foreach (condition_output_enum o in new[] { condition_output_enum.average, condition_output_enum.difference })
		{
			Tool.preterrain = new terrain_class { color = new float[3] };
			Value(new filter_class { type = condition_type_enum.Always, curve_position = 0.25f, output = o });
			// From a zero colour, 0.25 along the red-to-blue range is (0.75, 0, 0.25), and average
			// and difference both land there.
			Assert.Equal(new[] { 0.75f, 0, 0.25f }, Tool.preterrain.color);
		}
		Tool.current_layer = new layer_class { output = layer_output_enum.grass };
		grass_output_class g = Tool.current_layer.grass_output;
		g.grass.Add(new grass_class { prototypeindex = 1 });
		g.grass_value.add_value(0, 50);
		g.curves.Add(new animation_curve_class { curve = AnimationCurve.Linear(0, 0, 1, 16) });
		g.grass_calc.Add(0);
		Tool.preterrain.grass = new[] { 5f, 2f };
		Value(new filter_class { type = condition_type_enum.Always, curve_position = 0.5f, output = condition_output_enum.difference });
		// Only grass 1, the prototypeindex, changes. The curve maps 0.5 to 8, difference gives |2
		// - 8| = 6, and divide then gives 6 / 8 = 0.75.
		Assert.Equal(new[] { 5f, 6f }, Tool.preterrain.grass);
		Value(new filter_class { type = condition_type_enum.Always, curve_position = 0.5f, output = condition_output_enum.divide });
		Assert.Equal(new[] { 5f, 0.75f }, Tool.preterrain.grass);

		// max keeps the larger value on a tree layer
		Tool.current_layer = new layer_class { output = layer_output_enum.tree };
		Tool.filter_value = 0.3f;
		Tool.calc_filter_value(Always(0.6f, condition_output_enum.max), 10, 10);
		Assert.Equal(0.6f, Tool.filter_value, 4);
		Tool.calc_filter_value(Always(0.4f, condition_output_enum.max), 10, 10);
		// With max, 0.6 replaces 0.3, and a later 0.4 leaves the 0.6.
		Assert.Equal(0.6f, Tool.filter_value, 4);

		// difference on a splatmap image takes each entry's own weight
		Tool.current_layer = new layer_class { output = layer_output_enum.splat };
		Tool.current_layer.splat_output.splat.AddRange(new[] { 1, 0 });
		Tool.preterrain = new terrain_class { splat = new[] { 0.5f, 0.5f }, splat_calc = new float[2] };
		filter_class f = new filter_class { type = condition_type_enum.Image, output = condition_output_enum.difference };
		f.preimage.image[0] = new Texture2D(4, 4);
		f.preimage.image[0].SetPixels(Enumerable.Repeat(new Color(0.2f, 0.6f, 0), 16).ToArray());
		f.preimage.splatmap = f.preimage.edge_blur = true;
		Value(f);
		// Starting from 0.5 each, the results are 0.5 times the image's red and green channels:
		// 0.1 and 0.3.
		Assert.Equal(new[] { 0.1f, 0.3f }, Tool.preterrain.splat.Select(v => Mathf.Round(v * 1000) / 1000));

		// combined filters pass what they add to the next filter, also two combined ones first
		Tool.current_layer = new layer_class();
		Value(Always(0.5f));
		Tool.calc_filter_value(Always(0.2f, combine: true), 10, 10);
		Tool.calc_filter_value(Always(0.1f), 10, 10);
		// The three values alone sum to 0.8. The 1.0 shows the combined 0.2 counted again with the
		// next filter.
		Assert.Equal(1f, Tool.filter_value, 4);
		Value(Always(0.2f, combine: true));
		Tool.calc_filter_value(Always(0.3f, combine: true), 10, 10);
		Tool.calc_filter_value(Always(0.1f), 10, 10);
		// Alone these sum to 0.6. The extra 0.5 in the 1.1 equals the two combined filters
		// together.
		Assert.Equal(1.1f, Tool.filter_value, 4);
	}

	[Fact]
	public void SubfiltersSetTheFilterStrengthOrSmoothItsInput()
	{
		Grid();
		Layer("heightmap", "Always");
		Run("set filter[0].curve_position 1", "call add_subfilter 0 filter[0].presubfilter", "set subfilter[0].type Always", "set subfilter[0].curve_position 0.5",
			"call add_subfilter 1 filter[0].presubfilter", "set subfilter[1].type Always", "set subfilter[1].curve_position 0.2");
		float[] expected = { 0.5f, 0.2f, 0.6f, 0.7f, 0.3f };
		for (int i = 0; i < expected.Length; i++)
		{
			// The enum name is sent for output index i. With the filter at 1 and the subfilters at
			// 0.5 and 0.2, the five modes give the expected heights at tile 3.
			Run("set subfilter[1].output " + (subfilter_output_enum)i, "generate");
			Assert.Equal(expected[i], H(3, 5, 5), 4);
		}
		Run("set filter[0].device Math", "call filter[0].presubfilter.subfilter_index.RemoveAt 1", "set subfilter[0].mode lerp", "generate");
		// Sample 1 of tile 1 sits at world x 3.125. The lerp subfilter at 0.5 must leave the
		// height strictly between half the sine and the full sine.
		float h = H(1, 1, 0), sin = Mathf.Sin(3.125f / 20);
		Assert.True(h > 0.5f * sin && h < sin);
	}

	[Fact]
	public void ColourTreeGrassAndObjectLayersFillTheTerrainsAndTheScene()
	{
		Grid();
		Run("call terrains[0].add_splatprototype 0", "set terrains[0].splatPrototypes[0].texture new", "call set_all_terrain_splat_textures terrains[0] true true");
		Layer("color", "Always");
		string c = "prelayers[0].layer[0].color_output.precolor_range[0].";
		Run("set colormap_resolution 16", "set filter[0].curve_position 0.25", "call " + c + "color_range.Add new", "call " + c + "color_range_value.add_value 0 50",
			"set " + c + "color_range[0].color_start 1,0,0", "set " + c + "color_range[0].color_end 0,0,1", "call " + c + "set_precolor_range_curve", "generate");
		Color p = Data(3).alphamapTextures[0].GetPixel(5, 5);
		// A quarter of the way from red to blue is (0.75, 0, 0.25) in the colour map texture.
		Assert.Equal(new[] { 0.75f, 0, 0.25f }, new[] { p.r, p.g, p.b });

		Run("call terrains[0].treePrototypes.Add new", "set terrains[0].treePrototypes[0].prefab new", "call set_all_terrain_trees terrains[0]",
			"set terrains[0].prearea.tree_resolution 4", "call set_all_terrain_area terrains[0]");
		Layer("tree", "Always");
		Run("call prelayers[0].layer[0].tree_output.tree.Add new", "call prelayers[0].layer[0].tree_output.tree_value.add_value 0 50", "generate");
		for (int t = 0; t < 4; t++)
		{
			TreeInstance[] trees = Data(t).treeInstances;
			// Each tile gets 25 trees at height scale 1 on the ground plane, and the layer's
			// placed counter totals 4 × 25 = 100.
			Assert.Equal(25, trees.Length);
			Assert.All(trees, i => Assert.True(i.heightScale == 1 && i.position.y == 0));
		}
		Assert.Equal(100, Tool.prelayers[0].layer[0].tree_output.placed);

		Run("call terrains[0].detailPrototypes.Add new", "set terrains[0].detailPrototypes[0].prototypeTexture new", "call set_all_terrain_details terrains[0]");
		Layer("grass", "Always");
		string g = "call prelayers[0].layer[0].grass_output.";
		Run("set filter[0].curve_position 0.5", g + "grass.Add new", g + "grass_value.add_value 0 50", g + "curves.Add new", g + "grass_calc.Add 0");
		Tool.prelayers[0].layer[0].grass_output.curves[0].curve = AnimationCurve.Linear(0, 0, 1, 16);
		Run("generate");
		// The grass curve maps 0.5 to 16 × 0.5 = 8 on detail layer 0.
		Assert.Equal(8, Data(2).GetDetailLayer(5, 5, 1, 1, 0)[0, 0]);

		Run("set terrains[0].prearea.object_resolution 2", "call set_all_terrain_area terrains[0]");
		Layer("object", "Always");
		Run("call add_object prelayers[0].layer[0].object_output 0", "set prelayers[0].layer[0].object_output.object[0].object1 new",
			"set prelayers[0].layer[0].object_output.object[0].object1.name \"Rock\"", "generate");
		// Copies are named from the source object with a "Rock_" prefix. Their count must match
		// placed, and all must lie inside the ±100 grid.
		GameObject[] rocks = UnityEngine.Object.FindObjectsOfType<GameObject>().Where(o => o.name.StartsWith("Rock_")).ToArray();
		Assert.True(rocks.Length > 4);
		Assert.Equal(Tool.prelayers[0].layer[0].object_output.placed, rocks.Length);
		Assert.All(rocks, o => Assert.True(Mathf.Abs(o.transform.position.x) <= 100 && Mathf.Abs(o.transform.position.z) <= 100));
	}

	// an object layer placing NAME every 2 units with the settings given (after "set prelayers[0].layer[0].object_output."), generated; its copies
	GameObject[] Objects(string name, params string[] settings)
	{
		Run("set terrains[0].prearea.object_resolution 2", "call set_all_terrain_area terrains[0]");
		Layer("object", "Always");
		Run("call add_object prelayers[0].layer[0].object_output 0", "set prelayers[0].layer[0].object_output.object[0].object1 new",
			"set prelayers[0].layer[0].object_output.object[0].object1.name \"" + name + "\"");
		Run(settings.Select(s => "set prelayers[0].layer[0].object_output." + s).ToArray());
		Run("generate");
		// Only objects named with the "_" suffix count, so earlier objects with other names are
		// ignored.
		return UnityEngine.Object.FindObjectsOfType<GameObject>().Where(o => o.name.StartsWith(name + "_")).ToArray();
	}

	/// <summary>
	/// The squared length of a quaternion is 1 when it is a valid unit rotation.
	/// </summary>
	static float Norm(Quaternion q) { return q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w; }

	[Fact]
	public void FixedScalesAndTurnedObjectsGiveValidTreesAndObjects()
	{
		Grid();
		Run("call terrains[0].treePrototypes.Add new", "set terrains[0].treePrototypes[0].prefab new", "call set_all_terrain_trees terrains[0]",
			"set terrains[0].prearea.tree_resolution 4", "call set_all_terrain_area terrains[0]");
		Layer("tree", "Always");
		Run("call prelayers[0].layer[0].tree_output.tree.Add new", "call prelayers[0].layer[0].tree_output.tree_value.add_value 0 50",
			"set prelayers[0].layer[0].tree_output.tree[0].height_end 1", "generate");
		// height_end 1 must give trees a height and width scale of exactly 1.
		Assert.All(Data(0).treeInstances, i => Assert.True(i.heightScale == 1 && i.widthScale == 1));

		GameObject[] rocks = Objects("Rock", "object[0].scale_start 2,2,2", "object[0].look_at_parent true");
		Assert.NotEmpty(rocks);
		foreach (GameObject o in rocks)
		{
			Assert.Equal(new Vector3(2, 2, 2), o.transform.localScale);
			Vector3 p = o.transform.position;
			// This is the centre of the tile holding the object. For example, x = -30 gives
			// floor(-0.3) × 100 + 50 = -50.
			Vector2 c = new Vector2(Mathf.Floor(p.x / 100) * 100 + 50, Mathf.Floor(p.z / 100) * 100 + 50);
			Assert.Equal(1, Norm(o.transform.rotation), 3);
			// look_at_parent must turn each copy to face its tile centre on the flat plane, within
			// half a degree.
			Assert.True(Quaternion.Angle(o.transform.rotation, Quaternion.LookRotation(new Vector3(c.x - p.x, 0, c.y - p.z))) < 0.5f);
		}

		GameObject[] stones = Objects("Stone", "object[0].rotation_end 0,0,0", "object[0].distance_level Layer", "group_rotation true",
			"group_rotation_steps true", "group_rotation_step 0,90,0", "min_distance_x_rot 1000", "min_distance_z_rot 1000");
		Assert.NotEmpty(stones);
		foreach (GameObject o in stones)
		{
			float yaw = o.transform.eulerAngles.y;
			Assert.Equal(1, Norm(o.transform.rotation), 3);
			// A 90-degree rotation step on y leaves every yaw on a multiple of 90.
			Assert.Equal(90 * Mathf.Round(yaw / 90), yaw, 1);
		}
	}

	[Fact]
	public void GenerateObjectCountsTheObjectsOfEveryLayer()
	{
		Grid();
		Run("set terrains[0].prearea.object_resolution 10", "call set_all_terrain_area terrains[0]");
		Layer("object", "Always");
		Run("call add_layer prelayers[0] 1 object 0 1 true true false", "set filter[1].type Always", "set filter[1].curve_position 1");
		for (int l = 0; l < 2; l++)
			Run("call add_object prelayers[0].layer[" + l + "].object_output 0", "set prelayers[0].layer[" + l + "].object_output.object[0].object1 new",
				"set prelayers[0].layer[" + l + "].object_output.object[0].scale_end 1,2,2");
		// Generation runs on a copy whose script_base points back to the tool, as the tool's own
		// generate path does.
		terraincomposer_save copy = UnityEngine.Object.Instantiate(Tool);
		copy.script_base = Tool;
		copy.generate = true;
		Assert.Equal(1, copy.generate_begin());
		// The 1000-step cap stops a run that never clears generate from hanging the test.
		for (int steps = 0; copy.generate && steps < 1000; steps++) copy.generate_object(copy.prelayer);
		Assert.False(copy.generate);
		// Both layers must have placed objects.
		Assert.All(copy.prelayer.layer, l => Assert.True(l.object_output.placed > 0));
		Assert.Equal(new Vector3(1, 1, 1), copy.scale);
	}

	[Fact]
	public void GenerateBeginReturnsAnErrorCodeForABadSetup()
	{
		Run("call clear_terrains");
		Layer("heightmap", "Always");
		// With no terrains and with no output on, the code is -2. With every tile inactive it is
		// -1.
		Assert.Equal("generate_begin = -2\n", Run("generate"));
		Grid();
		Run("call new_layers", "set heightmap_output true");
		Assert.Equal("generate_begin = -2\n", Run("generate"));
		Layer("heightmap", "Always");
		Tool.terrains.ForEach(t => t.active = false);
		Assert.Equal("generate_begin = -1\n", Run("generate"));
		Tool.terrains.ForEach(t => t.active = true);

		Layer("splat", "Always");
		// A splat layer with no textures gives -3, with one texture -5, and two pass.
		Assert.Equal("generate_begin = -3\n", Run("generate"));
		Run("call terrains[0].add_splatprototype 0", "set terrains[0].splatPrototypes[0].texture new", "call set_all_terrain_splat_textures terrains[0] true true");
		Assert.Equal("generate_begin = -5\n", Run("generate"));
		Run("call terrains[0].add_splatprototype 1", "set terrains[0].splatPrototypes[1].texture new", "call set_all_terrain_splat_textures terrains[0] true true");
		Assert.StartsWith("generate_begin = 1\n", Run("generate"));
		Run("call terrains[0].add_splatprototype 2", "set terrains[0].splatPrototypes[2].texture new", "call set_terrain_splat_textures terrains[0] terrains[0]");
		// A third texture added to terrains[0] alone gives -7.
		Assert.Equal("generate_begin = -7\n", Run("generate"));

		Layer("grass", "Always");
		Run("call terrains[0].detailPrototypes.Add new", "set terrains[0].detailPrototypes[0].prototypeTexture new", "call set_terrain_details terrains[0]");
		// Grass prototypes on only terrains[0] give -8.
		Assert.Equal("generate_begin = -8\n", Run("generate"));
	}

	[Fact]
	public void GenerateHeightmapBeginGeneratesTheHeightmapAgainOnTheGeneratingCopy()
	{
		Grid();
		Layer("heightmap", "Always");
		terraincomposer_save copy = UnityEngine.Object.Instantiate(Tool);
		copy.script_base = Tool;
		copy.generate = true;
		Assert.Equal(1, copy.generate_begin());
		while (copy.generate) copy.generate_output(copy.prelayer);
		// The change is made on the copy, which the second run reads.
		copy.filter[0].curve_position = 0.3f;
		copy.generate = true;
		Assert.Equal(1, copy.GenerateHeightmapBegin());
		while (copy.generate) copy.generate_output(copy.prelayer);
		// GenerateHeightmapBegin sets only_heightmap and writes the new 0.3 to the tiles. With
		// every tile inactive it returns -1, like generate_begin.
		Assert.True(copy.only_heightmap);
		Assert.Equal(0.3f, H(3, 5, 5), 4);
		copy.terrains.ForEach(t => t.active = false);
		Assert.Equal(-1, copy.GenerateHeightmapBegin());
	}
}
