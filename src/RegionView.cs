/*
 * Shows a region's cells as pooled RegionCellView objects and maps cell coordinates to positions.
 * RegionViewController uses it to place the avatar and stamps and to find the tapped cell.
 */
using System.Collections.Generic;
using UnityEngine;
using Vo;

public class RegionView : MonoBehaviour
{
    public float cellWidth = 50;
    public float cellHeight = 57.735026918962579f;
    public PrefabPool cellPool;
    public StampInfo stampInfo;

    private List<RegionCellView> allCellViews;

    public void ShowRegion(Region region)
    {
        // Each call despawns every pooled view and rebuilds the list, so GetCellAtPoint needs a
        // ShowRegion call first.
        allCellViews = new List<RegionCellView>();
        cellPool.DespawnAll();
        foreach (RegionCell cell in region.allCells)
        {
            RegionCellView view = cellPool.Spawn<RegionCellView>();
            view.SetCell(cell, this);
            allCellViews.Add(view);
        }
    }

    public Vector3 CoordsToWorld(Vector3 coords)
    {
        // Sums a GetVector(120, …) and a GetVector(60, …) vector, each scaled by one coordinate
        // times cellWidth; coords.z is ignored and the result has z 0.
        float gridSize = cellWidth;
        return new Vector2()
        + VoHelp2D.GetVector(120, coords.x * gridSize)
        + VoHelp2D.GetVector(60, coords.y * gridSize);
    }

    public RegionCell GetCellAtPoint(Vector3 worldPos)
    {
        // The search starts at (cellWidth / 2) squared, 625 for width 50, so only a cell whose
        // centre lies within 25 units can win; otherwise null is returned.
        float closestDist = Mathf.Pow(cellWidth * 0.5f, 2);
        RegionCell closestCell = null;
        foreach (RegionCellView cellView in allCellViews)
        {
            float dist = (cellView.transform.position - worldPos).sqrMagnitude;
            if (dist < closestDist)
            {
                closestDist = dist;
                closestCell = cellView.cell;
            }
        }
        return closestCell;
    }
}
