using System;
using UnityEngine;

/// <summary>
/// The start: makes the assets, registers the scenes, loads the menu and plays the commands typed
/// on standard input.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Game.Setup();
        Player.Start("menu");
        Player.Run(Console.In);
    }
}
