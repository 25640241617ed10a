/*
 * Draws one cell: it positions itself from the cell's coordinates, shows fog while the cell isn't
 * visible, and mirrors the cell's object only while the cell is visible. It follows the cell's two
 * change events from SetCell on, and unhooks them on disable or when given another cell.
 */
using UnityEngine;

public class RegionCellView : MonoBehaviour
{
    public GameObject fogOfWar;
    public RegionObjectView objectView;

    public RegionCell cell { get; private set; }
    public RegionView regionView { get; private set; }

    private void OnEnable()
    {
        StartListeners();
    }

    private void OnDisable()
    {
        StopListeners();
    }

    public void SetCell(RegionCell cell, RegionView regionView)
    {
        if (this.cell != null)
        {
            StopListeners();
        }

        this.cell = cell;
        this.regionView = regionView;

        transform.localPosition = regionView.CoordsToWorld(cell.coords);
        name = cell.coords.ToString();
        fogOfWar.SetActive(!cell.isVisible);

        if (cell.isVisible) objectView.SetObject(cell.regionObject);
        else objectView.SetObject(null);

        StartListeners();
    }

    void StartListeners()
    {
        // OnEnable can run before SetCell, when there is no cell yet.
        if (cell == null) return;
        cell.onChangeVisibility += OnChangeVisibility;
        cell.onChangeObject += OnChangeObject;
    }

    void StopListeners()
    {
        if (cell == null) return;
        cell.onChangeVisibility -= OnChangeVisibility;
        cell.onChangeObject -= OnChangeObject;
    }

    void OnChangeVisibility()
    {
        // The object view is only updated while the cell is visible, so a cell turning hidden
        // keeps its last drawn object under the fog.
        fogOfWar.SetActive(!cell.isVisible);
        if (cell.isVisible) objectView.SetObject(cell.regionObject);
    }

    void OnChangeObject()
    {
        if (cell.isVisible) objectView.SetObject(cell.regionObject);
    }
}
