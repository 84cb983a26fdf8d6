/*
 * At start, gathers every enabled child MeshRenderer, groups the meshes by shared material, hides
 * the originals and builds one combined mesh per material with MeshCombineUtility.Combine. Each
 * source mesh is first mapped into this object's local space, so results placed under this
 * transform line up with the sources. With a single material the result goes on this object. With
 * several materials, each one gets a new child object.
 */
using System;
using System.Collections;
using UnityEngine;


/// Attach this script as a parent to some game objects. The script will then combine the meshes at startup.
/// This is useful as a performance optimization since it reduces the number of objects that need to be rendered.
/// You should call the static function instead of using this script directly. This script is just for convenience, it wont combine meshes again when the scene restarts, and it is not dynamic
[AddComponentMenu ("Mesh/Combine Children")]
public class CombineChildren : MonoBehaviour {
	/// This option has a far longer preprocessing time at startup but leads to better runtime performance.
	public bool generateTriangleStrips = true;
	
	void Start () {
		Component[] filters  = GetComponentsInChildren (typeof(MeshFilter));
		// worldToLocal multiplied by each filter's localToWorld maps child vertices into this
		// object's space. For example, with no rotation or scale, a child 2 units to the right
		// ends up at x=2 in the combined mesh.
		Matrix4x4 myTransform = transform.worldToLocalMatrix;
		Hashtable materialToMesh = new Hashtable();
		
		for (int i=0;i<filters.Length;i++) {
			MeshFilter filter = (MeshFilter)filters[i];
			MeshRenderer curRenderer  = filters[i].GetComponent<MeshRenderer>();
			// MeshInstance is a value type, so each Add below stores a copy that carries the
			// subMeshIndex current at that moment.
			MeshCombineUtility.MeshInstance instance= default(MeshCombineUtility.MeshInstance);
			instance.mesh = filter.sharedMesh;
			// Disabled renderers and filters without a mesh are skipped and stay visible as they
			// are.
			if (curRenderer != null && curRenderer.enabled && instance.mesh != null) {

				instance.transform = myTransform * filter.transform.localToWorldMatrix;
				
				Material[] materials = curRenderer.sharedMaterials;
				for (int m=0;m<materials.Length;m++) {
					// Materials beyond the mesh's submesh count reuse its last submesh, so 3
					// materials on a 2-submesh mesh give indices 0, 1, 1.
					instance.subMeshIndex = System.Math.Min(m, instance.mesh.subMeshCount - 1);
					
					// The Hashtable returns null for a material not seen yet, which starts a new
					// list for it.
					ArrayList objects = (ArrayList)materialToMesh[materials[m]];
					if (objects != null) {
						objects.Add (instance);
					}
					else
					{
						objects = new ArrayList ();
						objects.Add (instance);
						materialToMesh.Add (materials[m], objects);					
					}
				}
				
				// Hiding the source keeps it from drawing on top of its combined copy.
				curRenderer.enabled = false;					
			}
		}

				
		foreach (DictionaryEntry de in materialToMesh) {
			ArrayList elements = (ArrayList)de.Value;
			MeshCombineUtility.MeshInstance[] instances = (MeshCombineUtility.MeshInstance[])elements.ToArray(typeof(MeshCombineUtility.MeshInstance));
			
			// We have a maximum of one material, so just attach the mesh to our own game object
			if(materialToMesh.Count == 1)
			{
				// Make sure we have a mesh filter & renderer
				if (GetComponent(typeof(MeshFilter)) == null)
					gameObject.AddComponent(typeof(MeshFilter));
				
				MeshRenderer curRenderer  = gameObject.GetComponent<MeshRenderer>();
				if (curRenderer == null)
				{
					curRenderer = gameObject.AddComponent<MeshRenderer>();
				}
				
				MeshFilter filter  = (MeshFilter) GetComponent(typeof(MeshFilter));
				filter.mesh = MeshCombineUtility.Combine(instances, generateTriangleStrips);
				curRenderer.material = (Material)de.Key;
				curRenderer.enabled = true;
			}
			
			// We have multiple materials to take care of, build one mesh / gameobject for each material
			// and parent it to this object
			else
			{
				// Each child sits at the identity local transform because its vertices are already
				// in this object's space.
				GameObject go = new GameObject("Combined mesh");
				go.transform.parent = transform;
				
				go.transform.localScale = Vector3.one;
				go.transform.localRotation = Quaternion.identity;
				go.transform.localPosition = Vector3.zero;
				go.AddComponent(typeof(MeshFilter));
				MeshRenderer curRenderer = go.AddComponent<MeshRenderer>();
				curRenderer.material = (Material)de.Key;
				
				MeshFilter filter  = (MeshFilter) go.GetComponent(typeof(MeshFilter));
				filter.mesh = MeshCombineUtility.Combine(instances, generateTriangleStrips);
			}
		}
	}
}
