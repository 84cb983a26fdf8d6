/*
 * Copies and saves the tool's data and edits terrains. Every copy_* method deep-copies by one
 * pattern: the object goes into a field of a temporary save_template, that GameObject is
 * instantiated, and the part is read back from the clone, so Unity's serialization builds the new
 * object graph. Filters and subfilters are shared lists that layers, trees and filters point into
 * by position. Copying them therefore appends to filter or subfilter and rewrites the indices.
 * save_loop_layer and load_loop_layer move those index graphs between the tool and a
 * save_template, recursing into object prelayers. The rest checks detail prototypes, packs floats
 * into colors, rotates points, checks heightmap resolutions and blends the heights across terrain
 * seams.
 */
using System;
using UnityEngine;

public partial class terraincomposer_save : MonoBehaviour
{
    // check if the details of the terrain match its terrain data
    public void check_synchronous_terrain_detail (terrain_class preterrain1) 
    {
        // Without a terrain or terrain data, detail_synchronous is left as it was; the method
        // returns nothing and reports only through that flag.
        if ( preterrain1.terrain && preterrain1.terrain.terrainData)
        {
            bool result = true;

            // A different prototype count fails at once, before any index is compared, so the loop
            // below can index both lists by the same d.
            if ( preterrain1.detailPrototypes.Count != preterrain1.terrain.terrainData.detailPrototypes.Length)
            {
                result = false;
            }
            else
            {
                for (int d=0; d < preterrain1.detailPrototypes.Count; d++)
                {
                    // Mesh prototypes compare the mesh and the max sizes only; min sizes are not
                    // checked in this branch.
                    if (preterrain1.detailPrototypes[d].usePrototypeMesh)
                    {
                        if (preterrain1.detailPrototypes[d].prototype != preterrain1.terrain.terrainData.detailPrototypes[d].prototype)
                        {
                            result = false;
                            break;
                        }
                        // For mesh prototypes the tool's maxWidth and maxHeight are compared with
                        // the terrain data's values minus one, so they match only when the stored
                        // value is one below the terrain's.
                        if (preterrain1.detailPrototypes[d].maxWidth != preterrain1.terrain.terrainData.detailPrototypes[d].maxWidth-1)
                        {
                            result = false;
                            break;
                        }
                        if (preterrain1.detailPrototypes[d].maxHeight != preterrain1.terrain.terrainData.detailPrototypes[d].maxHeight-1)
                        {
                            result = false;
                            break;
                        }
                    }
                    else
                    {
                        // Texture prototypes compare the texture and all four size bounds
                        // directly.
                        if (preterrain1.detailPrototypes[d].prototypeTexture != preterrain1.terrain.terrainData.detailPrototypes[d].prototypeTexture)
                        {
                            result = false;
                            break;
                        }
                        if (preterrain1.detailPrototypes[d].minWidth != preterrain1.terrain.terrainData.detailPrototypes[d].minWidth)
                        {
                            result = false;
                            break;
                        }
                        if (preterrain1.detailPrototypes[d].maxWidth != preterrain1.terrain.terrainData.detailPrototypes[d].maxWidth)
                        {
                            result = false;
                            break;
                        }
                        if (preterrain1.detailPrototypes[d].minHeight != preterrain1.terrain.terrainData.detailPrototypes[d].minHeight)
                        {
                            result = false;
                            break;
                        }
                        if (preterrain1.detailPrototypes[d].maxHeight != preterrain1.terrain.terrainData.detailPrototypes[d].maxHeight)
                        {
                            result = false;
                            break;
                        }
                    }

                    // These fields are compared for both kinds of prototype; the first difference
                    // ends the loop with result false.
                    if (preterrain1.detailPrototypes[d].noiseSpread != preterrain1.terrain.terrainData.detailPrototypes[d].noiseSpread)
                    {
                        result = false;
                        break;
                    }
                    if (preterrain1.detailPrototypes[d].healthyColor != preterrain1.terrain.terrainData.detailPrototypes[d].healthyColor)
                    {
                        result = false;
                        break;
                    }
                    if (preterrain1.detailPrototypes[d].dryColor != preterrain1.terrain.terrainData.detailPrototypes[d].dryColor)
                    {
                        result = false;
                        break;
                    }
                    if (preterrain1.detailPrototypes[d].renderMode != preterrain1.terrain.terrainData.detailPrototypes[d].renderMode)
                    {
                        result = false;
                        break;
                    }
                    if (preterrain1.detailPrototypes[d].bendFactor != preterrain1.terrain.terrainData.detailPrototypes[d].bendFactor)
                    {
                        result = false;
                        break;
                    }
                }
            }

            // Stays true only when every prototype passed every check, and also when both lists
            // are empty.
            preterrain1.detail_synchronous = result;
        }
    }
    
    
    
    public void change_terrain_detail_scale (terrain_class preterrain1) 
    {
        // Runs only when the terrain has at least as many detail prototypes as the tool, so every
        // index g exists in both; otherwise nothing changes. preterrain1.terrain must not be null.
        if (preterrain1.terrain.terrainData.detailPrototypes.Length >= preterrain1.detailPrototypes.Count)
        {
            for (int g=0; g<preterrain1.detailPrototypes.Count; g++)
            {
                // The sizes are always derived from the terrain data, not from the tool's current
                // values, so repeated calls do not compound: terrain minWidth 1 with detail_scale
                // 2 gives 2 every time.
                preterrain1.detailPrototypes[g].minWidth = preterrain1.terrain.terrainData.detailPrototypes[g].minWidth * preterrain1.detail_scale;
                preterrain1.detailPrototypes[g].maxWidth = preterrain1.terrain.terrainData.detailPrototypes[g].maxWidth * preterrain1.detail_scale;
                preterrain1.detailPrototypes[g].minHeight = preterrain1.terrain.terrainData.detailPrototypes[g].minHeight * preterrain1.detail_scale;
                preterrain1.detailPrototypes[g].maxHeight = preterrain1.terrain.terrainData.detailPrototypes[g].maxHeight * preterrain1.detail_scale;
            }
        }
    }
    
    
    
    public void set_all_terrain_details (terrain_class preterrain1)
    {
        // preterrain1.terrain must be set, because its terrain data is the source handed to every
        // other terrain below.
        set_terrain_details (preterrain1);
        
        for (int t=0; t<terrains.Count; t++)
        {
            if (terrains[t].terrain)
            {
                // preterrain1 is in terrains too, so it also receives its own prototypes and is
                // read back like the others.
                terrains[t].terrain.terrainData.detailPrototypes = preterrain1.terrain.terrainData.detailPrototypes;
                get_terrain_details (terrains[t]);
                // The green tint marks each terrain the prototypes were written to.
                terrains[t].color_terrain = new Color(0.5f,1,0.5f);
                // Run after get_terrain_details, so the flag compares the refreshed tool list with
                // the terrain data just assigned.
                check_synchronous_terrain_detail (terrains[t]);
            }
        }
    }

    //function convert float to color
    public Color convert_float_to_color (float value_float)
    {
        //convert float to color
        byte[] bytes = new byte[4];
        Color color = new Color ();
        float a = 0;
        // BitConverter gives the float's four bytes in the machine's byte order, and each byte
        // becomes one channel as byte/255. On a little-endian machine 1.0f gives bytes 0, 0, 128,
        // 63, so the color is (0, 0, 128/255, 63/255).
        bytes = BitConverter.GetBytes (value_float);
        
        a = bytes[0];
        color[0] = a / 255;
        a = bytes[1];
        color[1] = a / 255;
        a = bytes[2];
        color[2] = a / 255;
        a = bytes[3];
        color[3] = a / 255;
        
        return color;
    }

    //function convert color to float
    public float convert_color_to_float (Color color)
    {
        float value_float = new float ();

        // Each channel times 255 is cast to byte, which truncates and does not round, then the
        // four bytes are read back as a float in the machine's byte order; channels are expected
        // in 0..1.
        byte[] array = new byte[4] {(byte)(color[0] * 255), (byte)(color[1] * 255), (byte)(color[2] * 255), (byte)(color[3] * 255)};
        // Reverses convert_float_to_color: the bytes go back in channel order 0 to 3.
        value_float = BitConverter.ToSingle (array, 0);
        return value_float;
    }

    //function read scale from image
    public float get_scale_from_image (Texture2D image)
    {
        Color color_temp = new Color (0,0,0,0);

        // The float is stored in the alpha of the first four pixels of row 0, one byte each, so
        // the image must be readable and at least four pixels wide.
        color_temp[0] = image.GetPixel(0,0)[3];
        color_temp[1] = image.GetPixel(1,0)[3];
        color_temp[2] = image.GetPixel(2,0)[3];
        color_temp[3] = image.GetPixel(3,0)[3];

        return convert_color_to_float (color_temp);
    }

    //function rotate pixel around center
    public Vector2 calc_rotation_pixel (float x, float y, float xx, float yy, float rotation)
    {
        Vector2 v;
            
        // The offset from the center (xx, yy) is split into length and direction, and the
        // direction becomes an angle in 0..2π via acos and the sign of y.
        float vlengtha = x - xx;
        float vlengthb = y - yy;
        float vlength = Mathf.Sqrt(vlengtha * vlengtha + vlengthb * vlengthb);
        if (vlength != 0)
        {    
            vlengtha /= vlength;
            vlengthb /= vlength;
        }
        // With a zero offset both components stay 0, acos(0) gives π/2, and the length 0 returns
        // the center itself.
        float angle = Mathf.Acos(vlengtha);
        if (vlengthb < 0)
        {
            angle = 2 * Mathf.PI - angle;
        }
        // The rotation in degrees is subtracted, turning clockwise in x/y axes. Point (1,0) around
        // (0,0) with rotation 90 goes from angle 0 to -π/2, giving (0,-1).
        angle = angle - rotation * Mathf.PI / 180;
        vlengtha = Mathf.Cos(angle) * vlength;
        vlengthb = Mathf.Sin(angle) * vlength;
        
        v.x = vlengtha + xx;
        v.y = vlengthb + yy;

        return v; 
    }
       
    //function copy prelayer class
    public prelayer_class copy_prelayer (prelayer_class prelayer1, object copy_filter)
    {
        prelayer_class copy;

        // The temporary object only carries the prelayer through Instantiate; the copy is read
        // from the clone.
        GameObject a = new GameObject ();
        save_template save_temp = (save_template)a.AddComponent (typeof(save_template));
        save_temp.prelayer = prelayer1;
        
        //copy prelayer
        GameObject c = (GameObject)Instantiate (a);
        // Both temporary GameObjects are destroyed at once; the copied prelayer is a plain
        // serialized object and stays usable after its holder is gone.
        DestroyImmediate (a);
        save_temp = (save_template)c.GetComponent (typeof(save_template));
        copy = save_temp.prelayer;
        DestroyImmediate (c);

        //copy prefilter
        if (Boo.Lang.Runtime.RuntimeServices.ToBool (copy_filter))
        {
            for (int i=0; i<prelayer1.layer.Count; i++)
            {
                // Each layer gets its filters, and each tree gets its filters, duplicated into the
                // shared filter list through copy_prefilter. Without this the copy's indices would
                // point at the same filters as the source.
                copy.layer[i].prefilter = copy_prefilter (prelayer1.layer[i].prefilter);
                for (int t = 0; t < prelayer1.layer[i].tree_output.tree.Count; t++)
                {
                    copy.layer[i].tree_output.tree[t].prefilter = copy_prefilter (prelayer1.layer[i].tree_output.tree[t].prefilter);
                }
            }
        }
        
        return copy;
    }
    
    //function copy layergroup
    public prelayer_class copy_layergroup (prelayer_class prelayer1, int description_number, bool copy_filter)
    {
        prelayer_class copy;
        
        GameObject a = new GameObject ();
        save_template save_temp = (save_template)a.AddComponent (typeof(save_template));
        // A new empty prelayer collects only the layers of one description, not the whole source
        // prelayer.
        save_temp.prelayer = new prelayer_class (0, 0);
        
        // layer_index holds positions in prelayer1.layer, so the layers are gathered in
        // description order.
        for (int g = 0; g < prelayer1.predescription.description[description_number].layer_index.Count; g++)
        {
            save_temp.prelayer.layer.Insert (g, new layer_class());
            // The layers are copied without filters here; the filters are duplicated once below,
            // after the whole prelayer is cloned.
            save_temp.prelayer.layer[g] = copy_layer (prelayer1.layer[prelayer1.predescription.description[description_number].layer_index[g]], false, false);
        }
        
        //copy prelayer
        GameObject b = (GameObject)Instantiate (a);
        DestroyImmediate (a);
        save_temp = (save_template)b.GetComponent (typeof(save_template));
        copy = save_temp.prelayer;
        DestroyImmediate (b);
      
        //copy prefilter
        if (copy_filter)
        {
            // Filter indices of the copy still equal the source's, so copy_prefilter appends new
            // filters for them and replaces the prefilters.
            for (int i=0; i<copy.layer.Count; i++)
            {
                copy.layer[i].prefilter = copy_prefilter (copy.layer[i].prefilter);
                for (int t = 0; t < copy.layer[i].tree_output.tree.Count; t++)
                {
                    copy.layer[i].tree_output.tree[t].prefilter = copy_prefilter (copy.layer[i].tree_output.tree[t].prefilter);
                }
            }
        }
        
        return copy;
    }

    //function copy layer
    public layer_class copy_layer (layer_class layer, bool copy_filter, bool loop)
    {
        GameObject a = new GameObject ();
        save_template save_temp = (save_template)a.AddComponent (typeof(save_template));
        save_temp.layer = layer;
        
        //copy layer
        GameObject c = (GameObject)Instantiate (a);
        DestroyImmediate (a);
        save_temp = (save_template)c.GetComponent (typeof(save_template));
        layer = save_temp.layer;
        DestroyImmediate (c);
        
        //copy prefilter 
        if (copy_filter)
        {
            // Filters and tree filters of the copied layer get their own entries in the shared
            // filter list; without copy_filter they stay shared with the source layer.
            save_temp.layer.prefilter = copy_prefilter (layer.prefilter);
            for (int e = 0; e < layer.tree_output.tree.Count; e++)
            {
                save_temp.layer.tree_output.tree[e].prefilter = copy_prefilter (layer.tree_output.tree[e].prefilter);
            }
        }

        // The copy starts with no placement text; swap and select state and the layer color are
        // reset below as well.
        layer.text_placed = string.Empty;
        
        //copy loop
        if (loop)
        {
            // loop_layer is applied to the copy only when asked, after filters were duplicated.
            loop_layer (layer, 1);
        }
        
        // Resets the editor swap and select state so the copy is not part of a pending swap or
        // copy.
        layer.swap_text = "S";
        layer.swap_select = false;
        layer.copy_select = false;
        layer.color_layer = new Color(2,2,2,1);
        return layer;
    }

    // loop a layer
    public void save_loop_layer (int prelayer_number, int layer_number, int prelayer_number_save, int layer_number_save, save_template script3)
    {
        // Works on a layer already copied into script3.prelayers, whose index lists still hold the
        // tool's positions; this rewrites them to positions in script3's own lists.
        script3.prelayers[prelayer_number_save].layer[layer_number_save].swap_text = "S";
        script3.prelayers[prelayer_number_save].layer[layer_number_save].swap_select = false;
        script3.prelayers[prelayer_number_save].layer[layer_number_save].copy_select = false;
            
        // loop filter
        for (int f = 0; f < prelayers[prelayer_number].layer[layer_number].prefilter.filter_index.Count; f++)
        {
            // loop filter
            script3.filters.Add (copy_filter (filter[prelayers[prelayer_number].layer[layer_number].prefilter.filter_index[f]], false));
            // The saved layer's f-th filter index now points at the copy just appended to
            // script3.filters; filter_index lists must be as long as the source's.
            script3.prelayers[prelayer_number_save].layer[layer_number_save].prefilter.filter_index[f] = script3.filters.Count-1;
                
            // loop subfilter
            for (int s1 = 0; s1 < filter[prelayers[prelayer_number].layer[layer_number].prefilter.filter_index[f]].presubfilter.subfilter_index.Count; s1++)
            {
                // Each subfilter of that filter is copied into script3.subfilters and the saved
                // filter's index is rewritten to it, so the saved graph does not reference the
                // tool's lists.
                script3.subfilters.Add (copy_subfilter (subfilter[filter[prelayers[prelayer_number].layer[layer_number].prefilter.filter_index[f]].presubfilter.subfilter_index[s1]]));
                script3.filters[script3.filters.Count-1].presubfilter.subfilter_index[s1] = script3.subfilters.Count-1;
            }
        }
            
        // loop tree
        for (int t1 = 0; t1 < prelayers[prelayer_number].layer[layer_number].tree_output.tree.Count; t1++)
        {
            // loop filter in tree
            for (int f1 = 0; f1 < prelayers[prelayer_number].layer[layer_number].tree_output.tree[t1].prefilter.filter_index.Count; f1++)
            {
                // loop filter
                script3.filters.Add (copy_filter (filter[prelayers[prelayer_number].layer[layer_number].tree_output.tree[t1].prefilter.filter_index[f1]], false));
                // Tree filters are handled the same way, per tree and per filter, in the saved
                // layer's tree list.
                script3.prelayers[prelayer_number_save].layer[layer_number_save].tree_output.tree[t1].prefilter.filter_index[f1] = script3.filters.Count-1;
                    
                // loop subfilter
                for (int s2 = 0; s2 < filter[prelayers[prelayer_number].layer[layer_number].tree_output.tree[t1].prefilter.filter_index[f1]].presubfilter.subfilter_index.Count; s2++)
                {
                    script3.subfilters.Add (copy_subfilter (subfilter[filter[prelayers[prelayer_number].layer[layer_number].tree_output.tree[t1].prefilter.filter_index[f1]].presubfilter.subfilter_index[s2]]));
                    script3.filters[script3.filters.Count-1].presubfilter.subfilter_index[s2] = script3.subfilters.Count-1;
                }
            }   
        }
            
        // loop object
        for (int o = 0; o < prelayers[prelayer_number].layer[layer_number].object_output.@object.Count; o++)
        {
            // Only object outputs whose prelayer was created by the tool carry a prelayer to save.
            if (prelayers[prelayer_number].layer[layer_number].object_output.@object[o].prelayer_created)
            {    
                // copy prelayer of object
                script3.prelayers.Add (copy_prelayer (prelayers[prelayers[prelayer_number].layer[layer_number].object_output.@object[o].prelayer_index], false));
                // The saved object now points at its prelayer's copy in script3.prelayers.
                script3.prelayers[prelayer_number_save].layer[layer_number_save].object_output.@object[o].prelayer_index = script3.prelayers.Count-1;
                    
                for (int l = 0; l < prelayers[prelayers[prelayer_number].layer[layer_number].object_output.@object[o].prelayer_index].layer.Count; l++)
                {
                    // Recursion saves each layer of that object prelayer, with source and saved
                    // prelayers at the same layer positions.
                    save_loop_layer (prelayers[prelayer_number].layer[layer_number].object_output.@object[o].prelayer_index, l, script3.prelayers[prelayer_number_save].layer[layer_number_save].object_output.@object[o].prelayer_index, l, script3);
                }
            }   
        }
    }

    // function to select prelayers from a loaded layer
    public void load_loop_layer (int prelayer_number, int layer_number, int prelayer_number_load, int layer_number_load, save_template script3)
    {
        // loop filter
        for (int f = 0; f < script3.prelayers[prelayer_number_load].layer[layer_number_load].prefilter.filter_index.Count; f++)
        {
            // loop filter
            filter.Add (copy_filter (script3.filters[script3.prelayers[prelayer_number_load].layer[layer_number_load].prefilter.filter_index[f]], false));
            // Reverse of save_loop_layer: the filter comes from script3 and is appended to the
            // tool's filter list, and the loaded layer's index is rewritten to it.
            prelayers[prelayer_number].layer[layer_number].prefilter.filter_index[f] = filter.Count-1;
                
            // loop subfilter
            for (int s1 = 0; s1 < filter[filter.Count-1].presubfilter.subfilter_index.Count; s1++)
            {
                // The appended filter still holds script3's subfilter positions, so each is read
                // from script3.subfilters before it is overwritten with the new tool position.
                subfilter.Add (copy_subfilter (script3.subfilters[filter[filter.Count-1].presubfilter.subfilter_index[s1]]));
                filter[filter.Count-1].presubfilter.subfilter_index[s1] = subfilter.Count-1;
            }
        }
            
        // loop tree
        for (int t = 0; t < script3.prelayers[prelayer_number_load].layer[layer_number_load].tree_output.tree.Count; t++)
        {
            // loop filter in tree
            for (int f1 = 0; f1 < script3.prelayers[prelayer_number_load].layer[layer_number_load].tree_output.tree[t].prefilter.filter_index.Count; f1++)
            {
                // loop filter
                filter.Add (copy_filter (script3.filters[script3.prelayers[prelayer_number_load].layer[layer_number_load].tree_output.tree[t].prefilter.filter_index[f1]], false));
                // Tree filters of the loaded layer are moved into the tool's lists the same way.
                prelayers[prelayer_number].layer[layer_number].tree_output.tree[t].prefilter.filter_index[f1] = filter.Count-1;
                    
                // loop subfilter
                for (int s1 = 0; s1 < filter[filter.Count-1].presubfilter.subfilter_index.Count; s1++)
                {
                    subfilter.Add (copy_subfilter (script3.subfilters[filter[filter.Count-1].presubfilter.subfilter_index[s1]]));
                    filter[filter.Count-1].presubfilter.subfilter_index[s1] = subfilter.Count-1;
                }
            }   
        }
            
        // loop object
        for (int o = 0; o < script3.prelayers[prelayer_number_load].layer[layer_number_load].object_output.@object.Count; o++)
        {
            // Object outputs with a created prelayer bring that prelayer along from script3.
            if (script3.prelayers[prelayer_number_load].layer[layer_number_load].object_output.@object[o].prelayer_created)
            {
                // copy prelayer of object
                prelayers.Add (copy_prelayer (script3.prelayers[script3.prelayers[prelayer_number_load].layer[layer_number_load].object_output.@object[o].prelayer_index], false));
                // The tool's object now points at the copied prelayer appended at the end of
                // prelayers.
                prelayers[prelayer_number].layer[layer_number].object_output.@object[o].prelayer_index = prelayers.Count-1;
                    
                for (int l = 0; l < script3.prelayers[script3.prelayers[prelayer_number_load].layer[layer_number_load].object_output.@object[o].prelayer_index].layer.Count; l++)
                {
                    // Recurses into each layer of that prelayer, reading from script3 and writing
                    // into the tool's new prelayer.
                    load_loop_layer (prelayers[prelayer_number].layer[layer_number].object_output.@object[o].prelayer_index, l, script3.prelayers[prelayer_number_load].layer[layer_number_load].object_output.@object[o].prelayer_index, l, script3);
                }
            }   
        }
    }
	
    // function copy description
	public void copy_description (prelayer_class prelayer1, int description_number, prelayer_class target_prelayer, int target_description_number)
	{
        // The target's text gets a # after the source text; edit state and layers_active are
        // copied unchanged.
        target_prelayer.predescription.description[target_description_number].text = prelayer1.predescription.description[description_number].text + "#";
        target_prelayer.predescription.description[target_description_number].edit = prelayer1.predescription.description[description_number].edit;
        target_prelayer.predescription.description[target_description_number].layers_active = prelayer1.predescription.description[description_number].layers_active;
                    
        // Position of the target description's first layer in target_prelayer.layer, where every
        // copied layer is placed.
        int target_layer_pos = get_layer_position (0, target_description_number, target_prelayer);
                    
        // copy layers from global bank
        for (int g = prelayer1.predescription.description[description_number].layer_index.Count, g1 = 0; g1 < g; g1++)
        {
            // add_layer is called for the same position before each copy is written there.
            add_layer (target_prelayer, target_layer_pos, layer_output_enum.color, target_description_number, 0, false, false, false);
            // Source layers are walked from last to first: with three layers g-1-g1 gives 2, 1, 0.
            // Each copy carries duplicated filters and is passed through loop_layer.
            target_prelayer.layer[target_layer_pos] = copy_layer (prelayer1.layer[prelayer1.predescription.description[description_number].layer_index[g-1-g1]], true, true);
        }

        // Layer counts are refreshed after all layers are added.
        count_layers();
    }
    
    // function copy paint filter
    public prefilter_class copy_prefilter (prefilter_class prefilter)
    {
        // The source prefilter is left unchanged; a new one collects indices of newly appended
        // filter copies.
        prefilter_class preprefilter = new prefilter_class();
    
        for (int g1 = 0; g1 < prefilter.filter_index.Count; g1++)
        {
            // Each filter is copied with its subfilters and appended, so the new prefilter's
            // indices are the last entries of filter.
            filter.Add (copy_filter (filter[prefilter.filter_index[g1]], true));
            preprefilter.filter_index.Add (filter.Count-1);
        }

        // Refreshes the prefilter's text for its new filter count.
        preprefilter.set_filter_text();

        return preprefilter;
    }
    
    // function copy paint filter
    public filter_class copy_filter (filter_class filter, bool copy_subfilter)
    {
        // The parameter named filter hides the filter list here; the shared list is not used until
        // the subfilter step.
        GameObject a = new GameObject();
        save_template save_temp = (save_template)a.AddComponent (typeof(save_template));
        save_temp.filter = filter;
        
        //copy filter
        GameObject b = (GameObject)Instantiate (a);
        DestroyImmediate (a);
        save_temp = (save_template)b.GetComponent (typeof(save_template));
        filter = save_temp.filter;
        DestroyImmediate (b);
    
        // copy subfilter
        if (copy_subfilter)
        {
            // The bool parameter copy_subfilter hides the method of the same name, so the call
            // below goes through this. Each subfilter is appended and its index rewritten.
            for (int s = 0; s < filter.presubfilter.subfilter_index.Count; s++)
            {
                subfilter.Add (this.copy_subfilter (subfilter[filter.presubfilter.subfilter_index[s]]));
                filter.presubfilter.subfilter_index[s] = subfilter.Count-1;
            }
        }
        
        // correct color swap swap_text and select
        for (int c = 0; c < filter.preimage.precolor_range.color_range.Count; c++)
        {
            // Every color range of the filter's image is reset to the unselected swap and copy
            // state.
            filter.preimage.precolor_range.color_range[c].swap_text = "S";
            filter.preimage.precolor_range.color_range[c].swap_select = false;
            filter.preimage.precolor_range.color_range[c].copy_select = false;
        }

        // Swap and select state, curve texts and the filter color are reset so the copy starts out
        // unselected.
        filter.swap_text = "S";
        filter.swap_select = false;
        filter.copy_select = false;
        filter.prerandom_curve.curve_text = "Curve";
        filter.precurve_x_left.curve_text = "Curve";
        filter.precurve_x_right.curve_text = "Curve";
        filter.precurve_z_left.curve_text = "Curve";
        filter.precurve_z_right.curve_text = "Curve";
        filter.color_filter = new Color (2,2,2,1);
        return filter;
    }
    
    // function copy subfilter
    public subfilter_class copy_subfilter (subfilter_class subfilter)
    {
        // The subfilter is copied alone; it holds no indices into other lists.
        GameObject a = new GameObject();
        save_template save_temp = (save_template)a.AddComponent (typeof(save_template));
        save_temp.subfilter = subfilter;
        
        //copy subfilter
        GameObject b = (GameObject)Instantiate (a);
        DestroyImmediate (a);
        save_temp = (save_template)b.GetComponent (typeof(save_template));
        subfilter = save_temp.subfilter;
        DestroyImmediate (b);
        
        // The copy's swap and select state, color ranges and color are reset like those of a
        // filter.
        subfilter.swap_text = "S";
        subfilter.swap_select = false;
        subfilter.copy_select = false;
    
        // correct color swap swap_text and select
        for (int r = 0; r < subfilter.preimage.precolor_range.color_range.Count; r++)
        {
            subfilter.preimage.precolor_range.color_range[r].swap_text = "S";
            subfilter.preimage.precolor_range.color_range[r].swap_select = false;
            subfilter.preimage.precolor_range.color_range[r].copy_select = false;
        }

        subfilter.color_subfilter = new Color (2,2,2,1);
        return subfilter;
    }

    public terrain_class copy_terrain (terrain_class preterrain1)
    {
        // Deep-copies the terrain settings by the same Instantiate pattern, with no reset of any
        // field.
        GameObject a = new GameObject();
        save_template save_temp = (save_template)a.AddComponent (typeof(save_template));
        save_temp.preterrain = preterrain1;
        
        //copy terrain
        GameObject b = (GameObject)Instantiate (a);
        DestroyImmediate (a);
        save_temp = (save_template)b.GetComponent (typeof(save_template));
        preterrain1 = save_temp.preterrain;
        DestroyImmediate (b);

        return preterrain1;
    }
    
    /// <summary>
    /// Copies the custom splat values and their total unchanged.
    /// </summary>
    public splat_custom_class copy_splat_custom (splat_custom_class custom_splat1)
    {
        GameObject a = new GameObject();
        save_template save_temp = (save_template)a.AddComponent (typeof(save_template));
        save_temp.splat_custom = custom_splat1;
        
        //copy custom splat
        GameObject b = (GameObject)Instantiate (a);
        DestroyImmediate (a);
        save_temp = (save_template)b.GetComponent (typeof(save_template));
        custom_splat1 = save_temp.splat_custom;
        DestroyImmediate (b);
        
        return custom_splat1;
    }

    // function copy terrain object
    public Terrain copy_terrain2 (Terrain terrain1)
    {
        // Carries a Terrain through the same Instantiate pattern.
        GameObject a = new GameObject();
        save_template save_temp = (save_template)a.AddComponent (typeof(save_template));
        save_temp.terrain = terrain1;

        //copy terrain
        GameObject b = (GameObject)Instantiate (a);
        DestroyImmediate (a);
        save_temp = (save_template)b.GetComponent (typeof(save_template));
        terrain1 = save_temp.terrain;
        DestroyImmediate (b);

        return terrain1;
    }
        
    // function copy animation curve
    public animation_curve_class copy_animation_curve (animation_curve_class animation_curve)
    {
        // Copies an animation curve class as is.
        GameObject a = new GameObject();
        save_template save_temp = (save_template)a.AddComponent (typeof(save_template));
        save_temp.animation_curve = animation_curve;
        
        //copy animation curve
        GameObject b = (GameObject)Instantiate (a);
        DestroyImmediate (a);
        save_temp = (save_template)b.GetComponent (typeof(save_template));
        animation_curve = save_temp.animation_curve;
        DestroyImmediate (b);

        return animation_curve;
    }
	
    // function copy color range
    public color_range_class copy_color_range (color_range_class color_range)
    {
        // Copies one color range and resets its swap and select state.
        GameObject a = new GameObject();
        save_template save_temp = (save_template)a.AddComponent (typeof(save_template));
        save_temp.color_range = color_range;
        
        //copy color range
        GameObject b = (GameObject)Instantiate (a);
        DestroyImmediate (a);
        save_temp = (save_template)b.GetComponent (typeof(save_template));
        color_range = save_temp.color_range;
        DestroyImmediate (b);
        
        // Only the copy is reset; the source range keeps its state.
        color_range.swap_text = "S";
        color_range.swap_select = false;
        color_range.copy_select = false;

        return color_range;
    }

    public precolor_range_class copy_precolor_range (precolor_range_class precolor_range)
    {
        // Copies the color range list without resetting any of its ranges.
        GameObject a = new GameObject();
        save_template save_temp = (save_template)a.AddComponent (typeof(save_template));
        save_temp.precolor_range = precolor_range;
        
        //copy color range
        GameObject b = (GameObject)Instantiate (a);
        DestroyImmediate (a);
        save_temp = (save_template)b.GetComponent (typeof(save_template));
        precolor_range = save_temp.precolor_range;
        DestroyImmediate (b);
        
        return precolor_range;
    }
    
    // function copy tree
    public tree_class copy_tree (tree_class tree)
    {
        // After the tree itself, its filters are duplicated into the shared filter list so the
        // copy does not share them.
        GameObject a = new GameObject();
        save_template save_temp = (save_template)a.AddComponent (typeof(save_template));
        save_temp.tree = tree;
        
        //copy tree
        GameObject b = (GameObject)Instantiate (a);
        DestroyImmediate (a);
        save_temp = (save_template)b.GetComponent (typeof(save_template));
        tree = save_temp.tree;
        DestroyImmediate (b);
        
        // copy tree filter
        for (int g = 0; g < tree.prefilter.filter_index.Count; g++)
        {
            // Each filter copy includes its subfilters and replaces the tree's index with its new
            // position.
            filter.Add (copy_filter (filter[tree.prefilter.filter_index[g]], true));
            tree.prefilter.filter_index[g] = filter.Count-1;
        }
        
        // The copy's placed count starts at 0 and it is unselected.
        tree.placed = 0;
        tree.swap_select = false;
        tree.copy_select = false;
        tree.swap_text = "S";
        return tree;
    }

    // function copy object_output
    public object_class copy_object (object_class object1)
    {
        // The object's filters and prelayer index are not duplicated; only its editor state and
        // placed count are reset.
        GameObject a = new GameObject();
        save_template save_temp = (save_template)a.AddComponent (typeof(save_template));
        save_temp.@object = object1;
        
        //copy object
        GameObject b = (GameObject)Instantiate (a);
        DestroyImmediate (a);
        save_temp = (save_template)b.GetComponent (typeof(save_template));
        object1 = save_temp.@object;
        DestroyImmediate (b);
        
        // Resets the color, swap and select state and placed count of the copy.
        object1.color_object = new Color (2,2,2,1);
        object1.swap_text = "S";
        object1.swap_select = false;
        object1.copy_select = false;
        object1.placed = 0;

        return object1;
    }
    
    //function check if all terrains have the same heightmap resolution
    public int check_terrains_same_resolution ()
    {
        // Returns -2 when a terrain or its data is missing, -1 when a heightmap resolution differs
        // from terrains[0], and 1 otherwise.
        int same_resolution;
        int i = 0;

        while (i < terrains.Count)
        {
            // The first problem found decides the result; a missing terrain before a resolution
            // mismatch returns -2.
            if (!terrains[i].terrain)
            {
                same_resolution = -2;
                return same_resolution;
            }
            else if (!terrains[i].terrain.terrainData)
            {
                same_resolution = -2;
                return same_resolution;
            }
            else if (terrains[i].terrain.terrainData.heightmapResolution != terrains[0].terrain.terrainData.heightmapResolution)
            {
                // Compared only against terrains[0], so one differing terrain is enough.
                same_resolution = -1;
                return same_resolution;
            }
            i ++;
        }
        // An empty list also gives 1.
        same_resolution = 1;
        return same_resolution;
    }
    
    //function stitch multiple terrains
    public bool stitch_terrains (float border_influence)
    {
        // border_influence is in world units; dividing by terrains[0]'s heightmap conversion gives
        // samples. With conversion 2 and border 10 each gives 5 samples.
        float border_influence1 = Mathf.Round (border_influence/terrains[0].heightmap_conversion.x);
        float border_influence2 = Mathf.Round (border_influence/terrains[0].heightmap_conversion.y);
        
        // A border under 1.5 samples in x returns false and changes no terrain.
        if (border_influence < terrains[0].heightmap_conversion.x*1.5f)
        {
            return false;
        }

        float strength;
        int t;
        int top_neighbor;
        int left_neighbor;
        float mid1 = 0;
        float mid2 = 0;
        float mid3 = 0;
        float mid4 = 0;
        float val = 0;
        float neir = 0;
        float valc = 0;
        float neirc = 0; 
        
        strength = stitch_tool_strength;
        // Each terrain blends only its top and left seams, so each shared edge is handled once,
        // from the terrain below or to the right.
        for (int t3=0; t3 < terrains.Count; t3++)
        {
            top_neighbor = -1;
            left_neighbor = -1;
            
            t =0;
            while (t < terrains.Count)
            {
                if (t != t3)
                {
                    // The top neighbor is the first other terrain whose rect holds the point one
                    // sample above this terrain's top edge at its center x.
                    if (terrains[t].rect.Contains (new Vector2(terrains[t3].rect.center.x, terrains[t3].rect.yMax + terrains[t3].heightmap_conversion.y)))
                    {
                        if (top_neighbor == -1)
                        {
                            top_neighbor = t;
                        }
                    }
                    // The left neighbor is found the same way, one sample left of the left edge at
                    // the center y.
                    if (terrains[t].rect.Contains (new Vector2(terrains[t3].rect.xMin - terrains[t3].heightmap_conversion.x, terrains[t3].rect.center.y)))
                    {
                        if (left_neighbor == -1)
                        {
                            left_neighbor = t;
                        }
                    }
                }
                t ++;
            }

            if (top_neighbor != -1)
            {
                // Reads a strip of border_influence2 rows at the top of this terrain and at the
                // bottom of the neighbor, all heightmap_resolution columns wide; GetHeights
                // indexes them [row, column].
                float[,] heightdata = terrains[t3].terrain.terrainData.GetHeights (0, (int)(terrains[t3].heightmap_resolution-border_influence2), (int)terrains[t3].heightmap_resolution, (int)border_influence2);
                float[,] neighbor_heightdata = terrains[top_neighbor].terrain.terrainData.GetHeights (0, 0, (int)terrains[t3].heightmap_resolution, (int)border_influence2);

                for (int z = 0; z < terrains[t3].heightmap_resolution; z++)
                {
                    // For column z, val is this terrain's innermost strip row and neir the
                    // neighbor's innermost row; those two rows are not changed.
                    val = heightdata[0,z];
                    neir = neighbor_heightdata[(int)(border_influence2-1),z];
                    mid1 = 0;

                    while (mid1 < border_influence2-1)
                    {
                        if (mid1 == 0)
                        {
                            // The seam rows get the average, and each step inward moves toward the
                            // inner value. With 5 rows, val 0.2 and neir 0.4, mid2 is 0.3 and valc
                            // -0.025, so rows 4 to 1 become 0.3, 0.275, 0.25, 0.225.
                            mid2 = (val + neir) / 2;
        
                            valc = (val - mid2) / (border_influence2-1);
                            neirc = (neir - mid2) / (border_influence2-1);

                            heightdata[(int)(border_influence2-mid1-1),z] = mid2;
                            neighbor_heightdata[(int)mid1,z] = mid2;
                        }
                        else
                        {
                            // The loop stops one row short of the inner row, which would equal
                            // val.
                            heightdata[(int)(border_influence2-mid1-1),z] = mid2 + valc * mid1;
                            neighbor_heightdata[(int)mid1,z] = mid2 + neirc * mid1;
                        }
                        mid1 ++;
                    }
                }
                // Heights are written back at once, so later terrains in the loop read heights
                // already blended.
                terrains[t3].terrain.terrainData.SetHeights (0, (int)(terrains[t3].heightmap_resolution-border_influence2), heightdata);
                terrains[top_neighbor].terrain.terrainData.SetHeights (0, 0, neighbor_heightdata);

            }

            if (left_neighbor != -1)
            {
                // Reads border_influence1 columns at the left of this terrain and at the right of
                // the left neighbor, all rows high.
                float[,] heightdata1 = terrains[t3].terrain.terrainData.GetHeights (0, 0, (int)border_influence1, (int)terrains[t3].heightmap_resolution);
                float[,] neighbor_heightdata1 = terrains[left_neighbor].terrain.terrainData.GetHeights ((int)(terrains[t3].heightmap_resolution-border_influence1), 0, (int)border_influence1, (int)terrains[t3].heightmap_resolution);

                for (int z1 =0; z1<terrains[t3].heightmap_resolution; z1++)
                {
                    // val is this terrain's innermost column b1-1 and neir the neighbor's
                    // innermost column 0; the seam columns are this terrain's 0 and the neighbor's
                    // b1-1.
                    val = heightdata1[z1, (int)(border_influence1-1)];
                    neir = neighbor_heightdata1[z1, 0];
                    mid3 = 0;
                             
                    while (mid3 < border_influence1-1)
                    {
                        if (mid3 == 0)
                        {
                            // The same linear blend as the top seam, from the average at the seam
                            // toward each inner column.
                            mid4 = (val + neir) / 2;
                                
                            valc = (val - mid4) / (border_influence1-1);
                            neirc = (neir - mid4) / (border_influence1-1);
                                
                            heightdata1[z1, (int)mid3] = mid4;
                            neighbor_heightdata1[z1, (int)(border_influence1-mid3-1)] = mid4;
                        }
                        else
                        {
                            heightdata1[z1, (int)mid3] = mid4 + valc * mid3;
                            neighbor_heightdata1[z1, (int)(border_influence1-mid3-1)] = mid4 + neirc * mid3;
                        }
                        mid3 ++;
                    }
                }
                // Both terrains' strips are written back at the positions they were read from.
                terrains[t3].terrain.terrainData.SetHeights (0, 0, heightdata1);
                terrains[left_neighbor].terrain.terrainData.SetHeights ((int)(terrains[t3].heightmap_resolution-border_influence1), 0, neighbor_heightdata1);
            }

            // Only terrains whose color has red below 1.5 are tinted; the default color (2,2,2,1)
            // is left as it is.
            if (terrains[t3].color_terrain[0] < 1.5f)
            {
                terrains[t3].color_terrain = terrains[t3].color_terrain + new Color (0.5f,0.5f,1,0.5f);
            }
        }
        return true;
    }
}
