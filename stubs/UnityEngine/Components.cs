/*
 * Engine stand-in: renderers, meshes, materials, textures, sprites, cameras, lights, physics
 * bodies and colliders, and sound. Their data is held; nothing is drawn or heard, and there is no
 * physics simulation: a body's velocity is what was set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public partial class Shader : Object
	{
		/// <summary>
		/// Unity's Shader.Find returns null for an unknown name, but here every name gives a new
		/// shader.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public partial class Material : Object
	{
		public Color color = Color.white;
		public Shader shader;
		public Texture mainTexture;
		public Material() { }
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : null; }
		public Material(Material source) { color = source.color; shader = source.shader; mainTexture = source.mainTexture; name = source.name; }
	}

	public partial class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public enum TextureFormat { Alpha8, RGB24, RGBA32, ARGB32 }

	public partial class Texture2D : Texture
	{
		internal Color[] pixels;
		public Texture2D() : this(2, 2) { }
		public Texture2D(int width, int height) { Resize(width, height); }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		public bool Resize(int w, int h) { width = w; height = h; pixels = new Color[w * h]; return true; }
		public Color GetPixel(int x, int y)
		{
			// Out-of-range coordinates are always clamped here, while Unity repeats them when the
			// texture's wrap mode is repeat.
			x = Mathf.Clamp(x, 0, width - 1); y = Mathf.Clamp(y, 0, height - 1);
			return pixels[y * width + x];
		}
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public void SetPixels(Color[] c) { Array.Copy(c, pixels, Math.Min(c.Length, pixels.Length)); }
		public void Apply() { }
	}

	public partial class Sprite : Object
	{
		public Texture2D texture;
	}

	public partial class Mesh : Object
	{
		List<int[]> submeshes = new List<int[]> { new int[0] };
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector4[] tangents = new Vector4[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public int[] triangles { get { return submeshes.SelectMany(t => t).ToArray(); } set { submeshes = new List<int[]> { value }; } }
		public int subMeshCount
		{
			get { return submeshes.Count; }
			set { while (submeshes.Count < value) submeshes.Add(new int[0]); if (submeshes.Count > value) submeshes.RemoveRange(value, submeshes.Count - value); }
		}
		public int[] GetTriangles(int i) { return (int[])submeshes[i].Clone(); }
		public void SetTriangles(int[] t, int i) { subMeshCount = Math.Max(subMeshCount, i + 1); submeshes[i] = (int[])t.Clone(); }
		public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; tangents = new Vector4[0]; uv = new Vector2[0]; colors = new Color[0]; submeshes = new List<int[]> { new int[0] }; }
	}

	public partial class Renderer : Component
	{
		public bool enabled = true;
		Material[] mats = new Material[0];
		public Material sharedMaterial { get { return mats.Length > 0 ? mats[0] : null; } set { mats = new Material[] { value }; } }
		public Material[] sharedMaterials { get { return (Material[])mats.Clone(); } set { mats = (Material[])value.Clone(); } }
		// The first read gives this renderer its own copy, as the engine does.
		public Material material
		{
			get
			{
				if (mats.Length > 0 && mats[0] != null && !mats[0].name.EndsWith(" (Instance)"))
					mats[0] = new Material(mats[0]) { name = mats[0].name + " (Instance)" };
				return sharedMaterial;
			}
			set { sharedMaterial = value; }
		}
		/// <summary>
		/// Unlike Unity, reading materials does not give the renderer its own copies: the array is
		/// copied, but the materials in it stay shared.
		/// </summary>
		public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value; } }
	}
	public partial class MeshRenderer : Renderer { }

	public partial class MeshFilter : Component
	{
		public Mesh sharedMesh;
		/// <summary>
		/// This gives the shared mesh itself, while Unity's mesh getter first makes a copy for this
		/// filter.
		/// </summary>
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public partial class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public static Camera main
		{
			get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); }
		}
	}

	public partial class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1;
	}

	public partial class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public bool freezeRotation, isKinematic, useGravity = true;
		public float mass = 1;
		/// <summary>
		/// This gives the body's position, while Unity gives the world position of the body's
		/// centre of mass.
		/// </summary>
		public Vector3 worldCenterOfMass { get { return transform.position; } }
	}

	public partial class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
	}
	public partial class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
	}
	public partial class MeshCollider : Collider
	{
		public Mesh sharedMesh;
	}

	public partial class Collision
	{
		public Collider collider;
		public Vector3 relativeVelocity;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Rigidbody rigidbody { get { return collider.rigidbody; } }
	}

	public partial class AudioClip : Object { }

	public partial class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public void Play() { }
		public void Stop() { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}
}
