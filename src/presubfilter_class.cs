/*
 * Serializable list of the subfilters of a filter, as positions in the tool's shared subfilter
 * list. set_subfilter_text renews the foldout text with the subfilter count.
 */
using System.Collections.Generic;

[System.Serializable]
public class presubfilter_class {
	public List<int> subfilter_index=new List<int>();
	public bool foldout=true;
	public bool subfilters_active=true;
	public bool subfilters_foldout=true;
	public string subfilter_text="Subfilter(0)";

	public void set_subfilter_text(){
		if(subfilter_index.Count>1){subfilter_text="Subfilters("+subfilter_index.Count+")";}
		else{subfilter_text="Subfilter("+subfilter_index.Count+")";}
	}
}
