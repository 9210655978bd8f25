using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// GameScene as the program plays it (host's GameSession), in a fresh save folder of its own.
/// Press/Tap/Drag/Type/Next return null when done, else why not (see ScreenAreas).
/// </summary>
public sealed class GameHarness : IDisposable
{
    public readonly string SaveFolder;
    public readonly GameSession Session;

    /// <summary>
    /// prepare, if given, writes into the empty save folder before the game starts (e.g. a
    /// PlayerPrefs.txt made by hand).
    /// </summary>
    public GameHarness(int seed = 1, Action<string> prepare = null)
    {
        SaveFolder = Path.Combine(Path.GetTempPath(), "GameHarness-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(SaveFolder);
        if (prepare != null) prepare(SaveFolder);
        Session = new GameSession(SaveFolder, seed);
    }

    public GameScene Scene { get { return Session.Scene; } }

    /// <summary>The object of that name in the scene (inactive too).</summary>
    public GameObject Find(string name) { return Scene.Find(name); }

    public T Get<T>(string name) { return Scene.Get<T>(name); }

    public string Press(string buttonName) { return Session.Press(buttonName); }

    /// <summary>window: item, bag, slot, shop, shopequip or warp.</summary>
    public string Tap(string window, int index) { return Session.Tap(window, index); }

    /// <summary>card: card0-4; target: "monster" or card0-4.</summary>
    public string Drag(string card, string target) { return Session.Drag(card, target); }

    public string Type(string text) { return Session.Type(text); }

    public string Next() { return Session.Next(); }

    public void Wait() { Session.Wait(); }

    /// <summary>The screen as the program prints it.</summary>
    public string Screen { get { return Session.Screen(); } }

    /// <summary>The text of that object as shown (color tags removed), or null when not showing.</summary>
    public string Text(string objectName) { return Session.TextOf(objectName); }

    /// <summary>Names of the buttons that can be pressed now.</summary>
    public List<string> PressableButtons()
    {
        return Session.PressableButtons().ConvertAll(go => go.name);
    }

    /// <summary>Loads GameScene again from the save (as on the next start of the program).</summary>
    public void Restart()
    {
        Session.Restart();
    }

    public void Dispose()
    {
        Session.Dispose();
        try
        {
            Directory.Delete(SaveFolder, true);
        }
        catch (IOException)
        {
        }
    }
}
