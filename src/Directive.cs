/*
 * Declares the setting enums for a terrain tool, grouped by region, with no logic. Each member
 * takes its implicit value in declaration order from zero, and Unity stores enum fields by that
 * number, so inserting or reordering members changes what saved settings mean.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

#region Internal
[System.Serializable]
public enum SaveObjFormat { Triangles, Quads }
[System.Serializable]
public enum SaveObjResolution { Full, Half, Quarter, Eighth, Sixteenth }
#endregion
#region ERModel
[System.Serializable]
public enum SliderMode_Enum {
	One, MinMax
}
#endregion        
#region DLL
#region Filter
[System.Serializable]
public enum image_mode_enum {
	Terrain, MultiTerrain, Area
}
[System.Serializable]
public enum image_output_enum {
	/// <summary>
	/// add through min hold 0 to 8, the same numbers as in condition_output_enum, so a cast between
	/// the two keeps those meanings; content, 9, has no counterpart there.
	/// </summary>
	add, subtract, change, multiply, divide, difference, average, max, min, content
}
[System.Serializable]
public enum subfilter_mode_enum {
	strength, smooth, lerp
}
[System.Serializable]
public enum subfilter_output_enum {
	/// <summary>
	/// The order differs: max is 0 here while add is 0 in image_output_enum, so values cannot be
	/// cast across by number.
	/// </summary>
	max, min, average, add, subtract
}
[System.Serializable]
public enum device2_type_enum {
	Sin, Cos
}
[System.Serializable]
public enum filter_devices_enum {
	Standard, Math
}
[System.Serializable]
public enum raw_mode_enum {
	Windows, Mac
}
#endregion
#region Analysis
[System.Serializable]
public enum distance_mode_enum {
	Radius, Square
}
[System.Serializable]
public enum distance_level_enum {
	This, Layer, LayerLevel, Global
}
[System.Serializable]
public enum change_mode_enum {
	filter, layer
}
[System.Serializable]
public enum condition_type_enum {
	Height, Steepness, Direction, Image, Random, RandomRange, Always, Current, MaxCount, RawHeightmap, Splatmap, RayCast
}
[System.Serializable]
public enum condition_output_enum {
	add, subtract, change, multiply, divide, difference, average, max, min
}
[System.Serializable]
public enum condition_select_output {
	normal, stretch
}
[System.Serializable]
public enum smooth_method_enum {
	lerp, smoothstep, clamp
}
[System.Serializable]
public enum select_mode_enum {
	free, select
}
#endregion
#region Export
[System.Serializable]
public enum heightmap_type_enum {
	/// <summary>
	/// Shares names with condition_type_enum but not their numbers, for example Image is 0 here and
	/// 3 there, so convert between them by name.
	/// </summary>
	Image, Random, RandomRange, Always, Current, RawHeightmap, RayCast
}
[System.Serializable]
public enum layer_output_enum {
	/// <summary>
	/// The @ lets the C# keyword object serve as a member name; its name as text is still object.
	/// </summary>
	heightmap, color, splat, tree, grass, @object
}
[System.Serializable]
public enum resolution_mode_enum {
	Automatic, Heightmap, Splatmap, Tree, Detailmap, Object, Units, Custom, Colormap
}
[System.Serializable]
public enum raycast_mode_enum {
	Hit, Height
}
[System.Serializable]
public enum export_mode_enum {
	Image, Raw
}
#endregion
#region List
[System.Serializable]
public enum list_condition_enum {
	Terrain, Random
}
#endregion
#region Map
[System.Serializable]
public enum map_type_enum {
	Aerial, AerialWithLabels, Road
}
#endregion
#region Object
[System.Serializable]
public enum mix_mode_enum {
	Group, Single
}
[System.Serializable]
public enum rotation_mode_enum {
	Local, World
}
[System.Serializable]
public enum object_mode_enum {
	SinglePlacement, LinePlacement
}
#endregion
#region Curve
[System.Serializable]
public enum curve_type_enum {
	Normal, Random, Perlin
}
#endregion
#endregion
