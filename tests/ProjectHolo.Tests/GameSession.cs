using System;
using System.IO;
using ProjectHolo.Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/** The game started as player/ starts it, with its own data folder; the tests type commands into it. */
public sealed class GameSession : IDisposable
{
    public readonly string DataDir = Path.Combine(Path.GetTempPath(), "holo-test-" + Guid.NewGuid().ToString("N"));
    readonly StringWriter Output = new StringWriter();
    readonly GameRunner Runner;

    public GameSession(string dataDir = null)
    {
        DataDir = dataDir ?? DataDir;
        Environment.SetEnvironmentVariable("HOLO_DATA_DIR", DataDir);
        Runner = new GameRunner(Output);
        Runner.Start();
        Runner.Wait(10);
    }

    /** Runs the commands, one per line, and returns what the screen shows afterwards. */
    public string Type(string commands)
    {
        foreach (string line in commands.Split('\n'))
        {
            Runner.Execute(line.Trim());
        }
        return Runner.Screen();
    }

    public bool HasQuit => Runner.HasQuit;

    public void Dispose()
    {
        Runner.Quit();
        Environment.SetEnvironmentVariable("HOLO_DATA_DIR", null);
    }
}
