using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using Mivevik.Tools.Director;
using Mivevik.Tools.StateFlagSystem;
using UnityEngine;
using Xunit;

// The game and the library keep state in static fields, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the program as a player does: the host with typed commands, its output read back.</summary>
static class HostRun
{
    /// <summary>A save file of its own in a temporary folder, never the repository's or the user's.</summary>
    public static string NewSave()
    {
        return Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N") + ".json");
    }

    /// <summary>Starts the host on the save, types the commands, closes its input and returns all it printed.</summary>
    public static string Run(string save, params string[] commands)
    {
        return RunFrom(AppContext.BaseDirectory, save, commands);
    }

    /// <summary>The same, with the program (and its Resources) taken from another folder.</summary>
    public static string RunFrom(string hostFolder, string save, params string[] commands)
    {
        var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(hostFolder, "Host.dll") + "\" --save \"" + save + "\"")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false
        };
        using (Process host = Process.Start(start))
        {
            var output = host.StandardOutput.ReadToEndAsync();
            foreach (string command in commands) host.StandardInput.WriteLine(command);
            host.StandardInput.Close();
            if (!host.WaitForExit(120000)) host.Kill();
            return output.Result;
        }
    }

    /// <summary>A save file of its own holding the given state string ("id:value_id:value...").</summary>
    public static string SaveWith(string state)
    {
        string save = NewSave();
        File.WriteAllText(save, JsonSerializer.Serialize(new Dictionary<string, string> { { "WordTatsSave", state } }));
        return save;
    }

    /// <summary>The saved state by id.</summary>
    public static Dictionary<int, string> Saved(string save)
    {
        string state = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(save))["WordTatsSave"];
        return state.Split('_').Select(e => e.Split(':')).ToDictionary(e => int.Parse(e[0]), e => e[1]);
    }

    /// <summary>What each `screen` command printed, in order, up to the next command.</summary>
    public static List<string> Screens(string output)
    {
        return output.Split("> screen\n").Skip(1)
            .Select(p => p.IndexOf("\n> ", StringComparison.Ordinal) is int n && n >= 0 ? p.Substring(0, n + 1) : p).ToList();
    }

    /// <summary>What the last `screen` command printed.</summary>
    public static string LastScreen(string output)
    {
        return Screens(output).Last();
    }
}

/// <summary>A fresh engine for tests that run library and game code in this process.</summary>
static class Engine
{
    public static void Fresh()
    {
        EngineLoop.Reset();
        Application.isPlaying = true;
        PlayerPrefs.FilePath = HostRun.NewSave();
        GameDirectorManager.ActiveDirectorStack.Clear();
        GameDirectorManager.DirectorLoadStack.Clear();
        GameDirectorManager.ActiveGameDirector = null;
        StateManager.ResetAllPlayerStateDataToDefaults();
    }

    /// <summary>Everything written to the console while the action runs.</summary>
    public static string Output(Action action)
    {
        TextWriter old = Console.Out;
        var capture = new StringWriter();
        Console.SetOut(capture);
        try { action(); }
        finally { Console.SetOut(old); }
        return capture.ToString();
    }
}
