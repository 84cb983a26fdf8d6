/*
 * Gives this object its own copy of an opaque or alpha surface material, picked by the parent
 * MarkerScript's object settings, with the alpha taken from its surface opacity.
 */
using UnityEngine;

public class SurfaceScript : MonoBehaviour {

	Material marker;

	// Use this for initialization
	void Start () {
	
		if(transform.parent.GetComponent<MarkerScript>().objectScript.materialType == MarkerScript.SurfaceMaterialType.WithoutTransparency)
		{
			// Instantiating the loaded asset means the opacity change below alters only this copy.
			marker =  Instantiate(Resources.Load("surfaceMaterial",typeof(Material))) as Material;
		}else{
			marker =  Instantiate(Resources.Load("surfaceAlphaMaterial",typeof(Material))) as Material;
		}
		
		Color color = marker.color;
		color.a = transform.parent.GetComponent<MarkerScript>().objectScript.surfaceOpacity;
		marker.color = color;
		renderer.sharedMaterial =  marker;
	}

	void OnDestroy () {
		Destroy(marker);
	}
}
