/*
 * Hexagonal map held in cube coordinates: each cell's x, y and z sum to zero, and every axis stays
 * within ±size. The constructor fills a dictionary keyed by coordinates, then links each cell to
 * its existing neighbours. The query methods scan allCells, which copies the dictionary's values
 * into a new list on each call. Objects are placed, moved and removed through their cells, and
 * GetPath runs an A* search over the same six directions, cut by blocking objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Region
{
    /// <summary>
    /// The six unit steps between adjacent hexes; each sums to zero, so a step keeps coordinates in
    /// valid cube form.
    /// </summary>
    public static Vector3[] neighborDirs = new Vector3[]
    {
            new Vector3(0, -1, 1),
            new Vector3(1, -1, 0),
            new Vector3(1, 0, -1),
            new Vector3(0, 1, -1),
            new Vector3(-1, 1, 0),
            new Vector3(-1, 0, 1)
    };

    public int size { get; private set; }
    public RegionStats stats { get; private set; }
    /// <summary>
    /// A new list on every access, so each call costs a full copy.
    /// </summary>
    public List<RegionCell> allCells { get { return map.Values.ToList(); } }

    private Dictionary<Vector3, RegionCell> map;

    public Region(int size)
    {
        this.size = size;
        stats = new RegionStats();
        map = new Dictionary<Vector3, RegionCell>();

        // A size of 5 gives 91 cells: the centre plus rings of 6, 12, 18, 24 and 30.
        foreach (var coords in GetCoordsInRange(Vector3.zero, size))
        {
            var cell = new RegionCell(this, coords);
            map[coords] = cell;
        }

        // Neighbours are linked in a second pass because every cell must already be in the map;
        // border cells get fewer than six.
        foreach (var cell in allCells)
        {
            foreach (var dir in neighborDirs)
            {
                var neighbor = GetCell(cell.coords + dir);
                if (neighbor != null) cell.neighbors.Add(neighbor);
            }
        }
    }

    public RegionCell GetCell(Vector3 coords)
    {
        if (!map.ContainsKey(coords)) return null;
        return map[coords];
    }

    public int GetObjectCount(RegionObjectDefinition objDef)
    {
        return GetAllObjectsOfType(objDef).Count;
    }

    public List<RegionObject> GetAllObjectsOfType(RegionObjectDefinition objDef)
    {
        var cells = allCells.Where(c => c.regionObject != null && c.regionObject.definition == objDef).ToList();
        List<RegionObject> objects = new List<RegionObject>();
        foreach (var cell in cells)
        {
            objects.Add(cell.regionObject);
        }
        return objects;
    }

    public bool IsObjectInRange(Vector3 center, int distance, RegionObjectDefinition objDef)
    {
        return GetCellsInRange(center, distance).Any(c => c.regionObject != null && c.regionObject.definition == objDef);
    }

    /// <summary>
    /// Returns null when no cell holds any of the given definitions. On equal distances the cell
    /// met first is kept, since only a strictly smaller distance replaces it.
    /// </summary>
    public RegionObject GetClosestObject(Vector3 center, params RegionObjectDefinition[] objDefs)
    {
        var objs = allCells.Where(c => c.regionObject != null && objDefs.Contains(c.regionObject.definition)).ToList();
        int minDist = int.MaxValue;
        RegionObject closestObj = null;
        foreach (var cell in objs)
        {
            int dist = GetDistance(cell.coords, center);
            if (dist < minDist)
            {
                minDist = dist;
                closestObj = cell.regionObject;
            }
        }
        return closestObj;
    }

    public List<RegionCell> GetCellsInRange(Vector3 center, int distance)
    {
        List<RegionCell> cells = new List<RegionCell>();

        foreach (var coords in GetCoordsInRange(center, distance))
        {
            cells.Add(GetCell(coords));
        }

        return cells;
    }

    /// <summary>
    /// Scans every offset from -distance to distance on each axis and keeps those summing to zero,
    /// so distance 1 yields the centre and its six neighbours. Results off the map are dropped, and
    /// a negative distance yields nothing.
    /// </summary>
    public List<Vector3> GetCoordsInRange(Vector3 center, int distance)
    {
        List<Vector3> coords = new List<Vector3>();

        for (int x = -distance; x <= distance; x++)
        {
            for (int y = -distance; y <= distance; y++)
            {
                for (int z = -distance; z <= distance; z++)
                {
                    if (x + y + z == 0)
                    {
                        Vector3 c = center + new Vector3(x, y, z);

                        if (IsValidCoords(c))
                            coords.Add(c);
                    }
                }
            }
        }
        return coords;
    }

    /// <summary>
    /// Hex distance in cube coordinates is the largest axis difference: from (0,0,0) to (2,-1,-1)
    /// it is 2.
    /// </summary>
    public int GetDistance(Vector3 coords1, Vector3 coords2)
    {
        return (int)Mathf.Max(Mathf.Abs(coords1.x - coords2.x), Mathf.Abs(coords1.y - coords2.y), Mathf.Abs(coords1.z - coords2.z));
    }

    public bool IsValidCoords(Vector3 coords)
    {
        if (coords.x + coords.y + coords.z != 0) return false;
        if (coords.x < -size || coords.x > size) return false;
        if (coords.y < -size || coords.y > size) return false;
        if (coords.z < -size || coords.z > size) return false;
        return true;
    }

    public void SpawnObject(RegionObjectDefinition objectDef, Vector3 coords)
    {
        var obj = objectDef.GetNewInstance();
        GetCell(coords).SetObject(obj);
    }

    /// <summary>
    /// The old cell is cleared before the new one is set, so moving onto the same coordinates
    /// leaves the object in place.
    /// </summary>
    public void MoveObject(RegionObject obj, Vector3 coords)
    {
        GetCell(obj.coords).SetObject(null);
        GetCell(coords).SetObject(obj);
    }

    /// <summary>
    /// The cell is emptied before OnDestroy runs.
    /// </summary>
    public void DestroyObject(RegionObject obj)
    {
        GetCell(obj.coords).SetObject(null);
        obj.OnDestroy(this);
    }

    /// <summary>
    /// Cells holding a path-blocking object or one of avoidObjects are never entered; the start
    /// cell itself is not checked. The search runs until the open set is empty instead of stopping
    /// at end, each time taking the open cell with the lowest fScore by a linear scan, and each
    /// step costs 1. Returns null when end was never reached, which includes start equal to end;
    /// otherwise returns the cells from start to end inclusive.
    /// </summary>
    public List<RegionCell> GetPath(RegionCell start, RegionCell end, params RegionObjectDefinition[] avoidObjects)
    {
        HashSet<RegionCell> closed = new HashSet<RegionCell>();
        HashSet<RegionCell> open = new HashSet<RegionCell>();
        Dictionary<RegionCell, RegionCell> prev = new Dictionary<RegionCell, RegionCell>();
        Dictionary<RegionCell, float> gScore = new Dictionary<RegionCell, float>();
        Dictionary<RegionCell, float> fScore = new Dictionary<RegionCell, float>();

        open.Add(start);
        gScore[start] = 0;
        fScore[start] = GetHeuristicEstimate(start, end);

        while (open.Count > 0)
        {
            float minDist = float.MaxValue;
            RegionCell curr = null;
            foreach (var cell in open)
            {
                if (fScore[cell] < minDist)
                {
                    minDist = fScore[cell];
                    curr = cell;
                }
            }
            open.Remove(curr);
            closed.Add(curr);

            foreach (var dir in neighborDirs)
            {
                var neighbor = GetCell(curr.coords + dir);
                if (neighbor == null) continue;
                if (neighbor.regionObject != null && 
                    (neighbor.regionObject.definition.blocksPath || avoidObjects.Contains(neighbor.regionObject.definition))) continue;
                if (closed.Contains(neighbor)) continue;

                float score = gScore[curr] + 1;

                // A new neighbour is always recorded; a known one is updated only when this route
                // is strictly shorter.
                if (!open.Contains(neighbor)) open.Add(neighbor);
                else if (score >= gScore[neighbor]) continue;

                prev[neighbor] = curr;
                gScore[neighbor] = score;
                fScore[neighbor] = score + GetHeuristicEstimate(neighbor, end);
            }
        }

        if (!prev.ContainsKey(end)) return null;

        var path = new List<RegionCell>();
        var next = end;
        while (next != null)
        {
            path.Add(next);
            if (prev.ContainsKey(next))
                next = prev[next];
            else
                next = null;
        }
        path.Reverse();
        return path;
    }

    /// <summary>
    /// Pixel distance between cell centres.
    /// </summary>
    float GetHeuristicEstimate(RegionCell a, RegionCell b)
    {
        var v = a.GetPixelPosition() - b.GetPixelPosition();
        return v.magnitude;
    }
}
