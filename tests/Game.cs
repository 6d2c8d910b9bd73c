using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

/// <summary>
/// One running copy of the built example: its own settings in a temp folder, lines typed into it,
/// and what it prints. Programs made with the same folder share the lobby directory.
/// </summary>
public sealed class Game : IDisposable
{
    readonly Process process;
    readonly StringBuilder output = new StringBuilder();

    public Game(string dir, string name = "Ann", params string[] args)
    {
        var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
        info.ArgumentList.Add(typeof(Program).Assembly.Location);
        foreach (var a in args) info.ArgumentList.Add(a);
        info.Environment["UNITY_PREFS_FILE"] = Path.Combine(dir, name + ".prefs");
        info.Environment["STEAM_LOBBY_DIR"] = LobbyDir(dir);
        info.Environment["STEAM_NAME"] = name;
        process = Process.Start(info);
        process.OutputDataReceived += (_, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
        process.BeginOutputReadLine();
    }

    public static string NewDir() => Directory.CreateTempSubdirectory("game").FullName;

    public static string LobbyDir(string dir) => Path.Combine(dir, "lobbies");

    public static string[] Lobbies(string dir) => Directory.Exists(LobbyDir(dir)) ? Directory.GetFiles(LobbyDir(dir)).Select(File.ReadAllText).ToArray() : new string[0];

    public string Output { get { lock (output) return output.ToString(); } }

    public Game Type(params string[] lines)
    {
        foreach (var line in lines) process.StandardInput.WriteLine(line);
        process.StandardInput.Flush();
        return this;
    }

    /// <summary>
    /// Waits until the output holds the text, and returns the output.
    /// </summary>
    public string Until(string text)
    {
        for (var clock = Stopwatch.StartNew(); !Output.Contains(text); Thread.Sleep(20))
            if (clock.Elapsed.TotalSeconds > 60) Assert.Fail($"No '{text}' in:\n{Output}");
        return Output;
    }

    /// <summary>
    /// Ends the input, as the window closing, and returns all that the program printed.
    /// </summary>
    public string Close()
    {
        process.StandardInput.Close();
        Assert.True(process.WaitForExit(60000));
        process.WaitForExit();
        return Output;
    }

    /// <summary>
    /// Types the lines, closes, and returns the output.
    /// </summary>
    public static string Run(string dir, params string[] lines)
    {
        using var game = new Game(dir);
        return game.Type(lines).Close();
    }

    public static readonly string[] Host = { "click playButton", "click hostLobbyButton", "type lobbyNameInput Den", "click mediumButton", "click submitButton" };

    public static readonly string[] HostPrivately = { "click playButton", "click hostLobbyButton", "click privateButton", "click submitButton" };

    /// <summary>
    /// The position that the last show gave the player.
    /// </summary>
    public static float[] Position(string output)
        => Regex.Matches(output, @"SteamPlayer:0 at \((.*)\)").Last().Groups[1].Value.Split(", ").Select(float.Parse).ToArray();

    public static int Count(string output, string text) => Regex.Matches(output, Regex.Escape(text)).Count;

    public void Dispose()
    {
        if (!process.HasExited) process.Kill();
    }
}
