/*
 * Resets terrain data (heights, splat maps, trees, grass), keeps raw file indices in terrains,
 * filters and subfilters consistent, and stores or restores scene references by object name. It
 * also provides colour range helpers, splits floats into bytes, and rasterises a mesh wireframe
 * into a texture. The generate_begin methods prepare a run: they select prelayers[0], seed Random
 * from seed, prune invalid meshes or terrains, run loop_prelayer and then hand off to the matching
 * start method. They return 1 on success and a negative code naming the failure. set_references
 * stores names that restore_references later resolves with GameObject.Find.
 */
using UnityEngine;
using System.Linq;

public partial class terraincomposer_save : MonoBehaviour
{

/// <summary>
/// Walks every raw file index held by terrains, filters and subfilters, in up to three modes at
/// once. mark_linked recomputes each file's linked flag, check_double reports whether
/// raw_file_index is used more than once, and relink rewrites indices equal to raw_files.Count to
/// raw_file_index. Returns true only when a double is found.
/// </summary>
public bool loop_raw_file (int raw_file_index, bool check_double, bool relink, bool mark_linked)
{
int use_count = 0;
// Only files not flagged created lose their flag here; the loops below set it again for every file
// still referenced.
if (mark_linked) { for (int i = 0; i < raw_files.Count; i++) { if (raw_files[i].created == false) { raw_files[i].linked = false; } } }

for (int i = 0; i < terrains.Count; i++) {
if (terrains[i].raw_file_index > -1) {
if (mark_linked) { raw_files[terrains[i].raw_file_index].linked = true; }
if (check_double) {
if (terrains[i].raw_file_index == raw_file_index) { use_count++; }
// use_count is shared by all three lists, so one use in a terrain plus one in a filter counts as a
// double. Returning here also ends any marking or relinking still pending for later entries.
if (use_count > 1) { return true; }
}
// An index equal to raw_files.Count points one past the list end. For example, with 3 files an
// index of 3 is rewritten to raw_file_index.
if (relink && terrains[i].raw_file_index == raw_files.Count) {
terrains[i].raw_file_index = raw_file_index;
}
}
}

for (int i = 0; i < filter.Count; i++) {
if (filter[i].raw != null) {
for (int q = 0; q < filter[i].raw.file_index.Count; q++) {
if (filter[i].raw.file_index[q] > -1) {
if (mark_linked) { raw_files[filter[i].raw.file_index[q]].linked = true; }
if (check_double) {
if (filter[i].raw.file_index[q] == raw_file_index) { use_count++; }
if (use_count > 1) { return true; }
}
if (relink && filter[i].raw.file_index[q] == raw_files.Count) {
filter[i].raw.file_index[q] = raw_file_index;
}
}
}
}
}

for (int i = 0; i < subfilter.Count; i++) {
if (subfilter[i].raw != null) {
for (int q = 0; q < subfilter[i].raw.file_index.Count; q++) {
if (subfilter[i].raw.file_index[q] > -1) {
if (mark_linked) { raw_files[subfilter[i].raw.file_index[q]].linked = true; }
if (check_double) {
if (subfilter[i].raw.file_index[q] == raw_file_index) { use_count++; }
if (use_count > 1) { return true; }
}
if (relink && subfilter[i].raw.file_index[q] == raw_files.Count) {
subfilter[i].raw.file_index[q] = raw_file_index;
}
}
}
}
}
return false;

}

/// <summary>
/// Sets to -1 every filter and subfilter reference equal to index, the value the loop above treats
/// as no file. Terrain raw_file_index values are left unchanged.
/// </summary>
public void reset_raw_file (int index)
{
for (int i = 0; i < filter.Count; i++) {
if (filter[i].raw != null) {
for (int q = 0; q < filter[i].raw.file_index.Count; q++) {
if (filter[i].raw.file_index[q] == index) { filter[i].raw.file_index[q] = -1; }
}
}
}

for (int i = 0; i < subfilter.Count; i++) {
if (subfilter[i].raw != null) {
for (int q = 0; q < subfilter[i].raw.file_index.Count; q++) {
if (subfilter[i].raw.file_index[q] == index) { subfilter[i].raw.file_index[q] = -1; }
}
}
}
}


//------------------------------------------------ heightmap ---------------------------------------------------------

public void reset_all_outputs ()
{
// With all set to true, the heightmap and grass resets still check terrains[0].terrain first, so
// nothing is cleared there when the first entry has no Terrain. The tree reset has no such check.
terrain_reset_heightmap (terrains[0], true);
terrain_all_reset_splat ();
terrain_reset_trees (terrains[0], true);
terrain_reset_grass (terrains[0], true);
terrain_reset_heightmap (terrains[0], true);

loop_prelayer ("(cpo)", 0, true);
}


/// <summary>
/// Writes an all-zero heights array over the whole heightmap, flattening the terrain to height 0,
/// and sets color_terrain. With all set to true, one buffer is reused for each terrain with a
/// Terrain.
/// </summary>
public void terrain_reset_heightmap (terrain_class preterrain1, bool all)
{
if (preterrain1.terrain && preterrain1.terrain.terrainData) {
float[,] heights2 = new float [preterrain1.terrain.terrainData.heightmapResolution, preterrain1.terrain.terrainData.heightmapResolution];
if (all == false) {
if (preterrain1.terrain) {
preterrain1.terrain.terrainData.SetHeights (0, 0, heights2);
preterrain1.color_terrain = new Color (0.5f, 0.5f, 1, 1);
}
} else {
for (int i = 0; i < terrains.Count; i++) { 
if (terrains[i].terrain) {
// The buffer is square, so the square root of its length is its side: 513 by 513 gives 263169
// elements and a root of 513. It is reallocated only when a terrain's resolution differs.
if (terrains[i].terrain.terrainData.heightmapResolution != Mathf.Sqrt (heights2.Length)) { heights2 = new float [terrains[i].terrain.terrainData.heightmapResolution, terrains[i].terrain.terrainData.heightmapResolution]; }
terrains[i].terrain.terrainData.SetHeights (0, 0, heights2);
terrains[i].color_terrain = new Color (0.5f, 0.5f, 1, 1);
}
}
}
}
}

/// <summary>
/// After assign_terrain_splat_alpha fills splat_alpha, the first alpha texture is set to full red
/// and every other texture to zero. Only the first alphamap channel keeps any weight. Nothing
/// happens when splat_alpha stays null.
/// </summary>
public void terrain_reset_splat (terrain_class preterrain1)
{
if (preterrain1.terrain && preterrain1.terrain.terrainData) { 
assign_terrain_splat_alpha (preterrain1);
if (preterrain1.splat_alpha != null) {
if (preterrain1.splat_alpha.Length > 0) { texture_fill (preterrain1.splat_alpha[0], new Color (1, 0, 0, 0), true); }
if (preterrain1.splat_alpha.Length > 1) { for (int i = 1; i < preterrain1.splat_alpha.Length; i++) {  texture_fill (preterrain1.splat_alpha[i], new Color (0, 0, 0, 0), true); } }
// Writes the 1x1 alphamap block read at the origin back to the terrain.
preterrain1.terrain.terrainData.SetAlphamaps (0, 0, preterrain1.terrain.terrainData.GetAlphamaps (0, 0, 1, 1));
preterrain1.color_terrain = new Color (0.5f, 0.5f, 1, 1);
}
}
}

public void terrain_all_reset_splat ()
{
for (int i = 0; i < terrains.Count; i++) { 
terrain_reset_splat (terrains[i]); 
}
}


/// <summary>
/// Sets the pixels one at a time. apply decides whether Texture2D.Apply uploads the change here or
/// the caller does it later.
/// </summary>
public void texture_fill (Texture2D texture, Color color, bool apply)
{
	if (texture == null) { return; }
	int texWidth = texture.width;
	int texHeight = texture.height;
	for (int y = 0; y < texHeight; y++) {
		for (int x = 0; x < texWidth; x++) {
			texture.SetPixel (x, y, color);
		}
	}
	if (apply) { texture.Apply(); }
}

/// <summary>
/// Assigns an empty TreeInstance array. Only the all branch calls Terrain.Flush on each terrain.
/// </summary>
public void terrain_reset_trees (terrain_class preterrain1, bool all)
{
if (all == false) {
if (preterrain1.terrain && preterrain1.terrain.terrainData) { 
preterrain1.terrain.terrainData.treeInstances = new TreeInstance[0];
preterrain1.color_terrain = new Color (0.5f, 0.5f, 1, 1);
}
} else {
for (int i = 0; i < terrains.Count; i++) {
if (terrains[i].terrain && terrains[i].terrain.terrainData) { 
terrains[i].terrain.terrainData.treeInstances = new TreeInstance[0];
terrains[i].terrain.Flush();
terrains[i].color_terrain = new Color (0.5f, 0.5f, 1, 1);
}
}
}
}

/// <summary>
/// Zeroes one detail layer per detail prototype, so the layer count follows
/// detailPrototypes.Length. The resolution check in the all branch resizes the shared buffer in the
/// same way as the heightmap reset.
/// </summary>
public void terrain_reset_grass (terrain_class preterrain1, bool all)
{
if (preterrain1.terrain && preterrain1.terrain.terrainData) { 
int[,] grassResetTemp = new int [preterrain1.terrain.terrainData.detailResolution, preterrain1.terrain.terrainData.detailResolution];
int i = 0; 
if (all == false) {
if (preterrain1.terrain) { 
for (i = 0; i < preterrain1.terrain.terrainData.detailPrototypes.Length; i++) {
preterrain1.terrain.terrainData.SetDetailLayer (0, 0, i, grassResetTemp);
}
preterrain1.color_terrain = new Color (0.5f, 0.5f, 1, 1);
}
} else {
for (int q = 0; q < terrains.Count; q++) { 	
if (terrains[q].terrain) { 
if (terrains[q].terrain.terrainData.detailResolution != Mathf.Sqrt (grassResetTemp.Length)) { grassResetTemp = new int [terrains[q].terrain.terrainData.detailResolution, terrains[q].terrain.terrainData.detailResolution]; }
for (i = 0; i < terrains[q].terrain.terrainData.detailPrototypes.Length; i++) {
terrains[q].terrain.terrainData.SetDetailLayer (0, 0, i, grassResetTemp);
}
terrains[q].color_terrain = new Color (0.5f, 0.5f, 1, 1);
}
}
}
}
}



//------------------------------------------------------ Terrain saving --------------------------------------------------------


public bool terrains_check_double (terrain_class preterrain)
{
// Compares Terrain references, not entry objects. After the first match preterrain.terrain is
// null, so the != null test blocks later hits and the method reports at most one duplicate.
bool doubleFound = false;
for (int i = 0; i < terrains.Count; i++) {
if (terrains[i].terrain == preterrain.terrain  && preterrain.terrain != null && terrains[i] != preterrain) {
preterrain.terrain = null;
doubleFound = true;
}
}
return doubleFound;
}


public void erase_terrain (int number)
{
// The list is never emptied: the last remaining entry only has its Terrain cleared.
if (terrains.Count > 1) {
terrains.RemoveAt (number);
} else {
terrains[number].terrain = null;
}
// Once one entry is left, its tiling is reset to a single 1x1 tile at 0,0.
if (terrains.Count == 1) {
terrains[0].tile_x = 0;
terrains[0].tile_z = 0;
terrains[0].tiles = new Vector2 (1, 1);
}
set_smooth_tool_terrain_popup();
set_terrain_text();
}

/// <summary>
/// Resolves the names saved by set_references. GameObject.Find returns only active objects, so
/// inactive or renamed ones stay unresolved. Prelayer objects and parents are looked up only when
/// the reference is currently missing.
/// </summary>
public void restore_references ()
{
for (int i = 0; i < terrains.Count; i++) {
if (terrains[i].name != string.Empty) {
GameObject terrainObject = GameObject.Find (terrains[i].name);
if (terrainObject) { terrains[i].terrain = (Terrain)terrainObject.GetComponent (typeof(Terrain)); }
}
}

for (int x = 0; x < prelayers.Count; x++) {
for (int i = 0; i < prelayers[x].layer.Count; i++) {
for (int q = 0; q < prelayers[x].layer[i].object_output.@object.Count; q++) {
object_class preobject = prelayers[x].layer[i].object_output.@object[q];
if (preobject.name != string.Empty && !preobject.object1) { preobject.object1 = GameObject.Find (preobject.name); }
if (preobject.parent_name != string.Empty && !preobject.parent) {
GameObject parentObject = GameObject.Find (preobject.parent_name);
if (parentObject) { preobject.parent = parentObject.transform; }
}					
}
}
}
}

/// <summary>
/// Copies the current object names into the name fields so that restore_references can find the
/// same objects again by name.
/// </summary>
public void set_references ()
{
for (int i = 0; i < terrains.Count; i++) {
if (terrains[i].terrain) { terrains[i].name = terrains[i].terrain.name; }
}

for (int x = 0; x < prelayers.Count; x++) {
for (int i = 0; i < prelayers[x].layer.Count; i++) {
for (int q = 0; q < prelayers[x].layer[i].object_output.@object.Count; q++) {
object_class preobject = prelayers[x].layer[i].object_output.@object[q];
if (preobject.object1) { preobject.name = preobject.object1.name; }
if (preobject.parent) { preobject.parent_name = preobject.parent.name; }
}
}
}
}


//---------------------------------------------- colors -----------------------------------------------------



public float calc_color_pos (Color color, Color color_start, Color color_end)
{
// Color is a struct, so these per-channel swaps act on local copies and make start no greater than
// end in r, g and b.
Color tempColorStart = color_start;

if (color_start.r > color_end.r) { color_start.r = color_end.r; color_end.r = tempColorStart.r; }
if (color_start.g > color_end.g) { color_start.g = color_end.g; color_end.g = tempColorStart.g; }
if (color_start.b > color_end.b) { color_start.b = color_end.b; color_end.b = tempColorStart.b; }

Color diff = new Color(0,0,0,0);
diff = color_end - color_start;
color -= color_start;

// A colour outside the box on any channel returns 0, the same result as a colour exactly at
// color_start.
if (color.r < 0 || color.g < 0 || color.b < 0) { return 0; }
if (color.r > diff.r || color.g > diff.g || color.b > diff.b) { return 0; }

float percentTotal = 0;
float percentCount = 0;
// Position is the summed offset over the summed range. For start (0,0,0), end (1,0.5,0) and colour
// (0.5,0.25,0): 0.75 / 1.5 = 0.5. A zero range returns 1.
percentTotal += diff.r + diff.g + diff.b;
percentCount += color.r + color.g + color.b;
float percent = percentTotal == 0 ? 1 : (percentCount / percentTotal);

return percent;
}


/// <summary>
/// Inclusive box test on r, g and b after ordering each channel's bounds. Alpha is ignored.
/// </summary>
public bool color_in_range (Color color, Color color_start, Color color_end)
{
Color tempColorStart = color_start;
if (color_start.r > color_end.r) { color_start.r = color_end.r; color_end.r = tempColorStart.r; }
if (color_start.g > color_end.g) { color_start.g = color_end.g; color_end.g =tempColorStart.g; }
if (color_start.b > color_end.b) { color_start.b = color_end.b; color_end.b = tempColorStart.b; }

if (color.r >= color_start.r && color.r <= color_end.r && color.g >= color_start.g && color.g <= color_end.g && color.b >= color_start.b && color.b <= color_end.b) {
return true;
}
return false;
}

public Color random_color_from_range (Color color_start, Color color_end)
{
Color color = new Color ();
// One random position drives all three linear curves, so the result lies on the straight line
// between the two colours, not anywhere in the box. Alpha is always 1.
AnimationCurve curveRed = AnimationCurve.Linear(0,color_start.r,1,color_end.r);
AnimationCurve curveGreen = AnimationCurve.Linear(0,color_start.g,1,color_end.g);
AnimationCurve curveBlue =  AnimationCurve.Linear(0,color_start.b,1,color_end.b);
float randomPosition = Random.Range (0f, 1f);
color.r = curveRed.Evaluate(randomPosition);
color.g = curveGreen.Evaluate(randomPosition);
color.b = curveBlue.Evaluate(randomPosition);
color.a = 1;
return color;
}

//------------------------------------ Color / bit conversion ------------------------------------------------


public void convert_16to8_bit (float value)
{
// Maps 0..1 to 0..65535 and splits the result into byte_hi and byte_lo. For 0.5: 32767.5 truncates
// to 32767, giving byte_hi 127 and byte_lo 32767 - 32512 = 255.
value *= 65535;
ushort u = (ushort) value;
byte_hi = u >> 8;
byte_lo = u - (byte_hi << 8);
}


public void convert_24to8_bit (float value)
{
// Scales by 2^23 and splits the integer into three bytes: byte_hi2 from bit 16 up, byte_hi from
// bits 8 to 15, byte_lo from bits 0 to 7. For 0.5: 4194304 gives 64, 0, 0.
value *= 8388608f;
uint u = (uint) value;
byte_hi2 = (int)(u >> 16);
byte_hi = (int)((ulong) u - (ulong) (byte_hi2 << 16) >> 8);
byte_lo = (int) ((ulong) u - ((ulong) byte_hi2 << 16) - ((ulong) byte_hi << 8));
}


/// <summary>
/// Returns -1 without a capture object. Otherwise it builds a new texture, fills it with the
/// background colour and draws the three edges of every child mesh triangle, projected onto the x/z
/// plane relative to the pivot. The result is 1 after drawing.
/// </summary>
public int export_meshcapture ()
{

if (!meshcapture_tool_object) { return -1; }
MeshFilter[] meshFilterList = meshcapture_tool_object.GetComponentsInChildren<MeshFilter>();
meshcapture_tool_image = new Texture2D (meshcapture_tool_image_width, meshcapture_tool_image_height);
Vector3[] trianglepoints = new Vector3[3];
Vector3 pivot = new Vector3(0,0,0);
meshcapture_tool_image.wrapMode = TextureWrapMode.Clamp;

if (meshcapture_tool_pivot) { pivot = meshcapture_tool_pivot.transform.position; } else { pivot = meshcapture_tool_object.transform.position; }

if (meshFilterList != null) {

Color[] backgroundcolor = new Color[meshcapture_tool_image_width * meshcapture_tool_image_height];
for (int i = 0; i < backgroundcolor.Length; i++) { backgroundcolor[i] = meshcapture_background_color; }
meshcapture_tool_image.SetPixels (backgroundcolor);

foreach (MeshFilter meshFilter1 in meshFilterList) {
Mesh mesh1 = ((MeshFilter)meshFilter1.GetComponent (typeof(MeshFilter))).sharedMesh;
if (mesh1) {
Vector3[] meshvertices = mesh1.vertices;
int[] meshtriangles = mesh1.triangles;
Transform meshtransform = meshFilter1.gameObject.transform;
Vector3[] meshnormals = mesh1.normals;
// triangles holds three vertex indices per triangle, so the integer division gives the triangle
// count.
for (int triangle = 0; triangle < meshtriangles.Length / 3; triangle++) {
int vertex0 = meshtriangles[(triangle * 3) + 0];
int vertex1 = meshtriangles[(triangle * 3) + 1];
int vertex2 = meshtriangles[(triangle * 3) + 2];
trianglepoints[0] = meshtransform.TransformPoint (meshvertices[vertex0]) - pivot;
trianglepoints[1]= meshtransform.TransformPoint (meshvertices[vertex1]) - pivot;
trianglepoints[2] = meshtransform.TransformPoint (meshvertices[vertex2]) - pivot;
// The whole triangle is shaded from its first vertex's normal only.
Vector3 normal = meshnormals[vertex0];
normal.Normalize();
color1 = meshcapture_tool_color;
if (meshcapture_tool_shadows) {
// Shade is the absolute mean of the normal's components, tinted by the tool colour. Normal (0,1,0)
// gives 1/3, and (0.577,0.577,0.577) gives about 0.577.
color1.r = Mathf.Abs((normal.x + normal.y + normal.z) / 3f);
color1.g = Mathf.Abs((normal.x + normal.y + normal.z) / 3f);
color1.b = Mathf.Abs((normal.x + normal.y + normal.z) / 3f);
color1.r = color1.r * meshcapture_tool_color.r;
color1.g = color1.g * meshcapture_tool_color.g;
color1.b = color1.b * meshcapture_tool_color.b;
}

// Pixel position is coordinate * scale + size / 2 (integer division). With width 512, scale 2 and
// x = 10, that is 20 + 256 = 276. y is transformed too but is not drawn.
trianglepoints[0].x *= meshcapture_tool_scale;
trianglepoints[0].z *= meshcapture_tool_scale;
trianglepoints[0].y *= meshcapture_tool_scale;

trianglepoints[0].x += meshcapture_tool_image_width / 2;
trianglepoints[0].z += meshcapture_tool_image_height / 2;
trianglepoints[0].y += meshcapture_tool_image_height / 2;

trianglepoints[1].x *= meshcapture_tool_scale;
trianglepoints[1].z *= meshcapture_tool_scale;
trianglepoints[1].y *= meshcapture_tool_scale;

trianglepoints[1].x += meshcapture_tool_image_width / 2;
trianglepoints[1].z += meshcapture_tool_image_height / 2;
trianglepoints[1].y += meshcapture_tool_image_height / 2;

trianglepoints[2].x *= meshcapture_tool_scale;
trianglepoints[2].z *= meshcapture_tool_scale;
trianglepoints[2].y *= meshcapture_tool_scale;

trianglepoints[2].x += meshcapture_tool_image_width / 2;
trianglepoints[2].z += meshcapture_tool_image_height / 2;
trianglepoints[2].y += meshcapture_tool_image_height / 2;

float xcenteradjust = 0;

Line (meshcapture_tool_image, (int) (trianglepoints[0].x - xcenteradjust), (int)trianglepoints[0].z, (int) (trianglepoints[1].x - xcenteradjust), (int)trianglepoints[1].z, color1);
Line (meshcapture_tool_image, (int) (trianglepoints[0].x - xcenteradjust), (int)trianglepoints[0].z, (int) (trianglepoints[2].x - xcenteradjust), (int)trianglepoints[2].z, color1);
Line (meshcapture_tool_image, (int) (trianglepoints[1].x - xcenteradjust), (int)trianglepoints[1].z, (int) (trianglepoints[2].x - xcenteradjust), (int)trianglepoints[2].z, color1);

}
}
}

// Stores the four channels of convert_float_to_color(scale) in the alpha of pixels 0 to 3 of row
// 0, so the image needs a width of at least 4.
if (meshcapture_tool_save_scale) {
Color savecolor = convert_float_to_color (meshcapture_tool_scale);
Color tempcol = new Color ();
tempcol = meshcapture_tool_image.GetPixel (0, 0); tempcol[3] = savecolor[0];
meshcapture_tool_image.SetPixel (0, 0, tempcol);
tempcol = meshcapture_tool_image.GetPixel (1, 0); tempcol[3] = savecolor[1];
meshcapture_tool_image.SetPixel (1, 0, tempcol); 
tempcol = meshcapture_tool_image.GetPixel (2, 0); tempcol[3] = savecolor[2];
meshcapture_tool_image.SetPixel (2, 0, tempcol); 
tempcol = meshcapture_tool_image.GetPixel (3, 0); tempcol[3] = savecolor[3];
meshcapture_tool_image.SetPixel (3, 0, tempcol); 
}

meshcapture_tool_image.Apply();
}

return 1;


}


/// <summary>
/// Bresenham line drawing in integer steps, including both endpoints. Deltas are doubled so the
/// error term stays integral, and the loop steps along whichever axis has the larger extent.
/// </summary>
public void Line (Texture2D tex, int x0, int y0, int x1, int y1, Color col)
{
int dy = y1 - y0;
int dx = x1 - x0;
int stepx, stepy;

if (dy < 0) { dy = -dy; stepy = -1; } else { stepy = 1; }
if (dx < 0) { dx = -dx; stepx = -1; } else { stepx = 1; }
dy <<= 1;
dx <<= 1;

tex.SetPixel(x0, y0, col);
if (dx > dy) {
// The error starts at minor minus half major. Once it reaches 0 the minor axis advances and the
// doubled major delta is subtracted.
int fraction = dy - (dx >> 1);
while (x0 != x1) {
if (fraction >= 0) {
y0 += stepy;
fraction -= dx;
}
x0 += stepx;
fraction += dy;
tex.SetPixel (x0, y0, col); 
}
} else {
int fraction = dx - (dy >> 1);
while (y0 != y1) {
if (fraction >= 0) {
x0 += stepx;
fraction -= dy;
}
y0 += stepy;
fraction += dx;
tex.SetPixel (x0, y0, col); 	
}
}
}

/// <summary>
/// Fills with a single SetPixels call but does not call Apply; the caller must upload the change.
/// </summary>
public void texture_fill_color (UnityEngine.Texture2D texture1, Color color) 
{
float texWidth = texture1.width;
float texHeight = texture1.height;
Color[] colortemp = new Color[(int)(texWidth * texHeight)];
for (int i = 0; i < colortemp.Length; i++) { colortemp[i] = color; }
texture1.SetPixels (0,0,texture1.width,texture1.height,colortemp);
}




//----------------------------------- Placed / Placed Area ---------------------------


public void tree_placed_reset ()
{
// Clears placed counts only for tree layers of the current prelayer, not for every prelayer.
for (int i = 0; i < prelayer.layer.Count; i++) {
if (prelayer.layer[i].output == layer_output_enum.tree) {
for (int q = 0; q < prelayer.layer[i].tree_output.tree.Count; q++) {
prelayer.layer[i].tree_output.tree[q].placed = 0;
}
}
}
}


//----------------------------------- generate -----------------------------------

public void disable_outputs ()
{
// Clears all six output flags.
heightmap_output = false;
color_output = false;
splat_output = false;
tree_output = false;
grass_output = false;
object_output = false;
}

public bool check_treemap ()
{
// True if any treemap entry has a map assigned and load enabled. check_grassmap below does the
// same for grassmap.
for (int i = 0; i < settings.treemap.Count; i++) {
if (settings.treemap[i].map && settings.treemap[i].load) { return true; }
}
return false;
}

public bool check_grassmap ()
{
for (int i = 0; i < settings.grassmap.Count; i++) {
if (settings.grassmap[i].map && settings.grassmap[i].load) { return true; }
}
return false;
}


//--------------------------------------------- generate staged mesh ---------------------------------------

public int generate_begin_mesh ()
{
// Entry point for mesh generation: it prunes meshes, computes areas and heights, runs the prelayer
// loop, then starts. Returns -1 if find_mesh fails, -2 if the first prelayer has no layers, and 1
// after generate_mesh_start.
prelayer = prelayers[0];
Random.seed = seed;
prelayer.count_terrain = 0;

for (int i = 0; i < meshes.Count; i++) {
// i-- revisits the slot after RemoveAt shifts the next entry into it. Entries missing an object,
// filter or mesh, or inactive ones, are dropped.
if (!meshes[i].gameObject || !meshes[i].meshFilter || !meshes[i].mesh || meshes[i].active == false) { meshes.RemoveAt(i); i--;	}
}


// Areas, total area and height range are gathered before loop_prelayer runs below.
get_meshes_areas ();

calc_total_mesh_area ();

get_meshes_minmax_height ();


generate_pause = false;
prelayer_stack.Add (0);
link_placed_reference ();
// Runs loop_prelayer over prelayer 0 with this code string, after pushing 0 onto prelayer_stack
// and linking placed references.
loop_prelayer ("(gfc)(slv)(ocr)(asr)(cpo)(ias)(eho)(st)(cmn)(ed)", 0, false);

if (!find_mesh ()) { return -1; }
if (prelayer.layer.Count == 0) { return -2; }
if (prelayers.Count > 1) { area_stack_enabled = true; }
load_raw_heightmaps ();


// Timing fields restart here before the staged generation begins.
generate_time_start = Time.realtimeSinceStartup;  generate_time = 0;
tree_number = 0;
auto_speed_time = Time.realtimeSinceStartup;

generate_mesh_start ();

return 1;
}




//--------------------------------------------- generate staged ---------------------------------------




public int generate_begin ()
{

// only_heightmap is only set here, never cleared.
if (heightmap_output && !color_output && !splat_output && !tree_output && !grass_output && !object_output) { only_heightmap = true; }
prelayer = prelayers[0];
Random.seed = seed;
prelayer.count_terrain = 0;
generate_world_mode = prelayers[0].prearea.active;

//---------------- Terrain check -----------
int tcount = 0;
// index_old records each entry's original position because tcount counts removed entries too. With
// A (no Terrain) before B, A is dropped and B gets index 0 and index_old 1.
for (int i = 0; i < terrains.Count; i++) { terrains[i].index = i; terrains[i].index_old = tcount; tcount++;
if (!terrains[i].terrain) { terrains.RemoveAt(i); i--; continue; }
if (!terrains[i].terrain.terrainData) { terrains.RemoveAt(i); i--; continue; }
}
// Splat alpha is assigned before the empty check, so with no terrains left the method still
// returns -2.
assign_all_terrain_splat_alpha ();
if (terrains.Count == 0) { return -2; }
get_terrains_position ();

for (int i = 0; i < terrains.Count; i++) {
terrains[i].heightmap_resolution = terrains[i].terrain.terrainData.heightmapResolution;
terrains[i].splatmap_resolution = terrains[i].terrain.terrainData.alphamapResolution;
terrains[i].detail_resolution = terrains[i].terrain.terrainData.detailResolution;
if (terrains[i].prearea.resolution_mode == resolution_mode_enum.Automatic) { select_automatic_step_resolution (terrains[i], terrains[i].prearea); }
set_area_resolution (terrains[i], terrains[i].prearea);

// area_old keeps the step-rounded local area before the world offset and half-step widening below.
terrains[i].prearea.round_area_to_step (terrains[i].prearea.area);
terrains[i].prearea.area_old = terrains[i].prearea.area;
// Without world output, each area is shifted into world space by its terrain's x and z position.
if (world_output == false) {
terrains[i].prearea.area.x += terrains[i].terrain.transform.position.x;
terrains[i].prearea.area.y += terrains[i].terrain.transform.position.z;
}
// Without object output, the area grows by half a step on xMax and yMin.
if (object_output == false) {
terrains[i].prearea.area.xMax += terrains[i].prearea.step.x / 2;
terrains[i].prearea.area.yMin -= terrains[i].prearea.step.y / 2;			
}
if (color_output) { terrains[i].color_length = 3; terrains[i].color = new float[3]; terrains[i].color_layer = new float[3]; }
if (splat_output) {
// Splat errors set preterrain to the offending terrain for the caller: -3 means no prototypes, -5
// a single prototype, -7 fewer than terrains[0].
terrains[i].splat_length = terrains[i].terrain.terrainData.splatPrototypes.Length;
if (terrains[i].splat_length == 0) { if (color_output || splat_output) { preterrain = terrains[i]; return -3; } }
if (terrains[i].splat_length == 1 && splat_output == true) { preterrain = terrains[i]; return -5; }
if (terrains[i].splat_length < terrains[0].splat_length) { preterrain = terrains[i]; return -7; }
// splat_layer is rounded up to a multiple of 4: 5 prototypes give 8 slots.
terrains[i].splat = new float[terrains[i].splat_length]; terrains[i].splat_calc = new float[terrains[i].splat_length]; terrains[i].splat_layer = new float[(int) (Mathf.Ceil (terrains[i].splat_length / 4f) * 4f)];
}

// The export texture is created only once, at terrains[0]'s area resolution, and reused
// afterwards.
if (button_export && !export_texture) { export_texture = new Texture2D ((int) terrains[0].prearea.resolution, (int) terrains[0].prearea.resolution, TextureFormat.RGB24, false); } 
if (grass_output) {
// Returns -8 if a terrain has fewer detail prototypes than terrains[0].
if (terrains[i].terrain.terrainData.detailPrototypes.Length < terrains[0].terrain.terrainData.detailPrototypes.Length) { preterrain = terrains[i]; return -8; }
terrains[i].grass = new float[terrains[i].terrain.terrainData.detailPrototypes.Length];
}
}
// The shared heights and grass buffers are sized from terrains[0], not from each terrain.
if (heightmap_output) { heights = new float [terrains[0].terrain.terrainData.heightmapResolution, terrains[0].terrain.terrainData.heightmapResolution]; }
if (grass_output) {
grass_detail = new detail_class[terrains[0].terrain.terrainData.detailPrototypes.Length];
for (int i = 0; i < grass_detail.Length; i++) { grass_detail[i] = new detail_class (); grass_detail[i].detail = new int [(int) terrains[0].detail_resolution, (int) terrains[0].detail_resolution]; }
grass_resolution_old = (int) preterrain.detail_resolution;
}



generate_pause = false; 
prelayer_stack.Add (0); link_placed_reference (); loop_prelayer ("(gfc)(slv)(ocr)(asr)(cpo)(ias)(eho)(st)(cmn)(ed)", 0, false);
// Returns -1 when find_terrain fails, then points preterrain at the terrain prelayer.count_terrain
// selects.
if (!find_terrain (true)) { return -1; }
preterrain = terrains[prelayer.count_terrain];
load_raw_heightmaps ();
if (heightmap_output_layer == false) { heightmap_output = false; }


// Returns -2 only when there are no layers and neither an enabled tree map nor an enabled grass
// map can be loaded.
if (prelayer.layer.Count == 0 && (!tree_output || check_treemap() == false) && (!grass_output || check_grassmap() == false)) { return -2; }
if (prelayers.Count > 1) { area_stack_enabled = true; }


generate_time_start = Time.realtimeSinceStartup;  generate_time = 0;
tree_number = 0;
auto_speed_time = Time.realtimeSinceStartup;
generate_terrain_start ();

return 1;
}


//----------------------------------- Generate heightmap to splatmap ---------


public int GenerateHeightmapBegin ()
{
// A shorter start than generate_begin: it skips terrain validation, buffer allocation,
// placed-reference linking and loop_prelayer. It forces only_heightmap, seeds Random, finds a
// terrain and starts. Returns -1 if no terrain is found, else 1.
only_heightmap = true;
prelayer = prelayers[0];
Random.seed = seed;
prelayer.count_terrain = 0;
generate_world_mode = prelayers[0].prearea.active;
generate_pause = false; 
prelayer_stack.Add (0);

if (!find_terrain (true)) { return -1; }
preterrain = terrains[prelayer.count_terrain];
load_raw_heightmaps ();
if (heightmap_output_layer == false) { heightmap_output = false; }

if (prelayers.Count > 1) { area_stack_enabled = true; }

generate_time_start = Time.realtimeSinceStartup;  generate_time = 0;
auto_speed_time = Time.realtimeSinceStartup;
generate_terrain_start ();

return 1;
}


}
