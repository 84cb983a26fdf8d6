/*
 * Serializable settings for one tree prototype; the constructor sets density and scale to 1.
 */
using UnityEngine;

[System.Serializable]
public class tree_parameter_class {

        public int prototype; // prototype tree #

        public float density; // density trees per terrain square
        public float scale; // tree scale sizes

        // constructor
	public tree_parameter_class(){
                density=1;
                scale=1;
        }

}
