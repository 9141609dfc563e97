using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Runs the example as a user would: a child process with its own data folder, fed typed commands.
/// Every run is checked to print no exception.
/// </summary>
static class Game
{
    // The user's path to a fight: the tutorial's starter chest, its two weapons built on the floor.
    public static readonly string[] ToAFight =
    {
        "wait 4", "click ChestStarterKitChest", "click ChestPreviewMenu", "wait 1",
        "click ChestPreviewMenu", "click ChestPreviewMenu", "click StoreButton",
        "click WorkshopButton", "click Turret", "click BuildButton", "click WeaponsController/Turret",
        "click MoveButton", "mouse 200 250", "down", "up",
        "click WorkshopButton", "click Crossbow", "click BuildButton", "click WeaponsController/Crossbow",
        "click MoveButton", "mouse 520 250", "down", "up", "click DoneButton",
    };

    public static string NewDataDir()
    {
        return Directory.CreateTempSubdirectory("game").FullName;
    }

    public static string Run(params string[] commands)
    {
        return RunIn(NewDataDir(), commands);
    }

    public static string RunIn(string dataDir, params string[] commands)
    {
        var start = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        start.ArgumentList.Add("exec");
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Example.dll"));
        start.ArgumentList.Add(dataDir);
        using var process = Process.Start(start);
        var errors = process.StandardError.ReadToEndAsync();
        process.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
        process.StandardInput.Close();
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        Assert.DoesNotContain("Exception", output + errors.Result);
        Assert.Equal(0, process.ExitCode);
        return output;
    }

    // The value that the last look printed for a path ending in name.
    public static string Shown(string output, string name)
    {
        var matches = Regex.Matches(output, "^\\S*" + Regex.Escape(name) + ": (.*)$", RegexOptions.Multiline);
        return matches.Count == 0 ? null : matches[matches.Count - 1].Groups[1].Value;
    }
}
