/*
 * Plays the game end to end, one test per feature. Each test feeds Play newline-separated player
 * commands (button, key, point, click, wait, axis, look, gizmos) and checks the text it returns,
 * while Look gives the scene as lines of object paths, positions, colours and labels. Most tests
 * start from OpenCity, and some also use BuildTownHallAndRoad or BuildFarmingTown, so later
 * coordinates and resource numbers assume the state those leave behind. Find reaches live
 * components when a value must be read or forced directly, and Count tallies a phrase in returned
 * text. Points such as 9.5 fall inside cell (9, 9).
 */
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job of the game, each played from the menu with the player's commands.
/// </summary>
public class JobTests : GameTest
{
    [Fact]
    public void MainMenuPlayOpensTheCityAndExitQuits()
    {
        Assert.Contains("New mayor: Пётр Скупой", Play("button Играть"));
        Assert.Contains("Canvas/ResourcePanel/Gold: Золото: 100", Look());

        // Player.Start("menu") returns to the main menu so the exit button can be pressed there;
        // after Выход the output no longer holds the Играть button.
        Player.Start("menu");
        string exit = Play("button Выход\nlook");
        Assert.Contains("Выход из игры", exit);
        Assert.DoesNotContain("Играть", exit);
    }

    [Fact]
    public void BuildMenuListsTheSevenBuildingsAndSelectsOne()
    {
        OpenCity();
        string screen = Look();
        // The array order is the button order and the hotkey number: index i is labelled i + 1, so
        // Ферма at index 3 is button 4 and Alpha4.
        string[] names = { "Ратуша", "Дорога", "Дом", "Ферма", "Лесопилка", "Каменоломня", "Рынок" };

        for (int i = 0; i < names.Length; i++)
        {
            Assert.Contains($"BuildButton(Clone)/Label: {i + 1}. {names[i]}", screen);
        }

        Assert.Contains("Selected building [4]: Ферма", Play("button 4. Ферма"));
    }

    [Fact]
    public void HotkeysSelectAndTheSameKeyEscapeOrRightClickClear()
    {
        OpenCity();
        Assert.Contains("Selected building [3]: Дом", Play("key Alpha3"));
        // Pressing the selected building's hotkey again clears the selection instead of
        // reselecting it.
        Assert.Contains("Building selection cleared.", Play("key Alpha3"));

        Play("key Alpha7");
        Assert.Contains("Building selection cleared.", Play("key Escape"));

        // The short wait lets the ghost appear before Look, and click 1 (the right button) removes
        // it along with the selection.
        Play("key Alpha7\nwait 0.1");
        Assert.Contains("Рынок_Ghost", Look());
        Assert.Contains("Building selection cleared.", Play("click 1"));
        Assert.DoesNotContain("Рынок_Ghost", Look());

        // X and T switch to demolition and repair, as later tests show; a number key must still
        // return straight to placing, with a ghost.
        Play("key X");
        Assert.Contains("Selected building [3]: Дом", Play("key Alpha3"));
        Assert.Contains("Дом_Ghost", Look());
        Play("key T");
        Assert.Contains("Selected building [4]: Ферма", Play("key Alpha4"));
        Assert.Contains("Ферма_Ghost", Look());
    }

    [Fact]
    public void PlacingTintsTheGhostRotatesAndPaysTheCostTimesTheDecree()
    {
        OpenCity();
        // Pointing at (9.5, 9.5) gives origin cell (9, 9). The ghost sits at (10, 10), the mean of
        // its cell centres, and is green while the spot is free.
        Play("key Alpha1\npoint 9.5 9.5\nwait 0.1");
        Assert.Contains("Ратуша_Ghost at (10.00, 0.00, 10.00) RGBA(0.000, 1.000, 0.000, 0.600)", Look());

        Assert.Contains("Placed building 'Ратуша' at origin (9, 9).", Play("click"));
        // After the click those cells are taken, so the ghost over them turns red. Stocks fall
        // from the opening 40 wood, 20 stone and 100 gold by 15, 15 and 30, the price under the
        // first mayor's cost decree.
        string screen = Play("wait 0.1\nlook");
        Assert.Contains("Ратуша_Ghost at (10.00, 0.00, 10.00) RGBA(1.000, 0.000, 0.000, 0.600)", screen);
        Assert.Contains("Дерево: 25", screen);
        Assert.Contains("Камень: 5", screen);
        Assert.Contains("Золото: 70", screen);

        // The farm is two cells long. Turned a quarter it lies along z, so from origin (5, 5) it
        // covers (5, 5) and (5, 6), and the ghost centre is (5.5, 6.0).
        Assert.Contains("Rotation changed to: Degrees90", Play("key Alpha4\npoint 5.5 5.5\nkey R"));
        Assert.Contains("Ферма_Ghost at (5.50, 0.00, 6.00)", Play("wait 0.1\nlook"));
    }

    [Fact]
    public void ConstructionSwapsStagesWithTheSoundThenShowsTheModel()
    {
        OpenCity();
        // Escape clears the selection so that later looks show no ghost.
        Play("key Alpha3\npoint 5.5 5.5\nclick\nkey Escape");
        string early = Look();
        Assert.Contains("Дом_Foundation(Clone) at (5.50, 0.00, 5.50)", early);
        Assert.DoesNotContain("Дом(Clone) at", early);
        // The sound is read straight off the component because Look does not report audio.
        BuildingInstance house = Find<BuildingInstance>();
        AudioSource sound = house.GetComponent<AudioSource>();
        Assert.True(sound.isPlaying);

        // By 1.6 s the foundation has given way to walls. By about 3.1 s the finished model
        // replaces both and the sound stops.
        string later = Play("wait 1.6\nlook");
        Assert.Contains("Дом_Walls(Clone)", later);
        Assert.DoesNotContain("Дом_Foundation(Clone)", later);

        Assert.Contains("Construction completed: Дом", Play("wait 1.5"));
        string done = Look();
        Assert.Contains("Дом(Clone) at (5.50, 0.00, 5.50)", done);
        Assert.DoesNotContain("Дом_Walls", done);
        Assert.False(sound.isPlaying);
        Assert.True(house.IsActive);
    }

    [Fact]
    public void StatusLabelReadsUnderConstructionThenNoRoadAndTheIdleBuildingIsDimmed()
    {
        OpenCity();
        Play("key Alpha3\npoint 5.5 5.5\nclick\nkey Escape");
        Assert.Contains("Дом(Clone)/StatusLabel(Clone)/Text: СТРОИТСЯ", Look());

        string screen = Play("wait 3.1\nlook");
        Assert.Contains("Дом(Clone)/StatusLabel(Clone)/Text: НЕТ ДОРОГИ", screen);
        // A finished house with no road is dimmed: each channel is the active colour (0.8, 0.4,
        // 0.3) times 0.45, e.g. 0.8 × 0.45 = 0.36.
        Assert.Contains("Дом(Clone) at (5.50, 0.00, 5.50) RGBA(0.360, 0.180, 0.135, 1.000)", screen);
    }

    [Fact]
    public void RoadDraftCommitsSegmentsAndBuildsPayingPerCell()
    {
        OpenCity();
        // The 4.2 s wait lets the town hall finish before the road is drawn; Alpha2 selects the
        // road.
        Play("key Alpha1\npoint 9.5 9.5\nclick\nwait 4.2\nkey Alpha2");
        Assert.Contains("Started road draft at (11, 9)", Play("point 11.5 9.5\nclick"));
        // Each later click commits the cells from the anchor to the pointer and moves the anchor
        // there, so (11, 9) to (13, 9) commits three cells.
        Assert.Contains("Committed road segment. New anchor: (13, 9)", Play("point 13.5 9.5\nclick"));

        // Pointing at (13, 11) previews two more cells, (13, 10) and (13, 11), for five markers in
        // all, green while every cell is free.
        string valid = Play("point 13.5 11.5\nwait 0.1\nlook");
        Assert.Equal(5, Count(valid, "RoadPreviewMarker at"));
        Assert.Equal(5, Count(valid, "RGBA(0.000, 1.000, 0.000, 0.650)"));
        // Pointing back at (10, 9) runs the preview into the town hall's cells, and all six
        // markers turn red.
        string blocked = Play("point 10.5 9.5\nwait 0.1\nlook");
        Assert.Equal(6, Count(blocked, "RGBA(1.000, 0.000, 0.000, 0.650)"));

        // Space builds the draft. Gold falls from 70 to 55, so five cells cost 3 gold each under
        // the first decree.
        Assert.Contains("Built road with 5 cells.", Play("point 13.5 11.5\nkey Space"));
        string screen = Look();
        Assert.Contains("Золото: 55", screen);
        Assert.Equal(5, Count(screen, "Дорога(Clone) at"));
        Assert.Equal(0, Count(screen, "RoadPreviewMarker at"));
    }

    [Fact]
    public void BuildingBesideARoadToTheTownHallWorksAndOneBesideALooseRoadDoesNot()
    {
        OpenCity();
        // One house goes beside where the road to the town hall will run, the other far off at (4,
        // 5).
        Play("key Alpha1\npoint 9.5 9.5\nclick\nwait 4.2\n" +
             "key Alpha3\npoint 12.5 10.5\nclick\npoint 4.5 5.5\nclick\nkey Escape\nwait 3.1");
        Assert.Equal(2, Count(Look(), "Text: НЕТ ДОРОГИ"));

        // The second road, (4, 4) to (5, 4), touches the far house but not the town hall. Only the
        // first house returns to full colour, and one НЕТ ДОРОГИ label remains.
        Play("key Alpha2\npoint 11.5 9.5\nclick\npoint 14.5 9.5\nclick\nkey Space\n" +
             "point 4.5 4.5\nclick\npoint 5.5 4.5\nclick\nkey Space\nkey Escape");
        string screen = Look();
        Assert.Contains("Дом(Clone) at (12.50, 0.00, 10.50) RGBA(0.800, 0.400, 0.300, 1.000)", screen);
        Assert.Contains("Дом(Clone) at (4.50, 0.00, 5.50) RGBA(0.360, 0.180, 0.135, 1.000)", screen);
        Assert.Equal(1, Count(screen, "Text: НЕТ ДОРОГИ"));
    }

    [Fact]
    public void DemolitionPreviewsThenRemovesABuildingOrARoadRefundingHalf()
    {
        OpenCity();
        BuildTownHallAndRoad();
        Play("key Alpha3\npoint 12.5 10.5\nclick\nkey X\nwait 0.1");
        // In demolition mode the marker is yellow-orange over a building and red over an empty
        // cell.
        Assert.Contains("DemolitionMarker at (12.50, 0.10, 10.50) RGBA(1.000, 0.800, 0.000, 0.600)", Look());
        Play("point 6.5 6.5\nwait 0.1");
        Assert.Contains("DemolitionMarker at (6.50, 0.10, 6.50) RGBA(1.000, 0.000, 0.000, 0.600)", Look());

        Assert.Contains("Demolished building 'Дом'.", Play("point 12.5 10.5\nclick"));
        string screen = Play("wait 0.1\nlook");
        Assert.Contains("Дерево: 17", screen);
        // Demolition refunds half the building's cost.
        Assert.Contains("Золото: 48", screen);
        Assert.DoesNotContain("Дом(Clone)", screen);

        Assert.Contains("Demolished road at (14, 9).", Play("point 14.5 9.5\nclick"));
        screen = Play("wait 0.1\nlook");
        // Gold goes from 48 to 49: half of a road cell's 3 gold is 1.5, floored to 1.
        Assert.Contains("Золото: 49", screen);
        Assert.DoesNotContain("Дорога(Clone) at (14.50", screen);

        // A building still under construction can be demolished too, and its foundation goes with
        // it.
        Assert.Contains("Demolished building 'Дом'.", Play("key X\nkey Alpha3\npoint 5.5 5.5\nclick\nkey X\nclick"));
        Assert.DoesNotContain("Дом_Foundation", Play("wait 0.1\nlook"));
    }

    [Fact]
    public void RepairPreviewsAndRepairsADamagedBuildingForHalfItsCost()
    {
        OpenCity();
        // The 34 s wait covers about 3 s of building plus the 30 s of disconnected decay checked
        // in a later test.
        Play("key Alpha3\npoint 5.5 5.5\nclick\nkey Escape\nwait 34");
        Assert.Contains("Дом(Clone)/StatusLabel(Clone)/Text: ПОВРЕЖДЕНО", Look());

        // T enters repair mode, which shows the same yellow-orange marker over the damaged house.
        Play("key T\nwait 0.1");
        Assert.Contains("DemolitionMarker at (5.50, 0.10, 5.50) RGBA(1.000, 0.800, 0.000, 0.600)", Look());
        Assert.Contains("Repaired building: Дом", Play("click"));
        string screen = Look();
        Assert.Contains("Дерево: 24", screen);
        Assert.Contains("Золото: 80", screen);
        // Wood goes from the 28 left after placing to 24. Once repaired, the house goes back to
        // lacking a road rather than being damaged.
        Assert.Contains("Дом(Clone)/StatusLabel(Clone)/Text: НЕТ ДОРОГИ", screen);
    }

    [Fact]
    public void DepositsArePlacedAndTheSawmillAndQuarryGoOnlyBesideTheirOwn()
    {
        // Закрыть closes the mayor popup. Deposits are logged as they are placed at start.
        string opened = Play("button Играть\nbutton Закрыть");
        Assert.Contains("Placed resource node Forest at (2, 14)", opened);
        Assert.Contains("Placed resource node Stone at (15, 4)", opened);
        // The forest placed at cell (2, 14) appears at (3, 15), not at (2.5, 14.5), the centre of
        // that one cell.
        Assert.Contains("Forest(Clone) at (3.00, 0.00, 15.00)", Look());

        // A sawmill needs an adjacent forest and a quarry needs adjacent stone. Beside the other's
        // deposit, each is refused with MissingResourceNode.
        Assert.Contains("State = MissingResourceNode", Play("key Alpha5\npoint 14.5 4.5\nclick"));
        Assert.Contains("Placed building 'Лесопилка' at origin (4, 14).", Play("point 4.5 14.5\nclick"));
        Assert.Contains("State = MissingResourceNode", Play("key Alpha6\npoint 1.5 14.5\nclick"));
        Assert.Contains("Placed building 'Каменоломня' at origin (15, 5).", Play("point 15.5 5.5\nclick"));
    }

    [Fact]
    public void ProductionRunsEachSecondByPriorityWithWorkersAndInputs()
    {
        OpenCity();
        BuildTownHallAndRoad();
        // The 3.2 s wait lets the farm and the market both finish.
        Play("key Alpha4\npoint 12.5 8.5\nclick\nkey Alpha7\npoint 12.5 10.5\nclick\nkey Escape\nwait 3.2");
        EconomySystem economy = Find<EconomySystem>();
        int gold = economy.Get(ResourceType.Gold);
        Play("wait 2");
        // Two one-second ticks add 6 gold, 3 per tick from the market.
        Assert.Equal(gold + 6, economy.Get(ResourceType.Gold));
        Assert.Contains("Работает зданий: 2, без рабочих: 0", Look());

        // The stocks are set directly so that a second farm and a second market can be afforded.
        economy.Set(ResourceType.Wood, 100);
        economy.Set(ResourceType.Stone, 100);
        economy.Set(ResourceType.Gold, 100);
        string screen = Play("key Alpha4\npoint 13.5 10.5\nclick\nkey Alpha7\npoint 14.5 8.5\nclick\nkey Escape\nwait 4\nlook");
        // Five people can't staff all four buildings. The farms get workers ahead of the later
        // market, which alone shows НЕТ РАБОЧИХ.
        Assert.Equal(1, Count(screen, "Рынок(Clone)/StatusLabel(Clone)/Text: НЕТ РАБОЧИХ"));
        Assert.DoesNotContain("Ферма(Clone)/StatusLabel", screen);

        // With food production stopped and food at zero, the market lacks its input and shows НЕТ
        // РЕСУРСОВ.
        Find<ProductionSystem>().SetProductionMultiplier(ResourceType.Food, 0f);
        economy.Set(ResourceType.Food, 0);
        Assert.Contains("Рынок(Clone)/StatusLabel(Clone)/Text: НЕТ РЕСУРСОВ", Play("wait 1\nlook"));
    }

    [Fact]
    public void PopulationGrowsIntoHousingForFoodEatsEveryFiveSecondsAndStarves()
    {
        OpenCity();
        BuildTownHallAndRoad();
        Play("key Alpha3\npoint 12.5 10.5\nclick\nkey Escape\nwait 3.2");
        // The house raises capacity to 10.
        Assert.Contains("Population: Люди: 5/10", Look());
        EconomySystem economy = Find<EconomySystem>();
        int food = economy.Get(ResourceType.Food);

        // Over 5 s one person moves in. The food line reports 2 eaten, yet the stock falls by 3
        // overall.
        string screen = Play("wait 5\nlook");
        Assert.Contains("Population: Люди: 6/10", screen);
        Assert.Contains("Еда: нужно 2, съедено 2, голодают: 0", screen);
        Assert.Equal(food - 3, economy.Get(ResourceType.Food));

        // With no food, one person dies at the next meal and the label reports all six as hungry.
        economy.Set(ResourceType.Food, 0);
        Assert.Contains("Starvation: 1 people died.", Play("wait 5"));
        screen = Look();
        Assert.Contains("Population: Люди: 5/10", screen);
        Assert.Contains("<color=red>голодают: 6</color>", screen);

        // Doubled consumption makes five people need 4, but only 2 are eaten, so one starves.
        Find<PopulationSystem>().SetFoodConsumptionMultiplier(2f);
        economy.Set(ResourceType.Food, 2);
        Assert.Contains("Starvation: 1 people died.", Play("wait 5"));
        Assert.Contains("Еда: нужно 4, съедено 2, <color=red>голодают: 1</color>", Look());
    }

    [Fact]
    public void ResourcePanelShowsTheFiveStocksAndFollowsEveryChange()
    {
        string screen = Play("button Играть\nlook");
        Assert.Contains("ResourcePanel/People: Люди: 5", screen);
        Assert.Contains("ResourcePanel/Food: Пища: 30", screen);
        Assert.Contains("ResourcePanel/Wood: Дерево: 40", screen);
        Assert.Contains("ResourcePanel/Stone: Камень: 20", screen);
        Assert.Contains("ResourcePanel/Gold: Золото: 100", screen);

        Play("button Закрыть\nkey Alpha3\npoint 5.5 5.5\nclick");
        // Placing a house takes wood from 40 to 28.
        Assert.Contains("ResourcePanel/Wood: Дерево: 28", Look());
        Play("wait 5");
        // Five seconds later a meal takes food from 30 to 28.
        Assert.Contains("ResourcePanel/Food: Пища: 28", Look());
    }

    [Fact]
    public void UnconnectedFinishedBuildingIsDamagedAfterThirtySeconds()
    {
        OpenCity();
        Play("key Alpha3\npoint 5.5 5.5\nclick\nkey Escape\nwait 3.1");
        // The house finishes after 3.1 s. After 28 more seconds no decay has struck; within the
        // next 3 s it has.
        Assert.DoesNotContain("Disconnected decay", Play("wait 28"));

        Assert.Contains("Disconnected decay damaged building: Дом", Play("wait 3"));
        string screen = Look();
        Assert.Contains("Дом(Clone)/StatusLabel(Clone)/Text: ПОВРЕЖДЕНО", screen);
        // The damaged colour (0.55, 0.45, 0.35) differs from both the active and the dimmed
        // colours.
        Assert.Contains("Дом(Clone) at (5.50, 0.00, 5.50) RGBA(0.550, 0.450, 0.350, 1.000)", screen);
    }

    [Fact]
    public void MayorsRuleInTurnWithPanelPopupAndCountdownThenVictory()
    {
        Play("button Играть");
        string screen = Look();
        Assert.Contains("MayorPopup/Window/Name: Пётр Скупой", screen);
        Assert.Contains("MayorPopup/Window/DecreeBody: Всякая стройка", screen);
        // Each of the four terms starts at 60 s.
        Assert.Contains("MayorPanel/Timer: До конца правления: 60 сек.", screen);
        Assert.Contains("MayorPanel/Progress: Градоначальник 1/4", screen);

        Play("button Закрыть");
        Assert.DoesNotContain("MayorPopup/Window", Look());
        BuildFarmingTown();
        // After BuildFarmingTown and 2.4 s more, the timer reads 50.
        Assert.Contains("До конца правления: 50 сек.", Play("wait 2.4\nlook"));

        // Fifty more seconds end the first term.
        Assert.Contains("New mayor:", Play("wait 50"));
        screen = Look();
        Assert.Contains("MayorPopup/Window/Progress: Градоначальник 2/4", screen);
        Assert.Contains("MayorPanel/Timer: До конца правления: 60 сек.", screen);

        // 181 s covers the remaining three 60 s terms, so only two more mayors (3 and 4) arrive
        // before victory.
        string campaign = Play("wait 181");
        Assert.Equal(2, Count(campaign, "New mayor:"));
        Assert.Contains("Campaign completed. The city survived all mayors.", campaign);
        screen = Look();
        Assert.Contains("MayorPanel/Progress: Победа", screen);
        Assert.Contains("GameResult/Panel/Title: Город выжил", screen);
    }

    [Fact]
    public void EachDecreeAppliesWithItsMayorAndIsRemovedWhenTheTermEnds()
    {
        // 240 s spans all four terms, enough for every decree to be applied and then removed.
        string log = OpenCity() + BuildFarmingTown() + Play("wait 240");
        string[,] pairs =
        {
            { "applied: building cost x1.5", "removed: building cost reset." },
            { "applied: food consumption x2", "removed: food consumption reset." },
            { "applied: Food production x0.5", "removed: Food production reset." },
            { "applied: road construction blocked.", "removed: road construction allowed." },
            { "applied: destroy random road.", "removed: destroy random road." },
            { "applied: buildings ignore road requirement.", "removed: buildings require roads again." },
            { "applied: damage random building.", "removed: damage random building." }
        };

        for (int i = 0; i < pairs.GetLength(0); i++)
        {
            int applied = log.IndexOf("Decree effect " + pairs[i, 0]);
            Assert.True(applied >= 0, pairs[i, 0]);
            // IndexOf searches from the applied position, so the removal must appear strictly
            // after its application.
            Assert.True(log.IndexOf("Decree effect " + pairs[i, 1], applied) > applied, pairs[i, 1]);
        }

        Assert.Contains("Building cost multiplier set to: 1.5", log);
        Assert.Contains("Food consumption multiplier set to: 2", log);
        Assert.Contains("Production multiplier for Food set to 0.5", log);
        Assert.Contains("Road construction blocked: True", log);
        Assert.Contains("Decree destroyed random road at", log);
        Assert.Contains("Ignore road requirement: True", log);
        Assert.Contains("Decree damaged random building: Ферма", log);
    }

    [Fact]
    public void DefeatStopsTimeThenRestartReloadsTheCityAndQuitQuits()
    {
        OpenCity();
        // With no buildings, the city falls within 110 s.
        Assert.Contains("Defeat: Город прекратил существование", Play("wait 110"));
        string screen = Look();
        Assert.Contains("GameResult/Panel/Title: Город пал", screen);
        Assert.Contains("Population: Люди: 0/5", screen);
        Assert.Equal(0f, Time.timeScale);
        // The first line of Look is the same after 5 more seconds, so nothing advances while
        // timeScale is 0.
        string timer = Play("look").Split('\n')[0];
        Assert.Contains(Play("wait 5\nlook").Split('\n')[0], timer);

        // Restarting brings back the first mayor, the full population and a fresh timer.
        Assert.Contains("New mayor: Пётр Скупой", Play("button Начать заново"));
        screen = Look();
        Assert.Contains("Population: Люди: 5/5", screen);
        Assert.Contains("До конца правления: 60 сек.", screen);
        Assert.DoesNotContain("GameResult/Panel", screen);

        // Losing again makes the Выйти button available; after quitting, no camera line remains.
        Play("wait 110");
        string quit = Play("button Выйти\nlook");
        Assert.Contains("Quit game requested.", quit);
        Assert.DoesNotContain("Camera at", quit);
    }

    [Fact]
    public void CameraMovesWithTheAxesAndZoomsWithTheScrollWheel()
    {
        OpenCity();
        // Horizontal 1 and Vertical -0.5 held for 1 s move the camera to (20, 16, -7).
        Play("axis Horizontal 1\naxis Vertical -0.5\nwait 1\naxis Horizontal 0\naxis Vertical 0");
        Assert.Contains("Camera at (20.00, 16.00, -7.00)", Look());

        Play("axis Mouse ScrollWheel 0.1\nwait 0.5\naxis Mouse ScrollWheel 0");
        // Scrolling 0.1 for 0.5 s zooms the camera lower and nearer, to (20, 7.81, -1.26).
        Assert.Contains("Camera at (20.00, 7.81, -1.26)", Look());
    }

    [Fact]
    public void GridTesterLogsTheClickedPointAndItsCell()
    {
        OpenCity();
        string log = Play("point 3.5 7.5\nclick");
        Assert.Contains("World: (3.50, 0.00, 7.50) -> Grid: (3, 7)", log);
        // The clicked cell (3, 7) maps back to the same centre.
        Assert.Contains("Cell center: (3.50, 0.00, 7.50)", log);

        // -0.5 floors to -1, outside the grid, so no cell centre is logged.
        log = Play("point -0.5 5.5\nclick");
        Assert.Contains("-> Grid: (-1, 5)", log);
        Assert.DoesNotContain("Cell center", log);
    }

    [Fact]
    public void FootprintTesterDrawsTheRotatedFootprint()
    {
        OpenCity();
        string gizmos = Play("gizmos");
        // Two cyan 0.8-wide cubes at (5.5, 5.5) and (5.5, 6.5) mark a two-cell footprint turned a
        // quarter, and a sphere marks the origin cell.
        Assert.Contains("Gizmos cube at (5.50, 0.10, 5.50) size (0.80, 0.10, 0.80) RGBA(0.000, 1.000, 1.000, 1.000)", gizmos);
        Assert.Contains("Gizmos cube at (5.50, 0.10, 6.50)", gizmos);
        Assert.Contains("Gizmos sphere at (5.50, 0.20, 5.50) radius 0.15", gizmos);
        Assert.Equal(2, Count(gizmos, "Gizmos cube"));
    }

    [Fact]
    public void SimpleEconomyChecksSpendsAndAddsMoney()
    {
        OpenCity();
        string log = Play("button Потратить 30\nbutton Потратить 30\nbutton Потратить 30\nbutton Потратить 30");
        // Money goes 100 → 70 → 40 → 10; the fourth spend of 30 is refused, so only three spends
        // are logged.
        Assert.Equal(3, Count(log, "Spent 30."));
        Assert.Contains("Spent 30. Money left: 10", log);

        // 10 + 30 = 40.
        Assert.Contains("Added 30. Money now: 40", Play("button Добавить 30"));
    }
}
