/*
 * The terrain tool's heightmap tools, raw heightmaps, noise and pattern tools and terrain to mesh
 * conversion (T6-T9), driven through examples/TerrainTool; files go to a temp folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Exercises the terrain tool's heightmap editing, raw heightmap reading and writing, perlin and
/// pattern textures, texture filtering and terrain-to-mesh conversion. Terrains are built with
/// Tiles, which writes heights from a function of world position, so results can be predicted point
/// by point. Raw files go into a per-instance temp folder that the field initializer creates and
/// Dispose removes before calling the base Dispose. Raw packs 16-bit samples in either byte order,
/// RawLayer wires a RawHeightmap filter to raw_files[0], and Normals collects converted mesh
/// vertices with their normals. Close compares floats, vectors and colours within 1e-4.
/// </summary>
public class TerrainToolsTests : TerrainToolTest, IDisposable
{
	/// <summary>
	/// xUnit makes a new instance of the test class for each test, so each test writes into its own
	/// temp folder.
	/// </summary>
	readonly string dir = Directory.CreateTempSubdirectory("terrain-tools-").FullName;

	/// <summary>
	/// Deletes the folder with its files, then runs the base class's Dispose. An unqualified
	/// Dispose() cannot bind to this explicit implementation, so the call does not recurse.
	/// </summary>
	void IDisposable.Dispose()
	{
		Directory.Delete(dir, true);
		Dispose();
	}

	/// <summary>
	/// This method hides System.IO.File inside the class, which is why the tests spell out
	/// System.IO.File in full.
	/// </summary>
	string File(string name) { return Path.Combine(dir, name); }

	// x by z tiles of res by res heights over size by size, heights from f(world x, world z), 0..1
	void Tiles(int x, int z, float size, Func<float, float, float> f, int res = 33)
	{
		// The terrain height is 100, so a value of 0.6 from f is 60 world units.
		Run("call set_terrain_length 1", "set terrains[0].size " + size + ",100," + size, "set terrains[0].heightmap_resolution " + res,
			"set terrains[0].splatmap_resolution 16", "set terrains[0].detail_resolution 16", "call create_terrain terrains[0] " + x + "," + z);
		foreach (terrain_class t in Tool.terrains)
		{
			float[,] h = new float[res, res];
			Vector3 p = t.terrain.transform.position;
			for (int j = 0; j < res; j++)
				for (int i = 0; i < res; i++) h[j, i] = f(p.x + i * size / (res - 1), p.z + j * size / (res - 1));
			t.terrain.terrainData.SetHeights(0, 0, h);
		}
	}

	/// <summary>
	/// Fits only tiles built with the default resolution of 33.
	/// </summary>
	float[,] Heights(int t) { return Tool.terrains[t].terrain.terrainData.GetHeights(0, 0, 33, 33); }

	static byte[] Raw(IEnumerable<int> samples, bool mac)
	{
		// Each sample becomes two bytes, low byte first for Windows and high byte first for Mac.
		// For example, 0x1234 gives 34 12 for Windows and 12 34 for Mac.
		return samples.SelectMany(s => mac ? new[] { (byte)(s >> 8), (byte)s } : new[] { (byte)s, (byte)(s >> 8) }).ToArray();
	}

	// a heightmap layer whose RawHeightmap filter reads raw_files[0]
	void RawLayer(string file, int res, string mode)
	{
		// These commands create filter[0] and raw_files[0] and link them. heightmap_output is
		// switched on so that generate writes heights.
		Run("call new_layers", "call add_layer prelayers[0] 0 heightmap 0 0 true true false", "set filter[0].type RawHeightmap",
			"set raw_files[0] new", "set raw_files[0].file \"" + file + "\"", "set raw_files[0].resolution " + res + "," + res,
			"set raw_files[0].mode " + mode, "set filter[0].raw.file_index[0] 0", "set heightmap_output true");
	}

	[Fact]
	public void HeightmapToolsSmoothStitchNormalizeAndMeasure()
	{
		Tiles(2, 1, 64, (x, z) => 0.6f);
		float[,] spike = new float[33, 33];
		// Every height is 0.2 except the centre sample at row 16, column 16, which is 0.9.
		for (int p = 0; p < 33 * 33; p++) spike[p / 33, p % 33] = p == 16 * 33 + 16 ? 0.9f : 0.2f;
		Tool.terrains[0].terrain.terrainData.SetHeights(0, 0, spike);
		// Smoothing pulls the spike down into the range 0.21 to 0.5 and leaves the flat tile 1
		// exactly at 0.6.
		Run("call smooth_all_terrain 1");
		Assert.InRange(Heights(0)[16, 16], 0.21f, 0.5f);
		Assert.All(Heights(1).Cast<float>(), h => Assert.Equal(0.6f, h));

		Run("call get_terrains_minmax");
		// With a terrain height of 100, the lowest value 0.2 and the highest 0.6 become 20 and 60.
		// Slopes range from 0 degrees on flat ground to over 10 degrees around the spike.
		Assert.Equal(20, Tool.settings.terrainMinHeight, 3);
		Assert.Equal(60, Tool.settings.terrainMaxHeight, 3);
		Assert.Equal(0f, Tool.settings.terrainMinDegree);
		Assert.True(Tool.settings.terrainMaxDegree > 10);
		Assert.Equal(0f, Tool.calc_terrain_angle(Tool.terrains[1], 30, 30, 1));

		// After stitching with 20, tile 0's last column and tile 1's first column agree. Their
		// corner sample lands at 0.4, midway between tile 0's 0.2 and tile 1's 0.6. Column 10,
		// which is 20 units in, keeps 0.6.
		Assert.Contains("True", Run("call get_terrains_position", "call stitch_terrains 20"));
		for (int j = 0; j < 33; j++) Assert.Equal(Heights(0)[j, 32], Heights(1)[j, 0]);
		Assert.Equal(0.4f, Heights(1)[0, 0], 4);
		Assert.Equal(0.6f, Heights(1)[0, 10]);

		foreach (terrain_class t in Tool.terrains)
			t.terrain.terrainData.splatPrototypes = new[] { new SplatPrototype(), new SplatPrototype() };
		float[,,] a = new float[16, 16, 2];
		for (int j = 0; j < 16; j++) for (int i = 0; i < 16; i++) { a[j, i, 0] = 0.1f; a[j, i, 1] = 0.3f; }
		Tool.terrains[0].terrain.terrainData.SetAlphamaps(0, 0, a);
		// Weights 0.1 and 0.3 normalise to 0.25 and 0.75. stitch_splatmap then puts these in tile
		// 1's first column, while its second column still reads 1 and 0.
		Run("call normalize_splat terrains[0]", "call stitch_splatmap");
		Assert.Equal(0.75f, Tool.terrains[0].terrain.terrainData.GetAlphamaps(5, 5, 1, 1)[0, 0, 1], 4);
		float[,,] seam = Tool.terrains[1].terrain.terrainData.GetAlphamaps(0, 0, 2, 16);
		// GetAlphamaps returns [z, x, layer], so seam[j, 0, ...] is the border column and seam[j,
		// 1, ...] is the column next to it.
		for (int j = 0; j < 16; j++) Assert.Equal(new[] { 0.25f, 0.75f, 1, 0 }, new[] { seam[j, 0, 0], seam[j, 0, 1], seam[j, 1, 0], seam[j, 1, 1] }, new Close());
	}

	[Fact]
	public void TerrainAngleReadsAcrossTileBordersAsInsideATile()
	{
		// A plane tilted along both x and z has the same slope everywhere. So an angle read at the
		// four tiles' shared corner, from any of them, must equal one read inside tile 3.
		Tiles(2, 2, 64, (x, z) => 0.5f + x * 0.003f + z * 0.002f);
		float inside = Tool.calc_terrain_angle(Tool.terrains[3], 20, 20, 1);
		Assert.InRange(inside, 10, 80);
		// Terrains are ordered x first, so tile 3 is at x 1, z 1. Its (0,0) is the same world
		// point as tile 0's (64,64) and tile 1's (0,64).
		Assert.Equal(inside, Tool.calc_terrain_angle(Tool.terrains[3], 0, 0, 1), 3);
		Assert.Equal(inside, Tool.calc_terrain_angle(Tool.terrains[0], 64, 64, 1), 3);
		Assert.Equal(inside, Tool.calc_terrain_angle(Tool.terrains[1], 0, 64, 1), 3);

		// without the tile at x 0, z 1, then without the one at x 1, z 0: a corner next to the gap
		// reads the tile that is there, right on a slope along x
		Tiles(2, 2, 64, (x, z) => 0.5f + x * 0.003f);
		float slope = Tool.calc_terrain_angle(Tool.terrains[3], 20, 20, 1);
		// Tiles is called again before each removal so the grid starts complete. SetAllNeighbors
		// then refreshes the links so that the corner read no longer finds the removed tile.
		Run("call terrains.RemoveAt 2", "call terrains[0].SetAllNeighbors terrains");
		Assert.Equal(slope, Tool.calc_terrain_angle(Tool.terrains[0], 64, 64, 1), 3);
		Assert.Equal(slope, Tool.calc_terrain_angle(Tool.terrains[1], 0, 64, 1), 3);
		Tiles(2, 2, 64, (x, z) => 0.5f + x * 0.003f);
		Run("call terrains.RemoveAt 1", "call terrains[0].SetAllNeighbors terrains");
		// After index 1 is removed, the tile at x 0, z 1 becomes terrains[1], and its (64,0) is
		// the shared corner.
		Assert.Equal(slope, Tool.calc_terrain_angle(Tool.terrains[1], 64, 0, 1), 3);
	}

	[Fact]
	public void RawHeightmapIsReadOnceAndSampledIntoTheHeights()
	{
		// Samples rise by 60 per index, up to 65280 for the last of the 33 by 33, which stays
		// under the 16-bit limit of 65535.
		int[] samples = Enumerable.Range(0, 33 * 33).Select(i => i * 60).ToArray();
		System.IO.File.WriteAllBytes(File("a.raw"), Raw(samples, false));
		Tiles(1, 1, 64, (x, z) => 0);
		RawLayer(File("a.raw"), 33, "Windows");
		Run("generate");
		// Row y of the heights reads file row 32 minus y, so the file's rows run opposite to the
		// heightmap's z. Every fourth sample is checked, each divided by 65535.
		for (int y = 0; y < 33; y += 4)
			for (int x = 0; x < 33; x += 4) Assert.Equal(samples[(32 - y) * 33 + x] / 65535f, Heights(0)[y, x], 4);

		// The subfilter points at the same file index 0. A second load after overwriting the file
		// with zeros keeps the first bytes, so a file already loaded is not read again.
		Run("call add_subfilter 0 filter[0].presubfilter", "set subfilter[0].type RawHeightmap", "set subfilter[0].raw.file_index[0] 0", "call load_raw_heightmaps");
		Assert.True(Tool.raw_files[0].loaded);
		System.IO.File.WriteAllBytes(File("a.raw"), new byte[33 * 33 * 2]);
		Run("call load_raw_heightmaps");
		Assert.Equal(Raw(samples, false), Tool.raw_files[0].bytes);
	}

	[Fact]
	public void ByteOrdersWindowsLowByteFirstMacHighByteFirst()
	{
		// create_perlin 9 9 with Raw fills raw_save_file with 9 by 9 samples, 162 bytes. It runs
		// first in the starting mode, then again with the mode set to Mac.
		Run("set heightmap_tool.perlin.frequency 7", "call create_perlin 9 9 Raw true", "write heightmap_tool.raw_save_file.bytes " + File("w.raw"),
			"set heightmap_tool.raw_save_file.mode Mac", "call create_perlin 9 9 Raw true", "write heightmap_tool.raw_save_file.bytes " + File("m.raw"));
		byte[] w = System.IO.File.ReadAllBytes(File("w.raw")), m = System.IO.File.ReadAllBytes(File("m.raw"));
		Assert.Equal(162, w.Length);
		Assert.Contains(w, b => b != 0);
		// i ^ 1 swaps each even index with the next odd one (0 with 1, 2 with 3), so the Mac file
		// equals the Windows file with every byte pair reversed.
		Assert.Equal(w, m.Select((b, i) => m[i ^ 1]).ToArray());

		int[] samples = Enumerable.Range(0, 33 * 33).Select(i => 65535 - i * 37).ToArray();
		System.IO.File.WriteAllBytes(File("mac.raw"), Raw(samples, true));
		Tiles(1, 1, 64, (x, z) => 0);
		RawLayer(File("mac.raw"), 33, "Mac");
		Run("generate");
		// Read in Mac order, heights row 0 comes from file row 32 and row 32 from file row 0, the
		// same flip as for Windows files.
		Assert.Equal(samples[32 * 33 + 5] / 65535f, Heights(0)[0, 5], 4);
		Assert.Equal(samples[7] / 65535f, Heights(0)[32, 7], 4);
	}

	[Fact]
	public void MissingAndWrongSizeRawFilesAreDroppedAndOthersKept()
	{
		// ok.raw holds 9 by 9 two-byte samples, 162 bytes. short.raw has only 10 bytes, and
		// gone.raw is never written.
		System.IO.File.WriteAllBytes(File("ok.raw"), new byte[9 * 9 * 2]);
		System.IO.File.WriteAllBytes(File("short.raw"), new byte[10]);
		Tiles(1, 1, 64, (x, z) => 0);
		RawLayer(File("ok.raw"), 9, "Windows");
		// The missing file is used by a subfilter and the short one by a second filter. After
		// loading, only ok.raw is left, and filter 0 stands alone on the layer with no subfilters,
		// still on file 0.
		Run("set raw_files[1] new", "set raw_files[1].file \"" + File("gone.raw") + "\"", "set raw_files[1].resolution 9,9",
			"set raw_files[2] new", "set raw_files[2].file \"" + File("short.raw") + "\"", "set raw_files[2].resolution 9,9",
			"call add_subfilter 0 filter[0].presubfilter", "set subfilter[0].type RawHeightmap", "set subfilter[0].raw.file_index[0] 1",
			"call add_filter 1 prelayers[0].layer[0].prefilter", "set filter[1].type RawHeightmap", "set filter[1].raw.file_index[0] 2",
			"call load_raw_heightmaps");
		Assert.Equal(File("ok.raw"), Assert.Single(Tool.raw_files).file);
		Assert.True(Tool.raw_files[0].loaded);
		filter_class kept = Tool.filter[Assert.Single(Tool.prelayers[0].layer[0].prefilter.filter_index)];
		Assert.Equal(0, kept.raw.file_index.Single());
		Assert.Empty(kept.presubfilter.subfilter_index);
	}

	[Fact]
	public void PerlinPreviewAndOutputPatternsAndFilterPreview()
	{
		// The preview is 4 by 4 and the output 8 by 8 over the same noise, so each preview pixel
		// equals the output pixel at twice its coordinates. More than 20 distinct red values show
		// that the output is not flat.
		Run("set heightmap_tool.perlin.frequency 5", "set heightmap_tool.preview_texture new(4,4)", "call create_perlin 4 16 Image false",
			"set heightmap_tool.output_texture new", "call create_perlin 8 16 Image true");
		Texture2D preview = Tool.heightmap_tool.preview_texture, output = Tool.heightmap_tool.output_texture;
		Assert.Equal(8, output.width);
		for (int n = 0; n < 4; n++)
			for (int m = 0; m < 4; m++) Assert.Equal(preview.GetPixel(m, n), output.GetPixel(2 * m, 2 * n));
		Assert.True(output.GetPixels().Select(c => c.r).Distinct().Count() > 20);

		Run("set pattern_tool.output_texture new(16,16)", "set pattern_tool.output_resolution 16,16", "set pattern_tool.patterns[0] new",
			"set pattern_tool.patterns[0].input_texture heightmap_tool.output_texture", "set pattern_tool.patterns[0].place_max 2");
		// Run returns "name = value" lines. generate_pattern reports False until it is done, and
		// with place_max 2 the third call reports True with two patterns placed.
		Assert.Equal("generate_pattern_start = True\ngenerate_pattern = False\ngenerate_pattern = False\ngenerate_pattern = True\n",
			Run("call generate_pattern_start", "call generate_pattern", "call generate_pattern", "call generate_pattern"));
		Assert.Equal(2, Tool.pattern_tool.patterns[0].pattern_placed.Count);
		Assert.Contains(Tool.pattern_tool.output_texture.GetPixels(), c => c.r > 0.1f);

		// The colour range ends at grey 0.5 and has value 50. filter_texture 1 shows pixels with
		// red at most 0.5 as red doubled and the rest as black, so red 0.3 shows as 0.6 and red
		// 0.7 as black. filter_texture 2 shows the image unchanged.
		Run("set texture_tool.preimage.image[0] heightmap_tool.output_texture", "set texture_tool.resolution_display 8,8",
			"set texture_tool.precolor_range.color_range[0] new", "set texture_tool.precolor_range.color_range[0].color_end 0.5,0.5,0.5",
			"set texture_tool.precolor_range.color_range_value.active[0] true", "set texture_tool.precolor_range.color_range_value.value[0] 50", "call filter_texture 1");
		Texture2D shown = Tool.texture_tool.preimage.image[1];
		for (int p = 0; p < 64; p++)
		{
			Color c = output.GetPixel(p % 8, p / 8), s = shown.GetPixel(p % 8, p / 8);
			Assert.Equal(c.r <= 0.5f ? new Color(c.r * 2, 0, 0) : Color.black, s, new Close());
		}
		Run("call filter_texture 2");
		Assert.Equal(output.GetPixels(), shown.GetPixels());
	}

	[Fact]
	public void PatternsAllInactiveAreDoneAtOnce()
	{
		Run("set pattern_tool.output_texture new(16,16)", "set pattern_tool.patterns[0] new", "set pattern_tool.patterns[0].input_texture new(4,4)",
			"set pattern_tool.patterns[0].active false");
		// With its only pattern inactive, the first generate_pattern call already returns True.
		Assert.Equal("generate_pattern_start = True\ngenerate_pattern = True\n", Run("call generate_pattern_start", "call generate_pattern"));
	}

	// a shader script as the terrain's rtp_script: its settings hold the splat, bump and height textures
	class ShaderScript : MonoBehaviour { public ShaderSettings globalSettingsHolder = new ShaderSettings(); }
	/// <summary>
	/// All three arrays start null, so every entry the test reads was put there by the tool.
	/// </summary>
	class ShaderSettings { public Texture2D[] splats = null, Bumps = null, Heights = null; }

	[Fact]
	public void EmptyPrototypesBeforeFilledOnesAreSkippedWithAShaderScript()
	{
		Tiles(1, 1, 64, (x, z) => 0);
		ShaderScript rtp = Tool.terrains[0].terrain.gameObject.AddComponent<ShaderScript>();
		Tool.terrains[0].rtp_script = rtp;
		// Splat 0 is added without a texture and splat 1 with one. After setting, both the tool's
		// list and the TerrainData hold just the textured prototype, at index 0, and it is also
		// the shader's splats[0].
		Run("call terrains[0].splatPrototypes.Clear", "call terrains[0].add_splatprototype 0", "call terrains[0].add_splatprototype 1",
			"set terrains[0].splatPrototypes[1].texture new", "call set_terrain_splat_textures terrains[0] terrains[0]");
		Texture2D splat = Tool.terrains[0].splatPrototypes[0].texture;
		Assert.Same(splat, Tool.terrains[0].terrain.terrainData.splatPrototypes.Single().texture);
		Assert.Same(splat, rtp.globalSettingsHolder.splats[0]);

		Tool.settings.color_splatPrototypes = new[] { new splatPrototype_class(), new splatPrototype_class() };
		// With two colour prototypes, the shader gets the second colour texture at splats[1], and
		// the TerrainData has two prototypes.
		Run("set settings.color_splatPrototypes[0].texture new", "set settings.color_splatPrototypes[1].texture new", "call set_terrain_color_textures terrains[0]");
		Assert.Same(Tool.settings.color_splatPrototypes[1].texture, rtp.globalSettingsHolder.splats[1]);
		Assert.Equal(2, Tool.terrains[0].terrain.terrainData.splatPrototypes.Length);

		// Tree 0 and detail 0 are empty and are skipped, so the data keeps only the filled second
		// entries, including the detail's maxHeight of 3.
		Run("call terrains[0].treePrototypes.Add new", "call terrains[0].treePrototypes.Add new", "set terrains[0].treePrototypes[1].prefab new",
			"call terrains[0].detailPrototypes.Add new", "call terrains[0].detailPrototypes.Add new", "set terrains[0].detailPrototypes[1].prototypeTexture new",
			"set terrains[0].detailPrototypes[1].maxHeight 3", "call set_terrain_trees terrains[0]", "call set_terrain_details terrains[0]");
		TerrainData data = Tool.terrains[0].terrain.terrainData;
		Assert.Same(Tool.terrains[0].treePrototypes[1].prefab, data.treePrototypes.Single().prefab);
		Assert.Same(Tool.terrains[0].detailPrototypes[1].prototypeTexture, data.detailPrototypes.Single().prototypeTexture);
		Assert.Equal(3, data.detailPrototypes[0].maxHeight);
	}

	/// <summary>
	/// Heights vary between 0.1 and 0.5. Because they depend only on world position, a point gets
	/// the same height whichever tiles cover it.
	/// </summary>
	static float Wave(float x, float z) { return 0.3f + 0.2f * Mathf.Sin(x / 9) * Mathf.Cos(z / 7); }

	// the converted meshes' vertices: world x and z with the normal there
	static List<KeyValuePair<Vector2, Vector3>> Normals()
	{
		// World positions are the mesh's transform position plus each vertex, without rotation or
		// scale.
		List<KeyValuePair<Vector2, Vector3>> l = new List<KeyValuePair<Vector2, Vector3>>();
		foreach (MeshFilter f in UnityEngine.Object.FindObjectsOfType<MeshFilter>())
			for (int i = 0; i < f.sharedMesh.vertices.Length; i++)
			{
				Vector3 p = f.transform.position + f.sharedMesh.vertices[i];
				l.Add(new KeyValuePair<Vector2, Vector3>(new Vector2(p.x, p.z), f.sharedMesh.normals[i]));
			}
		return l;
	}

	[Fact]
	public void TerrainsToMeshesWithNormalsAcrossBordersCaptureAndMeshGeneration()
	{
		// One 128-unit tile at 65 samples has the same 2-unit spacing as four 64-unit tiles at 33
		// samples, so both builds place vertices at the same world x and z.
		Tiles(1, 1, 128, Wave, 65);
		Run("call convert_terrains_to_mesh");
		Dictionary<Vector2, Vector3> one = Normals().ToDictionary(p => p.Key, p => p.Value);
		// The first meshes are destroyed so that Normals afterwards sees only the four tile
		// meshes.
		foreach (MeshFilter f in UnityEngine.Object.FindObjectsOfType<MeshFilter>()) UnityEngine.Object.DestroyImmediate(f.gameObject);
		Tiles(2, 2, 64, Wave);
		Run("call convert_terrains_to_mesh");
		List<KeyValuePair<Vector2, Vector3>> tiles = Normals();
		// Each tile keeps its own border vertices, giving 4 times 33 by 33.
		Assert.Equal(4 * 33 * 33, tiles.Count);
		// Only points strictly inside ±64 are compared. This leaves out the outer rim, where the
		// single tile's edges are open, but keeps the inner borders at 0, whose normals must match
		// the one-piece mesh.
		foreach (KeyValuePair<Vector2, Vector3> p in tiles.Where(p => Mathf.Abs(p.Key.x) < 64 && Mathf.Abs(p.Key.y) < 64))
			Assert.Equal(one[p.Key], p.Value, new Close());

		// The capture renders the first mesh at 32 by 32 on a black background. Lit pixels with
		// red over 0.2 and untouched pixels at exactly 0 must both appear.
		Run("call set_auto_mesh", "set meshcapture_tool_object meshes[0].gameObject", "set meshcapture_tool_image_width 32", "set meshcapture_tool_image_height 32",
			"set meshcapture_tool_scale 0.25", "set meshcapture_tool_shadows true", "set meshcapture_background_color 0,0,0");
		Assert.Contains("export_meshcapture = 1", Run("call export_meshcapture"));
		Color[] image = Tool.meshcapture_tool_image.GetPixels();
		Assert.Contains(image, c => c.r > 0.2f);
		Assert.Contains(image, c => c.r == 0);

		// With an object layer and object output, generate runs the mesh pass first. meshes_area
		// then spans all four 64-unit tiles, and terrainMaxHeight equals the highest sampled
		// terrain height.
		Run("call new_layers", "call add_layer prelayers[0] 0 object 0 0 true true false", "set object_output true", "set settings.showTerrains false");
		Assert.Equal("generate_begin_mesh = 1\ngenerate_output = 2 after 4 steps\n", Run("generate"));
		Assert.Contains("generate_begin_mesh = 1", Run("call generate_begin_mesh"));
		Assert.Equal(new Rect(-64, -64, 128, 128), Tool.meshes_area.area);
		Assert.Equal(Tool.terrains.Max(t => Enumerable.Range(0, 33 * 33).Max(i => t.terrain.terrainData.GetHeight(i % 33, i / 33))), Tool.settings.terrainMaxHeight, 3);
		// The mesh at the origin covers only its own tile, 0 to 64 on both axes.
		Assert.Equal(new Rect(0, 0, 64, 64), Tool.meshes.Single(m => m.transform.position.x == 0 && m.transform.position.z == 0).area);
	}

	[Fact]
	public void AnInactiveTileGetsNoMeshAndItsSideIsAnOpenEdge()
	{
		Tiles(1, 1, 64, Wave);
		// The lone tile's heights are kept and written onto tile 0 of the two-tile layout, so only
		// the neighbour differs between the two conversions.
		float[,] heights = Heights(0);
		Run("call convert_terrains_to_mesh");
		MeshFilter alone = UnityEngine.Object.FindObjectsOfType<MeshFilter>().Single();
		UnityEngine.Object.DestroyImmediate(alone.gameObject);
		Tiles(2, 1, 64, Wave);
		Tool.terrains[0].terrain.terrainData.SetHeights(0, 0, heights);
		// With tile 1 inactive, only tile 0 gets a mesh. Its normals equal the lone tile's, so the
		// side toward tile 1 is treated as an open edge.
		Run("set terrains[1].active false", "call convert_terrains_to_mesh");
		Assert.Equal(alone.sharedMesh.normals, UnityEngine.Object.FindObjectsOfType<MeshFilter>().Single().sharedMesh.normals, new Close());
	}

	[Fact]
	public void FlatTileNormalsPointUpAtOpenEdges()
	{
		// On flat ground every normal points straight up, edge vertices included, and no tangent
		// is NaN.
		Tiles(1, 1, 64, (x, z) => 0.5f);
		Run("call convert_terrains_to_mesh");
		Mesh mesh = UnityEngine.Object.FindObjectsOfType<MeshFilter>().Single().sharedMesh;
		Assert.Equal(33 * 33, mesh.normals.Length);
		Assert.All(mesh.normals, n => Assert.Equal(Vector3.up, n, new Close()));
		Assert.All(mesh.tangents, t => Assert.False(float.IsNaN(t.x)));
	}

	/// <summary>
	/// Compares within 1e-4, and compares colours by red, green and blue only. GetHashCode always
	/// returns 0, so values that are equal within the tolerance never land in different hash
	/// buckets.
	/// </summary>
	class Close : IEqualityComparer<float>, IEqualityComparer<Vector3>, IEqualityComparer<Color>
	{
		public bool Equals(float a, float b) { return Math.Abs(a - b) < 1e-4f; }
		public bool Equals(Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-4f; }
		public bool Equals(Color a, Color b) { return Equals(a.r, b.r) && Equals(a.g, b.g) && Equals(a.b, b.b); }
		public int GetHashCode(float v) { return 0; }
		public int GetHashCode(Vector3 v) { return 0; }
		public int GetHashCode(Color v) { return 0; }
	}
}
