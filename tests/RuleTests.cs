/*
 * Checks the single rules that the jobs rest on by adding the game's components to fresh
 * GameObjects and calling them directly, with no player input. BuildingData assets are made in
 * code so that footprints can be exact, and a GridSystem is made where cells must convert to world
 * points. xUnit builds a new test-class instance for each test, so every constructor's component
 * starts from the same opening state: 5 people, 30 food, 40 wood, 20 stone and 100 gold for the
 * economy, and a 20 by 20 grid.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that the jobs rest on, on the game's own components made in the loaded scene.
/// </summary>
public class EconomyRuleTests : GameTest
{
    private readonly EconomySystem economy;

    public EconomyRuleTests()
    {
        economy = new GameObject("Economy").AddComponent<EconomySystem>();
    }

    /// <summary>
    /// Keeps the tuples' order, which matters where a test compares whole lists.
    /// </summary>
    private static List<ResourceAmount> Amounts(params (ResourceType type, int amount)[] items)
    {
        List<ResourceAmount> list = new List<ResourceAmount>();

        foreach ((ResourceType type, int amount) in items)
        {
            list.Add(new ResourceAmount { type = type, amount = amount });
        }

        return list;
    }

    [Fact]
    public void StocksNeverDropBelowZero()
    {
        // Adding -100 to 40 wood gives 0, not -60; Set stores -5 as 0; the list form clamps each
        // item, giving 0 stone and 30 + 3 = 33 food.
        economy.Add(ResourceType.Wood, -100);
        economy.Set(ResourceType.Gold, -5);
        economy.Add(Amounts((ResourceType.Stone, -50), (ResourceType.Food, 3)));

        Assert.Equal(0, economy.Get(ResourceType.Wood));
        Assert.Equal(0, economy.Get(ResourceType.Gold));
        Assert.Equal(0, economy.Get(ResourceType.Stone));
        Assert.Equal(33, economy.Get(ResourceType.Food));
    }

    [Fact]
    public void TrySpendTakesAllOrNothingAndIgnoresNonPositiveCosts()
    {
        // Stone 50 exceeds the 20 held, so nothing is taken and wood stays at 40.
        Assert.False(economy.TrySpend(Amounts((ResourceType.Wood, 10), (ResourceType.Stone, 50))));
        Assert.Equal(40, economy.Get(ResourceType.Wood));
        Assert.Equal(20, economy.Get(ResourceType.Stone));

        // The negative gold item is skipped while the wood is paid.
        Assert.True(economy.TrySpend(Amounts((ResourceType.Wood, 10), (ResourceType.Gold, -10))));
        Assert.Equal(30, economy.Get(ResourceType.Wood));
        Assert.Equal(100, economy.Get(ResourceType.Gold));
        Assert.False(economy.TrySpend(ResourceType.Food, 31));
        Assert.Equal(30, economy.Get(ResourceType.Food));
    }

    [Fact]
    public void RefundFloorsEachItemAndANegativePercentRefundsNothing()
    {
        // Each item is floored: 7 × 0.5 = 3.5 gives 3 wood (43), and 1 × 0.5 = 0.5 gives nothing.
        economy.RefundPercent(Amounts((ResourceType.Wood, 7), (ResourceType.Stone, 1)), 0.5f);
        Assert.Equal(43, economy.Get(ResourceType.Wood));
        Assert.Equal(20, economy.Get(ResourceType.Stone));

        economy.RefundPercent(Amounts((ResourceType.Gold, 10)), -1f);
        Assert.Equal(100, economy.Get(ResourceType.Gold));
    }

    [Fact]
    public void MultiplyCostRoundsUpAndDropsEmptyItems()
    {
        // Rounding is up: 3 × 1.5 = 4.5 gives 5, 5 × 1.5 = 7.5 gives 8, and the zero stone item is
        // dropped.
        List<ResourceAmount> cost = economy.MultiplyCost(
            Amounts((ResourceType.Wood, 3), (ResourceType.Stone, 0), (ResourceType.Gold, 5)),
            1.5f);

        Assert.Equal(Amounts((ResourceType.Wood, 5), (ResourceType.Gold, 8)), cost);
        // A negative multiplier leaves no positive amount.
        Assert.All(economy.MultiplyCost(Amounts((ResourceType.Wood, 3)), -2f), item => Assert.Equal(0, item.amount));
    }

    [Fact]
    public void SummaryListsTheFiveStocks()
    {
        Assert.Equal("People: 5 | Food: 30 | Wood: 40 | Stone: 20 | Gold: 100", economy.GetResourceSummary());
    }
}

public class FootprintRuleTests : GameTest
{
    /// <summary>
    /// The default footprint is cleared so that only the given cells remain; the name Test appears
    /// in the duplicate warning.
    /// </summary>
    private static BuildingData Data(params (int x, int z)[] cells)
    {
        BuildingData data = ScriptableObject.CreateInstance<BuildingData>();
        data.buildingName = "Test";
        data.footprint.Clear();

        foreach ((int x, int z) in cells)
        {
            data.footprint.Add(new FootprintCellData(x, z));
        }

        return data;
    }

    [Fact]
    public void CellsTurnCounterClockwiseAQuarterAtATime()
    {
        // Each quarter turn maps (x, z) to (-z, x).
        GridCoord cell = new GridCoord(2, 1);

        Assert.Equal(new GridCoord(2, 1), FootprintUtility.RotateCell(cell, FootprintRotation.Degrees0));
        Assert.Equal(new GridCoord(-1, 2), FootprintUtility.RotateCell(cell, FootprintRotation.Degrees90));
        Assert.Equal(new GridCoord(-2, -1), FootprintUtility.RotateCell(cell, FootprintRotation.Degrees180));
        Assert.Equal(new GridCoord(1, -2), FootprintUtility.RotateCell(cell, FootprintRotation.Degrees270));
    }

    [Fact]
    public void BoundsAndOccupiedCellsFollowTheRotation()
    {
        BuildingData farm = Data((0, 0), (1, 0));

        // At 180 degrees, (0, 0) and (1, 0) become (0, 0) and (-1, 0).
        FootprintUtility.GetBounds(farm, FootprintRotation.Degrees180, out int minX, out int maxX, out int minZ, out int maxZ);
        Assert.Equal((-1, 0, 0, 0), (minX, maxX, minZ, maxZ));
        Assert.Equal(
            new List<GridCoord> { new GridCoord(5, 5), new GridCoord(5, 6) },
            FootprintUtility.GetOccupiedCoords(farm, new GridCoord(5, 5), FootprintRotation.Degrees90));

        // An empty footprint gives all-zero bounds.
        FootprintUtility.GetBounds(Data(), FootprintRotation.Degrees90, out minX, out maxX, out minZ, out maxZ);
        Assert.Equal((0, 0, 0, 0), (minX, maxX, minZ, maxZ));
    }

    [Fact]
    public void WorldCentreIsTheMeanOfTheCellCentres()
    {
        GridSystem grid = new GameObject("Grid").AddComponent<GridSystem>();

        Vector3 centre = FootprintUtility.GetFootprintWorldCenter(
            Data((0, 0), (1, 0)),
            new GridCoord(5, 5),
            FootprintRotation.Degrees0,
            grid);

        // The cell centres (5.5, 5.5) and (6.5, 5.5) have the mean (6.0, 5.5).
        Assert.Equal("(6.00, 0.00, 5.50)", centre.ToString());
    }

    [Fact]
    public void FootprintIsInvalidWhenMissingEmptyOrDuplicated()
    {
        BuildingData duplicated = Data((0, 0), (1, 0), (0, 0));
        BuildingData empty = Data();
        BuildingData missing = Data();
        // A null footprint must be rejected as well as an empty one.
        missing.footprint = null;

        foreach (BuildingData data in new[] { duplicated, empty, missing })
        {
            Assert.False(data.HasValidFootprint());
            Assert.False(FootprintUtility.IsValidFootprint(data));
        }

        Assert.True(Data((0, 0), (1, 0)).HasValidFootprint());
        Assert.True(FootprintUtility.IsValidFootprint(Data((0, 0), (1, 0))));
        // The duplicate cell is reported as a warning.
        Assert.Contains("Warning: BuildingData 'Test' has duplicate footprint cell: (0, 0)", Printed());
    }
}

public class GridRuleTests : GameTest
{
    private readonly GridSystem grid;

    public GridRuleTests()
    {
        grid = new GameObject("Grid").AddComponent<GridSystem>();
    }

    [Fact]
    public void BoundsAndWorldToGridFloorTowardsNegative()
    {
        Assert.True(grid.IsInBounds(new GridCoord(0, 0)));
        // Valid coordinates run from 0 to 19; 20 and -1 fall outside, and GetCell returns null
        // there.
        Assert.True(grid.IsInBounds(new GridCoord(19, 19)));
        Assert.False(grid.IsInBounds(new GridCoord(20, 0)));
        Assert.False(grid.IsInBounds(new GridCoord(0, -1)));
        Assert.Null(grid.GetCell(new GridCoord(-1, 0)));

        // Coordinates floor: -0.2 gives -1 and 3.7 gives 3. The centre adds 0.5 to each axis.
        Assert.Equal(new GridCoord(-1, 3), grid.WorldToGrid(new Vector3(-0.2f, 0f, 3.7f)));
        Assert.Equal("(1.50, 0.00, 3.50)", grid.GridToWorldCenter(new GridCoord(1, 3)).ToString());
    }

    [Fact]
    public void NeighboursAreOrthogonalAndInsideTheGrid()
    {
        // Neighbours come in the order +x, -x, +z, -z, with out-of-bounds ones dropped, so a
        // corner has 2 and an edge cell 3.
        Assert.Equal(
            new List<GridCoord> { new GridCoord(1, 0), new GridCoord(0, 1) },
            grid.GetOrthogonalNeighbors(new GridCoord(0, 0)));
        Assert.Equal(3, grid.GetOrthogonalNeighbors(new GridCoord(0, 5)).Count);
        Assert.Equal(
            new List<GridCoord> { new GridCoord(6, 5), new GridCoord(4, 5), new GridCoord(5, 6), new GridCoord(5, 4) },
            grid.GetOrthogonalNeighbors(new GridCoord(5, 5)));
    }

    [Fact]
    public void RoadsBuildingsAndDepositsBlockCellsByTheirOwnRules()
    {
        GridCoord road = new GridCoord(3, 3);
        GridCoord building = new GridCoord(4, 4);
        GridCoord deposit = new GridCoord(5, 5);
        ResourceNodeInstance forest = new GameObject("Forest").AddComponent<ResourceNodeInstance>();
        forest.Initialize(ResourceNodeType.Forest, new List<GridCoord> { deposit });

        grid.SetRoad(road, true);
        // Cells are occupied even with a null owner.
        grid.OccupyCells(new[] { building }, null);
        grid.SetResourceNodeCells(new[] { deposit }, forest);

        Assert.False(grid.IsCellFreeForBuilding(road));
        Assert.False(grid.IsCellFreeForRoad(road));
        Assert.False(grid.IsCellFreeForRoad(building));
        Assert.False(grid.IsCellFreeForBuilding(deposit));
        // A deposit blocks buildings but not roads.
        Assert.True(grid.IsCellFreeForRoad(deposit));
        // One out-of-bounds cell fails the whole set, while an empty set passes.
        Assert.False(grid.AreCellsFreeForBuilding(new[] { new GridCoord(0, 0), new GridCoord(-1, 0) }));
        Assert.True(grid.AreCellsFreeForBuilding(new GridCoord[0]));

        Assert.True(grid.HasAdjacentResourceNode(new GridCoord(6, 5), ResourceNodeType.Forest));
        Assert.False(grid.HasAdjacentResourceNode(new GridCoord(6, 5), ResourceNodeType.Stone));
        // Only orthogonal neighbours count, and the deposit type must match; (6, 6) is diagonal to
        // (5, 5).
        Assert.False(grid.HasAdjacentResourceNode(new GridCoord(6, 6), ResourceNodeType.Forest));

        grid.FreeCells(new[] { building });
        grid.ClearRoad(road);
        Assert.True(grid.IsCellFreeForBuilding(building));
        Assert.True(grid.IsCellFreeForBuilding(road));
    }
}

public class PopulationRuleTests : GameTest
{
    private readonly PopulationSystem population;

    public PopulationRuleTests()
    {
        population = new GameObject("Population").AddComponent<PopulationSystem>();
    }

    /// <summary>
    /// Builds a building that requires the given number of workers and occupies no cells.
    /// </summary>
    private static BuildingInstance Needing(int workers)
    {
        BuildingData data = ScriptableObject.CreateInstance<BuildingData>();
        data.workersRequired = workers;
        BuildingInstance building = new GameObject("Building").AddComponent<BuildingInstance>();
        building.Initialize(data, new GridCoord(0, 0), FootprintRotation.Degrees0, new List<GridCoord>());
        return building;
    }

    [Fact]
    public void StaffingIsAllOrNothingAndLeavesTheRestForLaterBuildings()
    {
        // Each tick resets the free workers to the population of 5.
        population.BeginWorkforceTick();

        Assert.True(population.TryStaffBuilding(Needing(3)));
        // A building needing 3 when 2 are free is refused without taking any, and the 3 are
        // counted as missing.
        Assert.False(population.TryStaffBuilding(Needing(3)));
        Assert.Equal(2, population.WorkersFree);
        Assert.Equal(3, population.WorkersMissing);
        Assert.True(population.TryStaffBuilding(Needing(2)));
        Assert.True(population.TryStaffBuilding(Needing(0)));

        Assert.Equal(0, population.WorkersFree);
        // 3 + 3 + 2 + 0 = 8 workers required.
        Assert.Equal(8, population.WorkersRequired);
        Assert.Equal(3, population.WorkingBuildings);
        Assert.Equal(1, population.UnstaffedBuildings);

        population.BeginWorkforceTick();
        Assert.Equal(5, population.WorkersFree);
    }

    [Fact]
    public void GrowthStopsAtTheHousingAndTheExcessIsHomeless()
    {
        // Housing holds the population at 5.
        population.AddPopulation(3);
        Assert.Equal(5, population.TotalPopulation);
        Assert.False(population.HasHomeless);

        population.AddPopulationIgnoringHousing(3);
        Assert.Equal(3, population.HomelessPopulation);
        Assert.True(population.HasHomeless);

        // Removing more people than exist floors the population at 0 and clears the homeless.
        population.RemovePopulation(10);
        Assert.Equal(0, population.TotalPopulation);
        Assert.Equal(0, population.HomelessPopulation);
    }
}
