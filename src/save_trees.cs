/*
 * Component holding saved tree instances, one list per terrain, that the tool loads into the
 * tree output of the terrain with the same position in its list.
 */
using System.Collections.Generic;
using UnityEngine;

public class save_trees : MonoBehaviour {
	public List<tree_save_class> tree_save=new List<tree_save_class>();
}
