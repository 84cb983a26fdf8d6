/*
 * Keeps this component's own texture, tree and detail prototype lists on each terrain_class in
 * step with Unity TerrainData, in both directions. The set_ methods build fresh Unity prototype
 * arrays from the lists and assign them to TerrainData. The get_ methods read TerrainData back
 * into the lists. The check_synchronous_ methods compare the two and store the result in a flag on
 * the terrain_class. When a terrain has an rtp_script, splat, bump and height textures are also
 * written to and read from that script's settings object through reflection. Turning the colormap
 * on or off inserts or removes prototype slot 0 and then shifts every splat-layer index to match.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

public partial class terraincomposer_save : MonoBehaviour
{

    ////////////////////
    // set terrains ////
    ////////////////////

    // sets all terrain textures
    public void set_all_terrain_splat_textures(terrain_class preterrain1, bool copy, bool flash)
    {
        // Terrains without a Terrain component are skipped. With copy set, preterrain1's list and
        // rtp settings are written into every terrain; otherwise each terrain pushes its own list
        // into its own TerrainData.
        for (int t = 0; t < terrains.Count; t++)
        {
            if (terrains[t].terrain)
            {
                if (copy)
                {
                    set_terrain_splat_textures(preterrain1, terrains[t]);
                }
                else
                {
                    set_terrain_splat_textures(terrains[t], terrains[t]);
                }

                // re-assign local textures, tile size and tile offset
                get_terrain_splat_textures(terrains[t]);

                // Only a red component below 1.5 is replaced, so a color_terrain whose red is 1.5
                // or more is left alone. The replacement is (0.5, 1, 0.5).
                if (flash && terrains[t].color_terrain[0] < 1.5f)
                {
                    terrains[t].color_terrain = new Color(0.5f, 1.0f, 0.5f);
                }
            }
        }
    }

    /// <summary>
    /// There is no Terrain check in this loop; set_terrain_color_textures does that check. The
    /// color_terrain change still happens for terrains without one when flash is set.
    /// </summary>
    public void set_all_terrain_color_textures(bool flash)
    {
        for (int t = 0; t < terrains.Count; t++)
        {
            set_terrain_color_textures(terrains[t]);

            if (flash && terrains[t].color_terrain[0] < 1.5f)
            {
                terrains[t].color_terrain = new Color(0.5f, 1.0f, 0.5f);
            }
        }
    }

    // sets terrain color textures
    public void set_terrain_color_textures(terrain_class preterrain1)
    {
        // Builds TerrainData's splat prototypes from the shared settings.color_splatPrototypes
        // rather than from the terrain's own list, so every terrain gets the same set.
        if (preterrain1.terrain)
        {

            object rtp_settings = null;
            FieldInfo rtp_splats = null;
            FieldInfo rtp_bumps = null;
            FieldInfo rtp_heights = null;
            Texture2D[] rtp_splats_texture = null;
            Texture2D[] rtp_bumps_texture = null;
            Texture2D[] rtp_heights_texture = null;

            if (preterrain1.rtp_script)
            {
                // Reflection reads the public globalSettingsHolder field of the rtp_script and
                // then its splats, Bumps and Heights fields. GetField returns null when a name is
                // not found, so these fields must exist for the later GetValue and SetValue calls.
                System.Type MonoType = preterrain1.rtp_script.GetType();

                FieldInfo RTPfield = MonoType.GetField("globalSettingsHolder");
                rtp_settings = RTPfield.GetValue(preterrain1.rtp_script);
                System.Type SettingsType = rtp_settings.GetType();

                rtp_splats = SettingsType.GetField("splats");
                rtp_bumps = SettingsType.GetField("Bumps");
                rtp_heights = SettingsType.GetField("Heights");

                // The three arrays get one slot per color prototype so that indexes line up with
                // the splats built below.
                rtp_splats_texture = new Texture2D[settings.color_splatPrototypes.Length];
                rtp_bumps_texture = new Texture2D[settings.color_splatPrototypes.Length];
                rtp_heights_texture = new Texture2D[settings.color_splatPrototypes.Length];

            }

            List<SplatPrototype> splats = new List<SplatPrototype>();
            for (int i = 0; i < settings.color_splatPrototypes.Length; i++)
            {
                // A blank SplatPrototype is added for every entry, including entries without a
                // texture. The Unity array therefore always has exactly
                // color_splatPrototypes.Length elements.
                splats.Add(new SplatPrototype());

                if (preterrain1.rtp_script && settings.color_splatPrototypes[i].texture)
                {
                    // Bump and height slots are cleared for color prototypes. Slots for entries
                    // without a texture stay null as well.
                    rtp_splats_texture[i] = settings.color_splatPrototypes[i].texture;
                    rtp_bumps_texture[i] = null;
                    rtp_heights_texture[i] = null;

                }

                if (settings.color_splatPrototypes[i].texture)
                {
                    splats[i].texture = settings.color_splatPrototypes[i].texture;
                    splats[i].tileSize = settings.color_splatPrototypes[i].tileSize;
                    splats[i].tileOffset = settings.color_splatPrototypes[i].tileOffset;
                }
            }
            // TerrainData.splatPrototypes must be assigned as a whole array; changing elements of
            // the array returned by its getter does not update the terrain.
            preterrain1.terrain.terrainData.splatPrototypes = splats.ToArray();

            if (preterrain1.rtp_script)
            {
                // The new arrays replace the ones held by the settings object.
                rtp_splats.SetValue(rtp_settings, rtp_splats_texture);
                rtp_bumps.SetValue(rtp_settings, rtp_bumps_texture);
                rtp_heights.SetValue(rtp_settings, rtp_heights_texture);
            }

        }
    }

    // sets terrain splat textures
    public void set_terrain_splat_textures(terrain_class preterrain1, terrain_class preterrain2)
    {
        // Reads prototypes and rtp settings from preterrain1 but writes the result into
        // preterrain2's TerrainData, so passing the same terrain twice pushes a terrain's own
        // list. Only preterrain1.terrain is tested here.
        if (preterrain1.terrain)
        {
            object rtp_settings = null;
            FieldInfo rtp_splats = null;
            FieldInfo rtp_bumps = null;
            FieldInfo rtp_heights = null;
            Texture2D[] rtp_splats_texture = null;
            Texture2D[] rtp_bumps_texture = null;
            Texture2D[] rtp_heights_texture = null;

            if (preterrain1.rtp_script)
            {
                System.Type MonoType = preterrain1.rtp_script.GetType();

                FieldInfo RTPfield = MonoType.GetField("globalSettingsHolder");
                rtp_settings = RTPfield.GetValue(preterrain1.rtp_script);
                System.Type SettingsType = rtp_settings.GetType();

                rtp_splats = SettingsType.GetField("splats");
                rtp_bumps = SettingsType.GetField("Bumps");
                rtp_heights = SettingsType.GetField("Heights");

                // Sized from the list count before untextured entries are removed below, so
                // trailing slots stay null when entries are dropped.
                rtp_splats_texture = new Texture2D[preterrain1.splatPrototypes.Count];
                rtp_bumps_texture = new Texture2D[preterrain1.splatPrototypes.Count];
                rtp_heights_texture = new Texture2D[preterrain1.splatPrototypes.Count];

            }


            List<SplatPrototype> splats = new List<SplatPrototype>();
            for (int i = 0; i < preterrain1.splatPrototypes.Count; i++)
            {
                // Entries without a texture are removed from preterrain1's list in place, which
                // keeps list index i equal to the index in splats. Example: [A, empty, B] gives
                // i=0 adding A; i=1 removing the empty entry and stepping back; then i=1 again
                // reading B. The result is two prototypes.
                if (preterrain1.splatPrototypes[i].texture)
                {
                    splats.Add(new SplatPrototype());

                    // When the colormap is on, slot 0 comes from the target terrain's own list. A
                    // terrain copied from another keeps its own colormap texture and tiling.
                    if (settings.colormap && i == 0)
                    {
                        splats[i].texture = preterrain2.splatPrototypes[i].texture;
                        splats[i].normalMap = preterrain2.splatPrototypes[i].normalMap;
                        splats[i].tileSize = preterrain2.splatPrototypes[i].tileSize;
                        splats[i].tileOffset = preterrain2.splatPrototypes[i].tileOffset;
                    }
                    else
                    {
                        splats[i].texture = preterrain1.splatPrototypes[i].texture;
                        splats[i].normalMap = preterrain1.splatPrototypes[i].normalMap;
                        splats[i].tileSize = preterrain1.splatPrototypes[i].tileSize;
                        splats[i].tileOffset = preterrain1.splatPrototypes[i].tileOffset;
                    }
                }
                else
                {
                    preterrain1.splatPrototypes.RemoveAt(i);
                    i--;
                    continue;
                }
                // The rtp arrays always take preterrain1's textures, including slot 0.
                if (preterrain1.rtp_script)
                {
                    rtp_splats_texture[i] = preterrain1.splatPrototypes[i].texture;
                    rtp_bumps_texture[i] = preterrain1.splatPrototypes[i].normal_texture;
                    rtp_heights_texture[i] = preterrain1.splatPrototypes[i].height_texture;
                }


            }
            preterrain2.terrain.terrainData.splatPrototypes = splats.ToArray();

            if (preterrain1.rtp_script)
            {
                rtp_splats.SetValue(rtp_settings, rtp_splats_texture);
                rtp_bumps.SetValue(rtp_settings, rtp_bumps_texture);
                rtp_heights.SetValue(rtp_settings, rtp_heights_texture);
            }


            // if the terrain is the master terrain. loop all the splat nodes texture data with this terrain.
            if (preterrain1 == masterTerrain)
            {
                loop_prelayer("(ssc)", 0, true);
            }
        }
    }

    ///////////////////////
    // splat / colormap ///
    ///////////////////////

    // sets all textures for terrain
    public void set_colormap(bool active, bool all_parameters)
    {
        // When active, every terrain gets its colormap in splat slot 0, tiled to the terrain's
        // width. When inactive, slot 0 is saved back into the colormap and removed. Layer splat
        // indexes are then shifted by loop_colormap in either case.
        float tile_size = 0;
        if (active)
        {
            for (int t = 0; t < terrains.Count; t++)
            {
                if (all_parameters)
                {
                    // Only a full activation inserts a new prototype slot; otherwise the existing
                    // slot 0 is reused and only its tiling is refreshed.
                    terrains[t].add_splatprototype(0);
                }

                if (terrains[t].terrain)
                {
                    // Tile size equals the terrain's x width, so the texture covers the terrain
                    // exactly once. Example: a 1000-wide terrain gets a 1000×1000 tile. The stored
                    // size.x is the fallback when there is no Terrain component.
                    tile_size = terrains[t].terrain.terrainData.size.x;
                }
                else
                {
                    tile_size = terrains[t].size.x;
                }

                if (terrains[t].splatPrototypes.Count > 0)
                {
                    if (all_parameters)
                    {
                        terrains[t].splatPrototypes[0].texture = terrains[t].colormap.texture;

                    }
                    terrains[t].colormap.tileSize = new Vector2(tile_size, tile_size);
                    terrains[t].splatPrototypes[0].tileSize = terrains[t].colormap.tileSize;
                    terrains[t].splatPrototypes[0].tileOffset = terrains[t].colormap.tileOffset;

                    // set_terrain_splat_textures removes untextured entries from the list, so
                    // pushing an empty slot 0 would delete the colormap slot.
                    if (terrains[t].splatPrototypes[0].texture)
                    {
                        set_terrain_splat_textures(terrains[t], terrains[t]); // colormaps aren't synchronized and don't need to copy from the first terrain, so terrain width changes better;
                    }
                }
            }
        }
        else
        {


            for (int t = 0; t < terrains.Count; t++)
            {
                if (terrains[t].splatPrototypes.Count > 0)
                {
                    // Slot 0's texture is stored back into colormap.texture before the slot is
                    // erased, so a later activation can restore it.
                    terrains[t].colormap.texture = terrains[t].splatPrototypes[0].texture;
                    terrains[t].erase_splatprototype(0);

                    set_terrain_splat_textures(terrains[t], terrains[t]);
                }
            }

        }

        // Must run after the slots are inserted or removed so that layer indexes refer to the same
        // textures as before.
        loop_colormap(active);
    }

    // refresh all splat nodes colormap settings
    public void loop_colormap(bool active)
    {

        // Walks every layer of every prelayer whose output is splat and moves each splat index by
        // one to follow slot 0 being added or removed. Example: turning the colormap on changes
        // [0, 2] to [1, 3] and activates the first entry. Turning it off changes [1, 3] to [0, 2].
        for (int i = 0; i < prelayers.Count; i++)
        {
            for (int t = 0; t < prelayers[i].layer.Count; t++)
            {
                if (prelayers[i].layer[t].output == layer_output_enum.splat)
                {

                    for (int e = 0; e < prelayers[i].layer[t].splat_output.splat.Count; e++)
                    {
                        // An index of 0 cannot move down. When the colormap is turned off, that
                        // entry is deactivated instead; when it is turned on, the entry is moved
                        // to 1 and reactivated.
                        if (prelayers[i].layer[t].splat_output.splat[e] == 0)
                        {
                            if (!active)
                            {
                                prelayers[i].layer[t].splat_output.splat_value.active[e] = false;
                            }
                            else
                            {
                                prelayers[i].layer[t].splat_output.splat[e] = prelayers[i].layer[t].splat_output.splat[e] + 1;
                                prelayers[i].layer[t].splat_output.splat_value.active[e] = true;
                            }
                        }
                        else
                        {
                            if (!active)
                            {
                                prelayers[i].layer[t].splat_output.splat[e] = prelayers[i].layer[t].splat_output.splat[e] - 1;
                            }
                            else
                            {
                                prelayers[i].layer[t].splat_output.splat[e] = prelayers[i].layer[t].splat_output.splat[e] + 1;
                            }
                        }
                    }



                }
            }
        }

    }

    /////////////////////
    // terrain splat ////
    /////////////////////

    // gets all terrain textures
    public void get_all_terrain_splat_textures()
    {
        // Reads each terrain's TerrainData into its list first, then recomputes splat_synchronous
        // from the freshly read state.
        for (int t = 0; t < terrains.Count; t++)
        {
            get_terrain_splat_textures(terrains[t]);
            check_synchronous_terrain_textures(terrains[t]);
        }
    }

    // gets terrain textures
    public void get_terrain_splat_textures(terrain_class preterrain1)
    {
        // Copies TerrainData's splat prototypes into preterrain1's list, growing it one entry at a
        // time and then trimming any surplus from the end. The list ends with exactly as many
        // entries as TerrainData.
        if (preterrain1.terrain)
        {
            object rtp_settings = null;
            FieldInfo rtp_splats = null;
            FieldInfo rtp_bumps = null;
            FieldInfo rtp_heights = null;
            Texture2D[] rtp_splats_texture = null;
            Texture2D[] rtp_bumps_texture = null;
            Texture2D[] rtp_heights_texture = null;

            if (preterrain1.rtp_script)
            {
                System.Type MonoType = preterrain1.rtp_script.GetType();

                FieldInfo RTPfield = MonoType.GetField("globalSettingsHolder");
                rtp_settings = RTPfield.GetValue(preterrain1.rtp_script);
                System.Type SettingsType = rtp_settings.GetType();

                rtp_splats = SettingsType.GetField("splats");
                // The current arrays are read here rather than built, because this direction
                // copies from the settings into the list.
                rtp_splats_texture = rtp_splats.GetValue(rtp_settings) as Texture2D[];

                rtp_bumps = SettingsType.GetField("Bumps");
                rtp_bumps_texture = rtp_bumps.GetValue(rtp_settings) as Texture2D[];

                rtp_heights = SettingsType.GetField("Heights");
                rtp_heights_texture = rtp_heights.GetValue(rtp_settings) as Texture2D[];

            }

            for (int i = 0; i < preterrain1.terrain.terrainData.splatPrototypes.Length; i++)
            {
                if (preterrain1.splatPrototypes.Count - 1 < i)
                {
                    preterrain1.splatPrototypes.Add(new splatPrototype_class());
                }
                // Tile size and offset always come from TerrainData, even when textures come from
                // the rtp settings.
                preterrain1.splatPrototypes[i].tileSize = preterrain1.terrain.terrainData.splatPrototypes[i].tileSize;
                preterrain1.splatPrototypes[i].tileOffset = preterrain1.terrain.terrainData.splatPrototypes[i].tileOffset;

                if (!preterrain1.rtp_script)
                {
                    preterrain1.splatPrototypes[i].texture = preterrain1.terrain.terrainData.splatPrototypes[i].texture;
                    preterrain1.splatPrototypes[i].normalMap = preterrain1.terrain.terrainData.splatPrototypes[i].normalMap;
                }
                else
                {
                    // With an rtp_script, textures come from the settings arrays at the same
                    // index, so those arrays must be at least as long as TerrainData's prototype
                    // array.
                    preterrain1.splatPrototypes[i].texture = rtp_splats_texture[i];
                    preterrain1.splatPrototypes[i].normal_texture = rtp_bumps_texture[i];
                    preterrain1.splatPrototypes[i].height_texture = rtp_heights_texture[i];
                }

            }

            // The surplus count is computed once before removal starts. Example: 5 list entries
            // and 3 terrain prototypes removes the last 2. A zero or negative surplus removes
            // nothing.
            for (int i = preterrain1.splatPrototypes.Count - preterrain1.terrain.terrainData.splatPrototypes.Length, i2 = 0; i2 < i; i2++)
            {
                preterrain1.splatPrototypes.RemoveAt(preterrain1.splatPrototypes.Count - 1);
            }
        }
    }

    /// <summary>
    /// Checks every terrain; see check_synchronous_terrain_textures for what is compared.
    /// </summary>
    public void check_synchronous_terrains_textures()
    {
        for (int t = 0; t < terrains.Count; t++)
        {
            check_synchronous_terrain_textures(terrains[t]);
        }
    }
    /// <summary>
    /// Only the splat comparison is run; trees and details are checked elsewhere.
    /// </summary>
    public void check_synchronous_terrain_textures(terrain_class preterrain1)
    {
        check_synchronous_terrain_splat_textures(preterrain1);
    }

    public void check_synchronous_terrains_splat_textures()
    {
        for (int t = 0; t < terrains.Count; t++)
        {
            check_synchronous_terrain_splat_textures(terrains[t]);
        }
    }
    /// <summary>
    /// Sets splat_synchronous to whether the list matches TerrainData, or the rtp settings when an
    /// rtp_script is present. Nothing is set when there is no Terrain or TerrainData.
    /// </summary>
    public void check_synchronous_terrain_splat_textures(terrain_class preterrain1)
    {
        if (preterrain1.terrain && preterrain1.terrain.terrainData)
        {

            object rtp_settings = null;
            FieldInfo rtp_splats = null;
            FieldInfo rtp_bumps = null;
            FieldInfo rtp_heights = null;
            Texture2D[] rtp_splats_texture = null;
            Texture2D[] rtp_bumps_texture = null;
            Texture2D[] rtp_heights_texture = null;

            if (preterrain1.rtp_script)
            {
                System.Type MonoType = preterrain1.rtp_script.GetType();

                FieldInfo RTPfield = MonoType.GetField("globalSettingsHolder");
                rtp_settings = RTPfield.GetValue(preterrain1.rtp_script);
                System.Type SettingsType = rtp_settings.GetType();

                rtp_splats = SettingsType.GetField("splats");
                rtp_splats_texture = rtp_splats.GetValue(rtp_settings) as Texture2D[];

                rtp_bumps = SettingsType.GetField("Bumps");
                rtp_bumps_texture = rtp_bumps.GetValue(rtp_settings) as Texture2D[];

                rtp_heights = SettingsType.GetField("Heights");
                rtp_heights_texture = rtp_heights.GetValue(rtp_settings) as Texture2D[];

            }

            bool synchronous = true;
            // A count mismatch settles the result without comparing any entries.
            if (preterrain1.splatPrototypes.Count != preterrain1.terrain.terrainData.splatPrototypes.Length)
            {
                synchronous = false;
            }
            else
            {
                for (int i = 0; i < preterrain1.splatPrototypes.Count; i++)
                {
                    // Without rtp, texture, normalMap and tileOffset are compared; tileSize is not
                    // part of the comparison.
                    if (!preterrain1.rtp_script)
                    {
                        if (preterrain1.splatPrototypes[i].texture != preterrain1.terrain.terrainData.splatPrototypes[i].texture)
                        {
                            synchronous = false;
                            break;
                        }
                        if (preterrain1.splatPrototypes[i].normalMap != preterrain1.terrain.terrainData.splatPrototypes[i].normalMap)
                        {
                            synchronous = false;
                            break;
                        }
                        if (preterrain1.splatPrototypes[i].tileOffset != preterrain1.terrain.terrainData.splatPrototypes[i].tileOffset)
                        {
                            synchronous = false;
                            break;
                        }
                    }
                    else
                    {
                        // With rtp, the list is compared against the settings arrays at the same
                        // index, so those arrays must cover the list's count.
                        if (preterrain1.splatPrototypes[i].texture != rtp_splats_texture[i])
                        {
                            synchronous = false;
                            break;
                        }
                        if (preterrain1.splatPrototypes[i].normal_texture != rtp_bumps_texture[i])
                        {
                            synchronous = false;
                            break;
                        }
                        if (preterrain1.splatPrototypes[i].height_texture != rtp_heights_texture[i])
                        {
                            synchronous = false;
                            break;
                        }
                    }
                }
            }

            preterrain1.splat_synchronous = synchronous;
        }
    }
    public void check_synchronous_terrains_color_textures()
    {
        for (int t = 0; t < terrains.Count; t++)
        {
            check_synchronous_terrain_color_textures(terrains[t]);
        }
    }
    /// <summary>
    /// Compares the shared color_splatPrototypes with this terrain and writes the same
    /// splat_synchronous flag used by the splat check. Whichever check runs last sets the flag.
    /// </summary>
    public void check_synchronous_terrain_color_textures(terrain_class preterrain1)
    {
        if (preterrain1.terrain && preterrain1.terrain.terrainData)
        {

            object rtp_settings = null;
            FieldInfo rtp_splats = null;
            Texture2D[] rtp_splats_texture = null;

            if (preterrain1.rtp_script)
            {
                System.Type MonoType = preterrain1.rtp_script.GetType();

                FieldInfo RTPfield = MonoType.GetField("globalSettingsHolder");
                rtp_settings = RTPfield.GetValue(preterrain1.rtp_script);
                System.Type SettingsType = rtp_settings.GetType();

                rtp_splats = SettingsType.GetField("splats");
                rtp_splats_texture = rtp_splats.GetValue(rtp_settings) as Texture2D[];

                FieldInfo rtp_bumps = SettingsType.GetField("Bumps");
                Texture2D[] rtp_bumps_texture = rtp_bumps.GetValue(rtp_settings) as Texture2D[];

                FieldInfo rtp_heights = SettingsType.GetField("Heights");
                Texture2D[] rtp_heights_texture = rtp_heights.GetValue(rtp_settings) as Texture2D[];

            }

            bool synchronous = true;
            if (settings.color_splatPrototypes.Length != preterrain1.terrain.terrainData.splatPrototypes.Length)
            {
                synchronous = false;
            }
            else
            {
                // Without rtp, only texture and tileOffset are compared; with rtp, only the
                // texture.
                for (int i = 0; i < settings.color_splatPrototypes.Length; i++)
                {
                    if (!preterrain1.rtp_script)
                    {
                        if (settings.color_splatPrototypes[i].texture != preterrain1.terrain.terrainData.splatPrototypes[i].texture)
                        {
                            synchronous = false;
                            break;
                        }
                        if (settings.color_splatPrototypes[i].tileOffset != preterrain1.terrain.terrainData.splatPrototypes[i].tileOffset)
                        {
                            synchronous = false;
                            break;
                        }
                    }
                    else
                    {
                        if (settings.color_splatPrototypes[i].texture != rtp_splats_texture[i])
                        {
                            synchronous = false;
                            break;
                        }
                    }
                }
            }

            preterrain1.splat_synchronous = synchronous;
        }
    }


    public void check_synchronous_terrain_size(terrain_class preterrain1)
    {
        if (preterrain1.terrain && preterrain1.terrain.terrainData)
        {
            bool synchronous = true;
            // Each axis is compared exactly as floats, so any difference at all clears
            // size_synchronous.
            if (preterrain1.size.x != preterrain1.terrain.terrainData.size.x || preterrain1.size.y != preterrain1.terrain.terrainData.size.y || preterrain1.size.z != preterrain1.terrain.terrainData.size.z)
            {
                synchronous = false;
            }
            preterrain1.size_synchronous = synchronous;
        }
    }

    public void check_synchronous_terrain_resolutions(terrain_class preterrain1)
    {
        if (preterrain1.terrain && preterrain1.terrain.terrainData)
        {
            bool synchronous = true;
            // All four resolutions must match for resolutions_synchronous to be true: heightmap,
            // splatmap (alphamapResolution), detail and basemap.
            if (preterrain1.heightmap_resolution != preterrain1.terrain.terrainData.heightmapResolution || preterrain1.splatmap_resolution != preterrain1.terrain.terrainData.alphamapResolution || preterrain1.detail_resolution != preterrain1.terrain.terrainData.detailResolution || preterrain1.basemap_resolution != preterrain1.terrain.terrainData.baseMapResolution)
            {
                synchronous = false;
            }
            preterrain1.resolutions_synchronous = synchronous;
        }
    }

    // copies texture
    public void copy_terrain_splat(splatPrototype_class splatPrototype1, splatPrototype_class splatPrototype2)
    {
        // Copies values into the existing target entry rather than sharing the entry object.
        // Texture references themselves are shared.
        splatPrototype2.texture = splatPrototype1.texture;
        splatPrototype2.tileSize_old = splatPrototype1.tileSize_old;
        splatPrototype2.tileOffset = splatPrototype1.tileOffset;

        splatPrototype2.normal_texture = splatPrototype1.normal_texture;
        splatPrototype2.normal_tileSize = splatPrototype1.normal_tileSize;
        splatPrototype2.height_texture = splatPrototype1.height_texture;
    }

    // copies textures
    public void copy_terrain_splats(terrain_class preterrain1, terrain_class preterrain2)
    {
        // The target list grows by one per iteration while it is shorter than the source. Example:
        // source 3 and target 1 adds entries at i=0 and i=1. Target entries beyond the source
        // count are left as they are.
        for (int i = 0; i < preterrain1.splatPrototypes.Count; i++)
        {
            if (preterrain2.splatPrototypes.Count < preterrain1.splatPrototypes.Count)
            {
                preterrain2.splatPrototypes.Add(new splatPrototype_class());
            }
            copy_terrain_splat(preterrain1.splatPrototypes[i], preterrain2.splatPrototypes[i]);
        }
    }

    // swaps texture
    public void swap_terrain_splat(terrain_class preterrain1, int splat_number1, int splat_number2)
    {
        // Swaps the entry objects in the list, so no fields are copied. Only splat_number2 is
        // range-checked here; callers must pass a valid splat_number1.
        if (splat_number2 > -1 && splat_number2 < preterrain1.splatPrototypes.Count)
        {

            // save variables
            splatPrototype_class backup_splatPrototype = preterrain1.splatPrototypes[splat_number1];

            // replace variables

            preterrain1.splatPrototypes[splat_number1] = preterrain1.splatPrototypes[splat_number2];

            preterrain1.splatPrototypes[splat_number2] = backup_splatPrototype;
        }
    }


    /////////////////////////
    // terrain tree /////////
    /////////////////////////

    // sets all terrain trees
    public void set_all_terrain_trees(terrain_class preterrain1)
    {
        // The source's list is pushed into its own TerrainData first. That resulting array is then
        // assigned to every terrain that has a Terrain component.
        set_terrain_trees(preterrain1);

        for (int t = 0; t < terrains.Count; t++)
        {
            if (terrains[t].terrain)
            {
                terrains[t].terrain.terrainData.treePrototypes = preterrain1.terrain.terrainData.treePrototypes; // make them synchronous for tree instantiator and tree targetter bugfix
                // reget all variables for prototype
                get_terrain_trees(terrains[t]);

                // Unlike the splat methods, the color is always changed here; there is no flash
                // flag.
                terrains[t].color_terrain = new Color(0.5f, 1.0f, 0.5f);

                check_synchronous_terrain_trees(terrains[t]);
            }
        }
    }

    // sets terrain trees
    public void set_terrain_trees(terrain_class preterrain1)
    {
        // Only entries with a prefab become Unity prototypes. TerrainData can therefore have fewer
        // trees than the list until get_terrain_trees rebuilds the list from it.
        List<TreePrototype> treePrototypes = new List<TreePrototype>();

        for (int i = 0; i < preterrain1.treePrototypes.Count; i++)
        {
            if (preterrain1.treePrototypes[i].prefab)
            {
                treePrototypes.Add(new TreePrototype());
                treePrototypes[treePrototypes.Count - 1].prefab = preterrain1.treePrototypes[i].prefab;
                treePrototypes[treePrototypes.Count - 1].bendFactor = preterrain1.treePrototypes[i].bendFactor;
            }
        }

        // Assigns to preterrain1.terrain without checking it, so the terrain must have a Terrain
        // component.
        preterrain1.terrain.terrainData.treePrototypes = treePrototypes.ToArray();
    }

    // gets all terrain trees
    public void get_all_terrain_trees()
    {
        for (int t = 0; t < terrains.Count; t++)
        {
            get_terrain_trees(terrains[t]);
            check_synchronous_terrain_trees(terrains[t]);
        }
    }

    // gets terrain trees
    public void get_terrain_trees(terrain_class preterrain1)
    {
        // The list is cleared and rebuilt, so any entries dropped by set_terrain_trees disappear
        // from it too.
        preterrain1.treePrototypes.Clear();

        for (int i = 0; i < preterrain1.terrain.terrainData.treePrototypes.Length; i++)
        {
            preterrain1.treePrototypes.Add(new treePrototype_class());

            preterrain1.treePrototypes[i].prefab = preterrain1.terrain.terrainData.treePrototypes[i].prefab;
            preterrain1.treePrototypes[i].bendFactor = preterrain1.terrain.terrainData.treePrototypes[i].bendFactor;
        }
    }

    /// <summary>
    /// Sets tree_synchronous when counts match and every prefab and bendFactor is equal at the same
    /// index. Nothing is set when there is no Terrain or TerrainData.
    /// </summary>
    public void check_synchronous_terrain_trees(terrain_class preterrain1)
    {
        if (preterrain1.terrain && preterrain1.terrain.terrainData)
        {
            bool synchronous = true;

            if (preterrain1.treePrototypes.Count != preterrain1.terrain.terrainData.treePrototypes.Length)
            {
                synchronous = false;
            }
            else
            {
                for (int i = 0; i < preterrain1.treePrototypes.Count; i++)
                {
                    if (preterrain1.treePrototypes[i].prefab != preterrain1.terrain.terrainData.treePrototypes[i].prefab)
                    {
                        synchronous = false;
                        break;
                    }
                    if (preterrain1.treePrototypes[i].bendFactor != preterrain1.terrain.terrainData.treePrototypes[i].bendFactor)
                    {
                        synchronous = false;
                        break;
                    }

                }
            }

            preterrain1.tree_synchronous = synchronous;
        }
    }

    // copies tree
    public void copy_terrain_tree(treePrototype_class treePrototype1, treePrototype_class treePrototype2)
    {
        treePrototype2.prefab = treePrototype1.prefab;
        treePrototype2.bendFactor = treePrototype1.bendFactor;
    }

    // copies trees
    public void copy_terrain_trees(terrain_class preterrain1, terrain_class preterrain2)
    {
        // Grows the target list the same way as copy_terrain_splats; trailing target entries
        // beyond the source count are kept.
        for (int i = 0; i < preterrain1.treePrototypes.Count; i++)
        {
            if (preterrain2.treePrototypes.Count < preterrain1.treePrototypes.Count)
            {
                preterrain2.treePrototypes.Add(new treePrototype_class());
            }

            copy_terrain_tree(preterrain1.treePrototypes[i], preterrain2.treePrototypes[i]);
        }
    }

    // swaps tree
    public void swap_terrain_tree(terrain_class preterrain1, int tree_number1, int tree_number2)
    {
        // Swaps list entry references; only tree_number2 is range-checked, so tree_number1 must
        // already be valid.
        if (tree_number2 > -1 && tree_number2 < preterrain1.treePrototypes.Count)
        {

            // save variables
            treePrototype_class backup_treePrototype = preterrain1.treePrototypes[tree_number1];

            // replace variables

            preterrain1.treePrototypes[tree_number1] = preterrain1.treePrototypes[tree_number2];

            preterrain1.treePrototypes[tree_number2] = backup_treePrototype;
        }
    }

    /////////////////////////
    // terrain detail ///////
    /////////////////////////

    // sets terrain details
    public void set_terrain_details(terrain_class preterrain1)
    {
        // Only entries with a mesh or a texture are turned into Unity detail prototypes, so
        // indexes can shift relative to the list.
        List<DetailPrototype> detailPrototypes = new List<DetailPrototype>();
        for (int i = 0; i < preterrain1.detailPrototypes.Count; i++)
        {
            if (preterrain1.detailPrototypes[i].prototype || preterrain1.detailPrototypes[i].prototypeTexture)
            {
                detailPrototypes.Add(new DetailPrototype());
                detailPrototypes[detailPrototypes.Count - 1].renderMode = preterrain1.detailPrototypes[i].renderMode;
                if (preterrain1.detailPrototypes[i].usePrototypeMesh)
                {
                    detailPrototypes[detailPrototypes.Count - 1].usePrototypeMesh = true;

                    detailPrototypes[detailPrototypes.Count - 1].prototype = preterrain1.detailPrototypes[i].prototype;
                    // In mesh mode, minWidth and minHeight are written as -1 and the max values as
                    // list value + 1. get_terrain_details subtracts 1 from the max values when
                    // reading back. Example: maxWidth 2 is stored as 3 and read back as 2.
                    detailPrototypes[detailPrototypes.Count - 1].minWidth = -1;
                    detailPrototypes[detailPrototypes.Count - 1].maxWidth = preterrain1.detailPrototypes[i].maxWidth + 1;
                    detailPrototypes[detailPrototypes.Count - 1].minHeight = -1;
                    detailPrototypes[detailPrototypes.Count - 1].maxHeight = preterrain1.detailPrototypes[i].maxHeight + 1;
                }
                else
                {
                    detailPrototypes[detailPrototypes.Count - 1].prototypeTexture = preterrain1.detailPrototypes[i].prototypeTexture;
                    detailPrototypes[detailPrototypes.Count - 1].minWidth = preterrain1.detailPrototypes[i].minWidth;
                    detailPrototypes[detailPrototypes.Count - 1].maxWidth = preterrain1.detailPrototypes[i].maxWidth;
                    detailPrototypes[detailPrototypes.Count - 1].minHeight = preterrain1.detailPrototypes[i].minHeight;
                    detailPrototypes[detailPrototypes.Count - 1].maxHeight = preterrain1.detailPrototypes[i].maxHeight;
                }
                detailPrototypes[detailPrototypes.Count - 1].noiseSpread = preterrain1.detailPrototypes[i].noiseSpread;
                detailPrototypes[detailPrototypes.Count - 1].healthyColor = preterrain1.detailPrototypes[i].healthyColor;
                detailPrototypes[detailPrototypes.Count - 1].dryColor = preterrain1.detailPrototypes[i].dryColor;
                detailPrototypes[detailPrototypes.Count - 1].bendFactor = preterrain1.detailPrototypes[i].bendFactor;
            }

        }

        // The whole array is assigned at once, as TerrainData requires, and detail_scale is reset
        // to 1 afterwards.
        preterrain1.terrain.terrainData.detailPrototypes = detailPrototypes.ToArray();

        preterrain1.detail_scale = 1;
    }

    // copies detail
    public void copy_terrain_detail(detailPrototype_class detailPrototype1, detailPrototype_class detailPrototype2)
    {

        // Copies field by field into the existing target entry; the mesh and texture references
        // themselves are shared.
        detailPrototype2.prototype = detailPrototype1.prototype;
        detailPrototype2.prototypeTexture = detailPrototype1.prototypeTexture;
        detailPrototype2.minWidth = detailPrototype1.minWidth;
        detailPrototype2.maxWidth = detailPrototype1.maxWidth;
        detailPrototype2.minHeight = detailPrototype1.minHeight;
        detailPrototype2.maxHeight = detailPrototype1.maxHeight;
        detailPrototype2.noiseSpread = detailPrototype1.noiseSpread;
        detailPrototype2.healthyColor = detailPrototype1.healthyColor;
        detailPrototype2.dryColor = detailPrototype1.dryColor;

        detailPrototype2.renderMode = detailPrototype1.renderMode;

        detailPrototype2.bendFactor = detailPrototype1.bendFactor;
    }

    // copies details
    public void copy_terrain_details(terrain_class preterrain1, terrain_class preterrain2)
    {
        // Grows the target list up to the source count, one entry per iteration; extra target
        // entries are left untouched.
        for (int i = 0; i < preterrain1.detailPrototypes.Count; i++)
        {
            if (preterrain2.detailPrototypes.Count < preterrain1.detailPrototypes.Count)
            {
                preterrain2.detailPrototypes.Add(new detailPrototype_class());
            }

            copy_terrain_detail(preterrain1.detailPrototypes[i], preterrain2.detailPrototypes[i]);
        }
    }

    // swaps detail
    public void swap_terrain_detail(terrain_class preterrain1, int detail_number1, int detail_number2)
    {
        // Swaps the two entry references; only detail_number2 is range-checked, so detail_number1
        // must be valid.
        if (detail_number2 > -1 && detail_number2 < preterrain1.detailPrototypes.Count)
        {

            // save variables
            detailPrototype_class backup_detailPrototype = preterrain1.detailPrototypes[detail_number1];

            // replace variables

            preterrain1.detailPrototypes[detail_number1] = preterrain1.detailPrototypes[detail_number2];

            preterrain1.detailPrototypes[detail_number2] = backup_detailPrototype;

        }
    }


    // gets all terrain details
    public void get_all_terrain_details()
    {
        // Each terrain is read from TerrainData before its detail synchronous state is checked.
        for (int t = 0; t < terrains.Count; t++)
        {
            get_terrain_details(terrains[t]);
            check_synchronous_terrain_detail(terrains[t]);
        }
    }

    // gets terrain details
    public void get_terrain_details(terrain_class preterrain1)
    {
        // Resizes the list by at most one entry per iteration: it adds at the end when the list is
        // shorter, or removes index i when it is longer. Example: 1 entry and 3 terrain prototypes
        // adds entries at i=0 and i=1.
        for (int i = 0; i < preterrain1.terrain.terrainData.detailPrototypes.Length; i++)
        {

            if (preterrain1.detailPrototypes.Count < preterrain1.terrain.terrainData.detailPrototypes.Length)
            {
                preterrain1.detailPrototypes.Add(new detailPrototype_class());
            }
            else if (preterrain1.detailPrototypes.Count > preterrain1.terrain.terrainData.detailPrototypes.Length)
            {
                preterrain1.detailPrototypes.RemoveAt(i);
            }

            // Which fields are read depends on the list entry's own usePrototypeMesh flag, not on
            // the TerrainData prototype.
            if (preterrain1.detailPrototypes[i].usePrototypeMesh)
            {
                preterrain1.detailPrototypes[i].prototype = preterrain1.terrain.terrainData.detailPrototypes[i].prototype;
                preterrain1.detailPrototypes[i].minWidth = preterrain1.terrain.terrainData.detailPrototypes[i].minWidth;
                // Undoes the +1 that set_terrain_details adds to the max values in mesh mode.
                // minWidth and minHeight are copied unchanged.
                preterrain1.detailPrototypes[i].maxWidth = preterrain1.terrain.terrainData.detailPrototypes[i].maxWidth - 1;
                preterrain1.detailPrototypes[i].minHeight = preterrain1.terrain.terrainData.detailPrototypes[i].minHeight;
                preterrain1.detailPrototypes[i].maxHeight = preterrain1.terrain.terrainData.detailPrototypes[i].maxHeight - 1;
            }
            else
            {
                preterrain1.detailPrototypes[i].prototypeTexture = preterrain1.terrain.terrainData.detailPrototypes[i].prototypeTexture;
                preterrain1.detailPrototypes[i].minWidth = preterrain1.terrain.terrainData.detailPrototypes[i].minWidth;
                preterrain1.detailPrototypes[i].maxWidth = preterrain1.terrain.terrainData.detailPrototypes[i].maxWidth;
                preterrain1.detailPrototypes[i].minHeight = preterrain1.terrain.terrainData.detailPrototypes[i].minHeight;
                preterrain1.detailPrototypes[i].maxHeight = preterrain1.terrain.terrainData.detailPrototypes[i].maxHeight;
            }

            preterrain1.detailPrototypes[i].noiseSpread = preterrain1.terrain.terrainData.detailPrototypes[i].noiseSpread;
            preterrain1.detailPrototypes[i].healthyColor = preterrain1.terrain.terrainData.detailPrototypes[i].healthyColor;
            preterrain1.detailPrototypes[i].dryColor = preterrain1.terrain.terrainData.detailPrototypes[i].dryColor;

            preterrain1.detailPrototypes[i].renderMode = preterrain1.terrain.terrainData.detailPrototypes[i].renderMode;

            preterrain1.detailPrototypes[i].bendFactor = preterrain1.terrain.terrainData.detailPrototypes[i].bendFactor;
        }

        // With no TerrainData prototypes the loop body never runs, so the list is emptied here
        // instead.
        if (preterrain1.terrain.terrainData.detailPrototypes.Length == 0)
        {
            preterrain1.detailPrototypes.Clear();
        }

    }

}
