/*
 * Fills one prelayer's area with generated output and is called again and again until the area and
 * every terrain or mesh are done. It walks rows from the saved y downward and columns from the
 * left edge, one area step at a time. At each point it picks the terrain, samples height, slope
 * and normal, and turns the local position into splat, detail and heightmap cells. It then runs
 * every layer's filters and writes trees, grass, objects or heights, and finally writes the
 * accumulated splat and colour data to textures or export buffers. State is carried between calls
 * in fields such as prelayer, preterrain, prelayer_stack, break_x_value and y. The return code
 * tells the caller what happened: -1 means a zero step, 1 a finished batch, 2 an area end, 3 a
 * child prelayer was entered, and 4 the frame-time budget ran out.
 */
using System;
using UnityEngine;

public partial class terraincomposer_save:MonoBehaviour{
/// <summary>
/// Returns -1, 1, 2, 3 or 4 as described above; prelayer3 is read and advanced, while some steps,
/// limits and counters are read from the prelayer field, which the stack handling keeps pointing at
/// the active prelayer.
/// </summary>
public int generate_output (prelayer_class prelayer3){
// Stays true if the method throws or returns -1; every other return clears it just before
// returning.
generate_error=true;
// A zero step would stop x or counter_y from ever advancing, so the row and column loops below
// could never end.
if(prelayer3.prearea.step.x==0||prelayer3.prearea.step.y==0){generate=false;
Debug.Log("Area size is 0...");
return-1;
}
// frames is the call rate, for example 0.02 s since the last call gives 50; auto_speed_time also
// marks the start of this call's time budget, which is checked after each point.
frames=1/(Time.realtimeSinceStartup-auto_speed_time);
auto_speed_time=Time.realtimeSinceStartup;
// Caps one call at about generate_speed+1 rows, through the while condition below.
generate_speed=10000;
break_x=false;
row_object_count=0;
// Starting from the saved y lets a call that returned 3 or 4 continue on the row where it stopped.
prelayer3.counter_y=prelayer3.y;
while(prelayer3.counter_y>=prelayer3.y-generate_speed*prelayer.prearea.step.y){
generate_call_time=Time.realtimeSinceStartup;
float yc=prelayer3.counter_y;
int i=0;
//###########END OF AREA#############
if(prelayer3.counter_y<prelayer3.prearea.area.yMin){
// A nested prelayer was running; pop it and hand control back to its parent, whose y and
// break_x_value were saved when the child was pushed.
if(prelayer_stack.Count>1){
prelayer_stack.RemoveAt(prelayer_stack.Count-1);
prelayer=prelayers[prelayer_stack[prelayer_stack.Count-1]];
generate_error=false;
return 2;
}
// World mode applies all terrains at once and ends generation.
if(generate_world_mode){
generate=false;
for(i=0;i<terrains.Count;i++){
terrain_apply(terrains[i]);
}
}
else if(settings.showTerrains){
// On the last terrain the run is flagged as finished, but the current terrain is still applied.
if(prelayer3.count_terrain>=terrains.Count-1){
generate=false;
}
terrain_apply(terrains[prelayer3.count_terrain]);
}
else if(prelayer3.count_terrain>=meshes.Count-1){
generate=false;
}
// Export names get a terrain index suffix only when there is more than one terrain;
// generate_export flags that an export is pending.
if(button_export==true){
export_name=export_file;
if(terrains.Count>1){
export_name=export_name+"_"+prelayer.count_terrain;
}
if(settings.colormap||preterrain.rtp_script!=null){
if(settings.colormap_auto_assign||settings.normalmap_auto_assign){
script_base.preterrain=script_base.terrains[prelayer3.count_terrain];
}
}
generate_export=1;
}
generate_time=Time.realtimeSinceStartup-generate_time_start;
// While generation continues, move to the next terrain or mesh; if none can be found, the run
// stops.
if(generate){
prelayer3.count_terrain++;
if(settings.showTerrains){
if(find_terrain(false)){
preterrain=terrains[prelayer3.count_terrain];
generate_terrain_start();
}
else{
generate=false;
}
}
else if(find_mesh()){
generate_mesh_start();
}
else{
generate=false;
}
}
else{
// The run has ended, so the placed objects are applied.
object_apply();
}
generate_error=false;
return 2;
}
// on_row marks each terrain whose rect contains its own left x at this row's y, that is, whether
// this row crosses the terrain; for example, a rect spanning y 0 to 500 is on the row at y 250.
if(generate_world_mode || prelayer3.index>0){
while(i<terrains.Count){
if(terrains[i].rect.Contains(new Vector2(terrains[i].prearea.area.x,yc))){
terrains[i].on_row=true;
}
else{
terrains[i].on_row=false;
}
i++;
}
}
// break_x_value is nonzero only when resuming a row cut short by a 3 or 4 return; it is reset to 0
// once a row completes.
prelayer3.x=prelayer3.prearea.area.x+prelayer3.break_x_value;
while(prelayer3.x<=prelayer3.prearea.area.xMax){
float x=prelayer3.x;
float y=prelayer3.counter_y;
// In world mode or in a nested prelayer, the first terrain whose rect contains the point becomes
// preterrain, and points outside every terrain are skipped; otherwise preterrain stays as set by
// the caller.
if(generate_world_mode || prelayer3.index>0){
bool outside_terrains=true;
for(i=0;i<terrains.Count;i++){
if(terrains[i].rect.Contains(new Vector2(x,y))){
outside_terrains=false;
preterrain=terrains[i];
break;
}
}
if(outside_terrains==true){
prelayer3.x+=prelayer3.prearea.step.x;
continue;
}
}
// local_x and local_y stay unrotated and are used for the rotation map lookup; the _rot values
// below, after rotating around the area centre, drive all sampling.
local_x=x-preterrain.rect.x;
local_y=y-preterrain.rect.y;
if(prelayer3.prearea.rotation_active){
Vector2 pointer=calc_rotation_pixel(x,y,prelayer3.prearea.center.x,prelayer3.prearea.center.y,prelayer3.prearea.rotation.y);
x=pointer.x;
y=pointer.y;
}
local_x_rot=x-preterrain.rect.x;
local_y_rot=y-preterrain.rect.y;
if(only_heightmap==false){
if(settings.showTerrains){
degree=calc_terrain_angle(preterrain,local_x_rot,local_y_rot,settings.smooth_angle)*settings.global_degree_strength+settings.global_degree_level;
// heightmap_conversion turns local units into heightmap samples, for example local 250 with
// conversion 2 gives sample 125; dividing by size.y makes the height a 0–1 fraction before
// strength and level are applied.
height=preterrain.terrain.terrainData.GetHeight((int)(local_x_rot/preterrain.heightmap_conversion.x),(int)(local_y_rot/preterrain.heightmap_conversion.y))/preterrain.size.y*settings.global_height_strength+settings.global_height_level;
if(measure_normal){
normal=preterrain.terrain.terrainData.GetInterpolatedNormal(local_x_rot/preterrain.size.x,local_y_rot/preterrain.size.z);
}
}
else{
// Mesh mode measures the premesh at this point; a miss skips the point entirely, so no layer sees
// it.
GetMeshHeightSlope(premesh,new Vector2(x,y));
if(mesh_measure.hit==false){
prelayer3.x+=prelayer3.prearea.step.x;
continue;
}
degree=mesh_measure.degree*90;
height=(mesh_measure.height-mesh_measure.transform.position.y)/meshes_heightscale;
normal=mesh_measure.normal;
}
}
random_range=UnityEngine.Random.Range(0f,1000f);
if(heightmap_output==false){
map_x=(int)Mathf.Round(local_x_rot/preterrain.splatmap_conversion.x);
map_y=(int)Mathf.Round(local_y_rot/preterrain.splatmap_conversion.y);
if(map_y>preterrain.splatmap_resolution-1){
map_y=(int)(preterrain.splatmap_resolution-1);
}
else if(map_y<0){
map_y=0;
}
if(map_x>preterrain.splatmap_resolution-1){
map_x=(int)(preterrain.splatmap_resolution-1);
}
else if(map_x<0){
map_x=0;
}
}
// Detail cells use Floor, not Round; the heightmap branch is an else-if, so heightmap cells are
// computed only when grass output is off.
if(grass_output==true){
detailmap_x=(int)Mathf.Floor(local_x_rot/preterrain.detailmap_conversion.x);
detailmap_y=(int)Mathf.Floor(local_y_rot/preterrain.detailmap_conversion.y);
if(detailmap_x>preterrain.detail_resolution-1){
detailmap_x=(int)(preterrain.detail_resolution-1);
}
else if(detailmap_x<0){
detailmap_x=0;
}
if(detailmap_y>preterrain.detail_resolution-1){
detailmap_y=(int)(preterrain.detail_resolution-1);
}
else if(detailmap_y<0){
detailmap_y=0;
}
}
else if(heightmap_output==true){
heightmap_x=(int)Mathf.Round(local_x_rot/preterrain.heightmap_conversion.x);
heightmap_y=(int)Mathf.Round(local_y_rot/preterrain.heightmap_conversion.y);
// The unclamped heightmap cell is kept in the _old fields before clamping.
heightmap_x_old=heightmap_x;
heightmap_y_old=heightmap_y;
if(heightmap_y>preterrain.heightmap_resolution-1){
heightmap_y=(int)(preterrain.heightmap_resolution-1);
}
else if(heightmap_y<0){
heightmap_y=0;
}
if(heightmap_x>preterrain.heightmap_resolution-1){
heightmap_x=(int)(preterrain.heightmap_resolution-1);
}
else if(heightmap_x<0){
heightmap_x=0;
}
// The height cell is zeroed so that heightmap layers below accumulate from scratch at this point.
heights[heightmap_y,heightmap_x]=0;
}
// overlap is reset at each point; once a nonOverlap layer places something, later tree and object
// layers at this point are skipped.
overlap=false;
for(int v=0;v<prelayer3.layer.Count;v++){
current_layer=prelayer3.layer[v];
filter_value=0;
filter_strength=1;
// layer_x and layer_y are snapped back to the local position of the map cell this layer writes,
// for example heightmap_x 125 times conversion 2 gives 250.
if(current_layer.output==layer_output_enum.heightmap){
layer_x=heightmap_x*preterrain.heightmap_conversion.x;
layer_y=heightmap_y*preterrain.heightmap_conversion.y;
}
else if(current_layer.output==layer_output_enum.color || current_layer.output==layer_output_enum.splat){
layer_x=map_x*preterrain.splatmap_conversion.x;
layer_y=map_y*preterrain.splatmap_conversion.y;
}
else if(current_layer.output==layer_output_enum.grass){
layer_x=detailmap_x*preterrain.detailmap_conversion.x;
layer_y=detailmap_y*preterrain.detailmap_conversion.y;
}
else{
layer_x=local_x_rot;
layer_y=local_y_rot;
}
//###########filter_2#############
for(int k=0;k<current_layer.prefilter.filter_index.Count;k++){
calc_filter_value(filter[current_layer.prefilter.filter_index[k]],y,x);
}
//###########outputs#############
switch(current_layer.output){
case layer_output_enum.tree:
// A nonOverlap layer already placed something at this point.
if(overlap==true){
break;
}
if(subfilter_value*current_layer.strength>0){
// A continue inside this switch continues the layer loop, skipping the rest of this layer.
if(current_layer.tree_output.tree.Count==0){
continue;
}
TreeInstance tree_placed=new TreeInstance();
bool place_tree=true;
// The curve maps filter_value to a tree slot; for example 0.6 with 3 trees gives 1.8, floored to
// 1, and 1.0 gives 3, which is clamped to 2.
int treeindex=Mathf.FloorToInt(current_layer.tree_output.tree_value.curve.Evaluate(filter_value)*current_layer.tree_output.tree.Count);
if(treeindex>current_layer.tree_output.tree.Count-1){
treeindex=current_layer.tree_output.tree.Count-1;
}
if(treeindex<0){
treeindex=0;
}
tree_class current_tree=current_layer.tree_output.tree[treeindex];
tree_placed.prototypeIndex=current_tree.prototypeindex;
//##########ISEED##########
if(current_layer.positionSeed){
if(y==0 || x==0){
UnityEngine.Random.seed=(int)(seed-10+(y+1)*(x+1)+10000000+v);
}
else{
UnityEngine.Random.seed=(int)(seed-10+y*x+v);
}
}
random_range2=UnityEngine.Random.value;
//###########subfilter split#############
if(random_range2>subfilter_value*current_layer.strength){
continue;
}
//########FILTER2########
filter_value=0;
for(int j1=0;j1<current_tree.prefilter.filter_index.Count;j1++){
calc_filter_value(filter[current_tree.prefilter.filter_index[j1]],y,x);
}
//########HEIGHT########
float height_range=current_tree.height_end-current_tree.height_start;
float height_range_value=height_range*filter_value;
float tree_height=height_range_value+current_tree.height_start;
float unlink_tree=height_range==0?filter_value:height_range_value/height_range;
//########WIDTH########
float width_range=current_tree.width_end-current_tree.width_start;
// Width is centred on the same fraction of the width range, with a spread of
// ±unlink*height_range_value, clamped to the width range; for example width 1..3, fraction 0.5 and
// unlink 0.4 give a random width in 1.8..2.2.
float unlink_width_end=width_range*unlink_tree-current_tree.unlink*height_range_value+current_tree.width_start;
if(unlink_width_end<current_tree.width_start){
unlink_width_end=current_tree.width_start;
}
float unlink_width_start=width_range*unlink_tree+current_tree.unlink*height_range_value+current_tree.width_start;
if(unlink_width_start>current_tree.width_end){
unlink_width_start=current_tree.width_end;
}
float tree_width=UnityEngine.Random.Range(unlink_width_end,unlink_width_start);
//########SCALE########
scale=new Vector3(tree_width,tree_height,tree_width);
//########POSITION########
float range_x=0;
float range_y=0;
// The jitter stays within half a step, so trees stay inside their own grid cell.
if(current_tree.random_position==true){
range_x=UnityEngine.Random.Range(-prelayer3.prearea.step.x/2,prelayer.prearea.step.x/2);
range_y=UnityEngine.Random.Range(-prelayer3.prearea.step.y/2,prelayer.prearea.step.y/2);
}
// The position is in terrain-local units; the ground height at the jittered spot plus the tree's
// height offset gives y.
float height_target=preterrain.terrain.terrainData.GetInterpolatedHeight((local_x_rot+range_x)/preterrain.size.x,(local_y_rot+range_y)/preterrain.size.z);
position=new Vector3(local_x_rot+range_x,height_target+current_tree.height,local_y_rot+range_y);
//########DISTANCE########
if(current_tree.distance_level!=distance_level_enum.This||current_tree.min_distance.x!=0||current_tree.min_distance.z!=0||current_tree.min_distance.y!=0){
object_info.position=position+new Vector3(preterrain.rect.x,0,preterrain.rect.y);
object_info.min_distance=current_tree.min_distance;
if(current_tree.distance_include_scale==true){
object_info.min_distance=new Vector3(object_info.min_distance.x*scale.x,object_info.min_distance.y*scale.y,object_info.min_distance.z*scale.z);
}
if(current_tree.distance_include_scale_group==true){
object_info.min_distance=object_info.min_distance*current_layer.tree_output.scale;
}
object_info.distance_rotation=current_tree.distance_rotation_mode;
object_info.distance_mode=current_tree.distance_mode;
switch(current_tree.distance_level){
case distance_level_enum.This:
place_tree=check_object_distance(current_tree.objects_placed);
break;
case distance_level_enum.Layer:
place_tree=check_object_distance(current_layer.objects_placed);
break;
case distance_level_enum.LayerLevel:
place_tree=check_object_distance(prelayer3.objects_placed);
break;
case distance_level_enum.Global:
place_tree=check_object_distance(objects_placed);
break;
}
}
//########RAYCAST########
if(current_tree.raycast ){
if(current_tree.raycast_mode==raycast_mode_enum.Hit){
if(Physics.SphereCast(new Vector3(x+range_x+prelayer.prearea.step.x/2,height*preterrain.size.y+current_tree.cast_height,prelayer.counter_y+range_y),current_tree.ray_radius,current_tree.ray_direction,out hit,current_tree.ray_length,current_tree.layerMask)){
layerHit=(int)Mathf.Pow(2,hit.transform.gameObject.layer);
if((layerHit & current_tree.layerMask)!=0){
continue;
}
}
}
else if(Physics.Raycast(new Vector3(x+range_x+prelayer.prearea.step.x/2,current_tree.cast_height,prelayer.counter_y+range_y),current_tree.ray_direction,out hit,current_tree.ray_length,current_tree.layerMask)){
layerHit=(int)Mathf.Pow(2,hit.transform.gameObject.layer);
if((layerHit & current_tree.layerMask)!=0){
position.y=hit.point.y;
}
}
}
if(place_tree==true){
// TreeInstance positions are fractions of the terrain size, for example x 250 on a 1000-wide
// terrain gives 0.25.
tree_placed.position=new Vector3(position.x/preterrain.size.x,position.y/preterrain.size.y,position.z/preterrain.size.z);
//########COLOR########
if(current_tree.precolor_range.color_range.Count!=0){
// The colour range is picked by subfilter_value; when the tree has no ranges, tree_color keeps
// whatever value the field already holds.
int colorindex=Mathf.FloorToInt(current_tree.precolor_range.color_range_value.curve.Evaluate(subfilter_value)*current_tree.precolor_range.color_range.Count);
if(colorindex>current_tree.precolor_range.color_range.Count-1){
colorindex=current_tree.precolor_range.color_range.Count-1;
}
color_range_class current_color_range=current_tree.precolor_range.color_range[colorindex];
tree_color=random_color_from_range(current_color_range.color_start,current_color_range.color_end);
}
tree_placed.color=tree_color;
tree_placed.lightmapColor=tree_color;
//########SCALE########
tree_placed.heightScale=scale.y*current_layer.tree_output.scale;
tree_placed.widthScale=scale.x*current_layer.tree_output.scale;
//########ADD########
tree_instances.Add(tree_placed);
// The placed_reference counters mirror the running totals.
current_tree.placed=current_tree.placed+1;
prelayer.layer[v].tree_output.placed=prelayer.layer[v].tree_output.placed+1;
current_tree.placed_reference.placed=current_tree.placed;
prelayer.layer[v].tree_output.placed_reference.placed=prelayer.layer[v].tree_output.placed;
if(current_layer.nonOverlap==true){
overlap=true;
}
}
}
break;
case layer_output_enum.grass:
// Per-prototype grass amounts in preterrain.grass are added, scaled by grass_density, to the
// detail cell and clamped to 0..16.
if(subfilter_value*current_layer.strength>0){
int sumdetailpre=0;
for(int j2=0;j2<preterrain.grass.Length;j2++){
sumdetailpre=(int)(sumdetailpre+preterrain.grass[j2]);
grass_detail[j2].detail[detailmap_y,detailmap_x]=(int)(grass_detail[j2].detail[detailmap_y,detailmap_x]+preterrain.grass[j2]*settings.grass_density);
if(grass_detail[j2].detail[detailmap_y,detailmap_x]<0){
grass_detail[j2].detail[detailmap_y,detailmap_x]=0;
}
else if(grass_detail[j2].detail[detailmap_y,detailmap_x]>16){
grass_detail[j2].detail[detailmap_y,detailmap_x]=16;
}
}
// Only a nonzero grass amount blocks later layers.
if(current_layer.nonOverlap && sumdetailpre>0){
overlap=true;
}
}
// The amounts are cleared even when nothing was written, so they never carry over to the next
// layer or point.
for(int count=0;count<preterrain.grass.Length;count++){
preterrain.grass[count]=0;
}
break;
case layer_output_enum.@object:
if(overlap==true){
break;
}
// A break here, unlike a continue, still runs the splat and colour section below for this layer.
if(subfilter_value*current_layer.strength*filter_strength<=0){
break;
}
if(current_layer.object_output.@object.Count==0){
continue;
}
//########OBJECT########
int indexobject=(int)(current_layer.object_output.object_value.curve.Evaluate(filter_value)*current_layer.object_output.@object.Count);
if(indexobject>current_layer.object_output.@object.Count-1){
indexobject=current_layer.object_output.@object.Count-1;
}
if(indexobject<0){
indexobject=0;
}
object_class current_object=current_layer.object_output.@object[indexobject];
// Stops once place_max objects were placed in the current prelayer.
if(current_object.place_maximum&&current_object.placed_prelayer>=current_object.place_max){
continue;
}
//##########ISEED##########
if(current_layer.positionSeed){
if(y==0 || x==0){
UnityEngine.Random.seed=(int)(seed-10+(y+1)*(x+1)+10000000+v);
}
else{
UnityEngine.Random.seed=(int)(seed-10+y*x+v);
}
}
random_range2=UnityEngine.Random.Range(0.0f,1.0f);
//###########subfilter split#############
if(random_range2>subfilter_value*current_layer.strength*filter_strength){
continue;
}
bool place_object=true;
Quaternion rot=Quaternion.identity;
// Object positions are in area coordinates (x, 0, y), not terrain-local ones.
position=new Vector3(x,0,y);
//########object POSITION########
Vector3 object_position=current_object.position_start;
Vector3 object_position_end=current_object.position_end;
// The offset is random per axis between position_start and position_end; random_position adds up
// to a full step either way.
Vector3 objectPosition=new Vector3(UnityEngine.Random.Range(object_position.x,object_position_end.x),UnityEngine.Random.Range(object_position.y,object_position_end.y),UnityEngine.Random.Range(object_position.z,object_position_end.z));
if(current_object.random_position){
objectPosition.x+=UnityEngine.Random.Range(-prelayer3.prearea.step.x,prelayer3.prearea.step.x);
objectPosition.z+=UnityEngine.Random.Range(-prelayer3.prearea.step.y,prelayer3.prearea.step.y);
}
position+=objectPosition;
//########terrain AREA########
if(settings.showTerrains){
if(!preterrain.prearea.area.Contains(new Vector2(position.x,position.z))){
continue;
}
}
else if(!premesh.area.Contains(new Vector2(position.x,position.z))){
continue;
}
//########ROTATION########
if(current_object.terrain_rotate){
Vector3 object_normal=preterrain.terrain.terrainData.GetInterpolatedNormal((local_x_rot+objectPosition.x)/preterrain.size.x,(local_y_rot+objectPosition.z)/preterrain.size.z);
// Scaling x and z by 2/3 flattens the tilt, for example normal (0.3, 0.95, 0) becomes (0.2, 0.95,
// 0).
object_normal.x=object_normal.x/3*2;
object_normal.z=object_normal.z/3*2;
rot=Quaternion.FromToRotation(Vector3.up,object_normal);
}
if(current_object.rotation_map.active==false){
// Random X, Y and Z angles are composed in that order, then the parent rotation; with a rotation
// map, only yaw from the image pixel is applied.
rot*=Quaternion.AngleAxis(UnityEngine.Random.Range(current_object.rotation_start.x,current_object.rotation_end.x),Vector3.right);
rot*=Quaternion.AngleAxis(UnityEngine.Random.Range(current_object.rotation_start.y,current_object.rotation_end.y),Vector3.up);
rot*=Quaternion.AngleAxis(UnityEngine.Random.Range(current_object.rotation_start.z,current_object.rotation_end.z),Vector3.forward);
rot*=Quaternion.Euler(current_object.parent_rotation);
}
else{
float rotation_y=current_object.rotation_map.calc_rotation(get_image_pixel(current_object.rotation_map.preimage,local_x,local_y));
rot*=Quaternion.AngleAxis(rotation_y,Vector3.up);
}
if(current_object.look_at_parent){
// Keeps pitch and roll but replaces yaw so the object faces the area centre.
rot.eulerAngles=new Vector3(rot.eulerAngles.x,Quaternion.LookRotation(new Vector3(prelayer3.prearea.area.center.x,0,prelayer3.prearea.area.center.y)-position).eulerAngles.y,rot.eulerAngles.z);
}
if(current_object.rotation_steps){
// Each axis snaps to the nearest multiple of its step, for example 100° with step 45 becomes 90; a
// zero step leaves that axis alone.
Vector3 calc_rot=rot.eulerAngles;
if(current_object.rotation_step.x!=0){
calc_rot.x=Mathf.Round(calc_rot.x/current_object.rotation_step.x)*current_object.rotation_step.x;
}
if(current_object.rotation_step.y!=0){
calc_rot.y=Mathf.Round(calc_rot.y/current_object.rotation_step.y)*current_object.rotation_step.y;
}
if(current_object.rotation_step.z!=0){
calc_rot.z=Mathf.Round(calc_rot.z/current_object.rotation_step.z)*current_object.rotation_step.z;
}
rot.eulerAngles=calc_rot;
}
//####group_rotation###
if(current_layer.object_output.group_rotation){
// When check_object_rotate finds a placed object (index not -1), its rotation replaces rot
// completely, optionally plus a random multiple of the step; step 90 adds 0, 90, 180, 270 or 360.
int rotationindex=check_object_rotate(current_layer.object_output.objects_placed,current_layer.object_output.objects_placed_rot,position,(int)current_layer.object_output.min_distance_x_rot,(int)current_layer.object_output.min_distance_z_rot);
if(rotationindex!=-1){
Vector3 group_rot=current_layer.object_output.objects_placed_rot[rotationindex];
if(current_layer.object_output.group_rotation_steps){
if(current_layer.object_output.group_rotation_step.x!=0){
group_rot.x+=Mathf.Round(UnityEngine.Random.Range(0f,360/current_layer.object_output.group_rotation_step.x))*current_layer.object_output.group_rotation_step.x;
}
if(current_layer.object_output.group_rotation_step.y!=0){
group_rot.y+=Mathf.Round(UnityEngine.Random.Range(0f,360/current_layer.object_output.group_rotation_step.y))*current_layer.object_output.group_rotation_step.y;
}
if(current_layer.object_output.group_rotation_step.z!=0){
group_rot.z+=Mathf.Round(UnityEngine.Random.Range(0f,360/current_layer.object_output.group_rotation_step.z))*current_layer.object_output.group_rotation_step.z;
}
}
rot.eulerAngles=group_rot;
}
}
//########HEIGHT########
if(current_object.terrain_height){
if(settings.showTerrains){
// Terrain-local height plus the terrain's world y plus the y offset gives the object's y.
height_interpolated=preterrain.terrain.terrainData.GetInterpolatedHeight((local_x_rot+objectPosition.x)/preterrain.size.x,(local_y_rot+objectPosition.z)/preterrain.size.z);
position.y=height_interpolated+preterrain.terrain.transform.position.y+objectPosition.y;
}
else{
GetMeshHeightSlope(premesh,new Vector2(x+objectPosition.x,y+objectPosition.z));
if(mesh_measure.hit==false){
continue;
}
height_interpolated=mesh_measure.height;
// In mesh mode, degree is overwritten with the mesh's slope at the offset point, which then feeds
// slopeY.
degree=mesh_measure.degree;
position.y=height_interpolated+objectPosition.y;
}
}
//########sphereOverlapR########
if(current_object.sphereOverlapRadius>0&&Physics.OverlapSphere(new Vector3(position.x,position.y+current_object.sphereOverlapHeight,position.z),current_object.sphereOverlapRadius).Length!=0){
continue;
}
//########slopeY########
position.y=position.y-degree*current_object.slopeY;
//########SCALE########
float scale_range=current_object.scale_end.x-current_object.scale_start.x;
scale.x=UnityEngine.Random.Range(current_object.scale_start.x,current_object.scale_end.x);
float scale_range_value=scale.x-current_object.scale_start.x;
float unlink_object=scale_range==0?0:scale_range_value/scale_range;
float unlink_object_y=current_object.scale_end.y-current_object.scale_start.y;
float unlink_range_end=unlink_object_y*unlink_object-current_object.unlink_y*scale_range_value+current_object.scale_start.y;
if(unlink_range_end<current_object.scale_start.y){
unlink_range_end=current_object.scale_start.y;
}
float unlink_range_start=unlink_object_y*unlink_object+current_object.unlink_y*scale_range_value+current_object.scale_start.y;
if(unlink_range_start>current_object.scale_end.y){
unlink_range_start=current_object.scale_end.y;
}
scale.y=UnityEngine.Random.Range(unlink_range_end,unlink_range_start);
float unlink_object_z=current_object.scale_end.z-current_object.scale_start.z;
float unlink_range_end_z=unlink_object_z*unlink_object-current_object.unlink_z*scale_range_value+current_object.scale_start.z;
if(unlink_range_end_z<current_object.scale_start.z){
unlink_range_end_z=current_object.scale_start.z;
}
float unlink_range_start_z=unlink_object_z*unlink_object+current_object.unlink_z*scale_range_value+current_object.scale_start.z;
if(unlink_range_start_z>current_object.scale_end.z){
unlink_range_start_z=current_object.scale_end.z;
}
scale.z=UnityEngine.Random.Range(unlink_range_end_z,unlink_range_start_z);
//########RAYCAST########
if(current_object.raycast ){
if(current_object.raycast_mode==raycast_mode_enum.Hit){
// The cast starts half a step right of the grid point at the row's y and ignores the random
// offset.
if(Physics.SphereCast(new Vector3(x+prelayer.prearea.step.x/2,height*preterrain.size.y+current_object.cast_height,prelayer.counter_y),current_object.ray_radius,current_object.ray_direction,out hit,current_object.ray_length,current_object.layerMask)){
layerHit=(int)Mathf.Pow(2,hit.transform.gameObject.layer);
if((layerHit & current_object.layerMask)!=0){
continue;
}
}
}
else if(Physics.Raycast(new Vector3(x+prelayer.prearea.step.x/2,current_object.cast_height,prelayer.counter_y),current_object.ray_direction,out hit,current_object.ray_length,current_object.layerMask)){
layerHit=(int)Mathf.Pow(2,hit.transform.gameObject.layer);
if((layerHit & current_object.layerMask)!=0){
position.y=hit.point.y;
}
}
}
//########position.y_isPivot_Middle########
if(current_object.pivot_center ){
// Raises the object by half its y scale so that a centred pivot sits on the ground.
position.y=position.y+scale.y/2;
}
// distancecheck also decides whether the position is recorded below for later distance and
// rotation checks.
bool distancecheck=false;
if(current_object.distance_level!=distance_level_enum.This||current_object.min_distance.x!=0||current_object.min_distance.z!=0||current_object.min_distance.y!=0){
distancecheck=true;
object_info.position=position;
object_info.rotation=rot.eulerAngles;
object_info.min_distance=current_object.min_distance;
if(current_object.distance_include_scale==true){
object_info.min_distance=new Vector3(object_info.min_distance.x*scale.x,object_info.min_distance.y*scale.y,object_info.min_distance.z*scale.z);
}
if(current_object.distance_include_scale_group==true){
object_info.min_distance=object_info.min_distance*current_layer.object_output.scale;
}
if(current_object.includeScale==true){
// With includeScale, the distance is scaled again by the prefab's world scale.
object_info.min_distance=Vector3.Scale(object_info.min_distance,current_object.object1.transform.lossyScale);
}
object_info.distance_rotation=current_object.distance_rotation_mode;
object_info.distance_mode=current_object.distance_mode;
switch(current_object.distance_level){
case distance_level_enum.This:
place_object=check_object_distance(current_object.objects_placed);
break;
case distance_level_enum.Layer:
place_object=check_object_distance(current_layer.objects_placed);
break;
case distance_level_enum.LayerLevel:
place_object=check_object_distance(prelayer3.objects_placed);
break;
case distance_level_enum.Global:
place_object=check_object_distance(objects_placed);
break;
}
}
// Group and prefab scale are applied only after the distance test, so they do not affect it unless
// the distance flags include them.
if(current_layer.object_output.scale!=1){
scale*=current_layer.object_output.scale;
}
if(current_object.includeScale==true){
scale=Vector3.Scale(scale,current_object.object1.transform.localScale);
}
if(place_object==true){
if(current_layer.nonOverlap==true){
overlap=true;
}
//########place_object########
GameObject object_instance=null;
// With objectStream, no instance is created and object_instance stays null, but all counters below
// still advance.
if(!current_object.objectStream){
object_instance=(GameObject)Instantiate(current_object.object1,position,Quaternion.identity);
pointsRange.Add(new object_point_class(new Vector2(position.x, position.z), object_instance));
if(current_object.lookAtObject!=null){
object_instance.transform.LookAt(current_object.lookAtObject);
// The look-at yaw is added to the computed yaw, while pitch and roll come from rot.
object_instance.transform.eulerAngles=new Vector3(rot.eulerAngles.x,object_instance.transform.eulerAngles.y+rot.eulerAngles.y,rot.eulerAngles.z);
}
else{
object_instance.transform.rotation=rot;
}
object_instance.transform.localScale=scale;
// Instances are created inactive and tracked in placedObjects.
object_instance.SetActive(false);
placedObjects.Add(object_instance);
// material_index is 0 in both branches here, so only slot 0 of combine_count and combine_parent is
// used.
int material_index=0;
if(current_object.object_material.active){
material_index=0;
}
if(current_object.combine){
// A new combine parent starts when the count reaches mesh_combine, or on the first object of a
// prelayer when not combining in total; with mesh_combine 50, each parent gets 50 children.
if(current_object.object_material.combine_count[material_index]>=current_object.mesh_combine ||
(!current_object.combine_total && current_object.placed_prelayer==0)){
current_object.object_material.combine_count[material_index]=0;
}
if(current_object.object_material.combine_count[material_index]==0){
string parent_name_mat=null;
// The _mat suffix is added only for multi-material objects; otherwise concatenating null adds
// nothing.
if(current_object.object_material.material.Count>1){
parent_name_mat="_mat"+material_index;
}
current_object.object_material.combine_parent[material_index]=(GameObject)Instantiate(Combine_Children);
if(settings.parentObjectsTerrain==true){
current_object.object_material.combine_parent[material_index].transform.parent=preterrain.objectParent.transform;
}
else{
current_object.object_material.combine_parent[material_index].transform.parent=current_object.parent;
}
if(current_object.combine_parent_name==string.Empty){
current_object.object_material.combine_parent[material_index].name=current_object.object1.name+parent_name_mat;
}
else{
current_object.object_material.combine_parent[material_index].name=current_object.combine_parent_name+parent_name_mat;
}
}
object_instance.transform.parent=current_object.object_material.combine_parent[material_index].transform;
}
else{
if(settings.parentObjectsTerrain==true){
object_instance.transform.parent=preterrain.objectParent.transform;
}
else{
object_instance.transform.parent=current_object.parent;
}
}
current_object.object_material.combine_count[material_index]=current_object.object_material.combine_count[material_index]+1;
// placed is read before it is incremented, so the first instance gets suffix _0.
object_instance.name=current_object.object1.name+"_"+current_object.placed;
}
if(distancecheck==true){
current_layer.object_output.objects_placed.Add(position);
if(current_layer.object_output.group_rotation){
current_layer.object_output.objects_placed_rot.Add(rot.eulerAngles);
}
}
current_object.placed=current_object.placed+1;
current_object.placed_prelayer=current_object.placed_prelayer+1;
current_layer.object_output.placed=current_layer.object_output.placed+1;
row_object_count=row_object_count+1;
current_object.placed_reference.placed=current_object.placed;
current_layer.object_output.placed_reference.placed=current_layer.object_output.placed;
current_object.object2=object_instance;
// Placing an object that owns an active prelayer pauses this prelayer: the resume point is one
// step right on this row, or the next row if that passes xMax.
if(current_object.prelayer_created==true&&prelayers[current_object.prelayer_index].prearea.active==true){
set_object_child(current_object,rot.eulerAngles);
prelayer3.x+=prelayer3.prearea.step.x;
prelayer3.y=prelayer3.counter_y;
if(prelayer3.x<=prelayer.prearea.area.xMax){
prelayer3.break_x_value=prelayer3.x-prelayer3.prearea.area.x;
}
else{
prelayer3.y-=prelayer3.prearea.step.y;
prelayer3.break_x_value=0;
}
// The child is pushed, becomes the prelayer field, and its area is fitted from area_old around the
// object's position and scale.
prelayer_stack.Add(current_object.prelayer_index);
prelayer=prelayers[current_object.prelayer_index];
prelayer.prearea.area.x=position.x+prelayer.prearea.area_old.x*scale.x;
prelayer.prearea.area.y=position.z+prelayer.prearea.area_old.y*scale.z;
prelayer.prearea.area.width=prelayer.prearea.area_old.width*scale.x;
prelayer.prearea.area.height=prelayer.prearea.area_old.height*scale.z;
// Rotation is copied when the rotation quaternion's y component is nonzero.
if(rot.y!=0){
prelayer.prearea.rotation=rot.eulerAngles;
prelayer.prearea.rotation_active=true;
}
// Both steps become half the diagonal of step_old, for example 4 and 3 give 2.5.
prelayer.prearea.step.y=Mathf.Sqrt(Mathf.Pow(prelayer.prearea.step_old.x,2)+Mathf.Pow(prelayer.prearea.step_old.y,2))/2;
prelayer.prearea.step.x=prelayer.prearea.step.y;
prelayer.prearea.center=new Vector2(position.x,position.z);
// The child starts at its top edge; return 3 lets the caller run it next.
prelayer.y=prelayer.prearea.area.yMax;
generate_error=false;
return 3;
}
}
break;
case layer_output_enum.heightmap:
if(button_export==false){
// Heights accumulate filter_value*strength per layer onto the cell zeroed earlier; export runs
// skip this.
heights[heightmap_y,heightmap_x]=heights[heightmap_y,heightmap_x]+filter_value*current_layer.strength;
}
break;
}
//*###########PRE LAYERS#############
if(current_layer.output==layer_output_enum.splat){
for(int count_layer=0;count_layer<preterrain.splat_length;count_layer++){
preterrain.splat_layer[count_layer]=preterrain.splat_layer[count_layer]+preterrain.splat[count_layer];
}
for(int count_layer1=0;count_layer1<preterrain.splat.Length;count_layer1++){
preterrain.splat[count_layer1]=0;
}
}
if(current_layer.output==layer_output_enum.color){
for(int count_layer2=0;count_layer2<preterrain.color_length;count_layer2++){
preterrain.color_layer[count_layer2]=preterrain.color_layer[count_layer2]+preterrain.color[count_layer2];
}
for(int count_layer3=0;count_layer3<preterrain.color_length;count_layer3++){
preterrain.color[count_layer3]=0;
}
}
}
// Export writes the first three colour or splat totals, or the height split into high and low
// bytes, into one pixel.
if(button_export==true){
Color export_color=new Color();
if(color_output==true){
for(int count_color=0;count_color<3;count_color++){
export_color[count_color]=preterrain.color_layer[count_color];
preterrain.color_layer[count_color]=0;
}
}
if(splat_output==true){
for(int count_splat=0;count_splat<3;count_splat++){
export_color[count_splat]=preterrain.splat_layer[count_splat];
preterrain.splat_layer[count_splat]=0;
}
}
if(heightmap_output==true){
convert_16to8_bit(heights[heightmap_y,heightmap_x]);
export_color[0]=0;
export_color[1]=byte_hi*1.0f/255.0f;
export_color[2]=byte_lo*1.0f/255.0f;
export_color[3]=0;
// export_bytes holds rows of 2049 two-byte samples, for example x 3, y 1 writes bytes 4104 and
// 4105.
export_bytes[heightmap_x*2+heightmap_y*2049*2]=(byte)byte_hi;
export_bytes[heightmap_x*2+1+heightmap_y*2049*2]=(byte)byte_lo;
}
export_texture.SetPixel(map_x,map_y,export_color);
}
else{
Color set_color=Color.black;
int j5=0;
if(splat_output==true){
float sumsplat=0;
// Each alpha map holds 4 splat layers; the weights are divided by their total so the channels sum
// to 1, for example [2,1,1,0] becomes [0.5,0.25,0.25,0].
int splatcount=preterrain.splat_layer.Length/4;
for(int i5=0;i5<preterrain.splat_layer.Length;i5++){
sumsplat+=preterrain.splat_layer[i5];
}
for(j5=0;j5<splatcount;j5++){
for(int j6=0;j6<4;j6++){
set_color[j6]=sumsplat==0?0:preterrain.splat_layer[j5*4+j6]/sumsplat;
preterrain.splat_layer[j5*4+j6]=0;
}
preterrain.splat_alpha[j5].SetPixel(map_x,map_y,set_color);
}
}
if(color_output==true){
// Without a direct colormap, RGB goes with alpha 0 into splat_alpha[j5], which is the map after
// the splat maps, or map 0 when splat output is off.
if(settings.direct_colormap==false){
set_color[3]=0;
for(int count_color1=0;count_color1<3;count_color1++){
set_color[count_color1]=preterrain.color_layer[count_color1];
preterrain.color_layer[count_color1]=0;
}
preterrain.splat_alpha[j5].SetPixel(map_x,map_y,set_color);
}
else{
set_color[3]=1;
for(int count_color2=0;count_color2<3;count_color2++){
set_color[count_color2]=preterrain.color_layer[count_color2];
preterrain.color_layer[count_color2]=0;
}
// A direct colormap writes RGB with alpha 1 into ColorGlobal.
preterrain.ColorGlobal.SetPixel(map_x,map_y,set_color);
}
}
}
// With a target_frame of 30, the call stops after about 0.033 s; break_x_value then points one
// step past this point so the next call resumes there.
if(Time.realtimeSinceStartup-auto_speed_time>1.0f/target_frame){
prelayer3.break_x_value=prelayer3.x-prelayer3.prearea.area.x+prelayer3.prearea.step.x;
row_object_count=0;
break_x=true;
prelayer3.y=prelayer3.counter_y;
generate_time=Time.realtimeSinceStartup-generate_time_start;
generate_error=false;
return 4;
}
prelayer3.x+=prelayer3.prearea.step.x;
}
// A finished row clears the resume offset and moves down one step.
prelayer3.break_x_value=0;
prelayer3.counter_y-=prelayer.prearea.step.y;
}
// This moves y below the generate_speed+1 rows just processed, so the next call starts on the
// following row.
prelayer3.y-=(generate_speed+1)*prelayer.prearea.step.y;
generate_time=Time.realtimeSinceStartup-generate_time_start;
generate_error=false;
return 1;
}
}
