/*
 * Serializable splat texture of a terrain with its normal map, tile size and offset, and the
 * normal and height textures used by other terrain shaders.
 */
using UnityEngine;

[System.Serializable]
public class splatPrototype_class {
	public Texture2D texture;
	public Texture2D normalMap;
	public Vector2 tileSize=new Vector2(15,15);
	public Vector2 tileSize_old;
	public Vector2 tileOffset;
	public Texture2D normal_texture;
	public Vector2 normal_tileSize;
	public Texture2D height_texture;
	public bool foldout;
}
