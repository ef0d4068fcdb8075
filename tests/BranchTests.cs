/*
 * Plays the city through scripted key, point, click and wait commands to show that each job
 * refuses in a set order and charges nothing when it does. Each Play carries on from the tool and
 * pointer the previous one left, so the asserts within a test depend on their sequence. Results
 * are read from the text that Play, Look and Printed return, and several tests compare
 * GetResourceSummary before and after refusals.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The branches and refusals of the jobs, played in the city.
/// </summary>
public class BranchTests : GameTest
{
    [Fact]
    public void PlacementChecksUniqueThenCellsThenDepositThenMoneyAndARefusalChargesNothing()
    {
        OpenCity();
        Play("key Alpha1\npoint 9.5 9.5\nclick\nwait 4.2");
        EconomySystem economy = Find<EconomySystem>();
        string stocks = economy.GetResourceSummary();

        // With the same tool still selected, a second click on the occupied cell reports
        // UniqueAlreadyExists rather than Blocked, so uniqueness is checked before the cells.
        Assert.Contains("State = UniqueAlreadyExists", Play("point 9.5 9.5\nclick"));
        Assert.Contains("State = Blocked", Play("key Alpha5\npoint 10.5 10.5\nclick"));

        economy.Set(ResourceType.Gold, 0);
        // Gold is zero here, yet the refusal names the missing deposit, so the deposit check comes
        // before the money check.
        Assert.Contains("State = MissingResourceNode", Play("point 7.5 7.5\nclick"));
        // The short wait lets the ghost follow the pointer. It shows the same colour as the
        // unaffordable road preview in the next test.
        Play("point 4.5 14.5\nwait 0.1");
        Assert.Contains("Лесопилка_Ghost at (4.50, 0.00, 14.50) RGBA(0.700, 0.000, 1.000, 0.600)", Look());
        Assert.Contains("State = NoMoney", Play("click"));

        // Restoring gold to 70, its value at the snapshot, makes the whole summary match again,
        // showing the three refusals charged nothing.
        economy.Set(ResourceType.Gold, 70);
        Assert.Equal(stocks, economy.GetResourceSummary());
    }

    [Fact]
    public void RoadPathIsRefusedWhenBlockedOrUnaffordableAndChargesNothing()
    {
        OpenCity();
        Play("key Alpha1\npoint 9.5 9.5\nclick\nwait 4.2\nkey Alpha2\npoint 11.5 9.5\nclick");
        EconomySystem economy = Find<EconomySystem>();

        Assert.Contains("Cannot build road. State = Blocked", Play("point 8.5 9.5\nkey Space"));
        Assert.Equal(70, economy.Get(ResourceType.Gold));

        economy.Set(ResourceType.Gold, 5);
        Play("point 13.5 9.5\nwait 0.1");
        // The draft begun at 11.5 by the earlier click now ends at 13.5, so the three expected
        // markers span 11.5 to 13.5, all in the unaffordable colour.
        Assert.Equal(3, Count(Look(), "RoadPreviewMarker at (1"));
        Assert.Equal(3, Count(Look(), "RGBA(0.700, 0.000, 1.000, 0.650)"));
        Assert.Contains("Cannot build road. State = NoMoney", Play("key Return"));
        Assert.Equal(5, economy.Get(ResourceType.Gold));
        Assert.DoesNotContain("Дорога(Clone)", Look());
    }

    [Fact]
    public void RepairAndDemolitionRefuseWhatTheyCannotDo()
    {
        OpenCity();
        Play("key Alpha3\npoint 5.5 5.5\nclick\nkey Escape\nwait 3.1\nkey T\nwait 0.1");
        EconomySystem economy = Find<EconomySystem>();
        string stocks = economy.GetResourceSummary();

        Assert.Contains("DemolitionMarker at (5.50, 0.10, 5.50) RGBA(1.000, 0.000, 0.000, 0.600)", Look());
        Assert.Contains("Building is not damaged.", Play("click"));
        Assert.Contains("No building under mouse to repair.", Play("point 7.5 7.5\nclick"));
        // X switches to demolition with the pointer still at 7.5, 7.5, and the message names cell
        // (7, 7), the whole part of those coordinates.
        Assert.Contains("Nothing to demolish at (7, 7).", Play("key X\nclick"));
        Assert.Contains("Cannot demolish outside grid.", Play("point -3.5 7.5\nclick"));
        Assert.Equal(stocks, economy.GetResourceSummary());
    }

    [Fact]
    public void DecreesOnAnEmptyTownFindNothingToDestroyOrDamage()
    {
        OpenCity();
        Play("key Alpha1\npoint 9.5 9.5\nclick\nwait 4.2");
        BuildingSystem buildings = Find<BuildingSystem>();

        Assert.False(buildings.TryDestroyRandomRoad());
        // With no roads and one building, only the call with both flags true finds a candidate,
        // and the building's label then shows the damage.
        Assert.False(buildings.TryDamageRandomBuilding(false, false));
        Assert.True(buildings.TryDamageRandomBuilding(true, true));
        Assert.Contains("No roads to destroy.", Printed());
        Assert.Contains("No valid building candidates for random damage.", Printed());
        Assert.Contains("Ратуша(Clone)/StatusLabel(Clone)/Text: ПОВРЕЖДЕНО", Look());
    }

    [Fact]
    public void IgnoringTheRoadRequirementRunsUnconnectedBuildingsUntilLifted()
    {
        OpenCity();
        Play("key Alpha3\npoint 5.5 5.5\nclick\nkey Escape\nwait 3.1");
        BuildingSystem buildings = Find<BuildingSystem>();

        buildings.SetIgnoreRoadRequirement(true);
        string screen = Look();
        Assert.Contains("Дом(Clone) at (5.50, 0.00, 5.50) RGBA(0.800, 0.400, 0.300, 1.000)", screen);
        Assert.DoesNotContain("НЕТ ДОРОГИ", screen);
        Assert.Contains("Population: Люди: 5/10", screen);

        // Lifting the flag brings the no-road label back on the next Look, with no wait in
        // between.
        buildings.SetIgnoreRoadRequirement(false);
        Assert.Contains("Дом(Clone)/StatusLabel(Clone)/Text: НЕТ ДОРОГИ", Look());
    }

    [Fact]
    public void BlockingRoadsDropsTheRoadToolAndRefusesDrafts()
    {
        OpenCity();
        Play("key Alpha1\npoint 9.5 9.5\nclick\nwait 4.2\nkey Alpha2\npoint 11.5 9.5\nclick");
        BuildingSystem buildings = Find<BuildingSystem>();

        buildings.SetRoadConstructionBlocked(true);
        // Blocking roads while the road tool is active drops the selection at once, and
        // reselecting the tool still cannot confirm a draft.
        Assert.Contains("Building selection cleared.", Printed());
        Assert.Contains("Cannot build road. State = Blocked", Play("key Alpha2\nclick\nkey Space"));
    }

    [Fact]
    public void ProductionMultiplierKeepsAtLeastOneAndZeroStopsOutput()
    {
        OpenCity();
        BuildFarmingTown();
        ProductionSystem production = Find<ProductionSystem>();
        EconomySystem economy = Find<EconomySystem>();

        // Food is reset to 100 before each one-second wait, so each assert reads one second's
        // change: 0.2 still yields 2 more, while 0 yields none.
        production.SetProductionMultiplier(ResourceType.Food, 0.2f);
        economy.Set(ResourceType.Food, 100);
        Play("wait 1");
        Assert.Equal(102, economy.Get(ResourceType.Food));

        production.SetProductionMultiplier(ResourceType.Food, 0f);
        economy.Set(ResourceType.Food, 100);
        Play("wait 1");
        Assert.Equal(100, economy.Get(ResourceType.Food));
    }
}
