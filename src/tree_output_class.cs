/*
 * Serializable tree output of a layer: the trees it places, their weights (tree_value), a scale
 * for all of them and the number placed, which placed_reference, the same output in the base
 * script, mirrors. erase_tree also erases the filters of the tree.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class tree_output_class {
	public List<tree_class> tree=new List<tree_class>();
	public value_class tree_value=new value_class();
	public float scale=1;
	public bool trees_active=true;
	public bool trees_foldout;
	public bool foldout=true;
	public int placed;
	[NonSerialized]
	public tree_output_class placed_reference;

	public void erase_tree(int tree_number,terraincomposer_save script){
		if(tree.Count>0){
			script.erase_filters(tree[tree_number].prefilter);
			tree.RemoveAt(tree_number);
			tree_value.erase_value(tree_number);
		}
	}
}
