/*
 * Editing helpers for the composer's lists: curves, filters, subfilters, objects, trees, color
 * ranges, terrains and raw files, plus whole-group active and foldout toggles. Filters and
 * subfilters live in shared global lists, and each prefilter or presubfilter keeps only integer
 * positions into them. Erasing swaps the victim with the last global entry, removes the tail and
 * then hands the freed slot to a relink step, so owner index lists have to be adjusted in that
 * order. Swaps of objects, trees and color ranges move the parallel value and active arrays with
 * the entries and then call calc_value so derived values match the new order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public partial class terraincomposer_save : MonoBehaviour
{
    /// <summary>
    /// With copy false, inserts a new curve at curve_number. With copy true, inserts a copy of the
    /// entry just before that position, so in copy mode curve_number must be at least 1 and at most
    /// Count.
    /// </summary>
    public void add_animation_curve(List<animation_curve_class> precurve_list, int curve_number, bool copy)
    {
        if (!copy)
        {
            precurve_list.Insert(curve_number, new animation_curve_class());
            // The new curve runs from (0,0) to (1,0), so it is flat at zero until the user edits
            // it.
            precurve_list[curve_number].curve = AnimationCurve.Linear(0, 0, 1, 0);
            // The default curve is a separate AnimationCurve built from the same keys, so later
            // edits to curve leave the default as it was.
            precurve_list[curve_number].default_curve = new AnimationCurve(precurve_list[curve_number].curve.keys);
        }
        else
            precurve_list.Insert(curve_number, copy_animation_curve(precurve_list[curve_number - 1]));
    }

    public void erase_animation_curve(List<animation_curve_class> precurve_list, int curve_number)
    {
        // This only guards against an empty list. curve_number still has to be a valid index, or
        // RemoveAt throws.
        if (precurve_list.Count > 0)
            precurve_list.RemoveAt(curve_number);
    }

    public void swap_animation_curve(List<animation_curve_class> curve_list, int curve_number1, int curve_number2)
    {
        // A plain swap of two entries. When both indices are equal the list is unchanged.
        animation_curve_class swap = curve_list[curve_number1];
        curve_list[curve_number1] = curve_list[curve_number2];
        curve_list[curve_number2] = swap;
    }

    //filter

    public void erase_filter(int filter_number, prefilter_class prefilter)
    {
        // filter_number is a position in this prefilter's filter_index list, not a position in the
        // global filter list.
        if (prefilter.filter_index.Count > 0)
        {
            // The filter's subfilters are erased first, through the filter object, so they leave
            // the global subfilter list before the filter itself is moved and dropped.
            erase_subfilters(filter[prefilter.filter_index[filter_number]]);

            // The global index is read before the reference is removed from filter_index on the
            // lines below.
            int index = prefilter.filter_index[filter_number];
            // Erasing by swap-with-last avoids shifting the global list. With filter indices 3 and
            // 9 of 10 entries, entry 9 moves into slot 3, the tail is removed, and slot 3 is
            // passed on to the relink step.
            swap_filter2(index, filter.Count - 1, false);
            filter.RemoveAt(filter.Count - 1);
            prefilter.filter_index.RemoveAt(filter_number);
            // Called only after both the global list and filter_index have shrunk, with the slot
            // that now holds the former last filter.
            relink_filter_index(index);
            // Refreshes the prefilter's label so it shows the new count.
            prefilter.set_filter_text();
        }
    }

    public void erase_filter_reference(prefilter_class prefilter, int filter_index)
    {
        // Only this prefilter's link is dropped. The filter stays in the global list and is not
        // erased.
        prefilter.filter_index.RemoveAt(filter_index);
        prefilter.set_filter_text();
    }

    /// <summary>
    /// filter_number is a global index here, and no prefilter's index list is changed directly. The
    /// same swap, remove and relink steps as erase_filter are used.
    /// </summary>
    public void erase_filter_unlinked(int filter_number)
    {
        swap_filter2(filter_number, filter.Count - 1, false);
        filter.RemoveAt(filter.Count - 1);
        relink_filter_index(filter_number);
    }

    public void swap_filter(prefilter_class prefilter1, int filter_index1, prefilter_class prefilter2, int filter_index2)
    {
        // Only the target position is range-checked, so a move past either end of the second
        // prefilter does nothing. filter_index1 is assumed valid.
        if (filter_index2 >= 0 && filter_index2 <= prefilter2.filter_index.Count - 1)
        {
            // The filter objects swap places in the global list while both prefilters keep their
            // index entries, so the two owners now see each other's filter.
            filter_class swap = filter[prefilter1.filter_index[filter_index1]];
            filter[prefilter1.filter_index[filter_index1]] = filter[prefilter2.filter_index[filter_index2]];
            filter[prefilter2.filter_index[filter_index2]] = swap;

            // Each moved filter has 1 added to every channel unless its red channel is already at
            // 1.5 or more. Red 1.0 becomes 2.0, and a second swap then leaves it at 2.0 instead of
            // stacking.
            if (filter[prefilter1.filter_index[filter_index1]].color_filter[0] < 1.5f)
                filter[prefilter1.filter_index[filter_index1]].color_filter += new Color(1, 1, 1, 1);
            if (filter[prefilter2.filter_index[filter_index2]].color_filter[0] < 1.5f)
                filter[prefilter2.filter_index[filter_index2]].color_filter += new Color(1, 1, 1, 1);
        }
    }

    /// <summary>
    /// Swaps two entries of the global filter list by global index. blink false is used by the
    /// erase paths so that no color marker is added.
    /// </summary>
    public void swap_filter2(int filter_number1, int filter_number2, bool blink)
    {
        filter_class swap = filter[filter_number1];
        filter[filter_number1] = filter[filter_number2];
        filter[filter_number2] = swap;

        if (blink)
        {
            if (filter[filter_number1].color_filter[0] < 1.5f)
                filter[filter_number1].color_filter += new Color(1, 1, 1, 1);
            if (filter[filter_number2].color_filter[0] < 1.5f)
                filter[filter_number2].color_filter += new Color(1, 1, 1, 1);
        }
    }

    //objects

    public void swap_object(object_output_class object_output1, int object_number1, object_output_class object_output2, int object_number2)
    {
        // The object, its value and its active flag are saved together so the three parallel lists
        // stay aligned after the swap.
        object_class swap = object_output1.@object[object_number1];
        float value = object_output1.object_value.value[object_number1];
        bool active = object_output1.object_value.active[object_number1];

        object_output1.@object[object_number1] = object_output2.@object[object_number2];
        object_output2.@object[object_number2] = swap;

        // Moved objects lose 0.5 from red and blue while red is above 0.5. Red 1.0 becomes 0.5,
        // and a later swap leaves it at 0.5.
        if (object_output1.@object[object_number1].color_object[0] > 0.5f)
            object_output1.@object[object_number1].color_object += new Color(-0.5f, 0, -0.5f, 0);
        if (object_output2.@object[object_number2].color_object[0] > 0.5f)
            object_output2.@object[object_number2].color_object += new Color(-0.5f, 0, -0.5f, 0);

        object_output1.object_value.value[object_number1] = object_output2.object_value.value[object_number2];
        object_output2.object_value.value[object_number2] = value;
        object_output1.object_value.active[object_number1] = object_output2.object_value.active[object_number2];
        object_output2.object_value.active[object_number2] = active;

        // Values are recomputed after the arrays change. The second owner is recomputed only when
        // it is a different output, which avoids doing the same work twice.
        object_output1.object_value.calc_value();
        if (object_output1 != object_output2)
            object_output2.object_value.calc_value();
    }

    //trees

    public void swap_tree(tree_output_class tree_output1, int tree_number1, tree_output_class tree_output2, int tree_number2)
    {
        // Same pattern as swap_object: the tree, its value and its active flag move as one unit
        // between the two outputs.
        tree_class swap = tree_output1.tree[tree_number1];
        float value = tree_output1.tree_value.value[tree_number1];
        bool active = tree_output1.tree_value.active[tree_number1];

        tree_output1.tree[tree_number1] = tree_output2.tree[tree_number2];
        tree_output2.tree[tree_number2] = swap;
        // Adds 0.5 to red, green and blue, leaving alpha as it is, unless red is already at 1.5 or
        // more. Red 1.0 becomes 1.5 and then stays there on later swaps.
        if (tree_output1.tree[tree_number1].color_tree[0] < 1.5f)
            tree_output1.tree[tree_number1].color_tree += new Color(1, 1, 1, 0) / 2;
        if (tree_output2.tree[tree_number2].color_tree[0] < 1.5f)
            tree_output2.tree[tree_number2].color_tree += new Color(1, 1, 1, 0) / 2;

        tree_output1.tree_value.value[tree_number1] = tree_output2.tree_value.value[tree_number2];
        tree_output2.tree_value.value[tree_number2] = value;
        tree_output1.tree_value.active[tree_number1] = tree_output2.tree_value.active[tree_number2];
        tree_output2.tree_value.active[tree_number2] = active;

        // calc_value runs after the value and active arrays are exchanged, so derived values
        // follow the new positions.
        tree_output1.tree_value.calc_value();
        if (tree_output1 != tree_output2)
            tree_output2.tree_value.calc_value();
    }

    /// <summary>
    /// The object list and the value list get an entry at the same index, so position object_number
    /// refers to the same item in both. A new object starts with a value of 50.
    /// </summary>
    public void add_object(object_output_class object_output, int object_number)
    {
        object_output.@object.Insert(object_number, new object_class());
        object_output.object_value.add_value(object_number, 50);
        object_output.set_object_text();
    }

    /// <summary>
    /// Like erase_animation_curve, this guards only against an empty list, not against a bad index.
    /// </summary>
    public void erase_object(object_output_class object_output, int object_number)
    {
        if (object_output.@object.Count > 0)
        {
            // A prelayer created by this object is erased together with it, so the object's nested
            // layers are not left without an owner.
            if (object_output.@object[object_number].prelayer_created)
                erase_prelayer(object_output.@object[object_number].prelayer_index);

            // The object and its value entry are removed at the same index, which keeps the two
            // parallel lists aligned.
            object_output.@object.RemoveAt(object_number);
            object_output.object_value.erase_value(object_number);
            object_output.set_object_text();
        }
    }

    public void clear_object(object_output_class object_output)
    {
        // The count is read once because each call shrinks the list. Always erasing the last entry
        // keeps every index valid. With 3 objects the calls erase index 2, then 1, then 0.
        int length = object_output.@object.Count;
        for (int i = 0; i < length; i++)
            erase_object(object_output, object_output.@object.Count - 1);
    }

    /// <summary>
    /// Swaps two color ranges, possibly between two precolor ranges, carrying their value and
    /// active flag along with them.
    /// </summary>
    public void swap_color_range(precolor_range_class precolor_range1, int color_range_number1, precolor_range_class precolor_range2, int color_range_number2)
    {
        //color
        color_range_class swap = precolor_range1.color_range[color_range_number1];
        float value = precolor_range1.color_range_value.value[color_range_number1];
        bool active = precolor_range1.color_range_value.active[color_range_number1];

        precolor_range1.color_range[color_range_number1] = precolor_range2.color_range[color_range_number2];
        precolor_range2.color_range[color_range_number2] = swap;
        // Same color marker as swap_filter: add 1 to each channel unless red is already at 1.5 or
        // more.
        if (precolor_range1.color_range[color_range_number1].color_color_range[0] < 1.5f)
            precolor_range1.color_range[color_range_number1].color_color_range += new Color(1, 1, 1, 1);
        if (precolor_range2.color_range[color_range_number2].color_color_range[0] < 1.5f)
            precolor_range2.color_range[color_range_number2].color_color_range += new Color(1, 1, 1, 1);

        precolor_range1.color_range_value.value[color_range_number1] = precolor_range2.color_range_value.value[color_range_number2];
        precolor_range2.color_range_value.value[color_range_number2] = value;
        precolor_range1.color_range_value.active[color_range_number1] = precolor_range2.color_range_value.active[color_range_number2];
        precolor_range2.color_range_value.active[color_range_number2] = active;

        // The curve is rebuilt after calc_value so that it uses the recomputed values. The second
        // owner is handled only when it differs from the first.
        precolor_range1.color_range_value.calc_value();
        precolor_range1.set_precolor_range_curve();
        if (precolor_range1 != precolor_range2)
        {
            precolor_range2.color_range_value.calc_value();
            precolor_range2.set_precolor_range_curve();
        }

        // A range that moves into a one_color owner is forced into one_color mode so it matches
        // its new owner.
        if (precolor_range1.one_color)
            precolor_range1.color_range[color_range_number1].one_color = true;
        if (precolor_range2.one_color)
            precolor_range2.color_range[color_range_number2].one_color = true;
    }

    //for better GUI display and show all filters collapsed or uncollapsed

    public void change_filters_active(prefilter_class prefilter, bool invert)
    {
        // With invert false, every linked filter takes the prefilter's filters_active flag. With
        // invert true, each filter's own flag is flipped.
        for (int i = 0; i < prefilter.filter_index.Count; i++)
        {
            if (!invert)
                filter[prefilter.filter_index[i]].active = prefilter.filters_active;
            else
                filter[prefilter.filter_index[i]].active = !filter[prefilter.filter_index[i]].active;
        }
    }

    public void change_filters_foldout(prefilter_class prefilter, bool invert)
    {
        // Same set-or-flip rule as change_filters_active, applied to foldout.
        for (int i = 0; i < prefilter.filter_index.Count; i++)
        {
            if (!invert)
                filter[prefilter.filter_index[i]].foldout = prefilter.filters_foldout;
            else
                filter[prefilter.filter_index[i]].foldout = !filter[prefilter.filter_index[i]].foldout;
        }
    }

    public void change_subfilters_active(presubfilter_class presubfilter, bool invert)
    {
        // Subfilter version of the set-or-flip rule, driven by subfilters_active.
        for (int i = 0; i < presubfilter.subfilter_index.Count; i++)
        {
            if (!invert)
                subfilter[presubfilter.subfilter_index[i]].active = presubfilter.subfilters_active;
            else
                subfilter[presubfilter.subfilter_index[i]].active = !subfilter[presubfilter.subfilter_index[i]].active;
        }
    }

    public void change_subfilters_foldout(presubfilter_class presubfilter, bool invert)
    {
        // Subfilter foldouts are either set to subfilters_foldout or flipped one by one.
        for (int i = 0; i < presubfilter.subfilter_index.Count; i++)
        {
            if (!invert)
                subfilter[presubfilter.subfilter_index[i]].foldout = presubfilter.subfilters_foldout;
            else
                subfilter[presubfilter.subfilter_index[i]].foldout = !subfilter[presubfilter.subfilter_index[i]].foldout;
        }
    }

    public void change_terrains_active(bool invert)
    {
        // Applies terrains_active to every terrain entry, or flips each one when invert is true.
        for (int i = 0; i < terrains.Count; i++)
        {
            if (!invert)
                terrains[i].active = terrains_active;
            else
                terrains[i].active = !terrains[i].active;
        }
    }

    public void change_meshes_active(bool invert)
    {
        // Applies meshes_active to every mesh entry, or flips each one when invert is true.
        for (int i = 0; i < meshes.Count; i++)
        {
            if (!invert)
                meshes[i].active = meshes_active;
            else
                meshes[i].active = !meshes[i].active;
        }
    }

    public void change_terrains_foldout(bool invert)
    {
        // Uses terrains_foldout2 as the group foldout value for terrains.
        for (int i = 0; i < terrains.Count; i++)
        {
            if (!invert)
                terrains[i].foldout = terrains_foldout2;
            else
                terrains[i].foldout = !terrains[i].foldout;
        }
    }

    public void change_meshes_foldout(bool invert)
    {
        // Uses meshes_foldout2 as the group foldout value for meshes.
        for (int i = 0; i < meshes.Count; i++)
        {
            if (!invert)
                meshes[i].foldout = meshes_foldout2;
            else
                meshes[i].foldout = !meshes[i].foldout;
        }
    }

    public void change_trees_active(tree_output_class tree_output, bool invert)
    {
        // Changes the active flags stored in tree_value rather than on the tree objects. The loop
        // bound comes from the tree list, so both lists must be the same length.
        for (int i = 0; i < tree_output.tree.Count; i++)
        {
            if (!invert)
                tree_output.tree_value.active[i] = tree_output.trees_active;
            else
                tree_output.tree_value.active[i] = !tree_output.tree_value.active[i];
        }

        // Recomputes after the flags change, since active flags feed the tree values.
        tree_output.tree_value.calc_value();
    }

    public void change_trees_foldout(tree_output_class tree_output, bool invert)
    {
        // Sets or flips the foldout on each tree object of this output.
        for (int i = 0; i < tree_output.tree.Count; i++)
        {
            if (!invert)
                tree_output.tree[i].foldout = tree_output.trees_foldout;
            else
                tree_output.tree[i].foldout = !tree_output.tree[i].foldout;
        }
    }

    public void change_trees_settings_foldout(terrain_class preterrain1, bool invert)
    {
        // Sets or flips the foldout on each tree prototype of the given terrain.
        for (int i = 0; i < preterrain1.treePrototypes.Count; i++)
        {
            if (!invert)
                preterrain1.treePrototypes[i].foldout = preterrain1.trees_foldout;
            else
                preterrain1.treePrototypes[i].foldout = !preterrain1.treePrototypes[i].foldout;
        }
    }

    public void change_splats_settings_foldout(terrain_class preterrain1, bool invert)
    {
        // Sets or flips the foldout on each splat prototype of the given terrain.
        for (int i = 0; i < preterrain1.splatPrototypes.Count; i++)
        {
            if (!invert)
                preterrain1.splatPrototypes[i].foldout = preterrain1.splats_foldout;
            else
                preterrain1.splatPrototypes[i].foldout = !preterrain1.splatPrototypes[i].foldout;
        }
    }

    public void change_color_splats_settings_foldout(terrain_class preterrain1, bool invert)
    {
        // Works on the shared settings array instead of the terrain's lists, while the group value
        // still comes from the terrain's splats_foldout.
        for (int i = 0; i < settings.color_splatPrototypes.Length; i++)
        {
            if (!invert)
                settings.color_splatPrototypes[i].foldout = preterrain1.splats_foldout;
            else
                settings.color_splatPrototypes[i].foldout = !settings.color_splatPrototypes[i].foldout;
        }
    }

    public void change_details_settings_foldout(terrain_class preterrain1, bool invert)
    {
        // Sets or flips the foldout on each detail prototype of the given terrain.
        for (int i = 0; i < preterrain1.detailPrototypes.Count; i++)
        {
            if (!invert)
                preterrain1.detailPrototypes[i].foldout = preterrain1.details_foldout;
            else
                preterrain1.detailPrototypes[i].foldout = !preterrain1.detailPrototypes[i].foldout;
        }
    }

    public void change_objects_active(object_output_class object_output, bool invert)
    {
        // Object active flags live in object_value, so calc_value below is needed afterwards, as
        // in change_trees_active.
        for (int i = 0; i < object_output.@object.Count; i++)
        {
            if (!invert)
                object_output.object_value.active[i] = object_output.objects_active;
            else
                object_output.object_value.active[i] = !object_output.object_value.active[i];
        }

        // Recomputes the object values once all active flags are updated.
        object_output.object_value.calc_value();
    }

    public void change_objects_foldout(object_output_class object_output, bool invert)
    {
        // Sets or flips the foldout on each object of this output.
        for (int i = 0; i < object_output.@object.Count; i++)
        {
            if (!invert)
                object_output.@object[i].foldout = object_output.objects_foldout;
            else
                object_output.@object[i].foldout = !object_output.@object[i].foldout;
        }
    }

    public void change_color_ranges_active(precolor_range_class precolor_range, bool invert)
    {
        // Sets or flips the active flags in color_range_value, one per color range. Nothing is
        // recomputed here.
        for (int i = 0; i < precolor_range.color_range.Count; i++)
        {
            if (!invert)
                precolor_range.color_range_value.active[i] = precolor_range.color_ranges_active;
            else
                precolor_range.color_range_value.active[i] = !precolor_range.color_range_value.active[i];
        }
    }

    public void erase_subfilters(filter_class filter)
    {
        // The count is captured first because each erase shrinks the list. Erasing position 0 each
        // time removes every subfilter of this filter.
        int filter_index_count = filter.presubfilter.subfilter_index.Count;
        for (int i = 0; i < filter_index_count; i++)
            erase_subfilter(0, filter.presubfilter);
    }

    //subfilter

    public void add_subfilter(int subfilter_number, presubfilter_class presubfilter)
    {
        // The new subfilter is appended to the global list, and its global index, Count - 1, is
        // inserted at position subfilter_number in the presubfilter's index list.
        subfilter.Add(new subfilter_class());
        presubfilter.subfilter_index.Insert(subfilter_number, subfilter.Count - 1);

        // With more than one terrain the new subfilter's image starts in MultiTerrain mode.
        if (terrains.Count > 1)
            subfilter[subfilter.Count - 1].preimage.image_mode = image_mode_enum.MultiTerrain;

        presubfilter.set_subfilter_text();
    }

    public void add_line_point(List<line_list_class> line_list, int line_point_number)
    {
        // Inserts a blank line point at the given position. Any index from 0 to Count is valid.
        line_list.Insert(line_point_number, new line_list_class());
    }

    public void erase_line_point(List<line_list_class> line_list, int line_point_number)
    {
        // Removes the point at the given position. An index out of range throws.
        line_list.RemoveAt(line_point_number);
    }

    public void erase_subfilter(int subfilter_number, presubfilter_class presubfilter)
    {
        // subfilter_number is a position in the presubfilter's index list. The steps mirror
        // erase_filter: swap with the global last, remove the tail, drop the reference, then
        // relink the freed slot.
        if (presubfilter.subfilter_index.Count > 0)
        {
            int index = presubfilter.subfilter_index[subfilter_number];
            swap_subfilter2(index, subfilter.Count - 1, false);
            subfilter.RemoveAt(subfilter.Count - 1);
            presubfilter.subfilter_index.RemoveAt(subfilter_number);
            // Receives the slot that now holds the former last subfilter, after both lists have
            // shrunk.
            relink_subfilter_index(index);
            presubfilter.set_subfilter_text();
        }
    }

    public void erase_subfilter_reference(presubfilter_class presubfilter, int subfilter_index)
    {
        // Drops only this presubfilter's link. The subfilter stays in the global list.
        presubfilter.subfilter_index.RemoveAt(subfilter_index);
        presubfilter.set_subfilter_text();
    }

    public void erase_subfilter_unlinked(int subfilter_number)
    {
        // Takes a global subfilter index and erases it without touching any presubfilter's index
        // list directly.
        swap_subfilter2(subfilter_number, subfilter.Count - 1, false);
        subfilter.RemoveAt(subfilter.Count - 1);
        relink_subfilter_index(subfilter_number);
    }

    public void swap_subfilter(presubfilter_class presubfilter1, int subfilter_index1, presubfilter_class presubfilter2, int subfilter_index2)
    {
        // Only the destination position is range-checked, so a move past either end does nothing.
        if (subfilter_index2 >= 0 && subfilter_index2 <= presubfilter2.subfilter_index.Count - 1)
        {
            // The global entries swap places while both index lists stay as they are.
            subfilter_class swap = subfilter[presubfilter1.subfilter_index[subfilter_index1]];
            subfilter[presubfilter1.subfilter_index[subfilter_index1]] = subfilter[presubfilter2.subfilter_index[subfilter_index2]];
            subfilter[presubfilter2.subfilter_index[subfilter_index2]] = swap;

            // Adds 1 to every channel unless red is already at 1.5 or more, as in swap_filter.
            if (subfilter[presubfilter1.subfilter_index[subfilter_index1]].color_subfilter[0] < 1.5f)
                subfilter[presubfilter1.subfilter_index[subfilter_index1]].color_subfilter += new Color(1, 1, 1, 1);
            if (subfilter[presubfilter2.subfilter_index[subfilter_index2]].color_subfilter[0] < 1.5f)
                subfilter[presubfilter2.subfilter_index[subfilter_index2]].color_subfilter += new Color(1, 1, 1, 1);
        }
    }

    /// <summary>
    /// Swaps two global subfilter entries by global index. Erase paths pass blink false so no color
    /// marker is added.
    /// </summary>
    public void swap_subfilter2(int subfilter_number1, int subfilter_number2, bool blink)
    {
        subfilter_class swap = subfilter[subfilter_number1];
        subfilter[subfilter_number1] = subfilter[subfilter_number2];
        subfilter[subfilter_number2] = swap;

        if (blink)
        {
            if (subfilter[subfilter_number1].color_subfilter[0] < 1.5f)
                subfilter[subfilter_number1].color_subfilter += new Color(1, 1, 1, 1);
            if (subfilter[subfilter_number2].color_subfilter[0] < 1.5f)
                subfilter[subfilter_number2].color_subfilter += new Color(1, 1, 1, 1);
        }
    }

    //new

    public void new_layers()
    {
        // The filter and subfilter lists are emptied before reset_swapcopy, so its curve-label
        // loops find nothing to reset.
        filter.Clear();
        subfilter.Clear();
        prelayers.Clear();
        reset_swapcopy();
        disable_outputs();
        // A fresh prelayer is added and becomes the current prelayer, with its area turned off.
        prelayers.Add(new prelayer_class(0, 0));
        prelayer = prelayers[0];
        prelayer.prearea.active = false;
        filename = "";
        // Reads terrains[0], so at least one terrain must exist when new_layers is called.
        set_area_resolution(terrains[0], prelayer.prearea);
        settings.colormap = false;
        count_layers();
    }

    public void reset_swapcopy()
    {
        // Clears every pending swap and copy selection so no half-finished operation survives.
        swap_layer_select = false;
        swap_filter_select = false;
        swap_subfilter_select = false;
        swap_object_select = false;
        swap_color_range_select = false;
        swap_description_select = false;

        copy_layer_select = false;
        copy_filter_select = false;
        copy_subfilter_select = false;
        copy_object_select = false;
        copy_color_range_select = false;
        copy_description_select = false;

        // Every filter and subfilter curve label is set back to "Curve".
        for (int filter_number = 0; filter_number < filter.Count; filter_number++)
            for (int curve_number = 0; curve_number < filter[filter_number].precurve_list.Count; curve_number++)
                filter[filter_number].precurve_list[curve_number].curve_text = "Curve";

        for (int subfilter_number = 0; subfilter_number < subfilter.Count; subfilter_number++)
            for (int curve_number = 0; curve_number < subfilter[subfilter_number].precurve_list.Count; curve_number++)
                subfilter[subfilter_number].precurve_list[curve_number].curve_text = "Curve";
    }

    public void reset_software_version()
    {
        // Zeros the global id and the id of each layer in each prelayer.
        software_id = 0;
        for (int i = 0; i < prelayers.Count; i++)
            for (int j = 0; j < prelayers[i].layer.Count; j++)
                prelayers[i].layer[j].software_id = 0;
    }

    public int get_output_length(layer_class layer)
    {
        // Returns the number of entries in the layer's output list. Heightmap and color outputs
        // return 0, and any other output value falls through to -1.
        switch (layer.output)
        {
            case layer_output_enum.heightmap:
                {
                    return 0;
                }

            case layer_output_enum.color:
                {
                    return 0;
                }

            case layer_output_enum.splat:
                {
                    return layer.splat_output.splat.Count;
                }

            case layer_output_enum.tree:
                {
                    return layer.tree_output.tree.Count;
                }

            case layer_output_enum.grass:
                {
                    return layer.grass_output.grass.Count;
                }

            case layer_output_enum.@object:
                {
                    return layer.object_output.@object.Count;
                }
        }

        return -1;
    }

    //other

    public void set_view_only_selected(prelayer_class prelayer, layer_output_enum selected, bool disable_view)
    {
        // With disable_view true, all six view flags are cleared first, so only the selected one
        // ends up set. With false, the selected flag is added to the ones already set.
        if (disable_view)
            prelayer.view_heightmap_layer = prelayer.view_color_layer = prelayer.view_splat_layer = prelayer.view_tree_layer = prelayer.view_grass_layer = prelayer.view_object_layer = false;

        if (selected == layer_output_enum.heightmap)
            prelayer.view_heightmap_layer = true;
        if (selected == layer_output_enum.color)
            prelayer.view_color_layer = true;
        if (selected == layer_output_enum.splat)
            prelayer.view_splat_layer = true;
        if (selected == layer_output_enum.tree)
            prelayer.view_tree_layer = true;
        if (selected == layer_output_enum.grass)
            prelayer.view_grass_layer = true;
        if (selected == layer_output_enum.@object)
            prelayer.view_object_layer = true;
    }

    public void set_output(layer_output_enum selected)
    {
        // Each matching branch clears all outputs before enabling one, so only one output stays
        // on. A value matching no branch leaves the outputs unchanged.
        if (selected == layer_output_enum.heightmap)
        {
            disable_outputs();
            heightmap_output = true;
        }

        if (selected == layer_output_enum.color)
        {
            disable_outputs();
            color_output = true;
        }

        if (selected == layer_output_enum.splat)
        {
            disable_outputs();
            splat_output = true;
        }

        if (selected == layer_output_enum.tree)
        {
            disable_outputs();
            tree_output = true;
        }

        if (selected == layer_output_enum.grass)
        {
            disable_outputs();
            grass_output = true;
        }

        if (selected == layer_output_enum.@object)
        {
            disable_outputs();
            object_output = true;
        }
    }

    //swap layer reference
    public bool swap_search_layer(prelayer_class prelayer1, prelayer_class prelayer2, layer_class layer, string text1, string text2)
    {
        // Nothing happens unless prelayer2 has an index above 0. The search walks objects in
        // prelayer1's layers that created their own prelayer.
        if (prelayer2.index > 0)
        {
            for (int i = 0; i < prelayer1.layer.Count; i++)
            {
                for (int j = 0; j < prelayer1.layer[i].object_output.@object.Count; j++)
                {
                    if (prelayer1.layer[i].object_output.@object[j].prelayer_created)
                    {
                        for (int k = 0; k < prelayers[prelayer1.layer[i].object_output.@object[j].prelayer_index].layer.Count; k++)
                        {
                            // When a layer of the nested prelayer is the searched layer, text1 is
                            // replaced with text2 in the parent layer's swap_text.
                            if (prelayers[prelayer1.layer[i].object_output.@object[j].prelayer_index].layer[k] == layer)
                                prelayer1.layer[i].swap_text = prelayer1.layer[i].swap_text.Replace(text1, text2);

                            // The search recurses into each nested prelayer that has layers. The
                            // result is true only when a nested call returned true, and then
                            // swap_text is updated and the search stops.
                            if (prelayers[prelayer1.layer[i].object_output.@object[j].prelayer_index].layer.Count > 0 && swap_search_layer(prelayers[prelayer1.layer[i].object_output.@object[j].prelayer_index], prelayer2, layer, text1, text2))
                            {
                                prelayer1.layer[i].swap_text = prelayer1.layer[i].swap_text.Replace(text1, text2);
                                return true;
                            }
                        }
                    }
                }
            }
        }

        return false;
    }

    //area cube

    public void set_area_cube(int terrain_number)
    {
        terrain_class preterrain = terrains[terrain_number];
        Vector3 size = new Vector3();
        // pres_x and pres_z are world units per area cell. A terrain 1000 units wide with a
        // resolution of 500 gives 2.
        float pres_x = (preterrain.terrain.terrainData.size.x / resolution);
        float pres_z = (preterrain.terrain.terrainData.size.z / resolution);
        Vector3 position = preterrain.terrain.transform.position;

        // With an area from x 100 to x 300 and pres_x 2, the cube is 400 units wide.
        size.x = (preterrain.prearea.area.xMax - preterrain.prearea.area.x) * pres_x;
        size.z = (preterrain.prearea.area.yMax - preterrain.prearea.area.y) * pres_z;
        size.y = 50;

        // The position is moved from the terrain origin to the area's center: 100*2 + 400/2 = 400
        // units along x.
        position.x += preterrain.prearea.area.x * pres_x + size.x / 2;
        position.z += preterrain.prearea.area.y * pres_z + size.z / 2;
        // The cube keeps its current height position and gets a fixed y scale of 50.
        position.y = transform.position.y;

        transform.position = position;
        transform.localScale = size;
    }

    public void calc_area_max(area_class prearea)
    {
        Rect rect = new Rect();
        // The full extent is terrains[0]'s tile count times its size, so every tile is assumed to
        // be the size of the first one.
        rect.width = terrains[0].tiles.x * terrains[0].size.x;
        rect.height = terrains[0].tiles.y * terrains[0].size.z;

        int index = 0;
        for (int i = 0; i < terrains.Count; i++)
        {
            // The origin comes from the tile at (0,0). If that entry has no Terrain assigned, the
            // method returns and area_max is left as it was. If no tile is at (0,0), terrains[0]
            // is used.
            if (terrains[i].tile_z == 0 && terrains[i].tile_x == 0)
            {
                index = i;
                if (!terrains[i].terrain)
                    return;
                break;
            }
        }

        rect.x = terrains[index].terrain.transform.position.x;
        rect.y = terrains[index].terrain.transform.position.z;
        prearea.area_max = rect;
        prearea.round_area_to_step(prearea.area_max);
        // After rounding to the step, the working area is clamped inside the new maximum.
        correct_area_max(prearea);
    }

    public void correct_area_max(area_class prearea)
    {
        // Each edge is clamped separately. Setting xMin on a Rect keeps xMax in place, so an area
        // with xMin -50 and area_max.xMin 0 shrinks to start at 0.
        if (prearea.area.xMin < prearea.area_max.xMin)
            prearea.area.xMin = prearea.area_max.xMin;
        if (prearea.area.xMax > prearea.area_max.xMax)
            prearea.area.xMax = prearea.area_max.xMax;
        if (prearea.area.yMin < prearea.area_max.yMin)
            prearea.area.yMin = prearea.area_max.yMin;
        if (prearea.area.yMax > prearea.area_max.yMax)
            prearea.area.yMax = prearea.area_max.yMax;
    }

    //terrain list

    public void set_terrain_length(int length_new)
    {
        // The list changes by at most one entry per call. Going from 1 to 4 terrains takes three
        // calls.
        if (length_new != terrains.Count)
        {
            if (length_new > terrains.Count)
            {
                terrains.Add(new terrain_class());
                if (terrains.Count > 1)
                {
                    // A new terrain copies its size and resolution lists from the previous entry,
                    // then applies those resolutions to itself.
                    terrains[terrains.Count - 1].size = terrains[terrains.Count - 2].size;

                    terrains[terrains.Count - 1].heightmap_resolution_list = terrains[terrains.Count - 2].heightmap_resolution_list;
                    terrains[terrains.Count - 1].splatmap_resolution_list = terrains[terrains.Count - 2].splatmap_resolution_list;
                    terrains[terrains.Count - 1].basemap_resolution_list = terrains[terrains.Count - 2].basemap_resolution_list;
                    terrains[terrains.Count - 1].detailmap_resolution_list = terrains[terrains.Count - 2].detailmap_resolution_list;
                    terrains[terrains.Count - 1].detail_resolution_per_patch_list = terrains[terrains.Count - 2].detail_resolution_per_patch_list;

                    set_terrain_resolution_from_list(terrains[terrains.Count - 1]);
                }

                // A new terrain's area spans the full resolution on both axes, and its index
                // matches its list position.
                terrains[terrains.Count - 1].prearea.area.xMax = resolution;
                terrains[terrains.Count - 1].prearea.area.yMax = resolution;
                terrains[terrains.Count - 1].index = terrains.Count - 1;
            }
            else
                terrains.RemoveAt(terrains.Count - 1);
        }

        // A single terrain always becomes tile (0,0) in a 1x1 grid.
        if (terrains.Count == 1)
        {
            terrains[0].tile_x = 0;
            terrains[0].tile_z = 0;
            terrains[0].tiles = new Vector2(1, 1);
        }

        calc_terrain_one_more_tile();
        set_smooth_tool_terrain_popup();
        set_terrain_text();
    }

    public void add_terrain(int terrain_number)
    {
        // Inserts a terrain whose area covers the full resolution. Only the new entry's index is
        // set.
        terrains.Insert(terrain_number, new terrain_class());

        terrains[terrain_number].prearea.area.xMax = resolution;
        terrains[terrain_number].prearea.area.yMax = resolution;
        terrains[terrain_number].index = terrain_number;

        set_smooth_tool_terrain_popup();
        set_terrain_text();
    }

    public void SetTerrainDefault(terrain_class preterrain)
    {
        // Default size: 1000 wide, 500 high, 1000 deep.
        preterrain.size = new Vector3(1000, 500, 1000);
    }

    public void clear_terrains()
    {
        // Leaves exactly one terrain, with the default size.
        terrains.Clear();
        add_terrain(0);
        SetTerrainDefault(terrains[0]);
    }

    public void clear_meshes()
    {
        // Leaves exactly one new mesh entry.
        meshes.Clear();
        meshes.Add(new mesh_class());
    }

    public void clear_terrain_list(bool deleteTerrainHierarchy)
    {
        // Every terrain's scene object can be deleted, but entry 0 stays in the list. After
        // RemoveAt(i), i-- lets the loop check the entry that slid into slot i. With three
        // terrains, slot 1 is emptied twice and only terrains[0] remains.
        for (int i = 0; i < terrains.Count; i++)
        {
            if (deleteTerrainHierarchy)
                DeleteTerrain(terrains[i]);

            if (i > 0)
            {
                terrains.RemoveAt(i);
                i--;
            }
        }
    }

    public void DeleteTerrain(terrain_class preterrain)
    {
        // An entry without a Terrain is skipped. Otherwise Unity's Destroy removes the terrain's
        // GameObject.
        if (preterrain.terrain != null)
            Destroy(preterrain.terrain.gameObject);
    }

    //others

    public void set_terrain_text()
    {
        // Plural label when there are several terrains, for example "Terrains(3)". Otherwise
        // "Terrain(1)".
        if (terrains.Count > 1)
            terrain_text = "Terrains(" + terrains.Count + ")";
        else
            terrain_text = "Terrain(" + terrains.Count + ")";
    }

    public bool erase_raw_file(int raw_file_index)
    {
        // The last file is moved into the erased slot, so the list order is not kept. An index at
        // or past Count returns false and changes nothing.
        if (raw_file_index < raw_files.Count)
        {
            raw_files[raw_file_index] = raw_files[raw_files.Count - 1];
            raw_files.RemoveAt(raw_files.Count - 1);
            loop_raw_file(raw_file_index, false, true, false);
            return true;
        }
        return false;
    }

    public int check_raw_file_in_list(string file)
    {
        // Compares names after lowercasing both, so case differences still match. The first match
        // is returned, and -1 means not found.
        for (int i = 0; i < raw_files.Count; i++)
            if (file.ToLower() == raw_files[i].file.ToLower())
                return i;

        return -1;
    }

    public void strip_auto_search_file(auto_search_class auto_search)
    {
        // The start numbers are padded to the configured digit count. With digits 3 and start_x 1,
        // the text is "001".
        string digits_format = new string('0', auto_search.digits);
        // With format "_x%x_y%y", the start values give "_x001_y001".
        string format_string = auto_search.format.Replace("%x", auto_search.start_x.ToString(digits_format));
        format_string = format_string.Replace("%y", auto_search.start_y.ToString(digits_format));
        format_string = format_string.Replace("%n", auto_search.start_n.ToString(digits_format));

        // The formatted part is removed from the file name without extension.
        // "terrain_x001_y001.raw" gives the file name "terrain" and the extension ".raw".
        auto_search.filename = Path.GetFileNameWithoutExtension(auto_search.path_full).Replace(format_string, "");
        auto_search.extension = Path.GetExtension(auto_search.path_full);
        if (auto_search.extension.Length > 0)
            auto_search.filename = auto_search.filename.Replace(auto_search.extension, "");
    }

    public void clean_raw_file_list()
    {
        // loop_raw_file runs before the scan, and the scan then reads each entry's linked flag.
        loop_raw_file(0, false, false, true);
        for (int i = 0; i < raw_files.Count; i++)
            if (raw_files[i].linked == false)
            {
                // erase_raw_file moves the last entry into slot i, so i-- makes the loop check
                // that moved entry next instead of skipping it.
                erase_raw_file(i);
                i--;
            }
    }
}
