/*
 * Integration tests that launch several game instances sharing one fresh directory, drive each
 * with typed commands, and assert on the log text they print. Each test waits for the host's
 * output before starting the next instance, because later steps need the lobby to exist already.
 */
using System.Text.RegularExpressions;
using Xunit;

public class TwoProgramTests
{
    [Fact]
    public void BrowsingListsPublicLobbiesOnceEach()
    {
        var dir = Game.NewDir();
        using var bob = new Game(dir, "Bob");
        // Bob browses before anyone hosts, so the empty-list message is expected.
        bob.Type("click playButton").Until("No matching lobbies found.");
        using var ann = new Game(dir);
        ann.Type(Game.Host).Until("Spawning character");
        using var cat = new Game(dir, "Cat");
        // Cat's private lobby must stay out of Bob's list; two refreshes giving exactly two cards
        // means one public card per refresh, with no duplicates.
        cat.Type(Game.HostPrivately).Until("Spawning character");

        var output = bob.Type("click joinLobbyButton", "show", "click joinLobbyButton", "show").Close();
        Assert.Equal(2, Game.Count(output, "LobbyCard(Clone)"));
        Assert.Equal(2, Game.Count(output, "LobbyName: Den"));
        Assert.Equal(2, Game.Count(output, "Difficulty: Medium"));
        Assert.Equal(2, Game.Count(output, "PlayerCount: 1/4"));
    }

    [Fact]
    public void JoiningFromACardStartsTheClientAndTheHostSeesIt()
    {
        var dir = Game.NewDir();
        using var ann = new Game(dir);
        // The owner id taken from the host log is the one the client must target.
        var id = Regex.Match(ann.Type(Game.Host).Until("Spawning character"), @"Lobby Owner Steam Id: (\d+)").Groups[1].Value;
        using var bob = new Game(dir, "Bob");
        Assert.Matches("Successfully entered Ann's lobby\n(.*\n)*OnLobbyEntered: Successfully joined Ann's lobby\n(.*\n)*InitiateClient: Setting transport targetSteamId: " + id + "\n",
            bob.Type("click playButton", "click JoinLobbyButton").Until("Successfully started client"));
        ann.Type("wait 5").Until("OnLobbyMemberJoined: Bob has joined the lobby");
        // Once Bob has joined, browsing shows no cards; closing Bob raises the leave event that
        // Ann waits for next.
        Assert.DoesNotContain("LobbyCard(Clone)", bob.Type("show").Close());
        ann.Type("wait 5").Until("OnLobbyMemberLeave: Bob has left the lobby");

        using var cat = new Game(dir, "Cat");
        cat.Type("click playButton", "show").Until("LobbyName: Den");
        // Ann closes after Cat has seen the card, so joining from that stale card fails and the
        // refresh finds nothing.
        ann.Close();
        var output = cat.Type("click JoinLobbyButton", "click joinLobbyButton").Close();
        Assert.Contains("Could not join lobby from button\nNo matching lobbies found.", output);
    }

    [Fact]
    public void AnInviteJoinsTheLobbyOrLogsAnError()
    {
        var dir = Game.NewDir();
        using var ann = new Game(dir);
        var hosted = ann.Type(Game.Host).Until("Spawning character");
        var lobby = Regex.Match(hosted, @"Lobby Id(\d+)").Groups[1].Value;
        var owner = Regex.Match(hosted, @"Lobby Owner Steam Id: (\d+)").Groups[1].Value;

        // Passing the lobby id as a launch argument acts as an invite.
        using var bob = new Game(dir, "Bob", "+connect_lobby", lobby);
        Assert.Matches("OnLobbyInvite: Lobby invite from Ann\nOnGameLobbyJoinRequest: Joined lobby\n(.*\n)*InitiateClient: Setting transport targetSteamId: " + owner + "\nInitiateClient: Successfully started client",
            bob.Until("Successfully started client"));

        // Id 1 is expected not to match a live lobby, so the join fails and shows a red error.
        using var cat = new Game(dir, "Cat", "+connect_lobby", "1");
        Assert.Contains("Text: OnGameLobbyJoinRequest: Failed to join lobby (red)", cat.Type("show").Close());
    }
}
