/*
 * Serializable list of tree instances; the constructor creates it empty, so it is never null.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class tree_save_class {
        public List<treeInstance_class> treeInstances; // trees instances array

        public tree_save_class(){
                treeInstances=new List<treeInstance_class>();
        }
}
