/*
 * Component keeping the runtime drawing parameters of its terrain, which the tool edits instead of
 * the terrain's own when a terrain's settings are not the editor's.
 */
using UnityEngine;

public class TerrainDetail : MonoBehaviour {
	public float heightmapPixelError=5;
	public int heightmapMaximumLOD;
	public float basemapDistance=1000;
	public bool castShadows=true;
	public bool draw=true;
	public float treeDistance=5000;
	public float detailObjectDistance=80;
	public float detailObjectDensity=1;
	public float treeBillboardDistance=50;
	public float treeCrossFadeLength=5;
	public int treeMaximumFullLODCount=50;
}
