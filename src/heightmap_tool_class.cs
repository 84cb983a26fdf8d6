/*
 * Serializable settings of the heightmap tool, which draws perlin noise into a preview or output
 * texture or saves it as a raw heightmap file. The perlin settings class follows.
 */
using UnityEngine;

[System.Serializable]
public class heightmap_tool_class {
	public perlin_class perlin=new perlin_class();
	public Texture2D preview_texture;
	public Texture2D output_texture;
	public raw_file_class raw_save_file=new raw_file_class();
}

/// <summary>
/// Perlin noise: feature size (frequency), octaves, offset and the curve applied to the result.
/// </summary>
[System.Serializable]
public class perlin_class {
	public float frequency=256;
	public int octaves=1;
	public Vector2 offset;
	public animation_curve_class precurve=new animation_curve_class();
}
