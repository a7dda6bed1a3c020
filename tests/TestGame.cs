// Test helpers: the server stand-in (started once for the run) and a fresh engine and data folder per test.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestGame
{
    private static string s_serverUrl;

    public static readonly string RepoRoot = Path.GetFullPath(typeof(TestGame).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "RepoRoot").Value);

    // Runs the game server stand-in on a free port of 127.0.0.1 with its own state file; returns its URL.
    public static string StartServer(params string[] options)
    {
        string artifacts = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "GameServer"));
        string dll = Directory.GetFiles(Directory.Exists(artifacts) ? artifacts : Path.Combine(RepoRoot, "stubs", "GameServer", "bin"), "GameServer.dll", SearchOption.AllDirectories)
            .OrderByDescending(File.GetLastWriteTimeUtc).First();
        var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false, WorkingDirectory = RepoRoot };
        foreach (string arg in new[] { dll, "--port", "0", "--data", Path.Combine(NewFolder(), "state.json") }.Concat(options)) info.ArgumentList.Add(arg);
        Process server = Process.Start(info);
        AppDomain.CurrentDomain.ProcessExit += (s, e) => server.Kill();
        string line = server.StandardOutput.ReadLine();
        return line.Split(' ')[3];
    }

    public static string NewFolder()
    {
        string path = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        return path;
    }

    // A fresh engine with the same random sequence each time, an empty data folder (a new device) and the shared server.
    public static void Reset(string serverUrl = null)
    {
        PlayerLoop.Reset();
        UnityEngine.Random.InitState(1);
        Application.dataPath = Path.Combine(RepoRoot, "src");
        Application.persistentDataPath = NewFolder();
        NetworkConfig.RequestUrl = serverUrl ?? (s_serverUrl ?? (s_serverUrl = StartServer()));
    }

    // Runs frames until the condition holds; false if it never did within the given game seconds.
    public static bool RunUntil(Func<bool> condition, float seconds = 60f)
    {
        for (int i = 0; i < seconds / PlayerLoop.FrameStep; i++)
        {
            if (condition()) return true;
            PlayerLoop.RunFrame();
        }
        return condition();
    }
}
