/*
 * Serializable list of the filters of a layer or tree, as positions in the tool's shared filter
 * list. set_filter_text renews the foldout text with the filter count.
 */
using System.Collections.Generic;

[System.Serializable]
public class prefilter_class {
	public List<int> filter_index=new List<int>();
	public bool foldout=true;
	public bool filters_active=true;
	public bool filters_foldout=true;
	public string filter_text="Filter(0)";

	public void set_filter_text(){
		if(filter_index.Count>1){filter_text="Filters("+filter_index.Count+")";}
		else{filter_text="Filter("+filter_index.Count+")";}
	}
}
