/// <summary>
/// Bundle of system references that MayorSystem passes to each decree effect's Apply and Remove.
/// </summary>
public class GameSystemsContext
{
    public BuildingSystem buildingSystem;
    public EconomySystem economy;
    public GridSystem gridSystem;
    public PopulationSystem populationSystem;
    public ProductionSystem productionSystem;
}
