using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the README's command does, from the menu, and plays commands as the player
/// types them, keeping what the game prints.
/// </summary>
public abstract class GameTest : IDisposable
{
    private readonly TextWriter console = Console.Out;
    private readonly StringWriter output = new StringWriter();

    protected GameTest()
    {
        Console.SetOut(output);
        Game.Setup();
        Player.Start("menu");
    }

    public void Dispose()
    {
        Console.SetOut(console);
    }

    /// <summary>
    /// Plays the commands, one a line, as the start does until the game quits, and returns what
    /// they printed.
    /// </summary>
    protected string Play(string commands)
    {
        int from = output.GetStringBuilder().Length;
        Player.Run(new StringReader(commands));
        return output.ToString().Substring(from);
    }

    /// <summary>
    /// Everything printed since the test began.
    /// </summary>
    protected string Printed()
    {
        return output.ToString();
    }

    protected string Look()
    {
        return Play("look");
    }

    /// <summary>
    /// Opens the city and closes the first mayor's popup.
    /// </summary>
    protected string OpenCity()
    {
        return Play("button Играть\nbutton Закрыть");
    }

    /// <summary>
    /// The town hall on (9, 9) to (10, 10), finished, and a road on (11, 9) to (14, 9).
    /// </summary>
    protected string BuildTownHallAndRoad()
    {
        return Play("key Alpha1\npoint 9.5 9.5\nclick\nwait 4.2\n" +
                    "key Alpha2\npoint 11.5 9.5\nclick\npoint 14.5 9.5\nclick\nkey Space\nkey Escape");
    }

    /// <summary>
    /// The town hall and road, with farms on (12, 8) and (12, 10) that feed the town.
    /// </summary>
    protected string BuildFarmingTown()
    {
        return BuildTownHallAndRoad() +
               Play("key Alpha4\npoint 12.5 8.5\nclick\npoint 12.5 10.5\nclick\nkey Escape\nwait 3.2");
    }

    protected static T Find<T>() where T : Component
    {
        return Engine.SceneObjects.Select(go => go.GetComponent<T>()).First(found => found != null);
    }

    protected static int Count(string text, string part)
    {
        return text.Split('\n').Count(line => line.Contains(part));
    }
}
