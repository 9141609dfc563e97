using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Runs the example as a user would: a child process with its own data folder, fed typed commands.
/// Every run is checked to print no exception.
/// </summary>
static class Game
{
    // The tutorial's starter chest, opened: its Turret and Crossbow go to the workshop.
    public static readonly string[] StarterChest =
    {
        "wait 4", "click ChestStarterKitChest", "click ChestPreviewMenu", "wait 1",
        "click ChestPreviewMenu", "click ChestPreviewMenu",
    };

    // Debug money and diamonds, then the store's chest: Cannon, Laser, Mine and Springboard.
    public static readonly string[] StoreChest =
    {
        "click WoohoooButton", "click WoohoooButton", "click InAppButton", "click BuyChestButton",
        "click ChestPreviewMenu", "wait 1", "click ChestPreviewMenu", "click ChestPreviewMenu",
        "click ChestPreviewMenu", "click ChestPreviewMenu", "click CloseButton",
    };

    // In edit mode: the weapon from the workshop, built where the pointer drops it.
    public static string[] Build(string weapon, int x, int y)
    {
        return new[]
        {
            "click WorkshopButton", "click " + weapon, "click BuildButton", "click WeaponsController/" + weapon,
            "click MoveButton", "mouse " + x + " " + y, "down", "up",
        };
    }

    // The user's path to a fight: the chests' weapons, built on the floor in edit mode, then Play.
    public static string[] Fight(params string[] weapons)
    {
        var commands = new List<string>(StarterChest);
        if (Array.Exists(weapons, w => w != "Turret" && w != "Crossbow"))
        {
            commands.AddRange(StoreChest);
        }
        commands.Add("click StoreButton");
        for (int i = 0; i < weapons.Length; i++)
        {
            commands.AddRange(Build(weapons[i], 200 + 160 * i, 250));
        }
        commands.Add("click DoneButton");
        commands.Add("click PlayButton");
        return commands.ToArray();
    }

    // Five kills in a row drop a locked Level_1 chest; then the game is stopped.
    public static string[] LockedChest()
    {
        var commands = Fight("Turret", "Crossbow");
        for (int i = 0; i < 5; i++)
        {
            commands = commands.Then("wait 20", "click ContinueButton");
        }
        return commands.Then("click RestartButton");
    }

    public static string[] Then(this string[] commands, params string[] more)
    {
        return commands.Concat(more).ToArray();
    }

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

    // The output cut at each look: part 0 comes before the first look, part k starts with look k.
    public static string[] Looks(string output)
    {
        return Regex.Split(output, "(?m)^(?=\\S*HUD/Money: )");
    }

    public static int Count(string output, string line)
    {
        return Regex.Matches(output, "^" + Regex.Escape(line) + "$", RegexOptions.Multiline).Count;
    }

    public static int Hp(string look)
    {
        return int.Parse(Shown(look, "HealthText").Substring(3));
    }
}
