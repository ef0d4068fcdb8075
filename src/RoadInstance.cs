/*
 * Holds the grid cell a placed road piece occupies, set through Initialize.
 */
using UnityEngine;

public class RoadInstance : MonoBehaviour
{
    public GridCoord Coord { get; private set; }

    public void Initialize(GridCoord coord)
    {
        Coord = coord;
    }
}
