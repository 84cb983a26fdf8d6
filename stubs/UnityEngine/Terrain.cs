/*
 * Engine stand-in: terrains and their data, held for real. TerrainData keeps the heightmap
 * (heights 0..1, [y, x]), the splat alphamaps in its alphamap textures (four layers per texture,
 * layer = channel, [y, x, layer] through Get/SetAlphamaps), one detail density map per detail
 * prototype ([y, x]), tree instances and the prototypes. Changing a resolution clears that map, as
 * the engine does. Nothing is drawn.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class TerrainData : Object
	{
		Vector3 m_size = new Vector3(1000, 600, 1000);
		int hres = 33, ares = 512, dres = 1024, dpatch = 8;
		float[,] heights = new float[33, 33];
		Texture2D[] alphamaps = new Texture2D[0];
		SplatPrototype[] splats = new SplatPrototype[0];
		DetailPrototype[] details = new DetailPrototype[0];
		List<int[,]> detailLayers = new List<int[,]>();
		TreePrototype[] treeProtos = new TreePrototype[0];
		TreeInstance[] trees = new TreeInstance[0];
		public int baseMapResolution = 1024;
		public float wavingGrassSpeed = 0.5f, wavingGrassAmount = 0.5f, wavingGrassStrength = 0.5f;
		public Color wavingGrassTint = new Color(0.7f, 0.6f, 0.5f, 1);

		public Vector3 size { get { return m_size; } set { m_size = value; } }

		// heightmap: a power of two plus one, 33 to 4097
		public int heightmapResolution
		{
			get { return hres; }
			set
			{
				int r = 32;
				while (r < 4096 && r + 1 < value) r *= 2;
				if (hres == r + 1) return;
				hres = r + 1;
				heights = new float[hres, hres];
			}
		}

		public float[,] GetHeights(int x, int y, int width, int height)
		{
			float[,] h = new float[height, width];
			for (int j = 0; j < height; j++)
				for (int i = 0; i < width; i++) h[j, i] = heights[y + j, x + i];
			return h;
		}
		public void SetHeights(int x, int y, float[,] h)
		{
			int rows = Math.Min(h.GetLength(0), hres - y), cols = Math.Min(h.GetLength(1), hres - x);
			for (int j = 0; j < rows; j++)
				for (int i = 0; i < cols; i++) heights[y + j, x + i] = Mathf.Clamp01(h[j, i]);
		}
		public float GetHeight(int x, int y)
		{
			return heights[Mathf.Clamp(y, 0, hres - 1), Mathf.Clamp(x, 0, hres - 1)] * m_size.y;
		}
		// x and y run 0..1 over the terrain; bilinear between the samples
		public float GetInterpolatedHeight(float x, float y)
		{
			float fx = Mathf.Clamp01(x) * (hres - 1), fy = Mathf.Clamp01(y) * (hres - 1);
			int x0 = Math.Min((int)fx, hres - 2), y0 = Math.Min((int)fy, hres - 2);
			float tx = fx - x0, ty = fy - y0;
			float a = heights[y0, x0] + (heights[y0, x0 + 1] - heights[y0, x0]) * tx;
			float b = heights[y0 + 1, x0] + (heights[y0 + 1, x0 + 1] - heights[y0 + 1, x0]) * tx;
			return (a + (b - a) * ty) * m_size.y;
		}
		public Vector3 GetInterpolatedNormal(float x, float y)
		{
			float e = 1f / (hres - 1);
			float dx = (GetInterpolatedHeight(x + e, y) - GetInterpolatedHeight(x - e, y)) / (2 * e * m_size.x);
			float dz = (GetInterpolatedHeight(x, y + e) - GetInterpolatedHeight(x, y - e)) / (2 * e * m_size.z);
			return new Vector3(-dx, 1, -dz).normalized;
		}

		// alphamaps: a power of two, 16 to 2048
		public int alphamapResolution
		{
			get { return ares; }
			set
			{
				int r = 16;
				while (r < 2048 && r < value) r *= 2;
				if (ares == r) return;
				ares = r;
				ResizeAlphamaps(splats.Length, true);
			}
		}
		public Texture2D[] alphamapTextures { get { return alphamaps; } }

		public SplatPrototype[] splatPrototypes
		{
			get { return (SplatPrototype[])splats.Clone(); }
			set { splats = (SplatPrototype[])value.Clone(); ResizeAlphamaps(splats.Length, false); }
		}

		// keeps the layers held before that remain (clear: none); where none remain the first
		// layer covers everything, as when a terrain gets its first texture
		void ResizeAlphamaps(int layers, bool clear)
		{
			if (!clear && layers == held) return;
			int kept = clear ? 0 : Math.Min(held, layers);
			Texture2D[] maps = new Texture2D[(layers + 3) / 4];
			for (int t = 0; t < maps.Length; t++)
			{
				maps[t] = new Texture2D(ares, ares) { name = "SplatAlpha " + t };
				for (int p = 0; p < maps[t].pixels.Length; p++)
				{
					for (int c = 0; c < 4 && t * 4 + c < kept; c++) maps[t].pixels[p][c] = alphamaps[t].pixels[p][c];
					if (t == 0 && kept == 0) maps[t].pixels[p].r = 1;
				}
			}
			alphamaps = maps;
			held = layers;
		}
		int held;

		public float[,,] GetAlphamaps(int x, int y, int width, int height)
		{
			int layers = splats.Length;
			float[,,] map = new float[height, width, layers];
			for (int j = 0; j < height; j++)
				for (int i = 0; i < width; i++)
					for (int l = 0; l < layers; l++) map[j, i, l] = alphamaps[l / 4].pixels[(y + j) * ares + x + i][l % 4];
			return map;
		}
		public void SetAlphamaps(int x, int y, float[,,] map)
		{
			int rows = Math.Min(map.GetLength(0), ares - y), cols = Math.Min(map.GetLength(1), ares - x);
			int layers = Math.Min(map.GetLength(2), splats.Length);
			for (int j = 0; j < rows; j++)
				for (int i = 0; i < cols; i++)
					for (int l = 0; l < layers; l++) alphamaps[l / 4].pixels[(y + j) * ares + x + i][l % 4] = map[j, i, l];
		}

		// detail maps: one density per cell and detail prototype
		public int detailResolution { get { return dres; } }
		public int detailResolutionPerPatch { get { return dpatch; } }
		public void SetDetailResolution(int detailResolution, int resolutionPerPatch)
		{
			dres = Mathf.Clamp(detailResolution, 0, 4048);
			dpatch = Mathf.Clamp(resolutionPerPatch, 8, 128);
			for (int l = 0; l < detailLayers.Count; l++) detailLayers[l] = new int[dres, dres];
		}
		public DetailPrototype[] detailPrototypes
		{
			get { return (DetailPrototype[])details.Clone(); }
			set
			{
				details = (DetailPrototype[])value.Clone();
				while (detailLayers.Count < details.Length) detailLayers.Add(new int[dres, dres]);
				if (detailLayers.Count > details.Length) detailLayers.RemoveRange(details.Length, detailLayers.Count - details.Length);
			}
		}
		public int[,] GetDetailLayer(int x, int y, int width, int height, int layer)
		{
			int[,] d = new int[height, width];
			for (int j = 0; j < height; j++)
				for (int i = 0; i < width; i++) d[j, i] = detailLayers[layer][y + j, x + i];
			return d;
		}
		public void SetDetailLayer(int x, int y, int layer, int[,] d)
		{
			int rows = Math.Min(d.GetLength(0), dres - y), cols = Math.Min(d.GetLength(1), dres - x);
			for (int j = 0; j < rows; j++)
				for (int i = 0; i < cols; i++) detailLayers[layer][y + j, x + i] = d[j, i];
		}

		// trees: positions 0..1 over the terrain
		public TreePrototype[] treePrototypes
		{
			get { return (TreePrototype[])treeProtos.Clone(); }
			set { treeProtos = (TreePrototype[])value.Clone(); }
		}
		public TreeInstance[] treeInstances
		{
			get { return (TreeInstance[])trees.Clone(); }
			set { trees = (TreeInstance[])value.Clone(); }
		}
	}

	public partial class Terrain : Behaviour
	{
		public TerrainData terrainData;
		public Material materialTemplate;
		public float heightmapPixelError = 5, basemapDistance = 1000, treeDistance = 5000, detailObjectDistance = 80;
		public float detailObjectDensity = 1, treeBillboardDistance = 50, treeCrossFadeLength = 5;
		public int heightmapMaximumLOD, treeMaximumFullLODCount = 50;
		public bool castShadows = true;

		/// <summary>
		/// Does nothing, since nothing is drawn; in Unity it pushes pending terrain changes to the
		/// renderer.
		/// </summary>
		public void Flush() { }

		public static GameObject CreateTerrainGameObject(TerrainData assignTerrain)
		{
			GameObject g = new GameObject("Terrain");
			g.AddComponent<Terrain>().terrainData = assignTerrain;
			g.AddComponent<TerrainCollider>().terrainData = assignTerrain;
			return g;
		}
	}

	public partial class TerrainCollider : Collider
	{
		public TerrainData terrainData;
	}

	public sealed class SplatPrototype
	{
		public Texture2D texture, normalMap;
		public Vector2 tileSize = new Vector2(15, 15), tileOffset;
	}

	public enum DetailRenderMode { GrassBillboard, VertexLit, Grass }

	public sealed class DetailPrototype
	{
		public GameObject prototype;
		public Texture2D prototypeTexture;
		public bool usePrototypeMesh;
		public float minWidth = 1, maxWidth = 2, minHeight = 1, maxHeight = 2, noiseSpread = 0.1f, bendFactor = 0.1f;
		public Color healthyColor = new Color(0.26f, 0.98f, 0.16f, 1), dryColor = new Color(0.8f, 0.74f, 0.1f, 1);
		public DetailRenderMode renderMode = DetailRenderMode.GrassBillboard;
	}

	public sealed class TreePrototype
	{
		public GameObject prefab;
		public float bendFactor;
	}

	public struct TreeInstance
	{
		public Vector3 position;
		public float widthScale, heightScale;
		public Color color, lightmapColor;
		public int prototypeIndex;
	}
}
