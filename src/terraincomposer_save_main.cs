/*
 * Adds terrain editing helpers to the component. They copy splatmap edges between neighbouring
 * terrains, smooth heightmaps, scan height and slope ranges into `settings`, and upgrade stored
 * layer data. They also build colour-range previews, write Perlin noise to textures or 16-bit raw
 * bytes, stamp random pattern tiles, and normalize splat weights. `stitch_splatmap` relies on
 * `search_terrain_top` and `search_terrain_left`, which find neighbours by exact position. Pattern
 * stamping is stateful: `generate_pattern_start` resets every pattern, then `generate_pattern` is
 * called repeatedly. Each call has `pick_pattern` fill `pattern_tool.current_pattern`, which
 * `draw_pattern` then consumes. Heightmap smoothing works through the shared `heights` field.
 */
using UnityEngine;

public partial class terraincomposer_save:MonoBehaviour
{	
	public void stitch_splatmap()
	{
		// Holds the list index of the neighbour found by the search helpers, or -1 when there is
		// none.
		int 											index;
		int 											res;

		// A single terrain has no neighbours, so stitching needs at least two.
		if(this.terrains.Count>=2)
		{
			for(int ctr=0;ctr<this.terrains.Count;ctr++)
			{
				// The neighbour on the +z side supplies this terrain's top alphamap row.
				index= this.search_terrain_top(this.terrains[ctr]);
				if(index!=-1)
				{
					res=this.terrains[index].terrain.terrainData.alphamapResolution;
					// Rows are copied only when resolution and layer count match, because the
					// copied block is res wide and carries one weight per splat layer.
					if(terrains[ctr].terrain.terrainData.alphamapResolution==res && this.terrains[ctr].terrain.terrainData.splatPrototypes.Length==this.terrains[index].terrain.terrainData.splatPrototypes.Length)
					{
						float[,,]map;
						// GetAlphamaps takes x, y, width and height, so this reads the neighbour's
						// first row (y=0) across its full width.
						map=this.terrains[index].terrain.terrainData.GetAlphamaps (0,0,res,1);
						// Writes that row into this terrain's last row (y=res-1), so both sides of
						// the seam hold the same weights.
						this.terrains[ctr].terrain.terrainData.SetAlphamaps (0,res-1,map);
					}
					else
					{
						// A top neighbour with a mismatched resolution or layer count skips the
						// left-edge stitch for this terrain as well.
						continue;
					}
				}
				// The neighbour on the -x side supplies this terrain's first column.
				index= this.search_terrain_left(this.terrains[ctr]);
				if(index!=-1)
				{
					res=this.terrains[index].terrain.terrainData.alphamapResolution;
					if(terrains[ctr].terrain.terrainData.alphamapResolution==res)
					{
						if(this.terrains[ctr].terrain.terrainData.splatPrototypes.Length==this.terrains[index].terrain.terrainData.splatPrototypes.Length)
						{
							float[,,]map2;
							// Reads the neighbour's last column (x=res-1, width 1, height res).
							map2=this.terrains[index].terrain.terrainData.GetAlphamaps (res-1,0,1,res);
							// Writes it into column x=0 of this terrain.
							this.terrains[ctr].terrain.terrainData.SetAlphamaps (0,0,map2);
						}
					}
				}
			}
		}

	}

	/// <summary>
	/// Returns the index of the first terrain with the same x whose z equals this terrain's z plus
	/// its length. For example, a terrain at (0,0) with size.z 1000 matches one at (0,1000).
	/// Returns -1 if the given terrain or its data is null, or if nothing matches. The comparisons
	/// are exact float equality, so neighbours must sit on the same grid without rounding drift.
	/// </summary>
	public int search_terrain_top(terrain_class preterrain1)
	{
		int 											result;

		if(preterrain1.terrain==null)
		{
			result=-1;
		}
		else if(preterrain1.terrain.terrainData ==null)
		{
			result=-1;
		}
		else
		{
			for(int ctr = 0; ctr < terrains.Count ; ctr++)
			{

				// Entries without a terrain or terrain data are skipped, not treated as an error.
				if(!(this.terrains[ctr].terrain==null))
				{
					if(!(this.terrains[ctr].terrain.terrainData==null))
					{
						if(this.terrains[ctr].terrain.transform.position.x==preterrain1.terrain.transform.position.x)
						{
							if(this.terrains[ctr].terrain.transform.position.z==preterrain1.terrain.transform.position.z+preterrain1.terrain.terrainData.size.z)
							{
								result=ctr;
								return result;
							}
						}
					}
				}
			}
			result=-1;
		}
		return result;
	}

	/// <summary>
	/// Mirrors `search_terrain_top` along the other axis. It matches the same z and an x equal to
	/// this x minus this terrain's width. For example, a terrain at (1000,0) with size.x 1000 finds
	/// one at (0,0).
	/// </summary>
	public int search_terrain_left(terrain_class preterrain1)
	{ 
	    int 											result;

		if(preterrain1.terrain==null)
		{
			result=-1;
		}
		else if(preterrain1.terrain.terrainData ==null)
		{
			result=-1;
		}
		else
		{
			for(int ctr = 0; ctr < terrains.Count ; ctr++)
			{
				if(!(this.terrains[ctr].terrain==null))
				{
					if(!(this.terrains[ctr].terrain.terrainData==null))
					{
						if(this.terrains[ctr].terrain.transform.position.z==preterrain1.terrain.transform.position.z)
						{				
							if(this.terrains[ctr].terrain.transform.position.x==preterrain1.terrain.transform.position.x-preterrain1.terrain.terrainData.size.x)
							{
								result=ctr;
								return result;
							}
						}
					}
				}
			}
			result=-1;
		}
		return result;
	}

	/// <summary>
	/// Smooths one terrain's heightmap with two passes per repeat, one along each array index. Each
	/// interior sample keeps part of its deviation from the mean of its two neighbours. `strength`
	/// 0 leaves heights unchanged, and `strength` 1 with both factors at 1 sets the sample to that
	/// mean.
	/// </summary>
	public void smooth_terrain(terrain_class preterrain1, float strength)
	{
		int 											res;

		float    										deviation;
		float 											prev_height;
		float 											next_height;
		float 											center_height;
		// These stay 1 unless advanced mode replaces them with curve values.
		float 											height_factor=1;
		float 											angle_factor=1;

		if(preterrain1.terrain)
		{
			res=preterrain1.terrain.terrainData.heightmapResolution;

			deviation = 0;
			prev_height = 0f;
			next_height = 0f;
			center_height = 0f;
			float 										smoothed_height=0;

			// The working copy lives in the shared `heights` field and is indexed [row, column],
			// so the first pass walks the first index.
			heights =preterrain1.terrain.terrainData.GetHeights(0, 0, res, res);

			// `smooth_tool_repeat` sets how many double passes run. Zero repeats still writes the
			// unchanged heights back.
			for (int u=0;u<smooth_tool_repeat;u++)
			{		
				for(int d = 0 ; d < res ; d++)
				{
					// Index 0 and res-1 have only one neighbour in this direction, so they are
					// left as they are. This keeps terrain edges fixed.
					for(int l1 = 1 ; l1 < res-1 ; l1++)
					{
						prev_height = heights[l1-1,d];
						center_height = heights[l1,d];
						next_height = heights[l1+1,d];
						// Example: prev 0.2, next 0.4, center 0.5 give a mean of 0.3 and a
						// deviation of 0.2. With strength 0.5 the deviation becomes 0.1, and the
						// new height is 0.4.
						deviation = center_height - (prev_height + next_height)/2f;
						if(smooth_tool_advanced)
						{
							// In advanced mode, height and slope curves scale how much of the
							// strength applies at each sample. The slope comes from
							// `calc_terrain_angle`, divided by 90.
							height_factor=smooth_tool_height_curve.curve.Evaluate(center_height);
							angle_factor=smooth_tool_angle_curve.curve.Evaluate(calc_terrain_angle(preterrain1,l1,d,settings.smooth_angle)/90f);
						}	
	            			
						deviation = deviation*(1-strength*height_factor*angle_factor);
						smoothed_height = deviation + (prev_height + next_height)/2f;					
				
						// The update is in place, so the next sample along the line already sees
						// this smoothed value as its previous neighbour.
						heights[l1,d] = smoothed_height;				
					}	
				}
				// The second pass walks the second index, smoothing across the other axis.
				for(int l1 = 1 ; l1 < res-1 ; l1++)
				{
					for(int d = 0 ; d < res ; d++)
					{
						prev_height = heights[d,l1-1];
						center_height = heights[d,l1];
						next_height = heights[d,l1+1];
						deviation = center_height - (prev_height + next_height)/2f;
						if(smooth_tool_advanced)
						{
							height_factor=smooth_tool_height_curve.curve.Evaluate(center_height);
							angle_factor=smooth_tool_angle_curve.curve.Evaluate(calc_terrain_angle(preterrain1,d,l1,settings.smooth_angle)/90f);
						}	
					
						deviation = deviation*(1-strength*height_factor*angle_factor);
						smoothed_height = deviation + (prev_height + next_height)/2f;	
					
						heights[d,l1] = smoothed_height;	              			
					}	
				}
			}

			preterrain1.terrain.terrainData.SetHeights(0, 0, heights);

			// Tints the terrain's display colour after smoothing. Once the red channel reaches
			// 1.5, no further tint is added.
			if(preterrain1.color_terrain[0]<1.5f)
			{
				preterrain1.color_terrain+=new Color(0.5f,0.5f,1f,0.5f);
			}
		}
	}

	/// <summary>
	/// Scans every sample of every terrain that has data. It records the lowest and highest heights
	/// from GetHeight, and the smallest and largest values from `calc_terrain_angle`, in
	/// `settings`.
	/// </summary>
	public void get_terrains_minmax()
	{
		float 											res;
		float 											point_height;
		float 											degree;
		Vector3 										size= new Vector3();

		// The minimums start high and the maximums start at 0, so the first sample replaces them.
		// With no usable terrain they keep these start values.
		settings.terrainMinHeight = 100000000f;
		settings.terrainMaxHeight = 0f;
		settings.terrainMinDegree = 100f;
		settings.terrainMaxDegree = 0f;
		
		for(int ctr=0;ctr<terrains.Count;ctr++)
		{
			if(terrains[ctr].terrain)
			{
				if(terrains[ctr].terrain.terrainData)
				{		
					res=terrains[ctr].terrain.terrainData.heightmapResolution;
					size=terrains[ctr].terrain.terrainData.size;
					for(int x=0;x<res;x++)
					{
						for(int z=0;z<res;z++)
						{
							// GetHeight takes integer sample coordinates and is called with z
							// first, matching how `calc_terrain_angle` receives the positions
							// below.
							point_height=terrains[ctr].terrain.terrainData.GetHeight(z,x);

							if(point_height<settings.terrainMinHeight)
							{
								settings.terrainMinHeight=point_height;
							}
							if(point_height>settings.terrainMaxHeight)
							{
								settings.terrainMaxHeight=point_height;
							}

							// `res` is a float, so z/res is a fraction; multiplying by the terrain
							// size turns it into a distance across the terrain.
							degree=calc_terrain_angle(terrains[ctr] , z/res*size.x,x/res*size.z ,settings.smooth_angle );
							if(degree<settings.terrainMinDegree)
							{
								settings.terrainMinDegree=degree;
							}
							if(degree>settings.terrainMaxDegree)
							{
								settings.terrainMaxDegree=degree;
							}
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Takes the height range from the y extents of each mesh's bounds. It zeroes the degree range
	/// because meshes are not scanned for slope, and stores the top height in `meshes_heightscale`.
	/// </summary>
	public void get_meshes_minmax_height()
	{
		settings.terrainMinHeight = 100000000f;
		settings.terrainMaxHeight = 0f;
		settings.terrainMinDegree = 0f;
		settings.terrainMaxDegree = 0f;
		
		for(int i=0;i<meshes.Count;i++)
		{
			if(meshes[i].mesh)
			{
				if(meshes[i].mesh.bounds.min.y<settings.terrainMinHeight)
				{
					settings.terrainMinHeight=meshes[i].mesh.bounds.min.y;
				}
				if(meshes[i].mesh.bounds.max.y>settings.terrainMaxHeight)
				{
					settings.terrainMaxHeight=meshes[i].mesh.bounds.max.y;
				}
			}
		}
		this.meshes_heightscale=settings.terrainMaxHeight;
	}
	public void smooth_all_terrain(float strength)
	{
		for(int ctr = 0 ; ctr < terrains.Count ; ctr++)
		{
			if(this.terrains[ctr].active)
			{
				smooth_terrain(terrains[ctr], strength);
			}
		}
	}
	/// <summary>
	/// Fills the terrain choice list for the smoothing tool. With more than one terrain, an extra
	/// "All" entry is added last and preselected.
	/// </summary>
	public void set_smooth_tool_terrain_popup()
	{
		if(terrains.Count>1)
		{
			smooth_tool_terrain= new string[terrains.Count+1];
			smooth_tool_terrain[terrains.Count]="All";
			smooth_tool_terrain_select=terrains.Count;
		}
		else
		{
			// With one terrain the list holds just its name. With none, the single entry is never
			// filled and stays null.
			smooth_tool_terrain= new string[1];
			smooth_tool_terrain_select=0;
		}
		for(int i=0;i<terrains.Count;i++)
		{
			smooth_tool_terrain[i]=terrains[i].name;
		}

	}

	/// <summary>
	/// Upgrades data stored by older versions in steps. Each block runs only when
	/// `converted_version` is below its threshold and then raises it, so calling this again does
	/// nothing. Data below 1.04 goes through both steps in order.
	/// </summary>
	public void convert_software_version()
	{
		if(converted_version<1.04f)
		{
			for(int ctr2=0;ctr2<prelayers.Count;ctr2++)
			{
				for(int ctr=0;ctr<prelayers[ctr2].layer.Count;ctr++)
				{
					for(int i=0;i<prelayers[ctr2].layer[ctr].color_output.precolor_range.Count;i++)
					{
						convert_precolor_range(prelayers[ctr2].layer[ctr].color_output.precolor_range[i]);
					}
				}
			}
			for(int i=0;i<filter.Count;i++)
			{
				convert_precolor_range(filter[i].preimage.precolor_range);
			}
			for(int i=0;i<subfilter.Count;i++)
			{
				convert_precolor_range(subfilter[i].preimage.precolor_range);
			}

			converted_version=1.04f;
		}

		if(converted_version<1.8f)
		{
			for(int ctr=0;ctr<prelayers.Count;ctr++)
			{
				for(int i=0;i<prelayers[ctr].layer.Count;i++)
				{
					prelayers[ctr].layer[i].splat_output.splat_value.SyncValueMulti();
					prelayers[ctr].layer[i].grass_output.grass_value.SyncValueMulti();
					prelayers[ctr].layer[i].tree_output.tree_value.SyncValueMulti();
					prelayers[ctr].layer[i].object_output.object_value.SyncValueMulti();
				}
			}
			// Reads `terrains[0]`, so at least one terrain must exist when this step runs.
			SyncSplatCustom();

			converted_version=1.8f;
		}
	}

	/// <summary>
	/// Resizes each layer's custom splat data to the first terrain's splat prototype count.
	/// </summary>
	public void SyncSplatCustom()
	{
		for(int ctr2=0;ctr2<prelayers.Count;ctr2++)
		{
			for(int ctr=0;ctr<prelayers[ctr2].layer.Count;ctr++)
			{
				prelayers[ctr2].layer[ctr].splat_output.SyncSplatCustom(terrains[0].splatPrototypes.Count);
			}
		}
	}

	public void convert_precolor_range(precolor_range_class precolor_range)
	{
		precolor_range.color_range_value.calc_value();
	}
	/// <summary>
	/// Renders a preview of `texture_tool`'s colour ranges into image[1], sampled from image[0].
	/// Bit 1 of `previewMode` replaces matched pixels with a per-range false colour. Bit 2 keeps
	/// unmatched pixels as they are; without it they become black.
	/// </summary>
	public void filter_texture(int previewMode)
	{
		Vector2 											mapsize;
		Vector2 											texsize;
		Vector2 											scale;
		int 												colorrangecount;
		Color 												color;
		Color 												colorstart;
		Color 												colorend;
		bool 												matched;

		if(texture_tool.preimage.image[0])
		{
			mapsize.x=texture_tool.preimage.image[0].width;
			mapsize.y=texture_tool.preimage.image[0].height;
			// Makes sure a second image exists as the preview target before it is sized and
			// written.
			if(texture_tool.preimage.image.Count==1)
			{
				texture_tool.preimage.image.Add(new Texture2D (1,1));
			}
			if(!texture_tool.preimage.image[1])
			{
				texture_tool.preimage.image[1]=new Texture2D (1,1);
			}
			if(texture_tool.preimage.image[1].width!=texture_tool.resolution_display.x || texture_tool.preimage.image[1].height!=texture_tool.resolution_display.x)
			{
				texture_tool.preimage.image[1].Resize ((int)texture_tool.resolution_display.x,(int)texture_tool.resolution_display.y);
			}
			texsize.x=texture_tool.preimage.image[1].width;
			texsize.y=texture_tool.preimage.image[1].height;
			// Maps preview pixels back to source pixels by truncation. For example, a 1024-wide
			// source with a 256-wide preview gives scale 4, so preview x=10 reads source x=40.
			scale.x=mapsize.x/texsize.x;
			scale.y=mapsize.y/texsize.y;
			colorrangecount=texture_tool.precolor_range.color_range.Count;
			for(int n=0;n<texsize.y;n++)
			{
				for(int m=0;m<texsize.x;m++)
				{
					matched=false;
					color=texture_tool.preimage.image[0].GetPixel((int)(m*scale.x),(int)(n*scale.y));

					// Every active range is tested in order on the same `color` variable. A range
					// that recolours the pixel therefore hands its false colour to the later
					// ranges, and the last match decides the output.
					for(int cnt=0;cnt<colorrangecount;cnt++)
					{
						if(texture_tool.precolor_range.color_range_value.active[cnt])
						{
							colorstart=texture_tool.precolor_range.color_range[cnt].color_start;
							colorend=texture_tool.precolor_range.color_range[cnt].color_end;
							if(!texture_tool.precolor_range.color_range[cnt].one_color)
							{		
								if(color_in_range(color,colorstart,colorend))
								{
									if(!texture_tool.precolor_range.color_range[cnt].invert)
									{
										if((previewMode&1)!=0)
										{
											// The curve receives the pixel's position within the
											// range, and the result sets the brightness of the
											// range's false colour.
											color=choose_color( cnt , texture_tool.precolor_range.color_range[cnt].curve.Evaluate(calc_color_pos(color,colorstart,colorend)));
										}
										matched=true;
									}
								}
								else
								{
									// An inverted range accepts colours outside it, and its curve
									// output is flipped so it runs from 1 down.
									if(texture_tool.precolor_range.color_range[cnt].invert)
									{
										matched=true;
										if((previewMode&1)!=0)
										{
											color=choose_color( cnt , 1f-texture_tool.precolor_range.color_range[cnt].curve.Evaluate(calc_color_pos(color,colorstart,colorend)));
										}
									}
								}
							}
							else
							{
								// Single-colour ranges need an exact match with the start colour.
								if(color==colorstart)
								{
									matched=true;
									if((previewMode&1)!=0)
									{
										color=choose_color( cnt , 1f );
									}
								}
							}
						}
					}

					if(!matched && (previewMode&2)==0)
					{
						color=new Color(0f,0f,0f);
					}
					// Writes to the texture are only uploaded by the Apply call after the loops.
					texture_tool.preimage.image[1].SetPixel(m,n,color);
				}
			}
			texture_tool.preimage.image[1].Apply();
		}
	}

	/// <summary>
	/// Gives each of range indices 0 to 7 a fixed colour scaled by `falloff`; any other index
	/// returns plain red. Multiplying a Color by a float also scales alpha, so a falloff of 0.5
	/// halves it.
	/// </summary>
	public Color choose_color(int index, float falloff)
	{
		Color									color;
		
		color=Color.red;
		if(index==0)
		{
			color=Color.red*falloff;
		}
		else if(index==1)
		{
			color=Color.green*falloff;
		}
		else if(index==2)
		{
			color=Color.blue*falloff;
		}
		else if(index==3)
		{
			color=Color.yellow*falloff;
		}
		else if(index==4)
		{
			color=Color.white*falloff;
		}
		else if(index==5)
		{
			color=Color.cyan*falloff;
		}
		else if(index==6)
		{
			color=Color.magenta*falloff;
		}
		else if(index==7)
		{
			color=Color.grey*falloff;
		}
		return color;
	}

	/// <summary>
	/// Builds a new curve with the same keys. Each in-tangent and out-tangent is set to the slope
	/// of the adjacent segment, so evaluation runs in straight lines between keys. The input curve
	/// is only read. Example: keys (0,0), (1,1) and (2,0) give the middle key an in-tangent of 1
	/// and an out-tangent of -1.
	/// </summary>
	public AnimationCurve set_curve_linear(AnimationCurve curve)
	{
		AnimationCurve 										newcurve;
		Keyframe 											key;
		float 												in_tangent;
		float 												out_tangent;
		bool 												first_key;
		bool 												last_key;
		Vector2 											pos1;
		Vector2 											pos2;
		Vector2 											pos3;

		newcurve=new AnimationCurve (); 
		
		for(int ctr=0;ctr<curve.keys.Length;ctr++)
		{
			in_tangent=0;
			out_tangent=0;
			first_key=false;
			last_key=false;				
			
			key=curve[ctr];
			
			// The first key has no left segment and the last no right one, so those tangents stay
			// 0. A single key gets 0 for both.
			if(ctr==0)
			{
				in_tangent=0;
				first_key=true;
			}
			if(ctr==curve.keys.Length-1)
			{
				out_tangent=0;
				last_key=true;
			}
			if(!first_key)
			{
				pos1.x=curve.keys[ctr-1].time;
				pos1.y=curve.keys[ctr-1].value;
				pos2.x=curve.keys[ctr].time;
				pos2.y=curve.keys[ctr].value;	
				pos3=pos2-pos1;
				in_tangent=pos3.y/pos3.x;
			}
			if(!last_key)
			{
				pos1.x=curve.keys[ctr].time;
				pos1.y=curve.keys[ctr].value;
				pos2.x=curve.keys[ctr+1].time;
				pos2.y=curve.keys[ctr+1].value;	
				pos3=pos2-pos1;
				out_tangent=pos3.y/pos3.x;
			}
			key.inTangent=in_tangent;
			key.outTangent=out_tangent;
			newcurve.AddKey(key);
		}
		return newcurve;
	}

	/// <summary>
	/// Returns layered Perlin noise for one point, shifted and scaled by `current_layer`'s zoom and
	/// offset. Each sample coordinate equals x/frequency + offset + 50.
	/// </summary>
	public float perlin_noise( float x, float y, float offset_x, float offset_y, float frequency, float octaves, float detail_strength )
	{
		float 											val;
		float 											freq;
        frequency *= current_layer.zoom;
		offset_x += current_layer.offset.x;
		offset_y += current_layer.offset.y;

		val = Mathf.PerlinNoise( ( x + frequency * ( offset_x + 50f ) ) / frequency, ( y + frequency * ( offset_y + 50f ) ) / frequency );
       	// Extra octaves start at twice the base frequency, and `freq` is then multiplied by
       	// `detail_strength`. With detail 2 and octaves 3, two extra layers are added at
       	// frequencies 2 and 4, with weights 0.5 and 0.25.
       	freq = 2;
		
		for( float i = 1 ; i < octaves ; i++ )
		{
			// Subtracting 0.5 centres each extra octave on zero, so detail adds and removes height
			// around the base value without shifting its average.
			val += ( Mathf.PerlinNoise( ( x + frequency * ( offset_x + 50f ) ) / ( frequency / freq ), ( y + frequency * ( offset_y + 50f ) ) / ( frequency / freq ) ) - 0.5f ) * ( 1f / freq );
			freq *= detail_strength;
		}
		return val;
	}

	/// <summary>
	/// Maps `number` linearly onto start..end without clamping. For example, 0.25 with 10 and 20
	/// gives 12.5, while 1.5 gives 25.
	/// </summary>
	public float clamp_range( float number, float start, float end)
	{
		float result;
		
		result = ( ( end - start ) * number ) + start;
		return result;
	}

	/// <summary>
	/// Generates Perlin noise from `heightmap_tool` settings. Image mode samples a
	/// `resolution`-sized area every `step` units into a preview_resolution-square colour array.
	/// Raw mode with `save` writes every sample as a 16-bit height. Raw without `save` does
	/// nothing.
	/// </summary>
	public void create_perlin(int preview_resolution, int resolution, export_mode_enum mode, bool save)
	{
		Color[] 										map=null;
		Color 											color;
		float 											step;
		int 											octave;
		float 											x;
		float 											z;
		float 											octave_scale;
		int 											pos;
		int 											arrmax;
		float 											freq;

		// Example: resolution 1024 with a preview of 256 gives step 4, so every fourth coordinate
		// is sampled.
		step=(float)resolution/preview_resolution;
		octave=0;
		x=0;
		z=0;
		octave_scale=0;
		pos=0;
		arrmax=preview_resolution*preview_resolution;
		freq=heightmap_tool.perlin.frequency;

		if(mode==export_mode_enum.Image)
		{
			if(mode==export_mode_enum.Image)
			{
				map=new Color[arrmax];
			}
			// Only r, g and b are set below, so alpha keeps the value from new Color(), which is
			// 0.
			color= new Color();
			for(x=0;x<resolution;x+=step)
			{
				for(z=0;z<resolution;z+=step)
				{
					// first (base) perlin noise function.
					color[0]=Mathf.PerlinNoise( (-(resolution/2)+z+freq*(heightmap_tool.perlin.offset.x+5000f))/freq , (-(resolution/2)+x+freq*(heightmap_tool.perlin.offset.y+5000f))/freq );
		            // Unlike `perlin_noise`, the octave scale here always doubles: each octave has
		            // twice the frequency and half the weight.
		            octave_scale=2;
					
					for(octave=1;octave<heightmap_tool.perlin.octaves;octave++)
					{
						color[0]+=(Mathf.PerlinNoise((-(resolution/2)+z+freq*(heightmap_tool.perlin.offset.x+5000f))/(freq/octave_scale) , (-(resolution/2)+x+freq*(heightmap_tool.perlin.offset.y+5000f))/(freq/octave_scale))-0.5f)*(1f/octave_scale);
						octave_scale*=2;
					}

					color[1]=color[0];
					color[2]=color[0];

					// The x step gives the row and the z step the column. Float steps can land one
					// past the end, so the index is clamped to the last element.
					pos=(int)(z/step+x/step*preview_resolution);
					if(pos>arrmax-1)
					{
						pos=arrmax-1;
					}
					map[pos]=color;
				}
			}
			if(save)
			{
				// SetPixels needs an array matching the texture's pixel count, so the output
				// texture is resized first. The preview texture must already be preview_resolution
				// square.
				if(preview_resolution!=heightmap_tool.output_texture.width)
				{
					heightmap_tool.output_texture.Resize (preview_resolution,preview_resolution);
				}
				heightmap_tool.output_texture.SetPixels (map);
				heightmap_tool.output_texture.Apply ();
			}
			else
			{
				heightmap_tool.preview_texture.SetPixels (map);
				heightmap_tool.preview_texture.Apply ();
			}
		}	
		else if(mode==export_mode_enum.Raw && save)
		{
			// Two bytes per sample for a resolution-square grid.
			heightmap_tool.raw_save_file.bytes=new byte[resolution*resolution*2];
			int 										b,loc=0;
			int 										low;
			int 										high;
			ushort 										val;
			float 										tmp=0;

			if(heightmap_tool.raw_save_file.mode==raw_mode_enum.Mac)
			{
				for(z=0;z<resolution;z++)
				{
					for(x=0;x<resolution;x++)
					{
						tmp=Mathf.PerlinNoise( (z+heightmap_tool.perlin.offset.x+1000000)/heightmap_tool.perlin.frequency , (x+heightmap_tool.perlin.offset.y+1000000)/heightmap_tool.perlin.frequency );
			            octave_scale=2;
						for(b=1;b<heightmap_tool.perlin.octaves;b++)
						{
							tmp+=(Mathf.PerlinNoise((z+heightmap_tool.perlin.offset.x+1000000)/(heightmap_tool.perlin.frequency/octave_scale) , (x+heightmap_tool.perlin.offset.y+1000000)/(heightmap_tool.perlin.frequency/octave_scale))-0.5f)*(1f/octave_scale);
							octave_scale*=2;
						}
						
						// The noise is shaped by `precurve`, then scaled to the 16-bit range and
						// clamped to 0..65535 before the cast.
						tmp=heightmap_tool.perlin.precurve.curve.Evaluate(tmp)*65535f;

						//clamp
						if(tmp<0)
						{
							tmp=0;
						}
						if(tmp>65535)
						{
							tmp=65535;
						}

						val=(ushort)tmp;
						
						// Splits the sample into bytes. For example, 4660 gives high 18 and low
						// 52. Mac mode writes high first (big-endian), Windows low first. Any
						// other mode leaves all bytes zero.
						high = val >> 8;
						low = val - (high * 256);			
						heightmap_tool.raw_save_file.bytes[loc++] = (byte)high;	
						heightmap_tool.raw_save_file.bytes[loc++] = (byte)low;	
					}
				}
			}
			else
			{
				if(heightmap_tool.raw_save_file.mode==raw_mode_enum.Windows)
				{
					for(z=0;z<resolution;z++)
					{
						for(x=0;x<resolution;x++)
						{
							tmp=Mathf.PerlinNoise( (z+heightmap_tool.perlin.offset.x+1000000)/heightmap_tool.perlin.frequency , (x+heightmap_tool.perlin.offset.y+1000000)/heightmap_tool.perlin.frequency );
				            octave_scale=2;
							for(b=1;b<heightmap_tool.perlin.octaves;b++)
							{
								tmp+=(Mathf.PerlinNoise((z+heightmap_tool.perlin.offset.x+1000000)/(heightmap_tool.perlin.frequency/octave_scale) , (x+heightmap_tool.perlin.offset.y+1000000)/(heightmap_tool.perlin.frequency/octave_scale))-0.5f)*(1f/octave_scale);
								octave_scale*=2;
							}
							
							tmp=heightmap_tool.perlin.precurve.curve.Evaluate(tmp)*65535f;
							
							//clamp
							if(tmp<0)
							{
								tmp=0;
							}
							if(tmp>65535)
							{
								tmp=65535;
							}
							
							val=(ushort)tmp;

							high = val >> 8;
							low = val - (high * 256);							
							heightmap_tool.raw_save_file.bytes[loc++] = (byte)low;	
							heightmap_tool.raw_save_file.bytes[loc++] = (byte)high;	
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Prepares a pattern run and must be called before `generate_pattern`. It optionally blacks
	/// out the output texture without calling Apply. It then resets each pattern's placement list
	/// and flag, sums `place_max` into `place_total`, and sizes each tile by integer division. For
	/// example, a 512-wide texture with count_x 4 gives tiles 128 wide.
	/// </summary>
	public bool generate_pattern_start()
	{
		bool 												result;

		if(pattern_tool.clear)
		{
			for(int cnt=0;cnt<pattern_tool.output_texture.height;cnt++)
			{
				for(int cnt2=0;cnt2<pattern_tool.output_texture.width;cnt2++)
				{
            		pattern_tool.output_texture.SetPixel(cnt2,cnt, new Color(0,0,0));
				}
			}
		}
		
		pattern_tool.place_total=0;

		for(int ctr=0;ctr<pattern_tool.patterns.Count;ctr++)
		{

			// Returns false at the first pattern without an input texture. Patterns after it are
			// then not reset.
			if(!pattern_tool.patterns[ctr].input_texture)
			{
				result=false;
				return result;
			}
			pattern_tool.patterns[ctr].pattern_placed.Clear();
			pattern_tool.patterns[ctr].placed_max=false;
			pattern_tool.place_total=pattern_tool.place_total+pattern_tool.patterns[ctr].place_max;
			pattern_tool.patterns[ctr].width =pattern_tool.patterns[ctr].input_texture.width/pattern_tool.patterns[ctr].count_x;
			pattern_tool.patterns[ctr].height=pattern_tool.patterns[ctr].input_texture.height/pattern_tool.patterns[ctr].count_y;

		}
		result=true;
		return result;
	}

	/// <summary>
	/// Places one tile per call and returns true once no active pattern is still below its maximum,
	/// so callers loop until true. Returning early when none are eligible keeps the random choice
	/// in `pick_pattern` from looping forever.
	/// </summary>
	public bool generate_pattern()
	{
		bool												result;

		result=true;
		if(!pattern_tool.patterns.Exists(p=>p.active && !p.placed_max)) return result;
		pick_pattern();
		draw_pattern();
		for(int ctr=0;ctr<pattern_tool.patterns.Count;ctr++)
		{
			if(!pattern_tool.patterns[ctr].placed_max && pattern_tool.patterns[ctr].active)
			{
				result=false;
			}
		}
		return result;
	}
	/// <summary>
	/// Chooses, at random, an active pattern that has not reached its maximum and stores it as
	/// `current_pattern` for `draw_pattern`. Integer Random.Range excludes its upper bound, so the
	/// cell index runs from 0 to count-1. Rotation, the cell's pixel origin, half sizes and scale
	/// are set on the chosen pattern.
	/// </summary>
	public void pick_pattern()
	{
		int 												pattern_index;
		
		pattern_index=0;
		do
		{
			pattern_index=UnityEngine.Random.Range(0,pattern_tool.patterns.Count);
		}while(pattern_tool.patterns[pattern_index].placed_max || !pattern_tool.patterns[pattern_index].active );
		
		pattern_tool.current_pattern= pattern_tool.patterns[pattern_index];
		pattern_tool.current_pattern.current_x=UnityEngine.Random.Range(0,pattern_tool.current_pattern.count_x);
		pattern_tool.current_pattern.current_y=UnityEngine.Random.Range(0,pattern_tool.current_pattern.count_y);
		pattern_tool.current_pattern.rotation= UnityEngine.Random.Range(pattern_tool.current_pattern.rotation_start,pattern_tool.current_pattern.rotation_end);
		
		pattern_tool.current_pattern.width2=pattern_tool.current_pattern.width/2f;
		pattern_tool.current_pattern.height2=pattern_tool.current_pattern.height/2f;
		pattern_tool.current_pattern.start_x=pattern_tool.current_pattern.current_x*pattern_tool.current_pattern.width;
		pattern_tool.current_pattern.start_y=pattern_tool.current_pattern.current_y*pattern_tool.current_pattern.height;
		
		// Scale is the reciprocal of a random size factor, and y copies x, so tiles scale
		// uniformly. A factor of 2 gives scale 0.5, which halves the source step and doubles the
		// drawn size.
		pattern_tool.current_pattern.scale.x=1/UnityEngine.Random.Range(pattern_tool.current_pattern.scale_start.x,pattern_tool.current_pattern.scale_end.x);
		
		
		float 												rangemax;
		float 												len;
		float 												per1;
		float 												per2;
		float 												dif;
		
		rangemax=pattern_tool.current_pattern.scale_end.x-pattern_tool.current_pattern.scale_start.x;
		len=pattern_tool.current_pattern.scale.x-pattern_tool.current_pattern.scale_start.x;
		per1=len/rangemax*100f;
		
		pattern_tool.current_pattern.scale.y=pattern_tool.current_pattern.scale.x;
		rangemax=pattern_tool.current_pattern.scale_end.y-pattern_tool.current_pattern.scale_start.y;
		len=pattern_tool.current_pattern.scale.y-pattern_tool.current_pattern.scale_start.y;
		per2=len/rangemax*100f;
		
		dif=Mathf.Abs(per1-per2);
	}
	
	/// <summary>
	/// Stamps `current_pattern` once at a random position on the output texture. If its placement
	/// count has reached `place_max`, it only sets `placed_max`, so the pattern is marked finished
	/// on the call after its last placement.
	/// </summary>
	public void draw_pattern()
	{
		Vector2 											topos;
		Vector2 											frompos;
		Color												color;
		bool												draw_pixel;
		Color												previewcolor;
		
		if(pattern_tool.current_pattern.pattern_placed.Count>=pattern_tool.current_pattern.place_max)
		{
			pattern_tool.current_pattern.placed_max=true;
		}
		else
		{
			topos = new Vector2(0,0);		
			color = new Color();
			previewcolor = new Color();
			frompos = new Vector2 (0,0);
			
			// The lower bound is minus the tile size, so tiles can start partly off the left or
			// bottom edge.
			topos.x=UnityEngine.Random.Range(-(float)pattern_tool.current_pattern.width,(float)pattern_tool.output_texture.width);
			topos.y=UnityEngine.Random.Range(-(float)pattern_tool.current_pattern.height,(float)pattern_tool.output_texture.height);
			
			// The loops cover one and a half tiles in source pixels, stepping by scale.
			// Destination pixels advance by one per step, so scale 0.5 spreads each source pixel
			// over two destination pixels.
			for(float yctr=0;yctr<((pattern_tool.current_pattern.height+pattern_tool.current_pattern.height2));yctr+=pattern_tool.current_pattern.scale.y)
			{
				for(float xctr=0;xctr<(pattern_tool.current_pattern.width+pattern_tool.current_pattern.width2);xctr+=pattern_tool.current_pattern.scale.x)
				{
					Vector2 									dest= new Vector2();
					
					dest.x=xctr/pattern_tool.current_pattern.scale.x+topos.x;
					dest.y=yctr/pattern_tool.current_pattern.scale.y+topos.y;
					
					
					if(dest.x<pattern_tool.output_resolution.x && dest.y <pattern_tool.output_resolution.y && dest.x>=0 &&dest.y>=0)
					{
						
						frompos.x=xctr+pattern_tool.current_pattern.start_x- pattern_tool.current_pattern.width2/2;
						frompos.y=yctr+pattern_tool.current_pattern.start_y- pattern_tool.current_pattern.height2/2;
						
						// The source position is passed to `calc_rotation_pixel` with the cell
						// centre and the chosen rotation. Only results that stay inside the tile's
						// cell are drawn.
						frompos=calc_rotation_pixel( frompos.x,frompos.y,pattern_tool.current_pattern.start_x+(float)pattern_tool.current_pattern.width/2,pattern_tool.current_pattern.start_y+(float)pattern_tool.current_pattern.height/2 , pattern_tool.current_pattern.rotation );
						
						if(frompos.x-pattern_tool.current_pattern.start_x>=0 && frompos.x-pattern_tool.current_pattern.start_x<=pattern_tool.current_pattern.width && 
						   frompos.y-pattern_tool.current_pattern.start_y>=0 && frompos.y-pattern_tool.current_pattern.start_y<=pattern_tool.current_pattern.height )
						{
							// The texel is tinted by the pattern colour, then its RGB is scaled by
							// strength, while alpha keeps only the tint.
							color= pattern_tool.current_pattern.input_texture.GetPixel((int)(frompos.x),(int)(frompos.y))*pattern_tool.current_pattern.color;
							color[0]=color[0]*pattern_tool.current_pattern.strength;
							color[1]=color[1]*pattern_tool.current_pattern.strength;
							color[2]=color[2]*pattern_tool.current_pattern.strength;
							previewcolor= pattern_tool.output_texture.GetPixel((int)(dest.x),(int)(dest.y));
							draw_pixel=false;							
							
							// A pixel is drawn if any range accepts it, with inverted ranges
							// accepting colours outside themselves. A pattern with no ranges draws
							// nothing.
							for(int n2=0;n2<pattern_tool.current_pattern.precolor_range.color_range.Count;n2++)
							{
								Color 							colorstart;
								Color 							colorend;
								
								colorstart=pattern_tool.current_pattern.precolor_range.color_range[n2].color_start;
								colorend=pattern_tool.current_pattern.precolor_range.color_range[n2].color_end;
								if(color_in_range(color,colorstart,colorend))
								{
									if(!pattern_tool.current_pattern.precolor_range.color_range[n2].invert)
									{
										draw_pixel=true;
									}
								}
								else
								{
									if(pattern_tool.current_pattern.precolor_range.color_range[n2].invert)
									{
										draw_pixel=true;
									}
								}
								
							}

							// Combines the tile colour with the pixel already in the output. Max
							// and min keep the tile colour but cancel the draw when every channel
							// is below (max) or above (min) the existing one.
							switch(pattern_tool.current_pattern.output)
							{
							case condition_output_enum.add:
							{
								color=color+previewcolor;
								break;
							}
							case condition_output_enum.subtract:
							{
								color=previewcolor-color;
								break;
							}							
							case condition_output_enum.multiply:
							{
								color=previewcolor*color;
								break;
							}							
							case condition_output_enum.divide:
							{
								color[0]=previewcolor[0]/color[0];
								color[1]=previewcolor[1]/color[1];
								color[2]=previewcolor[2]/color[2];
								break;
							}							
							case condition_output_enum.difference:
							{
								color[0]=Mathf.Abs(previewcolor[0]-color[0]);
								color[1]=Mathf.Abs(previewcolor[1]-color[1]);
								color[2]=Mathf.Abs(previewcolor[2]-color[2]);
								break;
							}	
							case condition_output_enum.average:
							{
								color=(color+previewcolor)/2f;
								break;
							}						
							case condition_output_enum.max:
							{
								if(color[0]<previewcolor[0] && color[1]<previewcolor[1] && color[2]<previewcolor[2])
								{
									draw_pixel=false;
								}							
								break;
							}							
							case condition_output_enum.min:
							{
								if(color[0]>previewcolor[0] && color[1]>previewcolor[1] && color[2]>previewcolor[2])
								{
									draw_pixel=false;
								}							
								break;
							}
							
							}
							if(draw_pixel)
							{
								 pattern_tool.output_texture.SetPixel((int)(dest.x),(int)(dest.y), color);	
							}
						}
					}
				}
			}
			// Records the placement; its count is what `place_max` is compared with. Changes reach
			// the GPU only when the caller applies the texture.
			pattern_tool.current_pattern.pattern_placed.Add(topos);
		}
	}	

	/// <summary>
	/// Truncates toward zero, so 2.7 gives 2 and -2.7 gives -2.
	/// </summary>
	public float calc_floor(float number)
	{
		int 												nn;
		nn=(int)number;
		return (float)nn;
	}

	/// <summary>
	/// Rescales each alphamap sample so its layer weights add up to 1. For example, weights 0.2 and
	/// 0.6 become 0.25 and 0.75. The result is written back to the terrain and kept in
	/// `preterrain1.map`.
	/// </summary>
	public void normalize_splat(terrain_class preterrain1)
	{
		int 												splat_count;
		
		splat_count=preterrain1.terrain.terrainData.splatPrototypes.Length;
		
		preterrain1.map=preterrain1.terrain.terrainData.GetAlphamaps( 0,0, preterrain1.terrain.terrainData.alphamapResolution, preterrain1.terrain.terrainData.alphamapResolution );
		float 												sum;
		// The loops use `splatmap_resolution`, not the alphamap resolution just read, so that
		// field must not exceed it.
		for( int i = 0; i < preterrain1.splatmap_resolution; i++ )
		{
			for (int j = 0; j < preterrain1.splatmap_resolution; j++)
			{
				// Calculate sum to normalize
				sum = 0;
				for (int k = 0; k < splat_count; k++)
				{
					
					sum += preterrain1.map[ j, i, k ];
				}
				// Set value back into alphamap
				for (int k = 0; k < splat_count; k++)
				{
					
					preterrain1.map[ j, i, k ] = preterrain1.map[ j, i, k ] / sum;
				}
			}
		}
		preterrain1.terrain.terrainData.SetAlphamaps(0,0,preterrain1.map);
	}

}
