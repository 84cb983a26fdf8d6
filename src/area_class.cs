/*
 * Serializable generation area of a terrain, prelayer or mesh group: the area to generate, the
 * largest area allowed, the step between generated samples and how that step is chosen
 * (resolution_mode). area_old and step_old keep the values before a prelayer is placed and scaled
 * around an object. round_area_to_step snaps a rectangle to the step grid and stores it as area;
 * max resets area to area_max.
 */
using UnityEngine;

[System.Serializable]
public class area_class {
	public bool active=true;
	public bool foldout;
	public Rect area=new Rect(0,0,1000,1000);
	public Rect area_max=new Rect(0,0,1000,1000);
	public Rect area_old;
	public Vector2 step;
	public Vector2 step_old;
	public Vector2 conversion_step;
	public float resolution;
	public resolution_mode_enum resolution_mode=resolution_mode_enum.Automatic;
	public string resolution_mode_text;
	public int tree_resolution=128;
	public int object_resolution=128;
	public Vector3 rotation;
	public bool rotation_active;
	public Vector2 center;
	public Vector2 image_offset;

	public void max(){
		area=area_max;
	}

	// snaps the edges of area1 to multiples of step and makes it the area
	public void round_area_to_step(Rect area1){
		if(step.x>0){
			area1.xMin=Mathf.Round(area1.xMin/step.x)*step.x;
			area1.xMax=Mathf.Round(area1.xMax/step.x)*step.x;
		}
		if(step.y>0){
			area1.yMin=Mathf.Round(area1.yMin/step.y)*step.y;
			area1.yMax=Mathf.Round(area1.yMax/step.y)*step.y;
		}
		area=area1;
	}

	public void set_resolution_mode_text(){
		if(resolution_mode==resolution_mode_enum.Automatic){resolution_mode_text="Automatic";}
		else{resolution_mode_text=resolution_mode+" ("+resolution+")";}
	}
}
