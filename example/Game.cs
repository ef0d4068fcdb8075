/*
 * Builds the whole example game in code. Setup runs once. MakeAssets fills static fields with the
 * shared prefabs, seven building definitions and four mayors. Then both scene builders are handed
 * to Player.RegisterScene, which only records them. Each time a scene is loaded, its builder runs
 * again and creates fresh objects that reuse those static assets, so Setup has to run before any
 * scene load. Every link between components goes through Set, which writes fields by reflection,
 * and the small helpers Cube, Panel, Text and MakeButton make the objects those fields point to.
 */
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Does the part of Unity's scene files and inspector: makes the assets once and builds the scenes
/// "menu" and "main" in code, setting private serialized fields as Unity's loader would.
/// </summary>
public static class Game
{
    /// <summary>
    /// Guards Setup; without it a second call would append another seven buildings and four mayors
    /// to the static lists and register the builders again.
    /// </summary>
    private static bool isSetUp;

    /// <summary>
    /// Made once in MakeAssets and shared by every load of the main scene; each field stays null
    /// until Setup has run.
    /// </summary>
    private static GameObject statusLabelPrefab;
    private static BuildingSelectionButton buildButtonPrefab;
    private static GameObject forestPrefab;
    private static GameObject stonePrefab;
    /// <summary>
    /// Source lists that BuildMain copies into each new scene. The copies are new lists holding the
    /// same ScriptableObject instances, so a change to a definition's fields is seen everywhere,
    /// but adding or removing entries in one scene's list is not.
    /// </summary>
    private static readonly List<BuildingData> buildings = new List<BuildingData>();
    private static readonly List<MayorData> mayors = new List<MayorData>();

    /// <summary>
    /// Makes the assets and registers the scenes; later calls do nothing.
    /// </summary>
    public static void Setup()
    {
        if (isSetUp)
        {
            return;
        }

        isSetUp = true;
        MakeAssets();
        // Registration only stores the builders; they read the prefab fields when a scene loads,
        // which is why MakeAssets runs first.
        Player.RegisterScene("menu", BuildMenu);
        Player.RegisterScene("main", BuildMain);
    }

    /// <summary>
    /// Sets a field by name, private and [SerializeField] ones included.
    /// </summary>
    public static void Set(object target, string field, object value)
    {
        // GetField with DeclaredOnly looks at one type only, so the loop climbs from the runtime
        // type through each base class; a private field declared in a base class is found only
        // this way, and the first type that declares the name wins.
        for (System.Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo info = type.GetField(
                field,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);

            if (info != null)
            {
                // The value must be assignable to the field's type, or FieldInfo.SetValue throws
                // ArgumentException.
                info.SetValue(target, value);
                return;
            }
        }

        // Reached only when no type in the chain declares the name, so a misspelt or renamed field
        // stops the scene build here instead of leaving a reference null.
        throw new System.MissingFieldException(target.GetType().Name, field);
    }

    private static void MakeAssets()
    {
        // One sample, one channel, 44100 Hz, not streamed, with no data written; this single clip
        // goes to the hall, the house and the farm.
        AudioClip sound = AudioClip.Create("Construction", 1, 1, 44100, false);

        // The label prefab's view gets its text child through Set, the way it would be dragged in
        // the inspector.
        statusLabelPrefab = new GameObject("StatusLabel");
        BuildingStatusView statusView = statusLabelPrefab.AddComponent<BuildingStatusView>();
        Set(statusView, "statusText", Text(statusLabelPrefab.transform, "Text", ""));

        // Button, label and BuildingSelectionButton share one object, and that component is the
        // prefab the build menu receives.
        GameObject buttonObject = new GameObject("BuildButton");
        buildButtonPrefab = buttonObject.AddComponent<BuildingSelectionButton>();
        Set(buildButtonPrefab, "button", buttonObject.AddComponent<Button>());
        Set(buildButtonPrefab, "labelText", Text(buttonObject.transform, "Label", ""));

        // Deposit models are sized at 0.9 units a cell to match their placer footprints: forest 2
        // by 2 gives 1.8 by 1.8, and stone 2 by 1 gives 1.8 by 0.9.
        forestPrefab = Cube("Forest", new Color(0.1f, 0.5f, 0.1f), new Vector3(1.8f, 1.5f, 1.8f));
        stonePrefab = Cube("Stone", new Color(0.5f, 0.5f, 0.55f), new Vector3(1.8f, 0.8f, 0.9f));

        // Cost arguments are wood, stone, gold, so the hall costs 10, 10 and 20. It is the only
        // definition marked unique, a road network source, not needing a road and not rotatable.
        BuildingData townHall = Building("Ратуша", new Color(0.8f, 0.7f, 0.3f), 2, 2, 4f, Cost(10, 10, 20));
        townHall.isUnique = true;
        townHall.isRoadNetworkSource = true;
        townHall.requiresRoad = false;
        townHall.canRotate = false;
        AddStages(townHall, sound);

        // Road has zero construction time and no stage prefabs, and its cost keeps only the 2
        // gold. Its scale is replaced after Building, flattening the 0.9 by 0.8 by 0.9 cube to a
        // 0.95 by 0.05 by 0.95 tile.
        BuildingData road = Building("Дорога", new Color(0.3f, 0.3f, 0.3f), 1, 1, 0f, Cost(0, 0, 2));
        road.category = BuildingCategory.Road;
        road.prefab.transform.localScale = new Vector3(0.95f, 0.05f, 0.95f);

        // AddStages reads the prefab's scale, so it must follow Building; a 1 by 1 house gives a
        // 0.9 by 0.8 by 0.9 model.
        BuildingData house = Building("Дом", new Color(0.8f, 0.4f, 0.3f), 1, 1, 3f, Cost(8, 0, 10));
        house.housingCapacity = 5;
        AddStages(house, sound);

        // The farm gets the construction sound directly but no stage prefabs, unlike the hall and
        // the house.
        BuildingData farm = Building("Ферма", new Color(0.9f, 0.85f, 0.3f), 2, 1, 3f, Cost(8, 0, 10));
        farm.produces.Add(Amount(ResourceType.Food, 2));
        farm.workersRequired = 2;
        farm.productionPriority = 2;
        farm.constructionSound = sound;

        // Sawmill and quarry both get priority 1 against the farm's 2, and they are the only
        // definitions tied to an adjacent deposit of a given node type.
        BuildingData sawmill = Building("Лесопилка", new Color(0.55f, 0.35f, 0.2f), 1, 1, 3f, Cost(5, 0, 15));
        sawmill.produces.Add(Amount(ResourceType.Wood, 2));
        sawmill.workersRequired = 2;
        sawmill.productionPriority = 1;
        sawmill.requiresAdjacentResourceNode = true;
        sawmill.requiredResourceNodeType = ResourceNodeType.Forest;

        BuildingData quarry = Building("Каменоломня", new Color(0.6f, 0.6f, 0.65f), 1, 1, 3f, Cost(10, 0, 15));
        quarry.produces.Add(Amount(ResourceType.Stone, 1));
        quarry.workersRequired = 2;
        quarry.productionPriority = 1;
        quarry.requiresAdjacentResourceNode = true;
        quarry.requiredResourceNodeType = ResourceNodeType.Stone;

        // The market both consumes food and produces gold; it sets no priority, so it keeps
        // BuildingData's default.
        BuildingData market = Building("Рынок", new Color(0.3f, 0.5f, 0.9f), 1, 1, 3f, Cost(6, 3, 15));
        market.consumes.Add(Amount(ResourceType.Food, 1));
        market.produces.Add(Amount(ResourceType.Gold, 3));
        market.workersRequired = 1;

        // This order fixes the indices: 0 hall, 1 road, 2 house, 3 farm, 4 sawmill, 5 quarry, 6
        // market. BuildMain relies on index 3 being the farm.
        buildings.AddRange(new[] { townHall, road, house, farm, sawmill, quarry, market });

        // Each effect is a single instance held by the one mayor that lists it; only the road-ruin
        // and decay effects get repeatDuringRule set to true, and the rest keep their default.
        BuildingCostMultiplierEffect costUp = ScriptableObject.CreateInstance<BuildingCostMultiplierEffect>();
        FoodConsumptionMultiplierEffect hunger = ScriptableObject.CreateInstance<FoodConsumptionMultiplierEffect>();
        ResourceProductionMultiplierEffect poorHarvest =
            ScriptableObject.CreateInstance<ResourceProductionMultiplierEffect>();
        DisableRoadConstructionEffect noRoads = ScriptableObject.CreateInstance<DisableRoadConstructionEffect>();
        DestroyRandomRoadEffect roadRuin = ScriptableObject.CreateInstance<DestroyRandomRoadEffect>();
        Set(roadRuin, "repeatDuringRule", true);
        IgnoreRoadRequirementEffect noRoadNeeded = ScriptableObject.CreateInstance<IgnoreRoadRequirementEffect>();
        DamageRandomBuildingEffect decay = ScriptableObject.CreateInstance<DamageRandomBuildingEffect>();
        Set(decay, "repeatDuringRule", true);

        // Each mayor gets a name, a decree title and text, and one or two effects in the order
        // passed.
        mayors.Add(Mayor(
            "Пётр Скупой",
            "Указ о дороговизне",
            "Всякая стройка отныне обходится в полтора раза дороже.",
            costUp));
        mayors.Add(Mayor(
            "Фома Обжорин",
            "Указ о сытости",
            "Есть вдвое больше, а поля пусть родят вдвое меньше.",
            hunger,
            poorHarvest));
        mayors.Add(Mayor(
            "Варвара Бездорожная",
            "Указ о бездорожье",
            "Новых дорог не строить, старые разбирать.",
            noRoads,
            roadRuin));
        mayors.Add(Mayor(
            "Аглая Вольная",
            "Указ о вольнице",
            "Дороги не нужны, но и за домами никто не следит.",
            noRoadNeeded,
            decay));
    }

    /// <summary>
    /// The canvas here is a bare transform used only as the buttons' parent, and each button's
    /// listener calls the controller's method directly.
    /// </summary>
    private static void BuildMenu()
    {
        MainMenuController menu = new GameObject("MainMenu").AddComponent<MainMenuController>();
        Transform canvas = new GameObject("Canvas").transform;
        MakeButton(canvas, "PlayButton", "Играть", menu.PlayGame);
        MakeButton(canvas, "ExitButton", "Выход", menu.ExitGame);
    }

    /// <summary>
    /// Every reference is written inside the builder, and the engine wakes behaviours only after
    /// the builder returns. That is why objects that point at each other, such as the building and
    /// decay systems or the result UI and game state, can be linked in any order.
    /// </summary>
    private static void BuildMain()
    {
        GameObject cameraObject = new GameObject("Main Camera");
        Camera camera = cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<CameraController>();
        // Set 16 units up at z = -2 and pitched 55 degrees down around X with no yaw, so it looks
        // down toward +Z.
        cameraObject.transform.position = new Vector3(10f, 16f, -2f);
        cameraObject.transform.rotation = Quaternion.Euler(55f, 0f, 0f);

        GridSystem grid = new GameObject("Grid").AddComponent<GridSystem>();
        MouseGridRaycaster raycaster = new GameObject("MouseGridRaycaster").AddComponent<MouseGridRaycaster>();
        Set(raycaster, "targetCamera", camera);

        EconomySystem economy = new GameObject("Economy").AddComponent<EconomySystem>();

        PopulationSystem population = new GameObject("Population").AddComponent<PopulationSystem>();
        Set(population, "economy", economy);
        Set(population, "starvationCanKill", true);

        ProductionSystem production = new GameObject("Production").AddComponent<ProductionSystem>();
        Set(production, "economy", economy);
        Set(production, "populationSystem", population);

        DisconnectedDecaySystem decay = new GameObject("Decay").AddComponent<DisconnectedDecaySystem>();
        BuildingSystem buildingSystem = new GameObject("BuildingSystem").AddComponent<BuildingSystem>();
        Set(decay, "buildingSystem", buildingSystem);

        BuildingGhost ghost = new GameObject("BuildingGhost").AddComponent<BuildingGhost>();
        Set(ghost, "gridSystem", grid);
        RoadPreviewRenderer roadPreview = new GameObject("RoadPreview").AddComponent<RoadPreviewRenderer>();
        Set(roadPreview, "gridSystem", grid);
        DemolitionPreviewRenderer demolitionPreview =
            new GameObject("DemolitionPreview").AddComponent<DemolitionPreviewRenderer>();
        Set(demolitionPreview, "gridSystem", grid);

        Set(buildingSystem, "buildingStatusViewPrefab", statusLabelPrefab);
        Set(buildingSystem, "gridSystem", grid);
        Set(buildingSystem, "mouseRaycaster", raycaster);
        Set(buildingSystem, "buildingGhost", ghost);
        Set(buildingSystem, "roadPreviewRenderer", roadPreview);
        Set(buildingSystem, "demolitionPreview", demolitionPreview);
        Set(buildingSystem, "economy", economy);
        Set(buildingSystem, "productionSystem", production);
        Set(buildingSystem, "populationSystem", population);
        Set(buildingSystem, "disconnectedDecaySystem", decay);
        // A fresh copy on every load, so nothing a scene does to its list reaches the static
        // source.
        Set(buildingSystem, "availableBuildings", new List<BuildingData>(buildings));

        // Forest uses origin (2, 14) with footprint cells (0,0), (0,1), (1,0) and (1,1); stone
        // uses origin (15, 4) with cells (0,0) and (1,0).
        PlaceDeposit("ForestPlacer", grid, ResourceNodeType.Forest, forestPrefab, new GridCoord(2, 14), 2, 2);
        PlaceDeposit("StonePlacer", grid, ResourceNodeType.Stone, stonePrefab, new GridCoord(15, 4), 2, 1);

        // The UI root is a bare transform, and every panel below is a child of it.
        Transform canvas = new GameObject("Canvas").transform;

        ResourceUI resourceUI = Panel<ResourceUI>(canvas, "ResourcePanel");
        Set(resourceUI, "economy", economy);
        Set(resourceUI, "peopleText", Text(resourceUI.transform, "People", ""));
        Set(resourceUI, "foodText", Text(resourceUI.transform, "Food", ""));
        Set(resourceUI, "woodText", Text(resourceUI.transform, "Wood", ""));
        Set(resourceUI, "stoneText", Text(resourceUI.transform, "Stone", ""));
        Set(resourceUI, "goldText", Text(resourceUI.transform, "Gold", ""));

        PopulationUI populationUI = Panel<PopulationUI>(canvas, "PopulationPanel");
        Set(populationUI, "populationSystem", population);
        Set(populationUI, "populationText", Text(populationUI.transform, "Population", ""));
        Set(populationUI, "workersText", Text(populationUI.transform, "Workers", ""));
        Set(populationUI, "workerDemandText", Text(populationUI.transform, "WorkerDemand", ""));
        Set(populationUI, "buildingsText", Text(populationUI.transform, "Buildings", ""));
        Set(populationUI, "foodStatusText", Text(populationUI.transform, "FoodStatus", ""));

        // The popup's fields point into a child Window, which is also given as root, rather than
        // at the popup's own object.
        MayorPopupUI popup = Panel<MayorPopupUI>(canvas, "MayorPopup");
        Transform window = new GameObject("Window").transform;
        window.SetParent(popup.transform, false);
        Set(popup, "root", window.gameObject);
        Set(popup, "portraitImage", Panel<Image>(window, "Portrait"));
        Set(popup, "mayorNameText", Text(window, "Name", ""));
        Set(popup, "decreeTitleText", Text(window, "DecreeTitle", ""));
        Set(popup, "decreeBodyText", Text(window, "DecreeBody", ""));
        Set(popup, "progressText", Text(window, "Progress", ""));
        // MakeButton attaches nothing for a null action, so this button, like the restart and quit
        // buttons, gets no listener from this class.
        Set(popup, "closeButton", MakeButton(window, "CloseButton", "Закрыть", null));

        MayorUI mayorUI = Panel<MayorUI>(canvas, "MayorPanel");
        Set(mayorUI, "portraitImage", Panel<Image>(mayorUI.transform, "Portrait"));
        Set(mayorUI, "mayorNameText", Text(mayorUI.transform, "Name", ""));
        Set(mayorUI, "decreeTitleText", Text(mayorUI.transform, "DecreeTitle", ""));
        Set(mayorUI, "timerText", Text(mayorUI.transform, "Timer", ""));
        Set(mayorUI, "progressText", Text(mayorUI.transform, "Progress", ""));
        Set(mayorUI, "popupUI", popup);

        // Game state and result UI each hold the other: one link is set on the UI, the other on
        // the state.
        GameStateSystem gameState = new GameObject("GameState").AddComponent<GameStateSystem>();
        GameResultUI resultUI = Panel<GameResultUI>(canvas, "GameResult");
        Transform resultPanel = new GameObject("Panel").transform;
        resultPanel.SetParent(resultUI.transform, false);
        Set(resultUI, "root", resultPanel.gameObject);
        Set(resultUI, "titleText", Text(resultPanel, "Title", ""));
        Set(resultUI, "bodyText", Text(resultPanel, "Body", ""));
        Set(resultUI, "restartButton", MakeButton(resultPanel, "RestartButton", "Начать заново", null));
        Set(resultUI, "quitButton", MakeButton(resultPanel, "QuitButton", "Выйти", null));
        Set(resultUI, "gameStateSystem", gameState);
        Set(gameState, "populationSystem", population);
        Set(gameState, "gameResultUI", resultUI);

        // The mayor system receives the most links of any object here, plus its own copy of the
        // mayor list.
        MayorSystem mayorSystem = new GameObject("MayorSystem").AddComponent<MayorSystem>();
        Set(mayorSystem, "buildingSystem", buildingSystem);
        Set(mayorSystem, "economy", economy);
        Set(mayorSystem, "gridSystem", grid);
        Set(mayorSystem, "mayorUI", mayorUI);
        Set(mayorSystem, "gameStateSystem", gameState);
        Set(mayorSystem, "populationSystem", population);
        Set(mayorSystem, "productionSystem", production);
        Set(mayorSystem, "mayors", new List<MayorData>(mayors));

        BuildMenuUI buildMenu = Panel<BuildMenuUI>(canvas, "BuildMenu");
        Transform buttons = new GameObject("Buttons").transform;
        buttons.SetParent(buildMenu.transform, false);
        Set(buildMenu, "buildingSystem", buildingSystem);
        Set(buildMenu, "buttonsParent", buttons);
        Set(buildMenu, "buttonPrefab", buildButtonPrefab);

        SimpleEconomy treasury = Panel<SimpleEconomy>(canvas, "Treasury");
        // The lambdas capture this scene's treasury, so each click calls TrySpend or AddMoney with
        // 30 on it; TrySpend's result is dropped.
        MakeButton(treasury.transform, "SpendButton", "Потратить 30", () => treasury.TrySpend(30));
        MakeButton(treasury.transform, "AddButton", "Добавить 30", () => treasury.AddMoney(30));

        GridTester gridTester = new GameObject("GridTester").AddComponent<GridTester>();
        Set(gridTester, "gridSystem", grid);
        Set(gridTester, "cam", camera);

        FootprintTester footprintTester = new GameObject("FootprintTester").AddComponent<FootprintTester>();
        Set(footprintTester, "gridSystem", grid);
        // Index 3 is the farm, whose 2 by 1 footprint has cells (0,0) and (1,0); it is given to
        // the tester with a 90 degree rotation.
        Set(footprintTester, "buildingData", buildings[3]);
        Set(footprintTester, "rotation", FootprintRotation.Degrees90);
    }

    /// <summary>
    /// The name serves as both the asset name and buildingName. The model is a cube 0.9 units per
    /// cell wide and deep and 0.8 high, so the farm's 2 by 1 gives 1.8 by 0.8 by 0.9 and two
    /// footprint cells.
    /// </summary>
    private static BuildingData Building(
        string name,
        Color color,
        int width,
        int depth,
        float constructionTime,
        List<ResourceAmount> cost)
    {
        BuildingData data = ScriptableObject.CreateInstance<BuildingData>();
        data.name = name;
        data.buildingName = name;
        data.prefab = Cube(name, color, new Vector3(width * 0.9f, 0.8f, depth * 0.9f));
        data.constructionTime = constructionTime;
        data.cost = cost;
        data.footprint = Rectangle(width, depth);
        return data;
    }

    /// <summary>
    /// Cells run x outer, z inner, so 2 by 2 gives (0,0), (0,1), (1,0), (1,1); a zero or negative
    /// size gives an empty list.
    /// </summary>
    private static List<FootprintCellData> Rectangle(int width, int depth)
    {
        List<FootprintCellData> cells = new List<FootprintCellData>();

        for (int x = 0; x < width; x++)
        {
            for (int z = 0; z < depth; z++)
            {
                cells.Add(new FootprintCellData(x, z));
            }
        }

        return cells;
    }

    /// <summary>
    /// A foundation and then the walls, each lower than the finished model, with the sound.
    /// </summary>
    private static void AddStages(BuildingData data, AudioClip sound)
    {
        // Stages keep the model's width and depth but not its height: a hall scaled 1.8, 0.8, 1.8
        // gets a 0.1 high foundation and 0.5 high walls, added in that order.
        Vector3 size = data.prefab.transform.localScale;
        Color color = new Color(0.7f, 0.65f, 0.55f);
        data.constructionStagePrefabs.Add(Cube(data.buildingName + "_Foundation", color, new Vector3(size.x, 0.1f, size.z)));
        data.constructionStagePrefabs.Add(Cube(data.buildingName + "_Walls", color, new Vector3(size.x, 0.5f, size.z)));
        data.constructionSound = sound;
    }

    /// <summary>
    /// Only positive amounts are listed, always in wood, stone, gold order, so Cost(8, 0, 10)
    /// yields two entries and Cost(0, 0, 0) an empty list.
    /// </summary>
    private static List<ResourceAmount> Cost(int wood, int stone, int gold)
    {
        List<ResourceAmount> cost = new List<ResourceAmount>();

        if (wood > 0)
            cost.Add(Amount(ResourceType.Wood, wood));

        if (stone > 0)
            cost.Add(Amount(ResourceType.Stone, stone));

        if (gold > 0)
            cost.Add(Amount(ResourceType.Gold, gold));

        return cost;
    }

    private static ResourceAmount Amount(ResourceType type, int amount)
    {
        return new ResourceAmount { type = type, amount = amount };
    }

    /// <summary>
    /// Effects passed inline arrive as an array and are appended to the mayor's list in the order
    /// given.
    /// </summary>
    private static MayorData Mayor(string name, string title, string text, params DecreeEffect[] effects)
    {
        MayorData mayor = ScriptableObject.CreateInstance<MayorData>();
        mayor.name = name;
        mayor.mayorName = name;
        mayor.decreeTitle = title;
        mayor.decreeText = text;
        mayor.effects.AddRange(effects);
        return mayor;
    }

    /// <summary>
    /// Each call makes a new primitive, names and scales it, and writes the colour to its
    /// renderer's shared material.
    /// </summary>
    private static GameObject Cube(string name, Color color, Vector3 scale)
    {
        GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
        cube.name = name;
        cube.GetComponent<Renderer>().sharedMaterial.color = color;
        cube.transform.localScale = scale;
        return cube;
    }

    /// <summary>
    /// The placer only receives its settings here; this method instantiates nothing itself.
    /// </summary>
    private static void PlaceDeposit(
        string name,
        GridSystem grid,
        ResourceNodeType type,
        GameObject prefab,
        GridCoord origin,
        int width,
        int depth)
    {
        ResourceNodePlacer placer = new GameObject(name).AddComponent<ResourceNodePlacer>();
        Set(placer, "gridSystem", grid);
        Set(placer, "nodeType", type);
        Set(placer, "prefab", prefab);
        Set(placer, "footprint", Rectangle(width, depth));
        Set(placer, "origin", origin);
    }

    /// <summary>
    /// SetParent with false keeps local values instead of world position; every UI piece in this
    /// class is made through here.
    /// </summary>
    private static T Panel<T>(Transform parent, string name) where T : Component
    {
        GameObject panel = new GameObject(name);
        panel.transform.SetParent(parent, false);
        return panel.AddComponent<T>();
    }

    /// <summary>
    /// Every label here is a TMP_Text on its own child object, and all start empty except button
    /// labels.
    /// </summary>
    private static TMP_Text Text(Transform parent, string name, string text)
    {
        TMP_Text label = Panel<TMP_Text>(parent, name);
        label.text = text;
        return label;
    }

    /// <summary>
    /// The child called Label holds the text, and the player's button command can match either the
    /// button's object name or a label's text prefix.
    /// </summary>
    private static Button MakeButton(Transform parent, string name, string label, UnityAction onClick)
    {
        Button button = Panel<Button>(parent, name);
        Text(button.transform, "Label", label);

        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }

        return button;
    }
}
