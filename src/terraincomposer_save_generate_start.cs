/*
 * Prepares a generation pass over either Unity terrains or a list of meshes. For terrains,
 * generate_terrain_start marks the current terrain as the only one on the row outside world mode,
 * sets the starting row, rerolls random images and sizes the heightmap export buffer.
 * select_automatic_step_resolution picks which enabled output map drives the step. For meshes, the
 * mesh bounds become world XZ rectangles, snapped to the object grid and stored in the prelayer's
 * area. GetMeshHeightSlope samples height and slope by a downward raycast and leaves the result in
 * mesh_measure.
 */
using UnityEngine;

public partial class terraincomposer_save : MonoBehaviour
{
    public void select_automatic_step_resolution(terrain_class preterrain1, area_class prearea)
    {
        // Outputs are tested in a fixed order with a strict greater-than, so on a tie the earlier
        // one wins and only an enabled output can be picked: heightmap 513 and splatmap 512, both
        // enabled, gives Heightmap.
        int highest_resolution = 0;
        if (preterrain1.terrain.terrainData.heightmapResolution > highest_resolution && heightmap_output)
        {
            highest_resolution = preterrain1.terrain.terrainData.heightmapResolution;
            prearea.resolution_mode = resolution_mode_enum.Heightmap;
        }
        if (colormap_resolution > highest_resolution && color_output)
        {
            highest_resolution = colormap_resolution;
            prearea.resolution_mode = resolution_mode_enum.Colormap;
        }
        if (preterrain1.terrain.terrainData.alphamapResolution > highest_resolution && splat_output)
        {
            highest_resolution = preterrain1.terrain.terrainData.alphamapResolution;
            prearea.resolution_mode = resolution_mode_enum.Splatmap;
        }
        if (preterrain1.terrain.terrainData.detailResolution > highest_resolution && grass_output)
        {
            highest_resolution = preterrain1.terrain.terrainData.detailResolution;
            prearea.resolution_mode = resolution_mode_enum.Detailmap;
        }
        if (prearea.tree_resolution > highest_resolution && tree_output)
        {
            highest_resolution = prearea.tree_resolution;
            prearea.resolution_mode = resolution_mode_enum.Tree;
        }
        if (prearea.object_resolution > highest_resolution && object_output)
        {
            highest_resolution = prearea.object_resolution;
            prearea.resolution_mode = resolution_mode_enum.Object;
        }
        // With nothing enabled, or every enabled resolution at zero, the mode falls back to
        // Detailmap.
        if (highest_resolution == 0)
        {
            prearea.resolution_mode = resolution_mode_enum.Detailmap;
        }
    }

    public void select_automatic_step_resolution_mesh(area_class prearea)
    {
        // The mesh path always steps at object_resolution and skips the comparison the terrain
        // path makes.
        resolution = object_resolution;
        prearea.resolution_mode = resolution_mode_enum.Object;
    }

    public void generate_mesh_start()
    {
        // count_terrain doubles as the mesh index here, so it must be below meshes.Count.
        premesh = meshes[prelayer.count_terrain];
        Rect area = get_mesh_area(prelayer.count_terrain);
        // Min edges round up and max edges round down, which shrinks the area to grid lines inside
        // the mesh: with object_resolution 10, xMin 3 and xMax 97 become 10 and 90.
        area.xMin = (Mathf.Ceil(area.xMin / object_resolution) * object_resolution);
        area.yMin = (Mathf.Ceil(area.yMin / object_resolution) * object_resolution);
        area.xMax = (Mathf.Floor(area.xMax / object_resolution) * object_resolution);
        area.yMax = (Mathf.Floor(area.yMax / object_resolution) * object_resolution);
        // xMin and yMin are set before width and height because Rect's min setters keep the max
        // edge and change the size; setting width and height afterwards puts the max edges back at
        // the snapped values.
        prelayer.prearea.area.xMin = area.xMin;
        prelayer.prearea.area.yMin = area.yMin;
        prelayer.prearea.area.width = area.width;
        prelayer.prearea.area.height = area.height;
        // The row cursor starts at the top edge of the snapped area.
        prelayer.y = prelayer.prearea.area.yMax;
    }

    public Rect get_mesh_area(int count_terrain)
    {
        // Bounds are taken from the mesh in its local space and shifted by the GameObject's world
        // position; the Rect's y axis holds world z.
        return new Rect(
            meshes[count_terrain].mesh.bounds.center.x - meshes[count_terrain].mesh.bounds.extents.x + meshes[count_terrain].gameObject.transform.position.x,
            meshes[count_terrain].mesh.bounds.center.z - meshes[count_terrain].mesh.bounds.extents.z + meshes[count_terrain].gameObject.transform.position.z,
            meshes[count_terrain].mesh.bounds.size.x,
            meshes[count_terrain].mesh.bounds.size.z);
    }

    public void get_meshes_areas()
    {
        for (int i = 0; i < meshes.Count; i++)
        {
            meshes[i].area = get_mesh_area(i);
        }
    }

    public void calc_total_mesh_area()
    {
        Rect mesh_area = new Rect();
        // Starts from mesh 0 and widens edge by edge, so meshes must hold at least one entry; Rect
        // min and max setters keep the opposite edge, so each widening leaves the other side where
        // it was.
        meshes_area.area = get_mesh_area(0);
        for (int i = 1; i < meshes.Count; i++)
        {
            mesh_area = get_mesh_area(i);
            if (mesh_area.xMin < meshes_area.area.xMin)
            {
                meshes_area.area.xMin = mesh_area.xMin;
            }
            if (mesh_area.xMax > meshes_area.area.xMax)
            {
                meshes_area.area.xMax = mesh_area.xMax;
            }
            if (mesh_area.yMin < meshes_area.area.yMin)
            {
                meshes_area.area.yMin = mesh_area.yMin;
            }
            if (mesh_area.yMax > meshes_area.area.yMax)
            {
                meshes_area.area.yMax = mesh_area.yMax;
            }
        }
    }

    public void GetMeshHeightSlope(mesh_class premesh1, Vector2 position)
    {
        Ray ray = new Ray();
        ray.direction = new Vector3(0, -1, 0);
        // The ray starts 1000 units above the mesh object's pivot and travels 2000, so it reaches
        // surfaces up to about 1000 units above or below it; a hit on another layer counts as a
        // miss.
        ray.origin = new Vector3(position.x, premesh1.transform.position.y + 1000, position.y);

        RaycastHit hit = new RaycastHit();

        if (Physics.Raycast(ray, out hit, 2000) && hit.collider.gameObject.layer == meshes_layer)
        {
            mesh_measure.hit = true;
            mesh_measure.height = hit.point.y;
            // Maps normal.y from 1 (flat) to 0 and 0.5 (a 60 degree slope) to 1; normal.y 0.75
            // gives 0.5, and anything steeper than 60 degrees gives more than 1.
            mesh_measure.degree = 1 - (hit.normal.y - 0.5f) * 2f;
            mesh_measure.normal = hit.normal;
            mesh_measure.transform = hit.transform;
        }
        else
        {
            // On a miss only hit is cleared; height, degree, normal and transform keep their
            // previous values.
            mesh_measure.hit = false;
        }
    }

    public void generate_terrain_start()
    {
        if (!generate_world_mode)
        {
            prelayer.prearea = preterrain.prearea;
            for (int i = 0; i < terrains.Count; i++)
            {
                terrains[i].on_row = false;
            }
            preterrain.on_row = true;
        }
        prelayer.y = prelayer.prearea.area.yMax;
        select_image_prelayer();
        if (button_export && heightmap_output)
        {
            // Two bytes per heightmap sample: a resolution of 513 gives 513 × 513 × 2 = 526338
            // bytes.
            export_bytes = new byte[(int)(Mathf.Pow(preterrain.terrain.terrainData.heightmapResolution, 2) * 2)];
        }
    }
}
