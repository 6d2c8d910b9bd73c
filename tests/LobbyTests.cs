/*
 * Checks hosting from the main menu, once as a child process through typed commands and once in
 * the test's own process through Program's calls. Hosting should log the server start and scene
 * setup, spawn player 0 and write exactly one lobby file holding the name, level and whether it is
 * public. Closing the input or closing the lobby should remove that file.
 */
using System;
using System.IO;
using DungeonDelvers.Network;
using Xunit;

public class LobbyTests
{
    [Fact]
    public void HostingCreatesTheLobbyAndSpawnsThePlayer()
    {
        var dir = Game.NewDir();
        using var game = new Game(dir);
        var output = game.Type(Game.Host).Type("show").Until("SteamPlayer:0");
        foreach (var line in new[] { "Submit Button Pressed", "OnServerStarted: Server Started", "OnLobbyGameCreated: Ann created a game lobby", "Lobby Id1", "WELCOME TO THE LOBBY SCENE", "Setting up network chat", "Spawning character with id: 0", "LobbyChatManager" })
            Assert.Contains(line, output);
        var lobby = Assert.Single(Game.Lobbies(dir));
        Assert.Contains("\"Public\":true", lobby);
        // The test expects the medium button to store level "2".
        Assert.Contains("\"Data\":{\"name\":\"Den\",\"level\":\"2\"}", lobby);

        // A second folder keeps the private lobby's file apart from the first one's.
        var other = Game.NewDir();
        using var secret = new Game(other);
        secret.Type(Game.HostPrivately).Until("Spawning character");
        Assert.Contains("\"Public\":false", Assert.Single(Game.Lobbies(other)));
    }

    [Fact]
    public void ClosingFromTheLobbyLeavesItAndDisconnects()
    {
        var dir = Game.NewDir();
        var output = Game.Run(dir, Game.Host);
        // Closing stdin acts as the window closing, so the output must end with the shutdown
        // lines.
        Assert.EndsWith("Shutting Down\nDisconnected\n", output);
        Assert.Empty(Game.Lobbies(dir));
    }

    [Fact]
    public void LobbyDataAndClosingTheLobbyWorkWhileHosting()
    {
        var dir = Game.NewDir();
        // The program runs in this process here, so the preferences file and lobby folder are set
        // through this process's environment before Begin.
        Environment.SetEnvironmentVariable("UNITY_PREFS_FILE", Path.Combine(dir, "prefs"));
        Environment.SetEnvironmentVariable("STEAM_LOBBY_DIR", Game.LobbyDir(dir));
        Program.Begin("Boot");
        foreach (var line in Game.Host) Program.Command(line);
        Assert.Equal("Den", SteamNetworkManager.Instance.GetLobbyData("name"));

        SteamNetworkManager.Instance.CloseLobbyServerRpc();
        Assert.Empty(Game.Lobbies(dir));

        SteamNetworkManager.Instance.Disconnect();
        Assert.False(Unity.Netcode.NetworkManager.Singleton.IsListening);
        Assert.False(ApplicationController.Instance.isConnected || ApplicationController.Instance.isHost || ApplicationController.Instance.inLobby);
    }
}
