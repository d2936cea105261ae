using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Loads the plug-in through the example with a config file of its own, and keeps what it logs.
public abstract class GameTest : IDisposable
{
    private readonly StringWriter log = new StringWriter();
    private readonly TextWriter console = Console.Out;
    private GameObject plugin;

    protected string Log => log.ToString();

    protected void Load(string settings = "", ulong seed = 42)
    {
        Directory.CreateDirectory("BepInEx/config");
        File.WriteAllText("BepInEx/config/Quillmoss.GuaranteedTurrets.cfg", "[Turrets]\n" + settings);
        Console.SetOut(log);
        plugin = Game.Start(seed);
    }

    protected void Unload() => UnityEngine.Object.Destroy(plugin);

    public void Dispose()
    {
        Unload();
        Console.SetOut(console);
    }
}
