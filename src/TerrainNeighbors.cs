/*
 * Component naming the terrains next to its terrain on each side, set by the tool when it fits
 * the terrain tiles.
 */
using UnityEngine;

public class TerrainNeighbors : MonoBehaviour {
	public Terrain left;
	public Terrain top;
	public Terrain right;
	public Terrain bottom;
}
