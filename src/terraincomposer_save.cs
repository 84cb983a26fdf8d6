/*
 * Holds the editor and generation state of a terrain composer as serialized public fields, and
 * keeps its layer structures consistent while they are edited. Prelayers live in the prelayers
 * list and are referred to by position, both through their own index field and through object
 * outputs whose prelayer_index points at a prelayer they created. Each prelayer's layers form one
 * flat list that descriptions split up through their layer_index lists, so inserts, erases, swaps
 * and sorts have to keep both in step. Filters sit in one shared filter list, and each prefilter
 * holds positions into it. After structural changes, count_layers can rebuild the per-output layer
 * totals.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]

public partial class terraincomposer_save : MonoBehaviour {
	
	public int colormap_resolution=2048;												// need to save here, for now
	public GameObject Combine_Children;

	public string software_version="Beta";
	public float software_id;
	public string filename;
		
	public Texture2D tex1;
		
	public int create_pass=-1;															// terrain create pass generation

	/// <summary>
	/// Heightmap sizes, each a power of two plus one, from 4097 down to 33, kept as strings; the
	/// splat and detail lists below hold powers of two.
	/// </summary>
	public string[] heightmap_resolution_list = new string[] {"4097", "2049", "1025", "513", "257", "129", "65", "33"}; 				// editable global variables, but stored into settings (i don't class them here)
	public string[] splatmap_resolution_list= new string[] {"2048", "1024", "512", "256", "128", "64", "32", "16"}; 
	public string[] detailmap_resolution_list = new string[] {"2048", "1024", "512", "256", "128", "64", "32", "16", "8"}; 
	public string[] detail_resolution_per_patch_list = new string[] {"8", "16", "32", "64", "128"};
	public string[] image_import_max_settings = new string[] {"32", "64", "128", "256", "512", "1024", "2048", "4096"};	

	public TreeInstance[] trees;
	public int tree_number; // used for grass save
	
	public List<subfilter_class> subfilter=new List<subfilter_class>();
	/// <summary>
	/// Shared pool of filters for all prefilters: a prefilter's filter_index list holds positions
	/// into this list, and add_filter only ever appends to it.
	/// </summary>
	public List<filter_class> filter=new List<filter_class>();

// precolor stack

	public List<precolor_range_class> precolor_range=new List<precolor_range_class>();
	
// prelayer

	[NonSerialized]
	public terraincomposer_save script;	

	public int show_prelayer;
	/// <summary>
	/// Prelayers are addressed by position: each entry's index field and any object output's
	/// prelayer_index must match its slot, which erase_prelayer restores after it moves the last
	/// entry into a gap.
	/// </summary>
	public List<prelayer_class> prelayers=new List<prelayer_class>();
	public prelayer_class prelayer;
	public List<int> prelayer_stack=new List<int>();
	
// area stack
	
	public List<Rect> area_stack=new List<Rect>();
	public bool area_stack_enabled;
	public bool area_skip;
	
	public List<GenerateArea_Class> areaStack = new List<GenerateArea_Class>();
	public int count_area;

// layer rollup (external call)

	public bool layer_count=true;		
	public bool placed_count=true;	
	public bool overlap;	
	
	/// <summary>
	/// Per-output layer totals filled by count_layers; they are only refreshed while layer_count is
	/// true and otherwise keep their last values.
	/// </summary>
	public int layer_heightmap;	
	public int layer_color;	
	public int layer_splat;	
	public int layer_tree;	
	public int layer_grass;	
	public int layer_object;
	
	public bool layer_heightmap_foldout;	
	public bool layer_color_foldout;	
	public bool layer_splat_foldout;	
	public bool layer_tree_foldout;	
	public bool layer_grass_foldout;	
	public bool layer_object_foldout;	

	
// layer rollup (internal call) - pointing back to prelayer selected
	
	public layer_class current_layer;		
	public filter_class current_filter;
	public subfilter_class current_subfilter;
	
// terrain array class
	
	public string terrain_text="Terrain:";
	public terrain_class masterTerrain;
	/// <summary>
	/// When this holds more than one terrain, add_filter switches each new filter's image mode to
	/// MultiTerrain.
	/// </summary>
	public List<terrain_class> terrains=new List<terrain_class>();
	public string raw_path=string.Empty;
	public string raw_save_path=string.Empty;

	public bool terrains_foldout=true;
	public bool terrainSearch;
	public Transform terrainSearchParent;
	public Rect terrainMenuRect;
	public bool terrains_active=true;
	public bool terrains_foldout2=true;
	
	public remarks_class remarks=new remarks_class();
	public remarks_class mesh_remarks=new remarks_class();
	
	public int terrain_instances=1; // editable global variables, but stored into settings (i don't class them here)
	public Vector2 terrainInstances;
	public bool terrain_asset_erase=false;
	
	public int terrain_tiles=1;
	public Vector2 terrainTiles;
	public bool terrainTileLink=true;
	
	public string terrain_path;
	public Transform terrain_parent;
	
	public string terrain_scene_name="Terrain";
	public string terrain_asset_name="New Terrain";
	
	public float object_resolution=10.0f;	
	public Transform object_search;

// mesh
	
	public List<mesh_class> meshes=new List<mesh_class>();
	public int meshes_layer;
	public bool meshes_active=true;
	public bool meshes_foldout=true;
	public bool meshes_foldout2=true;	
	public float meshes_heightscale;
	public area_class meshes_area=new area_class();
	
	public string mesh_text="Meshes";
	public mesh_measure_class mesh_measure=new mesh_measure_class();

// terrain slicer

	public string terrain_slice_path;	// reference to class here
	public Transform terrain_slice_parent;

// swap colors
	
	public bool swap_color_range_select;
	public int swap_color_range_number;
	public precolor_range_class swap_precolor_range;

	public bool copy_color_range_select;

// swap tree

	public bool swap_tree_select;
	public tree_class swap_tree1;
	public tree_output_class swap_tree_output;
	public int swap_tree_position;
		
	public bool copy_tree_select;
	public tree_class copy_tree1;

// swap object

	public bool swap_object_select;
	public object_output_class swap_object_output;
	public int swap_object_number;

	public bool copy_object_select;

// swap descriptions
	
	public bool swap_description_select;
	public int swap_description_prelayer_index;
	public int swap_description_position;

	public bool copy_description_select;
	public int copy_description_prelayer_index;
	public int copy_description_position;

// swap layer

	public bool swap_layer_select;
	public int swap_prelayer_index;
	public int swap_layer_index;
		
// copy layer
	public bool copy_layer_select;
	public int copy_prelayer_index;
	public int copy_layer_index;


// swap filter

	public bool swap_filter_select;
	public bool copy_filter_select;
	
// swap subfilter

	public bool swap_subfilter_select;
	public presubfilter_class swap_presubfilter;
	public int swap_subfilter_index;

	public bool copy_subfilter_select;
	public subfilter_class copy_subfilter1;

// temp variables

	public terrain_class preterrain;
	public mesh_class premesh;

	public float mix;
	public float xx;
	public float zz;
	public float resolution=2048.0f;

	public int splat_plus=1;  // can't remember why i was adding this variable
	
	/// <summary>
	/// Degrees per radian, 180 divided by pi.
	/// </summary>
	public float Rad2Deg=57.29578f;

	public detail_class[] grass_detail;
	
	public SplatPrototype splat1=new SplatPrototype(); //inspector display from filter

// counting

	public int count_value;
	public int count_color_range;
	public int count_prelayer;
	public int count_layer;
	public int count_tree;
	public int count_object;
	public int count_filter;
	public int count_subfilter;

// generation call from

	public int call_from;
	
// generation

	public float random_range;
	public float random_range2;
	
	public Color color1;
	public Color color2;
	public float color_r;	
	public float color_g;	
	public float color_b;			
	public float color_a;	
	
	public bool heightmap_output=true;	// not a user enabled
	
	public bool heightmap_output_layer;
	public bool color_output=true;
	public bool splat_output=true;
	public bool tree_output=true;
	public bool grass_output=true;
	public bool object_output=true;

	public bool world_output;
	public bool line_output;

	public bool button1;
	public bool button_export;

	public string button_generate_text="Generate";
	
	public Texture2D export_texture;
	public byte[] export_bytes;
	public string export_file=String.Empty;
	public string export_path;
	
	public string export_name;
	
	public bool export_color_advanced=true;
	public Color export_color=Color.white;
	public bool export_color_curve_advanced;
	/// <summary>
	/// Each of these curves starts as Linear(0,0,1,1), so it returns its input unchanged until it
	/// is edited.
	/// </summary>
	public AnimationCurve export_color_curve=AnimationCurve.Linear(0.0f,0.0f,1.0f,1.0f);
	public AnimationCurve export_color_curve_red=AnimationCurve.Linear(0.0f,0.0f,1.0f,1.0f);
	public AnimationCurve export_color_curve_green=AnimationCurve.Linear(0.0f,0.0f,1.0f,1.0f);
	public AnimationCurve export_color_curve_blue=AnimationCurve.Linear(0.0f,0.0f,1.0f,1.0f);
	
	public int seed=10; 

	public bool generate; // main generation
	public bool generateDone;
	public bool generate_manual=false;
	public int generate_speed=10;
	
	public bool generate_speed_display;
	
	public bool generate_sub_break;
	public bool generate_pause;
	public float generate_call_time;
	public float generate_call_time2;
	public float generate_call_delay;
	public float generate_time;
	public float generate_time_start;
	public bool generate_on_top=true;
	public bool generate_world_mode;


	public bool generate_auto;		
	public int generate_auto_mode=1;
	public float generate_auto_delay1;
	public float generate_auto_delay2=0.20f;
	public bool generate_call;
	public bool generate_error;
	public int generate_export;

	public float[,] heights;
	public float[,,] alphamap; //splat
	public List<TreeInstance> tree_instances=new List<TreeInstance>();
	public int grass_resolution_old; // trigger for new detaillayer creation
	public Color color;
	
	
// object gen

	public int object_speed=3;

// update settings
	
	public bool runtime;
	public bool auto_speed=false;
	public float auto_speed_time;
	public float auto_speed_object_time;
	public int min_speed=3;
	public float frames;
	public float object_frames;
	public int target_frame=60;
	
// import only heightmap
	
	public bool only_heightmap;
	
// update terrain index (bug fix)
	
	public int terrain_index_old=-1;
	
// temp color 
	
	public Color tree_color;
	
// common flow
	
	public float layer_x;
	public float layer_y;
	public bool unload_textures=true;
	public bool clean_memory=true;

	public float splat_total;

	public List<distance_class> objects_placed=new List<distance_class>();
	public distance_class object_info=new distance_class();

	public int heightmap_x;
	public int heightmap_y;
	public int heightmap_x_old;
	public int heightmap_y_old;
	
	public int detailmap_x;
	public int detailmap_y;

	public int h_local_x;
	public int h_local_y;
	public int map_x;
	public int map_y;

	public bool measure_normal;
	public bool place=true;
	
	public Vector3 position;
	public Vector3 scale;
	public float height;
	public float height_interpolated;
	public float degree;
	public Vector3 normal;
	public float local_x_rot;
	public float local_y_rot;
	public float local_x;
	public float local_y;
	public float a;
	public float b;

	/// <summary>
	/// Constructed without a seed argument, so it does not follow the seed field.
	/// </summary>
	public System.Random random = new System.Random();

// measure tool
	
	public bool measure_tool=false;
	public bool measure_tool_foldout=true;
	public bool measure_tool_active=false;
	public bool measure_tool_undock;
	public bool measure_tool_clicked;
	public float measure_tool_range=10000.0f;
	public bool measure_tool_inrange;
	public Vector2 measure_tool_terrain_point;
	public Vector2 measure_tool_terrain_point_interpolated;

// measure tool converter
	
	public bool measure_tool_converter_foldout=false;
	public float measure_tool_converter_height_input;
	public float measure_tool_converter_height;
	public float measure_tool_converter_angle_input;
	public float measure_tool_converter_angle;

	
// stitch tool
	
	public bool stitch_tool=true;
	public bool stitch_tool_foldout=true;
	public float stitch_tool_border_influence=20;
	public AnimationCurve stitch_tool_curve=AnimationCurve.Linear(0.0f,0.0f,1.0f,1.0f);
	public float stitch_tool_strength=1.0f;
	public bool stitch_command;

// smooth tool

	public bool smooth_tool=true;
	public bool smooth_tool_foldout=true;
	public float smooth_tool_strength=1.0f;
	public int smooth_tool_repeat=1;
	public bool smooth_tool_advanced=false;
	public float smooth_tool_layer_strength=1.0f;
	public bool smooth_command;
	public string[] smooth_tool_terrain;
	public int smooth_tool_terrain_select;
	
	public animation_curve_class smooth_tool_height_curve=new animation_curve_class();
	public animation_curve_class smooth_tool_angle_curve=new animation_curve_class();
	
// quick tools

	public bool quick_tools=true;
	public bool quick_tools_foldout=true;
	
// slice tool

	public bool slice_tool=true;
	public bool slice_tool_active;
	public bool slice_tool_foldout=true;
	public bool slice_tool_heightmap_foldout;
	public bool slice_tool_all_foldout;

	public Rect slice_tool_rect;
	public Terrain slice_tool_terrain;
	public bool slice_tool_erase_terrain_scene=true;
	public bool slice_tool_erase_terrain_data;
	public Vector2 slice_tool_offset=new Vector2();
	public float slice_tool_min_height;

// sphere draw
	
	public bool sphere_draw=true;
	public float sphere_radius=10.0f;
	public Vector3 measure_tool_point_old;

// tool settings
	
	public bool image_tools=true;
	
	public texture_tool_class texture_tool=new texture_tool_class();
	public pattern_tool_class pattern_tool=new pattern_tool_class();
	public heightmap_tool_class heightmap_tool=new heightmap_tool_class();

// description preplacement
	
	public bool description_display=true;
	public float description_space=15.0f;
	public animation_curve_class curve_in_memory_old;

// mesh import

	public bool meshcapture_tool=true;
	public bool meshcapture_tool_foldout=true;
	public GameObject meshcapture_tool_object;
	public Texture2D meshcapture_tool_image;
	public Transform meshcapture_tool_pivot;
	public int meshcapture_tool_image_width=128;
	public int meshcapture_tool_image_height=128;
	public float meshcapture_tool_scale=1.0f;
	public bool meshcapture_tool_save_scale=true;
	public bool meshcapture_tool_shadows=false;
	public Color meshcapture_tool_color=Color.white;
	public Color meshcapture_background_color=Color.black;
	
// edit subprefab

	public int row_object_count;
	
// custom delay
	
	public bool break_x;
	public float break_time=0.20f;
	public float break_time_set;
	
// settings
	
	public bool generate_settings;
	public bool generate_settings_foldout=true;
	
	public int tile_resolution=1000;
	public int trees_maximum = 1000;

// paths

	public terraincomposer_save script_base;
	public save_trees tree_script;
	public save_grass grass_script;
	
	public int tc_id;
	/// <summary>
	/// add_prelayer copies settings.area_max into every new prelayer's area.
	/// </summary>
	public settings_class settings=new settings_class();

// raycast

	public RaycastHit hit;
	public int layerHit;
	
// tc base

	public GameObject TerrainComposer_Parent;	
		
// filter input, filter strength
		
	[HideInInspector]
	public float filter_value;
	[HideInInspector]
	public float filter_strength;
	[HideInInspector]
	public float filter_input;	
	[HideInInspector]
	public float filter_combine;
	[HideInInspector]
	public float filter_combine_start;			
		
	[HideInInspector]
	public float subfilter_value;		
		
	[HideInInspector]
	public int byte_hi2;

	[HideInInspector]
	public int byte_hi;

	[HideInInspector]
	public int byte_lo;
	
// heightmap upsampling
	
	public List<raw_file_class> raw_files=new List<raw_file_class>();
	public bool converted_resolutions;
	public float converted_version;
	
// real time lods
	
	public GameObject RTP_LODmanager1;
	public Component rtpLod_script;

	public List<object_point_class> pointsRange = new List<object_point_class>();
	public List<GameObject> placedObjects = new List<GameObject>();

	public Vector2 imagePosition;
	/// <summary>
	/// Maps the six condition types that have a heightmap type of the same name; any other
	/// condition, including Always itself, yields heightmap_type_enum.Always.
	/// </summary>
	public heightmap_type_enum GetHeightmapEnum(condition_type_enum input)
		{
			switch(input)
			{
				case condition_type_enum.Image:	return heightmap_type_enum.Image;			
				case condition_type_enum.Random: return heightmap_type_enum.Random;
				case condition_type_enum.RandomRange: return heightmap_type_enum.RandomRange;
				case condition_type_enum.Current: return heightmap_type_enum.Current;
				case condition_type_enum.RawHeightmap: return heightmap_type_enum.RawHeightmap;
				case condition_type_enum.RayCast: return heightmap_type_enum.RayCast;
			}
		
		return heightmap_type_enum.Always;
		}

		/// <summary>
		/// Inverse of GetHeightmapEnum over the same six names, so a round trip keeps those six and
		/// turns every other value into Always.
		/// </summary>
		public condition_type_enum GetCondtionTypeEnum(heightmap_type_enum input)
		{
			switch(input)
			{
				case heightmap_type_enum.Image:	return condition_type_enum.Image;			
				case heightmap_type_enum.Random: return  condition_type_enum.Random;
				case heightmap_type_enum.RandomRange: return condition_type_enum.RandomRange;
				case heightmap_type_enum.Current: return condition_type_enum.Current;
				case heightmap_type_enum.RawHeightmap: return  condition_type_enum.RawHeightmap;
				case heightmap_type_enum.RayCast: return  condition_type_enum.RayCast;
			}
		
			return condition_type_enum.Always;
		}

// ******* layer gen
	
	
		public void add_prelayer(bool search_level)
		{
			// The new prelayer is appended, so its slot is Count-1 after the Add; that slot is
			// written into index, and the area limit from settings is copied in before
			// prearea.max() is called.
			prelayers.Add(new prelayer_class(0,prelayers.Count));
			
			prelayers[prelayers.Count-1].index=prelayers.Count-1;
			
			prelayers[prelayers.Count-1].prearea.area_max=settings.area_max;
			
			prelayers[prelayers.Count-1].prearea.max();
			
			// When search_level is set, the depth search starts from prelayer 0 at level 0 to work
			// out how deeply the new prelayer sits under object outputs.
			prelayers[prelayers.Count-1].set_prelayer_text();
			
			// get level of prelayer, cyclic safe
			
			if(search_level)search_level_prelayer(0,prelayers.Count-1,0);
		}
		
		public void erase_prelayer(int prelayer_index)
		{
			// Every layer goes first, with loop_layer on, so the filters of each layer and of its
			// trees are released before the prelayer entry itself is dropped.
			erase_layers(prelayers[prelayer_index]); // strip off object prelayers cycling
	
			// Removal moves the target to the end and deletes the last slot, so only the former
			// last prelayer changes position. Example: with 5 prelayers, erasing 1 swaps slots 1
			// and 4 and removes slot 4, and the old prelayer 4 now sits at 1.
			if(prelayer_index<prelayers.Count-1)	
			{
				swap_prelayer1(prelayer_index,prelayers.Count-1);	
			}
	
			prelayers.RemoveAt(prelayers.Count-1);
	
			// This holds only when the erased prelayer was not the last. The moved prelayer then
			// needs its reference, index field and text set to the new slot: in the example, a
			// reference to 4, which now equals Count, becomes 1.
			if(prelayer_index<prelayers.Count)
			{
				search_prelayer(prelayer_index);

				prelayers[prelayer_index].index=prelayer_index;

				prelayers[prelayer_index].set_prelayer_text();			
			}
		}
		
		/// <summary>
		/// Rewrites the object-output reference that still holds the former last position, which
		/// equals prelayers.Count after the removal, to prelayer_index. The scan goes through
		/// prelayers, layers and objects in order and stops at the first match, so a call changes
		/// at most one reference.
		/// </summary>
		public void search_prelayer(int prelayer_index)
		{
			for(int i=0;i<prelayers.Count;++i)
			{
				for(int k=0;k<(prelayers[i]).layer.Count;++k)
				{
					for(int n=0;n<(prelayers[i]).layer[k].object_output.@object.Count;++n)
					{								
						if((prelayers[i]).layer[k].object_output.@object[n].prelayer_index==prelayers.Count)
						{							 
							(prelayers[i]).layer[k].object_output.@object[n].prelayer_index=prelayer_index;
							return;											 
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Depth-first walk through object outputs that created a prelayer, starting at
		/// prelayer_index, where level counts the links followed. Example: prelayer 0 has an object
		/// that created prelayer 2, which has one that created 5. Searching for 5 reaches level 1
		/// at the object pointing to 2 and recurses; inside prelayer 2, the object pointing to 5
		/// brings level to 2, so prelayers[5].level becomes 2.
		/// </summary>
		public void search_level_prelayer(int prelayer_index,int find_index,int level)
		{
			for(int k=0;k<prelayers[prelayer_index].layer.Count;++k)
			{
				for(int n=0;n<prelayers[prelayer_index].layer[k].object_output.@object.Count;++n)
				{								
					if(prelayers[prelayer_index].layer[k].object_output.@object[n].prelayer_created)
					{
						// level rises before the match check and falls after the recursive call,
						// so sibling objects are tested at the same depth.
						level++;
						
						if(prelayers[prelayer_index].layer[k].object_output.@object[n].prelayer_index==find_index)
						{							 
							prelayers[prelayers[prelayer_index].layer[k].object_output.@object[n].prelayer_index].level=level;

							// This return ends only the current call; callers higher up in the
							// recursion go on scanning their remaining objects.
							return;											 
						}
						
						search_level_prelayer(prelayers[prelayer_index].layer[k].object_output.@object[n].prelayer_index,find_index,level);
						
						level--;
					}
				}
			}
		}
		
		
		/// <summary>
		/// Swaps only the list slots and leaves the index fields and every prelayer_index reference
		/// as they were; erase_prelayer sets them right afterwards.
		/// </summary>
		public void swap_prelayer1(int prelayer_index1,int prelayer_index2)
		{
			var temp=prelayers[prelayer_index1];
			
			prelayers[prelayer_index1]=prelayers[prelayer_index2];
			prelayers[prelayer_index2]=temp;
		}

// descriptions
	
		public void new_layergroup(prelayer_class prelayer1,int description_number)
		{
			// Empties a description of its layers but keeps the description. The count is read
			// once and slot 0 is erased on each pass, because erase_layer with description set
			// calls erase_layer_index for that entry. Layer totals are not recounted here.
			for(int i=0,j=prelayer1.predescription.description[description_number].layer_index.Count;i<j;++i)
			{
				erase_layer(prelayer1,prelayer1.predescription.description[description_number].layer_index[0],description_number,0,true,true, false);	
			}
		}
		
			// erase descriptions
	
			public void erase_description(prelayer_class prelayer1,int description_number)
			{
				// With only one description left nothing is erased, but the totals are still
				// recounted below. Layers are erased with counting off, so count_layers runs just
				// once at the end.
				if(prelayer1.predescription.description.Count>1)	// keep minimum one description
				{
					// delete layers in description
					
					for(int i=0,j=prelayer1.predescription.description[description_number].layer_index.Count;i<j;++i)
					{
						erase_layer(prelayer1,prelayer1.predescription.description[description_number].layer_index[0],description_number,0,true,true, false);	
					}
					
					// erase description
						
					prelayer1.predescription.erase_description(description_number);
				}
			
				count_layers();				// reset layer counter after
			}
			
		
		/// <summary>
		/// Exchanges two descriptions within one prelayer: text, edit state and foldout are swapped
		/// directly, while the layers move one at a time through replace_layer. Only
		/// description_number2 is range-checked, so a move past either end does nothing, and
		/// description_number1 must already be valid.
		/// </summary>
		public void swap_description(int description_number1,int description_number2, prelayer_class prelayer1)
		{
			if(description_number2>=0 && description_number2<=prelayer1.predescription.description.Count-1)
			{
				// layer counters
				
				int layer_count1=prelayer1.predescription.description[description_number1].layer_index.Count;
				// Both counts are taken before any layer moves, because the loops below change
				// these lists. Example: description1 holds A,B and description2 holds C,D,E. The
				// first loop leaves description2 as C,D,E,A,B, and the second moves three layers
				// from its front, leaving description1 with C,D,E and description2 with A,B.
				int layer_count2=prelayer1.predescription.description[description_number2].layer_index.Count;
				
				var i=0;
				var temp_text=prelayer1.predescription.description[description_number1].text;
				var temp_edit=prelayer1.predescription.description[description_number1].edit;
				
				prelayer1.predescription.description[description_number1].text=prelayer1.predescription.description[description_number2].text;
				prelayer1.predescription.description[description_number2].text=temp_text;		
				
				prelayer1.predescription.description[description_number1].edit=prelayer1.predescription.description[description_number2].edit;
				prelayer1.predescription.description[description_number2].edit=temp_edit;		

				var temp_foldout=prelayer1.predescription.description[description_number1].foldout;
				
				prelayer1.predescription.description[description_number1].foldout=prelayer1.predescription.description[description_number2].foldout;
				prelayer1.predescription.description[description_number2].foldout=temp_foldout;		
				
				// replace layers
				
				for (i=0;i<layer_count1;++i)
				{
					// Source slot 0 is used each time, because replace_layer erases the moved
					// layer from its source description.
					replace_layer(0,description_number1,description_number2,prelayer1);	// 0 source_layer_index, 1 source_description_number, 2 target_description, prelayer
				}
				
				i=0;
				
				for (i=0;i<layer_count2;++i)
				{
					replace_layer(0,description_number2,description_number1,prelayer1);	
				}					
				
				// set new description value
				
				prelayer1.predescription.set_description_enum();	
			}
		}

// layers

		public void replace_layer(int source_layer_index,int source_description_number,int target_description_number,prelayer_class prelayer1)
		{
			// Moves one layer to the end of another description in the same prelayer. The target's
			// flat position is the sum of the layer counts of the earlier descriptions plus the
			// target's current count, as computed by get_layer_position.
			var target_layer_number=get_layer_position(prelayer1.predescription.description[target_description_number].layer_index.Count,target_description_number,prelayer1);
			
			// A placeholder with color output, no filter and no recount is inserted at that
			// position first, and add_layer calls add_layer_index for the target description.
			add_layer(prelayer1,target_layer_number,layer_output_enum.color,target_description_number,prelayer1.predescription.description[target_description_number].layer_index.Count,false,false,true);
			
			// repair variables (don't know why, but i had to redo)

			prelayer1.layer[target_layer_number]=copy_layer(prelayer1.layer[prelayer1.predescription.description[source_description_number].layer_index[source_layer_index]],true,true);
	
			// The source layer's flat number is read again after the insert, then that layer is
			// erased together with its description entry and filters, followed by a recount.
			erase_layer(prelayer1,prelayer1.predescription.description[source_description_number].layer_index[source_layer_index],source_description_number,source_layer_index,true,true,true);
		}

		/// <summary>
		/// Recomputes the six per-output totals over every layer of every prelayer, and returns
		/// without touching them when layer_count is false. An output outside the six counted
		/// values adds to no total.
		/// </summary>
		public void count_layers()
		{
			if(layer_count)
			{
				layer_heightmap=0;
				layer_color=0;
				layer_splat=0;
				layer_tree=0;
				layer_grass=0;
				layer_object=0;
				 
				for(int i=0;i<prelayers.Count;++i)
				{
					for(int j=0;j<prelayers[i].layer.Count;++j)
					{
						var output=prelayers[i].layer[j].output;
						
						if(output==layer_output_enum.heightmap) layer_heightmap++;	 
						else if(output==layer_output_enum.color) layer_color++;
						else if(output==layer_output_enum.splat) layer_splat++;
						else if(output==layer_output_enum.tree) layer_tree++;				
						else if(output==layer_output_enum.grass) layer_grass++;					
						else if(output==layer_output_enum.@object) layer_object++;						 				
					}
				}
			}
		}
		
// erase/reset layers

		public void erase_layers(prelayer_class prelayer1)
		{
			// Erases every layer of a prelayer, always from slot 0, as many times as the layer
			// count read before the loop. description is false, so erase_layer_index is not
			// called, and counting is off.
			for(int i=prelayer1.layer.Count,j=0;j<i;++j)
			{
				erase_layer(prelayer1,0,0,0,false,true,false);	// loop from layer 0
			}
		}
	
		/// <summary>
		/// Removes layer_number from prelayer1 after releasing its filters and the filters of each
		/// tree output, calling loop_layer first when loop_layer is set. If the prelayer has no
		/// layers, the removal is skipped, but the description update, the optional recount and the
		/// text refresh still run.
		/// </summary>
		public void erase_layer(prelayer_class prelayer1,int layer_number,int description_number,int layer_index,bool description,bool loop_layer, bool count_layer)
		{
			if(prelayer1.layer.Count>0)
			{
				if(loop_layer)
				{
					this.loop_layer(prelayer1.layer[layer_number],-1);	// counter to reduce all prelayerr_indexes above this one by one
				}
				
				// filters
				
				erase_filters(prelayer1.layer[layer_number].prefilter);
				
				// Tree outputs carry their own prefilters, so they are released along with the
				// layer's prefilter before RemoveAt drops the layer.
				for(var j=0;j<prelayer1.layer[layer_number].tree_output.tree.Count;++j)
				{			
					erase_filters(prelayer1.layer[layer_number].tree_output.tree[j].prefilter);
				}
				
				// erase layer at position
				
				prelayer1.layer.RemoveAt(layer_number);	
			}
			
			// tell description to delete layer
		
			if(description)prelayer1.predescription.erase_layer_index(layer_number,layer_index,description_number);				
			
			// count layers
			
			if(count_layer)count_layers();
						
// sset prelayer text
			
			prelayer1.set_prelayer_text();			// renew layertext	
		}

		/// <summary>
		/// Erases each prelayer that this layer's object outputs created, then the layer's filters,
		/// but leaves the layer itself in the list.
		/// </summary>
		public void strip_layer(prelayer_class prelayer1,int layer_number)
		{
			for(int i=0;i<prelayer1.layer[layer_number].object_output.@object.Count;++i)
			{
				if(prelayer1.layer[layer_number].object_output.@object[i].prelayer_created)erase_prelayer(prelayer1.layer[layer_number].object_output.@object[i].prelayer_index); 
			}

			erase_filters(prelayer1.layer[layer_number].prefilter);
		}
		
// insert layeer

		public void add_layer(prelayer_class prelayer1, int layer_number, layer_output_enum layer_output, int description_number,int layer_index,bool new_filter,bool count_layer, bool custom)
		{			
			// create a new layer
			
			prelayer1.layer.Insert(layer_number,new layer_class());	

			// filters
			
			if(new_filter)add_filter(0,prelayer1.layer[layer_number].prefilter);
		
// using layer_output as parameter, bc when a layer is created, these should be told
			
			prelayer1.layer[layer_number].output=layer_output;

// add to description
			
			prelayer1.predescription.add_layer_index(layer_number,layer_index,description_number);
	
			// count layers
			
			if(count_layer)count_layers();
			
// reset count bc of new layer inserted
			
			prelayer1.set_prelayer_text();			// renew layertext  					
			
			// manual filter setup
			
			if(layer_output==layer_output_enum.heightmap && custom && new_filter)filter[filter.Count-1].type=condition_type_enum.Always; // as default	
		}
			
// swap layers single

		public void swap_layer(prelayer_class prelayer1,int layer_number1, prelayer_class prelayer2, int layer_number2, bool blink)
		{
			// Swaps two layer slots, which may belong to different prelayers. Only layer_number2
			// is range-checked, so an out-of-range target does nothing. The description lists are
			// not touched, so each slot keeps its description and only the layer content moves.
			if(layer_number2>=0 && layer_number2<=prelayer2.layer.Count-1)
			{
				var temp=prelayer1.layer[layer_number1];
				
				prelayer1.layer[layer_number1]=prelayer2.layer[layer_number2];
				prelayer2.layer[layer_number2]=temp;
				
				// blink effect, do it only with gui calls via blink boolean, because it resets the variable (making unwanted change), q-twice, one to inizilialize, one to finish (on quit)
	
				if(blink)
				{
					// With blink set, each swapped layer's color_layer gets 1.0 added to every
					// channel while its red channel is below 1.5. Example: red 0.4 becomes 1.4 on
					// one call and 2.4 on the next, while red 0.7 becomes 1.7 and then stays
					// there.
					if(prelayer1.layer[layer_number1].color_layer[0]<1.5f)prelayer1.layer[layer_number1].color_layer=prelayer1.layer[layer_number1].color_layer+new Color(1.0f,1.0f,1.0f,1.0f);  // restore orginal color	
					if(prelayer2.layer[layer_number2].color_layer[0]<1.5f)prelayer2.layer[layer_number2].color_layer=prelayer2.layer[layer_number2].color_layer+new Color(1.0f,1.0f,1.0f,1.0f);  // restore orginal color
				}												
			}
		}
		
// get layer position

		public int get_layer_position(int layer_index,int description_number,prelayer_class prelayer1)
		{
			// add up all layer_indices @ description_numbers
			
			var layers_before=0;
			
			// Turns a position inside a description into a flat layer number by adding the layer
			// counts of all earlier descriptions. Example: with descriptions holding 3, 2 and 4
			// layers, description 2 at position 1 gives 3+2+1 = 6. A description number outside
			// the list returns -1.
			for(var i=0;i<prelayer1.predescription.description.Count;++i)
			{
				if(i==description_number) return layers_before+layer_index; 
				
				layers_before+=prelayer1.predescription.description[i].layer_index.Count;
			}
			
			return -1;
		}
		
		public int get_layer_description(prelayer_class prelayer1,int layer_index)
		{
			// Returns the first description whose layer_index list holds this flat layer number,
			// or -1 when none does.
			for(var i=0;i<prelayer1.predescription.description.Count;++i)
			{
				for(var j=0;j<prelayer1.predescription.description[i].layer_index.Count;++j)
				{
					if(prelayer1.predescription.description[i].layer_index[j]==layer_index) return i;
				}
			}
		
			return -1;
		}

		// layer sorting

		public void layer_sort(prelayer_class prelayer, int description_number)
		{
			// Selection sort of one description by output type, in the order heightmap, color,
			// splat, tree, grass, object. For each position i it records the first position from i
			// onward that holds each type, then swaps i with the highest-ranked type found.
			// Example: tree, heightmap, splat becomes heightmap, tree, splat after i=0 and
			// heightmap, splat, tree after i=1.
			int first=0, second=0, third=0, fourth=0, fifth=0,sixth=0,last=0;

			// from layer to last layer

			for (int i = 0; i < prelayer.predescription.description[description_number].layer_index.Count; i++)
			{
				bool isHeightmap = false;
				bool isColor = false;
				bool isSplat = false;
				bool isTree = false;
				bool isGrass = false;
				bool isObject = false;

				for (int j = i; j < prelayer.predescription.description[description_number].layer_index.Count; j++)
				{
					// heightmap always in front

					if (!isHeightmap && prelayer.layer[prelayer.predescription.description[description_number].layer_index[j]].output == layer_output_enum.heightmap)
					{
						first = j;

						isHeightmap = true;
					}

					// color

					if (!isColor && prelayer.layer[prelayer.predescription.description[description_number].layer_index[j]].output == layer_output_enum.color)
					{
						second = j;

						isColor = true;
					}

					// splat

					if (!isSplat && prelayer.layer[prelayer.predescription.description[description_number].layer_index[j]].output == layer_output_enum.splat)
					{
						third = j;

						isSplat = true;
					}

					// tree

					if (!isTree && prelayer.layer[prelayer.predescription.description[description_number].layer_index[j]].output == layer_output_enum.tree)
					{
						fourth = j;

						isTree = true;
					}

					// grass

					if (!isGrass && prelayer.layer[prelayer.predescription.description[description_number].layer_index[j]].output == layer_output_enum.grass)
					{
						fifth = j;

						isGrass = true;
					}

					// object

					if (!isObject && prelayer.layer[prelayer.predescription.description[description_number].layer_index[j]].output == layer_output_enum.@object)
					{
						sixth = j;

						isObject = true;
					}
				}

				if (isHeightmap)
				{
					// first through sixth are positions within the description, so the swap passes
					// the flat layer numbers stored at those positions. Each continue here sits at
					// the end of the loop body and only ends the current pass.
					swap_layer(prelayer, prelayer.predescription.description[description_number].layer_index[i], prelayer, prelayer.predescription.description[description_number].layer_index[first], false);
					continue;
				}
				else if (isColor)
				{
					swap_layer(prelayer, prelayer.predescription.description[description_number].layer_index[i], prelayer, prelayer.predescription.description[description_number].layer_index[second], false);
					continue;
				}
				else if (isSplat)
				{
					swap_layer(prelayer, prelayer.predescription.description[description_number].layer_index[i], prelayer, prelayer.predescription.description[description_number].layer_index[third], false);
					continue;
				}
				else if (isTree)
				{
					swap_layer(prelayer, prelayer.predescription.description[description_number].layer_index[i], prelayer, prelayer.predescription.description[description_number].layer_index[fourth], false);
					continue;
				}
				else if (isGrass)
				{
					swap_layer(prelayer, prelayer.predescription.description[description_number].layer_index[i], prelayer, prelayer.predescription.description[description_number].layer_index[fifth], false);
					continue;
				}
				else if (isObject)
				{
					swap_layer(prelayer, prelayer.predescription.description[description_number].layer_index[i], prelayer, prelayer.predescription.description[description_number].layer_index[sixth], false);
					continue;
				}
			}
		}
	
		/// <summary>
		/// Sorts one description by the numeric value of each layer's output. Adjacent swaps walk a
		/// smaller value backwards until it is in place, then the scan jumps forward again. Layers
		/// with equal values keep their order, because only strictly smaller values are swapped.
		/// </summary>
		public void LayerSort(prelayer_class prelayer, int layerGroupIndex)
		{
			var description = prelayer.predescription.description[layerGroupIndex];

			int first = -1;

			int previousLayerOrder = 0;

			int layerOrder = 0;

			for (int i = 1; i < description.layer_index.Count; i++)
			{
				var layer = prelayer.layer[description.layer_index[i]];

				var previousLayer = prelayer.layer[description.layer_index[i - 1]];


				layerOrder = (int)layer.output;
				previousLayerOrder = (int)previousLayer.output;

				if (layerOrder < previousLayerOrder)
				{
					swap_layer(prelayer, prelayer.predescription.description[layerGroupIndex].layer_index[i], prelayer, prelayer.predescription.description[layerGroupIndex].layer_index[i - 1], false);

					// first remembers where the backward walk began, so the scan can resume there
					// once the value has settled.
					if (first == -1)
					{
						first = i;
					}

					// i -= 2 together with the loop's ++ compares one step earlier next time; at
					// position 1 nothing earlier exists, so the scan jumps back to first. Example
					// with orders 2,3,1: at i=2 the 1 swaps to give 2,1,3 with first=2, i goes to
					// 0 and then 1, the 1 swaps again to give 1,2,3, and i returns to 2, so the
					// loop ends.
					if (i > 1)
					{
						i -= 2;
					}
					else
					{
						i = first;
						first = -1;
					}
				}
				else if (first != -1)
				{
					// The moved value stopped before reaching position 1, so scanning resumes just
					// after the point where the walk began.
					i = first;
					first = -1;
				}
			}
		}

		/// <summary>
		/// Runs LayerSort on each description in turn; layers are reordered only within their own
		/// description.
		/// </summary>
		public void layers_sort(prelayer_class prelayer)
		{
			for (int i = 0; i < prelayer.predescription.description.Count; i++)
			{
				LayerSort(prelayer, i);
			}
		}

// filter, subfilter
	
		public void erase_filters(prefilter_class prefilter)
		{
			// Erases the filter at slot 0 once for each entry the prefilter held when the loop
			// began.
			for(int i=prefilter.filter_index.Count,j=0;j<i;++j)
			{
				erase_filter(0,prefilter);
			}
		}
		
		/// <summary>
		/// Appends a new filter to the shared pool and inserts its pool position into the prefilter
		/// at filter_number, so the prefilter's order can differ from the pool's.
		/// </summary>
		public void add_filter(int filter_number, prefilter_class prefilter)
		{
			// Because the filter is appended, its pool position is filter.Count-1. add_layer
			// relies on this when it sets the last filter's type to Always for custom heightmap
			// layers.
			filter.Add(new filter_class());	
			
			prefilter.filter_index.Insert(filter_number,filter.Count-1);
			
			// if multi terrain, switch to multiterrain
			
			if(terrains.Count>1) filter[filter.Count-1].preimage.image_mode=image_mode_enum.MultiTerrain;
			
			prefilter.set_filter_text();
		}			
}
