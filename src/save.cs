/*
 * Computes normals and tangents for vertices on the right, top and bottom edges of square tile
 * meshes, taking the vertices just past each seam from the neighbouring tile. It also links every
 * terrain tile to its eight grid neighbours by tile coordinates, and reads 16-bit raw heightmap
 * files referenced by filters and subfilters. set_terrains_neighbor fills the neighbor and index
 * fields that the border methods use to pick entries in the vertex list, so it has to run first,
 * and the vertex list has to follow the order of the terrains list. load_raw_heightmaps walks
 * every prelayer, layer and filter and passes each filter to load_raw_subfilter. Both share the
 * raw_files list and its loaded flags, so each file is read once. The small serializable classes
 * at the end hold tool, tile and tree settings.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public partial class terraincomposer_save : MonoBehaviour {
	
	//projection on side two point
	public normal_class calc_normal_border_right(terrain_class preterrain1,float space, List<vertex_class> vertex,int y,int resolution,Vector3 size){
		// Builds the normal at v5, the last column of row y, from up to eight triangles fanned
		// around it. v0, v1 and v7 are one column in, v4 and v3 sit in the last column at rows y-1
		// and y+1, and v2, v6 and v8 come from the right neighbour. The tangent comes from the
		// height difference across v5.
		normal_class temp_normal_class=new normal_class();
		Vector3 v5=Vector3.zero; 
		Vector3 v1=Vector3.zero; 
		Vector3 v2=Vector3.zero; 
		Vector3 v0=Vector3.zero; 
		Vector3 v3=Vector3.zero;
		Vector3 v4=Vector3.zero;
		Vector3 v6=Vector3.zero;
		Vector3 v7=Vector3.zero;
		Vector3 v8=Vector3.zero;
		
		// A triangle is added only when all of its guarding flags are true. Here only the
		// right-neighbour flags can be cleared, so the four triangles made from this tile's own
		// vertices are always used and n is at least 4.
		bool v2_v5=true;
		bool v5_v3=true;
		bool v4_v2=true;
		bool v3_v8=true;
		bool v5_v6=true;
		bool v6_v8=true;
		bool v7_v4=true;
		
		Vector3 normal_flat=Vector3.zero;
		
		float calc_y1=0;
		float calc_y2=0;
		float n=0;
		
		// Column 1 of the right neighbour, shifted by one tile width in x, gives the vertices just
		// past the seam. Without that neighbour v2, v6 and v8 stay zero, and the cleared flags
		// exclude every triangle that touches them.
		if(preterrain1.neighbor.right>-1){
			v2=vertex[preterrain1.neighbor.right].vertices[1+(y-1)*resolution]+new Vector3(size.x,0,0); 
			v6=vertex[preterrain1.neighbor.right].vertices[1+(y)*resolution]+new Vector3(size.x,0,0); 
			v8=vertex[preterrain1.neighbor.right].vertices[1+(y+1)*resolution]+new Vector3(size.x,0,0); 
		}else{
			v5_v3=false;
			v5_v6=false;
			v6_v8=false;
		}
		// Vertices are stored row by row as column + row*resolution, so resolution-1 is the last
		// column. y must lie between 1 and resolution-2, or row y-1 or y+1 falls outside the
		// vertex data. For resolution 5 and y 2, v5 is index 14, v0 is 13, v4 is 9 and v3 is 19.
		v1=vertex[preterrain1.index].vertices[resolution-2+(y-1)*resolution];
		v4=vertex[preterrain1.index].vertices[resolution-1+(y-1)*resolution];
		v7=vertex[preterrain1.index].vertices[resolution-2+(y+1)*resolution];
		v3=vertex[preterrain1.index].vertices[resolution-1+(y+1)*resolution];
		
		v5=vertex[preterrain1.index].vertices[resolution-1+(y)*resolution];
		v0=vertex[preterrain1.index].vertices[resolution-2+(y)*resolution];
		
		
		// Each term is the cross product of two edges leaving v5, so larger triangles weigh more.
		// The sum is then divided by n, normalized, and its y component is negated.
		if(v2_v5&&v4_v2){
		normal_flat=Vector3.Cross(v1-v5,v4-v5);
		n=n+1;
		}
		if(v4_v2&&v5_v6){
		normal_flat+=Vector3.Cross(v4-v5,v2-v5);
		n=n+1;
		}
		if(v2_v5){
		normal_flat+=Vector3.Cross(v0-v5,v1-v5);
		n=n+1;
		}
		if(v5_v6&&v5_v3){
		normal_flat+=Vector3.Cross(v2-v5,v6-v5);
		n=n+1;
		}
		if(v7_v4){
		normal_flat+=Vector3.Cross(v7-v5,v0-v5);
		n=n+1;
		}
		if(v5_v3&&v6_v8){
		normal_flat+=Vector3.Cross(v6-v5,v8-v5);
		n=n+1;
		}
		if(v7_v4&&v3_v8){
		normal_flat+=Vector3.Cross(v3-v5,v7-v5);
		n=n+1;
		}
		if(v6_v8&&v3_v8){
		normal_flat+=Vector3.Cross(v8-v5,v3-v5);
		n=n+1;
		}
		
		normal_flat=(normal_flat/n).normalized;
		normal_flat.y*=-1;
		
		temp_normal_class.normal=normal_flat;
		

		
		
		// The rise is the height one column past the seam (v6), or v5's own height when there is
		// no right neighbour, minus the height one column in (v0). With space 2, v0.y 1 and v6.y
		// 3, the vector (-2, 2, 0, -2) normalizes to about (-0.577, 0.577, 0, -0.577); w takes
		// part in the normalization.
		calc_y1=v0.y;
		if(v5_v3){calc_y2=v6.y;}else{calc_y2=v5.y;}
		temp_normal_class.tangent=new Vector4(-space,calc_y2-calc_y1,0,-space).normalized;
		
		
		return temp_normal_class;
	}//end function
	
	//projection on side top
	public normal_class calc_normal_border_top(terrain_class preterrain1,float space,List<vertex_class> vertex,int x,int resolution,Vector3 size){
		// Same fan as the right border, centred on v0 at column x of the last row. v2 and v5 come
		// from column x-1, v1 and v3 from column x+1, v4 from row resolution-2, and v7, v6 and v8
		// from row 1 of the top neighbour at columns x-1, x and x+1.
		normal_class temp_normal_class=new normal_class();
		Vector3 v5=Vector3.zero; 
		Vector3 v1=Vector3.zero; 
		Vector3 v2=Vector3.zero; 
		Vector3 v0=Vector3.zero; 
		Vector3 v3=Vector3.zero;
		Vector3 v4=Vector3.zero;
		Vector3 v6=Vector3.zero;
		Vector3 v7=Vector3.zero;
		Vector3 v8=Vector3.zero;
		
		bool v2_v5=true;
		bool v5_v3=true;
		bool v4_v2=true;
		bool v3_v8=true;
		bool v5_v6=true;
		bool v6_v8=true;
		bool v7_v4=true;
		
		
		
		Vector3 normal_flat=Vector3.zero;
		
		float calc_y1=0;
		float calc_y2=0;
		float n=0;
		
		
		
	   // There are three cases. At x = resolution-1 the x+1 column comes from the right
	   // neighbour's column 1 and the diagonal from top_right. At x = 0 the x-1 column comes from
	   // the left neighbour's column resolution-2 and the diagonal from top_left. Any other x
	   // reads both side columns from this tile.
	   if(x+1>resolution-1){
			if(preterrain1.neighbor.right>-1){
				// The size.x offset places the right neighbour's vertices one tile width past this
				// tile. top_right's index resolution+1 is row 1, column 1, and is shifted by both
				// size.x and size.z.
				v3=vertex[preterrain1.neighbor.right].vertices[1+resolution*(resolution-1)]+new Vector3(size.x,0.0f,0);
				v1=vertex[preterrain1.neighbor.right].vertices[1+resolution*(resolution-2)]+new Vector3(size.x,0.0f,0);
				
				if(preterrain1.neighbor.top_right>-1){
					 v8=vertex[preterrain1.neighbor.top_right].vertices[resolution+1]+new Vector3(size.x,0.0f,size.z);
				}else{
					// Without top_right, v8 is unread and v5_v6 is cleared; both triangles that
					// use v8 require that flag.
					v5_v6=false;
				}
				
			}else{
				v5_v3=false;
				v3_v8=false;
				v5_v6=false;
			}
			 
			if(preterrain1.neighbor.top>-1){
				// Row 1 of the top neighbour, shifted by size.z, gives the vertices just beyond
				// the top seam.
				v7=vertex[preterrain1.neighbor.top].vertices[x-1+resolution]+new Vector3(0,0,size.z);
				v6=vertex[preterrain1.neighbor.top].vertices[x+resolution]+new Vector3(0,0,size.z);
			}else{
				v7_v4=false;
				v6_v8=false;
			}
			
			v2=vertex[preterrain1.index].vertices[x-1+resolution*(resolution-2)];
			v5=vertex[preterrain1.index].vertices[x-1+resolution*(resolution-1)];
			
			
		}else if(x-1<0){
			// At x = 0 the left neighbour's column resolution-2 gives v2 and v5, shifted back by
			// one tile width. top_left's row 1, column resolution-2 gives v7.
			if(preterrain1.neighbor.left>-1){
				v2=vertex[preterrain1.neighbor.left].vertices[resolution-2+resolution*(resolution-2)]+new Vector3(size.x*-1,0.0f,0);
				v5=vertex[preterrain1.neighbor.left].vertices[resolution-2+resolution*(resolution-1)]+new Vector3(size.x*-1,0.0f,0);
				if(preterrain1.neighbor.top_left>-1){
					v7=vertex[preterrain1.neighbor.top_left].vertices[resolution-2+resolution]+new Vector3(size.x*-1,0.0f,size.z);
				}else{
					v7_v4=false;
				}
			}else{
				v2_v5=false;
				v4_v2=false;
				v7_v4=false;
			}
			
			if(preterrain1.neighbor.top>-1){
				v6=vertex[preterrain1.neighbor.top].vertices[x+resolution]+new Vector3(0,0,size.z);
				v8=vertex[preterrain1.neighbor.top].vertices[x+1+resolution]+new Vector3(0,0,size.z);
			}else{
				v6_v8=false;
				v5_v6=false;
			}
			
			
			v1=vertex[preterrain1.index].vertices[x+1+resolution*(resolution-2)];
			v3=vertex[preterrain1.index].vertices[x+1+resolution*(resolution-1)];
			
		}else{

		if(preterrain1.neighbor.top>-1){
			v7=vertex[preterrain1.neighbor.top].vertices[x-1+resolution]+new Vector3(0,0,size.z);
			v6=vertex[preterrain1.neighbor.top].vertices[x+resolution]+new Vector3(0,0,size.z);
			v8=vertex[preterrain1.neighbor.top].vertices[x+1+resolution]+new Vector3(0,0,size.z);
		}else{
			v7_v4=false;
			v6_v8=false;
			v5_v6=false;
		}
			v2=vertex[preterrain1.index].vertices[x-1+resolution*(resolution-2)];
			v1=vertex[preterrain1.index].vertices[x+1+resolution*(resolution-2)];
			v5=vertex[preterrain1.index].vertices[x-1+resolution*(resolution-1)];
			v3=vertex[preterrain1.index].vertices[x+1+resolution*(resolution-1)];
		}
		
		// v0 is the shaded vertex and v4 sits in the same column in row resolution-2. For
		// resolution 5 and x 2 they are indices 22 and 17.
		v0=vertex[preterrain1.index].vertices[x+resolution*(resolution-1)];
		v4=vertex[preterrain1.index].vertices[x+resolution*(resolution-2)];
		
		// Eight triangles fan around v0, and each is kept only when all of its guarding flags are
		// true. n counts the kept triangles for the average.
		if(v2_v5&&v2_v5){
		normal_flat=Vector3.Cross(v2-v0,v4-v0);
		n=n+1;
		}
		if(v5_v3){
		normal_flat+=Vector3.Cross(v4-v0,v1-v0);
		n=n+1;
		}
		if(v2_v5&&v4_v2){
		normal_flat+=Vector3.Cross(v5-v0,v2-v0);
		n=n+1;
		}
		if(v5_v3&&v3_v8){
		normal_flat+=Vector3.Cross(v1-v0,v3-v0);
		n=n+1;
		}
		if(v7_v4&&v4_v2){
		normal_flat+=Vector3.Cross(v7-v0,v5-v0);
		n=n+1;
		}
		if(v3_v8&&v5_v6){
		normal_flat+=Vector3.Cross(v3-v0,v8-v0);
		n=n+1;
		}
		if(v7_v4&&v6_v8){
		normal_flat+=Vector3.Cross(v6-v0,v7-v0);
		n=n+1;
		}
		if(v5_v6&&v6_v8){
		normal_flat+=Vector3.Cross(v8-v0,v6-v0);
		n=n+1;
		}
		
		normal_flat=(normal_flat/n).normalized;
		normal_flat.y*=-1;
		temp_normal_class.normal=normal_flat;

		
		// The rise is the border-row height at column x+1 minus the height at column x-1. v0.y
		// stands in for a side that could not be read; at x = 0 with no left neighbour, calc_y1
		// falls back to v0.y.
		if(v4_v2){calc_y1=v5.y;}else{calc_y1=v0.y;}
		if(v3_v8){calc_y2=v3.y;}else{calc_y2=v0.y;}
		
		temp_normal_class.tangent=new Vector4(-space,calc_y2-calc_y1,0,-space).normalized;
		
		
		return temp_normal_class;
	}
	
	//projection on side bottom
	public normal_class calc_normal_border_bottom(terrain_class preterrain1,float space,List<vertex_class> vertex,int x,int resolution,Vector3 size){
		// Builds the normal for v0, at column x of row 0. v2 and v8 sit in column x-1 of rows 0
		// and 1, v5 and v3 in column x+1, and v6 in row 1. v7, v4 and v1 come from row
		// resolution-2 of the bottom neighbour at columns x-1, x and x+1, shifted by -size.z.
		normal_class temp_normal_class=new normal_class();
		Vector3 v5=Vector3.zero; 
		Vector3 v1=Vector3.zero; 
		Vector3 v2=Vector3.zero; 
		Vector3 v0=Vector3.zero; 
		Vector3 v3=Vector3.zero;
		Vector3 v4=Vector3.zero;
		Vector3 v6=Vector3.zero;
		Vector3 v7=Vector3.zero;
		Vector3 v8=Vector3.zero;
		
		bool v2_v5=true;
		bool v5_v3=true;
		bool v4_v2=true;
		bool v3_v8=true;
		bool v5_v6=true;
		bool v6_v8=true;
		bool v7_v4=true;
		
		
		
		Vector3 normal_flat=Vector3.zero;
		
		float calc_y1=0;
		float calc_y2=0;
		float n=0;
		
		
		
	   if(x+1>resolution-1){
			if(preterrain1.neighbor.right>-1){
				// At the last column, the right neighbour's column 1 in rows 0 and 1 (indices 1
				// and 1+resolution) gives v5 and v3. bottom_right's row resolution-2, column 1
				// gives v1.
				v5=vertex[preterrain1.neighbor.right].vertices[1]+new Vector3(size.x,0.0f,0);
				v3=vertex[preterrain1.neighbor.right].vertices[1+resolution]+new Vector3(size.x,0.0f,0);
				
				if(preterrain1.neighbor.bottom_right>-1){
					v1=vertex[preterrain1.neighbor.bottom_right].vertices[1+resolution*(resolution-2)]+new Vector3(size.x*1,0.0f,-size.z);
				}else{
					// Without bottom_right, v5_v6 is cleared; both triangles that use v1 require
					// it.
					v5_v6=false;
				}
				
			}else{
				v5_v6=false;
				v6_v8=false;
				v5_v3=false;
			}
			
				if(preterrain1.neighbor.bottom>-1){
				v7=vertex[preterrain1.neighbor.bottom].vertices[x-1+resolution*(resolution-2)]+new Vector3(0,0,-size.z);
				v4=vertex[preterrain1.neighbor.bottom].vertices[x+resolution*(resolution-2)]+new Vector3(0,0,-size.z);
			}else{
				v2_v5=false;
				v4_v2=false;
			}
			v8=vertex[preterrain1.index].vertices[x-1+resolution];
			v2=vertex[preterrain1.index].vertices[x-1];
			
			
		}else if(x-1<0){
			// At x = 0, v2 and v8 come from the left neighbour's column resolution-2 in rows 0 and
			// 1. v7 comes from bottom_left's row and column resolution-2, shifted by -size.x and
			// -size.z.
			if(preterrain1.neighbor.left>-1){
				v8=vertex[preterrain1.neighbor.left].vertices[resolution-2+resolution]+new Vector3(size.x*-1,0.0f,0);
				v2=vertex[preterrain1.neighbor.left].vertices[resolution-2]+new Vector3(size.x*-1,0.0f,0);
				if(preterrain1.neighbor.bottom_left>-1){
					v7=vertex[preterrain1.neighbor.bottom_left].vertices[resolution-2+resolution*(resolution-2)]+new Vector3(size.x*-1,0.0f,size.z*-1);
				}else{
					v2_v5=false;
				}
			}else{
				v2_v5=false;
				v7_v4=false;
				v3_v8=false;
			}
			if(preterrain1.neighbor.bottom>-1){
				v4=vertex[preterrain1.neighbor.bottom].vertices[x+resolution*(resolution-2)]+new Vector3(0,0,-size.z);
				v1=vertex[preterrain1.neighbor.bottom].vertices[x+1+resolution*(resolution-2)]+new Vector3(0,0,-size.z);
			}else{
				v4_v2=false;
				v5_v6=false;	
			}
			v3=vertex[preterrain1.index].vertices[x+1+resolution];
			v5=vertex[preterrain1.index].vertices[x+1];
		}else{
			
			if(preterrain1.neighbor.bottom>-1){
				v7=vertex[preterrain1.neighbor.bottom].vertices[x-1+resolution*(resolution-2)]+new Vector3(0,0,-size.z);
				v4=vertex[preterrain1.neighbor.bottom].vertices[x+resolution*(resolution-2)]+new Vector3(0,0,-size.z);
				v1=vertex[preterrain1.neighbor.bottom].vertices[x+1+resolution*(resolution-2)]+new Vector3(0,0,-size.z);
			}else{
				v2_v5=false;
				v4_v2=false;
				v5_v6=false;	
			}
			v8=vertex[preterrain1.index].vertices[x-1+resolution];
			v3=vertex[preterrain1.index].vertices[x+1+resolution];
			v2=vertex[preterrain1.index].vertices[x-1];
			v5=vertex[preterrain1.index].vertices[x+1];
		}
		
		// v0 and v6 are column x in rows 0 and 1; for resolution 5 and x 3 they are indices 3 and
		// 8.
		v0=vertex[preterrain1.index].vertices[x];
		v6=vertex[preterrain1.index].vertices[x+resolution];

		if(v2_v5&&v4_v2){
		normal_flat=Vector3.Cross(v7-v0,v4-v0);
		n=n+1;
		}
		if(v5_v6&&v4_v2){
		normal_flat+=Vector3.Cross(v4-v0,v1-v0);
		n=n+1;
		}
		if(v2_v5&&v7_v4){
		normal_flat+=Vector3.Cross(v2-v0,v7-v0);
		n=n+1;
		}
		if(v5_v6&&v6_v8){
		normal_flat+=Vector3.Cross(v1-v0,v5-v0);
		n=n+1;
		}
		if(v3_v8&&v7_v4){
		normal_flat+=Vector3.Cross(v8-v0,v2-v0);
		n=n+1;
		}
		if(v6_v8&&v5_v3){
		normal_flat+=Vector3.Cross(v5-v0,v3-v0);
		n=n+1;
		}
		if(v3_v8){
		normal_flat+=Vector3.Cross(v6-v0,v8-v0);
		n=n+1;
		}
		if(v5_v3){
		normal_flat+=Vector3.Cross(v3-v0,v6-v0);
		n=n+1;
		}
		
		normal_flat=(normal_flat/n).normalized;
		normal_flat.y*=-1;
		temp_normal_class.normal=normal_flat;

		
		
		// The rise is the row-0 height at column x+1 minus the height at x-1, falling back to v0.y
		// when v7_v4 or v6_v8 was cleared. With space 1 and v2.y equal to v5.y, the tangent is
		// (-1, 0, 0, -1) normalized, about (-0.707, 0, 0, -0.707).
		if(v7_v4){calc_y1=v2.y;}else{calc_y1=v0.y;}
		if(v6_v8){calc_y2=v5.y;}else{calc_y2=v0.y;}
		temp_normal_class.tangent=new Vector4(-space,calc_y2-calc_y1,0,-space).normalized;
		
		return temp_normal_class;
	}
	
	/// <summary>
	/// Each tile with a terrain gets, for each of the eight surrounding tile_x/tile_z positions,
	/// the terrains index of the tile found there, or -1 when search_tile returns -1. Left and
	/// right step tile_x, top is tile_z+1 and bottom is tile_z-1 (tile_z grows with z, as the tiles
	/// are placed), and the diagonals combine the two. tile_x and tile_z are cast to int before the
	/// lookup.
	/// </summary>
	public void set_terrains_neighbor(){
		int n=0;
		for(int i=0;i<terrains.Count;i++){ 
			// Entries whose terrain tests false are skipped and keep the neighbor, self and index
			// values they already had.
			if(terrains[i].terrain){
			
				n=search_tile((int)(terrains[i].tile_x-1),(int)(terrains[i].tile_z));
				if(n!=-1){terrains[i].neighbor.left=n;}else{terrains[i].neighbor.left=-1;}
			
				n=search_tile((int)terrains[i].tile_x,(int)(terrains[i].tile_z+1));
				if(n!=-1){terrains[i].neighbor.top=n;}else{terrains[i].neighbor.top=-1;}
			
				n=search_tile((int)(terrains[i].tile_x+1),(int)terrains[i].tile_z);
				if(n!=-1){terrains[i].neighbor.right=n;}else{terrains[i].neighbor.right=-1;}
				
				n=search_tile((int)(terrains[i].tile_x),(int)(terrains[i].tile_z-1));
				if(n!=-1){terrains[i].neighbor.bottom=n;}else{terrains[i].neighbor.bottom=-1;}
				
				n=search_tile((int)(terrains[i].tile_x+1),(int)(terrains[i].tile_z-1));
				if(n!=-1){terrains[i].neighbor.bottom_right=n;}else{terrains[i].neighbor.bottom_right=-1;}
				
				n=search_tile((int)(terrains[i].tile_x-1),(int)(terrains[i].tile_z-1));
				if(n!=-1){terrains[i].neighbor.bottom_left=n;}else{terrains[i].neighbor.bottom_left=-1;}
				
				n=search_tile((int)(terrains[i].tile_x+1),(int)(terrains[i].tile_z+1));
				if(n!=-1){terrains[i].neighbor.top_right=n;}else{terrains[i].neighbor.top_right=-1;}
				
				n=search_tile((int)(terrains[i].tile_x-1),(int)(terrains[i].tile_z+1));
				if(n!=-1){terrains[i].neighbor.top_left=n;}else{terrains[i].neighbor.top_left=-1;}
				
				// self and index both become the position in terrains, which the border-normal
				// methods use to pick this tile's entry in the vertex list.
				terrains[i].neighbor.self=i;
				terrains[i].index=i;
				
			
			}//end avoid exception
		}//end for
	}
	
	/// <summary>
	/// For each RawHeightmap filter reached through every prelayer and layer, each raw file is read
	/// on first use, checked for size and auto-scaled against an area. A failed or negative
	/// reference is removed from the filter, and a filter left with no files is erased from its
	/// prefilter.
	/// </summary>
	public void load_raw_heightmaps(){
		ulong loaded_length=0;
		ulong raw_length=0;

		for(int n1=0;n1<prelayers.Count;n1++){
			for(int n2=0;n2<prelayers[n1].layer.Count;n2++){
				for(int n4=0;n4<prelayers[n1].layer[n2].prefilter.filter_index.Count;n4++){
					// filter_index holds positions in the shared filter list.
					filter_class temp_filter=filter[prelayers[n1].layer[n2].prefilter.filter_index[n4]];
					
					if(temp_filter.type==condition_type_enum.RawHeightmap){
						for(int n3=0;n3<temp_filter.raw.file_index.Count;n3++){
							if(temp_filter.raw.file_index[n3]>-1){
								// loaded lives in the shared raw_files entry, so a file already
								// read for another filter skips the read and size check and goes
								// straight to auto-scaling.
								if(raw_files[temp_filter.raw.file_index[n3]].loaded==false){
									// A missing file is erased from script_base when one is set
									// and from this script, both given its position in raw_files,
									// and is then dropped from file_index.
									if(!raw_files[temp_filter.raw.file_index[n3]].exists()){ 
										if(script_base!=null){ script_base.erase_raw_file(temp_filter.raw.file_index[n3]);}
										erase_raw_file(temp_filter.raw.file_index[n3]);
										temp_filter.raw.file_index.RemoveAt(n3);
										// Stepping n3 back makes the next pass see the entry that
										// slid into the removed slot.
										n3--; 
										if(temp_filter.raw.file_index.Count==0){
											// Once its last file is gone, the filter is erased and
											// n4 is stepped back so the next filter, now in this
											// slot, is not skipped. The empty file_index then ends
											// the inner loop.
											erase_filter(n4,prelayers[n1].layer[n2].prefilter);
											n4--;
										}  
										continue;
									}
									//read
									raw_files[temp_filter.raw.file_index[n3]].bytes=File.ReadAllBytes(raw_files[temp_filter.raw.file_index[n3]].file);
									loaded_length=(ulong)(raw_files[temp_filter.raw.file_index[n3]].bytes.Length);
									// Each sample takes two bytes, so the expected size is
									// resolution.x*resolution.y*2; a 513 by 513 map must be
									// exactly 526338 bytes.
									raw_length=(ulong)(raw_files[temp_filter.raw.file_index[n3]].resolution.x*raw_files[temp_filter.raw.file_index[n3]].resolution.y*2);
									
									// Any mismatch, larger or smaller, drops the file. The log
									// estimates the real resolution as the rounded square root of
									// half the length, assuming a square map, so 524288 bytes is
									// reported as 512x512.
									if(loaded_length!=raw_length){
										Debug.Log("Prelayer"+n1+" -> Layer"+n2+" -> Filter"+n3 
										+"\nThe Raw Heightmap file '"+raw_files[temp_filter.raw.file_index[n3]].file
										+"' has a lower resolution than selected. Please check the File size. It should be X*Y*2 = "+raw_files[temp_filter.raw.file_index[n3]].resolution.x
										+"*"+raw_files[temp_filter.raw.file_index[n3]].resolution.y+"*2 = "+raw_files[temp_filter.raw.file_index[n3]].resolution.x*raw_files[temp_filter.raw.file_index[n3]].resolution.y*2
										+" Bytes ("+raw_files[temp_filter.raw.file_index[n3]].resolution.x+"*"+raw_files[temp_filter.raw.file_index[n3]].resolution.y+" resolution). "
										+"But the File size is "+raw_files[temp_filter.raw.file_index[n3]].bytes.Length+" Bytes ("
										+Mathf.Round(Mathf.Sqrt(raw_files[temp_filter.raw.file_index[n3]].bytes.Length/2))+"x"+Mathf.Round(Mathf.Sqrt(raw_files[temp_filter.raw.file_index[n3]].bytes.Length/2))+" resolution)."
										); 
										erase_raw_file(temp_filter.raw.file_index[n3]);
										temp_filter.raw.file_index.RemoveAt(n3);
										n3--; 
										if(temp_filter.raw.file_index.Count==0){
											erase_filter(n4,prelayers[n1].layer[n2].prefilter);
											n4--;
										}  
										continue;
									}
									
									// Setting loaded only after the size check means a rejected
									// file is never marked as read.
									raw_files[temp_filter.raw.file_index[n3]].loaded=true;
								}//end not loaded allready
								// Auto-scaling runs for every valid entry, whether freshly loaded
								// or not, always with terrains[0]. Prelayer 0 with an inactive
								// prearea uses that terrain's area_old; every other case uses the
								// prelayer's own area_old.
								if(n1==0 && prelayers[0].prearea.active==false){ 
									temp_filter.raw.set_raw_auto_scale(terrains[0],terrains[0].prearea.area_old,raw_files,n3);
								}else{
									temp_filter.raw.set_raw_auto_scale(terrains[0],prelayers[n1].prearea.area_old,raw_files,n3);
								}
							}else{
								// A negative entry is removed the same way as a failed file,
								// including erasing the filter when it was the last one.
								temp_filter.raw.file_index.RemoveAt(n3);
								n3--; 
								if(temp_filter.raw.file_index.Count==0){
									erase_filter(n4,prelayers[n1].layer[n2].prefilter);
									n4--;
								}  
							}
						
						}
					}//end raw
					// Subfilters are processed for every filter in the list, including filters
					// that are not RawHeightmap.
					load_raw_subfilter(temp_filter,n1,n2);
					
				}
			}
		}//end for
		
	}//end load raw
	
	/// <summary>
	/// Applies the same load, size check, auto-scale and removal steps to the subfilters of
	/// filter1. A subfilter is erased from filter1.presubfilter once its last file is removed.
	/// count_prelayer1 and count_layer1 only label the log and choose the area for auto-scaling.
	/// </summary>
	public void load_raw_subfilter(filter_class filter1,int count_prelayer1, int count_layer1){
		ulong loaded_length=0;
		ulong raw_length=0;
		
		for(int n4=0;n4<filter1.presubfilter.subfilter_index.Count;n4++){
			subfilter_class temp_subfilter=subfilter[filter1.presubfilter.subfilter_index[n4]];
			
			if(temp_subfilter.type==condition_type_enum.RawHeightmap){
			for(int n3=0;n3<temp_subfilter.raw.file_index.Count;n3++){
				if(temp_subfilter.raw.file_index[n3]>-1){
					if(raw_files[temp_subfilter.raw.file_index[n3]].loaded==false){
						if(!raw_files[temp_subfilter.raw.file_index[n3]].exists()){ 
							if(script_base!=null){ script_base.erase_raw_file(temp_subfilter.raw.file_index[n3]);}
							erase_raw_file(temp_subfilter.raw.file_index[n3]);
							temp_subfilter.raw.file_index.RemoveAt(n3);
							n3--; 
							if(temp_subfilter.raw.file_index.Count==0){
								erase_subfilter(n4,filter1.presubfilter);
								n4--;
							}  
							continue;
						}
						//read
						raw_files[temp_subfilter.raw.file_index[n3]].bytes=File.ReadAllBytes(raw_files[temp_subfilter.raw.file_index[n3]].file);
						loaded_length=(ulong)(raw_files[temp_subfilter.raw.file_index[n3]].bytes.Length);
						raw_length=(ulong)(raw_files[temp_subfilter.raw.file_index[n3]].resolution.x*raw_files[temp_subfilter.raw.file_index[n3]].resolution.y*2);
						
						if(loaded_length!=raw_length){
							Debug.Log("Prelayer"+count_prelayer1+" -> Layer"+count_layer1+" -> subfilter"+n3 
							+"\nThe Raw Heightmap file '"+raw_files[temp_subfilter.raw.file_index[n3]].file
							+"' has a lower resolution than selected. Please check the File size. It should be X*Y*2 = "+raw_files[temp_subfilter.raw.file_index[n3]].resolution.x
							+"*"+raw_files[temp_subfilter.raw.file_index[n3]].resolution.y+"*2 = "+raw_files[temp_subfilter.raw.file_index[n3]].resolution.x*raw_files[temp_subfilter.raw.file_index[n3]].resolution.y*2
							+" Bytes ("+raw_files[temp_subfilter.raw.file_index[n3]].resolution.x+"*"+raw_files[temp_subfilter.raw.file_index[n3]].resolution.y+" resolution). "
							+"But the File size is "+raw_files[temp_subfilter.raw.file_index[n3]].bytes.Length+" Bytes ("
							+Mathf.Round(Mathf.Sqrt(raw_files[temp_subfilter.raw.file_index[n3]].bytes.Length/2))+"x"+Mathf.Round(Mathf.Sqrt(raw_files[temp_subfilter.raw.file_index[n3]].bytes.Length/2))+" resolution)."
							); 
							erase_raw_file(temp_subfilter.raw.file_index[n3]);
							temp_subfilter.raw.file_index.RemoveAt(n3);
							n3--; 
							if(temp_subfilter.raw.file_index.Count==0){
								erase_subfilter(n4,filter1.presubfilter);
								n4--;
							}  
							continue;
						}
						
						raw_files[temp_subfilter.raw.file_index[n3]].loaded=true;
					}//end not loaded allready
					// Same area rule as for filters: prelayer 0 with an inactive prearea falls
					// back to terrains[0]'s area_old.
					if(count_prelayer1==0 && prelayers[0].prearea.active==false){ 
						temp_subfilter.raw.set_raw_auto_scale(terrains[0],terrains[0].prearea.area_old,raw_files,n3);
					}else{
						temp_subfilter.raw.set_raw_auto_scale(terrains[0],prelayers[count_prelayer1].prearea.area_old,raw_files,n3);
					}
				}else{
					temp_subfilter.raw.file_index.RemoveAt(n3);
					n3--; 
					if(temp_subfilter.raw.file_index.Count==0){
						erase_subfilter(n4,filter1.presubfilter);
						n4--;
					}  
				}
			
			}
			}//end type raw
			
		}
		
	}//end load raw subfilter
	public void Main(){}
}

/// <summary>
/// The constructor starts each instance as active, with a new image_class, a 512 by 512 display
/// size, scale 1 and a precolor range built from 0 and false.
/// </summary>
[System.Serializable]
public class texture_tool_class {//===
	public bool active;
	public image_class preimage;
	public Vector2 resolution_display;
	public float scale;
	public Rect rect;
	public precolor_range_class precolor_range;
	
	public texture_tool_class(){
		active=true;
		preimage=new image_class();
		resolution_display=new Vector2(512,512);
		scale=1;
		precolor_range=new precolor_range_class(0,false);
	}
	
    
}

/// <summary>
/// The two-argument constructor stores its first argument in x and its second in y; reset returns
/// both to zero.
/// </summary>
[System.Serializable]
public class tile_class {//===
	
	public int x;
	public int y;
	
	
	//tile_class constructor
	public tile_class (){
	}
	
	//tile_class constructor
	public tile_class (int x1,int y1){
		
		x=x1;
		y=y1;
	}
	
	public void reset(){
		x=0;
		y=0;
	
	}
    
}
/// <summary>
/// The field names match those of UnityEngine.TreeInstance.
/// </summary>
[Serializable]
public class treeInstance_class {//===
	public Vector3 position  ;
 	public float widthScale  ;
 	public float heightScale  ;
 	public Color color  ;
 	public Color lightmapColor  ;
 	public int prototypeIndex  ;
}
/// <summary>
/// bendFactor starts at 0.3 unless it is set.
/// </summary>
[Serializable]
public class treePrototype_class {//=======
	public GameObject prefab ;
	public Texture2D texture;
	public float bendFactor=0.3f;
	public bool foldout;
}

/// <summary>
/// The field initializers and the constructor both create empty tree_param and tree_foldout lists,
/// so a new instance starts with usable lists, and load starts true.
/// </summary>
[Serializable]
public class tree_map_class {//====
	public Rect rect;
	public bool foldout;
	public bool foldouts;
	public GameObject map;
	public bool load=true;
	public List<tree_parameter_class> tree_param=new List<tree_parameter_class>();
	public List<bool> tree_foldout=new List<bool>();
	public int treeTypes;
	
	public tree_map_class(){tree_param=new List<tree_parameter_class>();tree_foldout=new List<bool>();}
	
}
