/*
 * Serializable detail (grass) prototype of a terrain: a mesh (prototype, usePrototypeMesh) or a
 * texture, its size range, noise spread, colors, render mode and bending.
 */
using UnityEngine;

[System.Serializable]
public class detailPrototype_class {
	public GameObject prototype;
	public Texture2D prototypeTexture;
	public bool usePrototypeMesh;
	public float minWidth=1;
	public float maxWidth=2;
	public float minHeight=1;
	public float maxHeight=2;
	public float noiseSpread=0.1f;
	public Color healthyColor=new Color(0.26f,0.98f,0.16f,1);
	public Color dryColor=new Color(0.8f,0.74f,0.1f,1);
	public DetailRenderMode renderMode=DetailRenderMode.GrassBillboard;
	public float bendFactor=0.1f;
	public bool foldout;
}
