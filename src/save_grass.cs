/*
 * Component holding saved grass, one entry per terrain, that the tool loads into the grass output
 * of the terrain with the same position in its list. The saved classes follow.
 */
using System.Collections.Generic;
using UnityEngine;

public class save_grass : MonoBehaviour {
	public List<grass_save_class> grass_save=new List<grass_save_class>();
}

/// <summary>
/// The saved detail layers of one terrain, each resolution by resolution cells.
/// </summary>
[System.Serializable]
public class grass_save_class {
	public int resolution;
	public List<detail_save_class> details=new List<detail_save_class>();
}

/// <summary>
/// One saved detail layer: the density of each cell, column after column as load_grass reads it.
/// </summary>
[System.Serializable]
public class detail_save_class {
	public int[] detail;
}
