/*
 * Asset describing one building type: its visuals, build time and stages, cost, production and
 * consumption, workers, housing, placement rules and the grid cells it covers.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "BuildingData", menuName = "CityBuilder/Building Data")]
public class BuildingData : ScriptableObject
{
    [Header("General")]
    public string buildingName;
    public BuildingCategory category;

    [Header("Visuals")]
    public GameObject prefab;
    public GameObject ghostPrefab;

    [Header("Construction")]
    public float constructionTime = 5f;
    [Tooltip("Стадии строительства по порядку: фундамент, стены, крыша и т.п.")]
    public List<GameObject> constructionStagePrefabs = new List<GameObject>();
    public AudioClip constructionSound;
    [Range(0f, 1f)]
    public float constructionSoundVolume = 0.5f;

    [Header("Economy")]
    public List<ResourceAmount> cost = new List<ResourceAmount>();

    [Header("Production")]
    public List<ResourceAmount> produces = new List<ResourceAmount>();
    public List<ResourceAmount> consumes = new List<ResourceAmount>();
    public int workersRequired;
    [Tooltip("Чем выше число, тем раньше здание получит рабочих при нехватке населения.")]
    public int productionPriority;

    [Header("Population")]
    public int housingCapacity;

    [Header("Rules")]
    public bool requiresRoad = true;
    public bool canRotate = true;
    public bool isUnique;
    public bool isRoadNetworkSource;

    [Header("Resource Requirement")]
    public bool requiresAdjacentResourceNode;
    public ResourceNodeType requiredResourceNodeType;

    [Header("Footprint")]
    public List<FootprintCellData> footprint = new List<FootprintCellData>
    {
        new FootprintCellData(0, 0)
    };

    /// <summary>
    /// Returns false for a null or empty list, or when two entries map to the same grid coordinate,
    /// for example two cells at (1, 0). The order of the entries does not matter.
    /// </summary>
    public bool HasValidFootprint()
    {
        if (footprint == null || footprint.Count == 0)
        {
            return false;
        }

        HashSet<GridCoord> set = new HashSet<GridCoord>();
        foreach (FootprintCellData fp in footprint)
        {
            if (!set.Add(fp.ToGridCoord()))
            {
                return false;
            }
        }

        return true;
    }
}
