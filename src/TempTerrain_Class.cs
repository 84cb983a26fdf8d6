/*
 * A terrain found in the scene with its tile position, used while sorting terrains into tiles.
 */
using UnityEngine;

public class TempTerrain_Class {
	public Terrain terrain;
	public Vector2 tile;

	public TempTerrain_Class(Terrain terrain1,Vector2 tile1){
		terrain=terrain1;
		tile=tile1;
	}
}
