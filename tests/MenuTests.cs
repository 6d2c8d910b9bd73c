/*
 * Runs the game from a fresh folder and checks the main menu: the objects kept from boot, the
 * buttons that switch panels or quit, the player name carried over between runs through the
 * preferences file, and the log console.
 */
using Xunit;

public class MenuTests
{
    [Fact]
    public void StartUpLoadsTheMainMenuAndKeepsTheBootObjects()
    {
        var output = Game.Run(Game.NewDir(), "show");
        Assert.Contains("Setup Complete: Loading MainMenu", output);
        foreach (var name in new[] { "ApplicationController", "PlayerDataManager", "NetworkManager", "PlayerSpawnManager", "Console", "playButton", "settingsButton", "quitButton", "playerNameField" })
            Assert.Contains("\n" + name, "\n" + output.Replace("  ", ""));
    }

    [Fact]
    public void MainMenuButtonsSwitchPanelsLogAndQuit()
    {
        var dir = Game.NewDir();
        var output = Game.Run(dir, "click settingsButton", "click playButton", "show", "click hostLobbyButton", "show");
        Assert.Contains("Settings\n", output);
        // The text before the host panel first appears is the dump of the first show, taken after
        // Play was clicked.
        var play = output.Substring(0, output.IndexOf("HostLobbyOptions"));
        Assert.Contains("soloPlayButton", play);
        Assert.Contains("joinLobbyButton", play);
        Assert.DoesNotContain("MainMenuOptions", play);
        Assert.Contains("submitButton", output);

        // Reuses the same folder, so this run reads the preferences saved by the first one.
        var quit = Game.Run(dir, "click quitButton", "show");
        Assert.EndsWith("Shutting Down\nDisconnected\n", quit);
    }

    [Fact]
    public void PlayerNameIsSavedAndShownOnTheNextStart()
    {
        var dir = Game.NewDir();
        var first = Game.Run(dir, "show", "type playerNameField Ann");
        Assert.Contains("nameDisplayPlaceholder: HelloWorld", first);
        Assert.Contains("Saving new name: Ann", first);

        // Typing the field with no text should save nothing.
        var second = Game.Run(dir, "show", "type playerNameField");
        Assert.Contains("nameDisplayPlaceholder: Ann", second);
        Assert.DoesNotContain("Saving new name", second);

        Assert.Contains("nameDisplayPlaceholder: \n", Game.Run(dir, "show"));
    }

    [Fact]
    public void ConsoleKeepsTheNewestRowsClearsAndHides()
    {
        var dir = Game.NewDir();
        var lines = new string[10];
        // The ten commands are joined into one string; writing it sends ten lines to the game.
        for (int i = 0; i < lines.Length; i++) lines[i] = "click settingsButton";
        var output = Game.Run(dir, "show", string.Join("\n", lines), "show", "click hideConsoleManagerButton", "show",
            "click hideConsoleManagerButton", "show", "click clearListButton", "show");
        var shows = output.Split("ApplicationController\n");
        Assert.Contains("Text: Setup Complete: Loading MainMenu", shows[1]);
        Assert.DoesNotContain("Setup Complete", shows[2]);
        // Ten Settings logs but eight rows: the console is expected to keep only the newest eight,
        // so the startup line is gone.
        Assert.Equal(8, Game.Count(shows[2], "Text: Settings"));
        // Hiding is expected to set the button label to V and remove the rows; showing again turns
        // it back to X.
        Assert.Contains("Label: V", shows[3]);
        Assert.DoesNotContain("ConsoleRow", shows[3]);
        Assert.Contains("Label: X", shows[4]);
        Assert.Contains("ConsoleRow", shows[4]);
        Assert.DoesNotContain("ConsoleRow", shows[5]);
    }
}
