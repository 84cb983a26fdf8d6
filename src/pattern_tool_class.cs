/*
 * Serializable settings of the pattern tool, which stamps cells of pattern images at random
 * places, rotations and scales into an output texture until every active pattern has been placed
 * place_max times. The pattern class follows.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class pattern_tool_class {
	public List<pattern_class> patterns=new List<pattern_class>();
	public pattern_class current_pattern;
	public Texture2D output_texture;
	public Vector2 output_resolution=new Vector2(1024,1024);
	public bool clear=true;
	public int place_total;
}

/// <summary>
/// One pattern image cut into count_x by count_y cells, with the ranges its rotation and scale are
/// drawn from, its color and strength, how it is combined with the output (output) and the color
/// ranges of the pixels stamped (a new pattern has one range, black to white, which takes all).
/// The other fields hold the placement in progress.
/// </summary>
[System.Serializable]
public class pattern_class {
	public bool active=true;
	public Texture2D input_texture;
	public int count_x=1;
	public int count_y=1;
	public int place_max=1;
	public float rotation_start;
	public float rotation_end;
	public Vector2 scale_start=new Vector2(1,1);
	public Vector2 scale_end=new Vector2(1,1);
	public Color color=Color.white;
	public float strength=1;
	public condition_output_enum output=condition_output_enum.add;
	public precolor_range_class precolor_range=new precolor_range_class(1,false);

	public List<Vector2> pattern_placed=new List<Vector2>();
	public bool placed_max;
	public int width;
	public int height;
	public float width2;
	public float height2;
	public int current_x;
	public int current_y;
	public float start_x;
	public float start_y;
	public float rotation;
	public Vector2 scale;
}
