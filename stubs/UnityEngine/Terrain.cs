/*
 * Engine stand-in: terrains and their data, held for real.
 */
namespace UnityEngine
{
	public partial class TerrainData : Object { }

	public partial class Terrain : Behaviour
	{
		public TerrainData terrainData;
	}

	public partial class TerrainCollider : Collider
	{
		public TerrainData terrainData;
	}
}
