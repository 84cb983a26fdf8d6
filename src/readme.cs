/*
 * Collects this object's direct children at wake-up and, for each one, logs the terrain data name
 * of its first child called Terrain, TerrainNew or Terrain_x0_y0. A separate recursive method adds
 * every descendant to the same list and logs whether each is active, indenting the log by depth.
 */
using UnityEngine;
using System.Collections.Generic;

public class readme : MonoBehaviour {

	public List<GameObject> AllGameobject = new List<GameObject>();
	void Awake(){
		for (int i=0;i<transform.childCount;i++)
		{
			AllGameobject.Add(transform.GetChild(i).gameObject);
		}
		
		foreach(GameObject child in AllGameobject)
		{

			// When a child has none of the three terrain names, this object itself is checked
			// instead.
			GameObject currentTerrain = gameObject;
			if(child.transform.FindChild("Terrain") != null)
			{	
				currentTerrain = child.transform.FindChild("Terrain").gameObject;
				
			}else if(child.transform.FindChild("TerrainNew") != null)
			{	
				currentTerrain = child.transform.FindChild("TerrainNew").gameObject;
				
							
			}else if(child.transform.FindChild("Terrain_x0_y0") != null)
			{	
				currentTerrain = child.transform.FindChild("Terrain_x0_y0").gameObject;
				
				
			}
          
			if(currentTerrain.GetComponent<TerrainCollider>().terrainData != null )
				Debug.Log(child.name + " : "+currentTerrain.GetComponent<TerrainCollider>().terrainData.name);
			
		}
		
	}
	
	public void GetAllObjectInAllChild(Transform parent, string sign){
		
		for (int j=0;j<parent.childCount;j++)
		{
			Transform childTrans = parent.GetChild(j);
			AllGameobject.Add(childTrans.gameObject);
			
			
			Debug.Log(sign + childTrans.gameObject.name +" enable is :"+childTrans.gameObject.active );
			
			if(childTrans.childCount >0)
			{
				
				// Each level deeper adds one dash to the prefix, so nesting shows in the log.
				GetAllObjectInAllChild(childTrans,sign+"—");
			}
		}	
		
	
	}
}
