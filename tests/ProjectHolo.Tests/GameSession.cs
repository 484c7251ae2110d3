using System;
using System.Collections.Generic;
using System.IO;
using ProjectHolo.Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/** The game started as player/ starts it, with its own data folder; the tests type commands into it. */
public sealed class GameSession : IDisposable
{
    static readonly List<string> TempDirs = new List<string>();
    public readonly string DataDir = TempDir("data");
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

    /** A new folder name under the temp folder; the folders are deleted when the test run ends. */
    public static string TempDir(string name)
    {
        lock (TempDirs)
        {
            if (TempDirs.Count == 0)
            {
                AppDomain.CurrentDomain.ProcessExit += (sender, args) => TempDirs.ForEach(dir => { if (Directory.Exists(dir)) Directory.Delete(dir, true); });
            }
            TempDirs.Add(Path.Combine(Path.GetTempPath(), "holo-test-" + name + "-" + Guid.NewGuid().ToString("N")));
            return TempDirs[TempDirs.Count - 1];
        }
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
