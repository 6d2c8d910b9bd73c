/*
 * Runs the game in a child process, hosts a lobby as Ann and then drives the chat through typed
 * commands, reading the result from what each show prints. The first test checks that Slash opens
 * the chat, sending closes it, and Escape or Backspace closes it too. The second checks that blank
 * messages are dropped, that repeats past a limit raise a spam warning, and that only the newest
 * rows stay.
 */
using System.Linq;
using Xunit;

public class ChatTests
{
    /// <summary>
    /// Sets the player name before hosting, so sent messages are expected to read "Ann: ...".
    /// </summary>
    static string[] Chat(params string[] lines) => Game.Host.Prepend("type playerNameField Ann").Concat(lines).ToArray();

    [Fact]
    public void SlashOpensTheChatEnterSendsAndEscapeOrBackspaceCloses()
    {
        var output = Game.Run(Game.NewDir(), Chat("press Slash", "show", "type textImputField hello", "show", "press Slash", "press Escape", "press Slash", "press Backspace", "press Backspace"));
        // Each show's dump starts with ApplicationController, so shows[0] holds what came before
        // the first show and shows[n] runs from the nth show to the next one.
        var shows = output.Split("ApplicationController\n");
        Assert.Contains("Activated Chat", shows[0]);
        Assert.DoesNotContain("placeholder:", shows[1]);
        Assert.Contains("Deactivated Chat", shows[1]);
        Assert.Contains("      Text: Ann: hello\n", shows[2]);
        Assert.Contains("textImputField []\n    placeholder: Press / to chat", shows[2]);
        Assert.Equal(3, Game.Count(shows[2], "Activated Chat"));
        Assert.Equal(3, Game.Count(shows[2], "Deactivated Chat"));
    }

    [Fact]
    public void BlankRepeatedAndOldMessagesAreDropped()
    {
        var lines = Chat("press Slash", "type textImputField   ", "show");
        // Six sends of "again" with a show after the sixth: the test expects five rows of it and
        // one spam warning.
        for (int i = 0; i < 6; i++) lines = lines.Concat(new[] { "press Slash", "type textImputField again" }).Append(i == 5 ? "show" : "").ToArray();
        for (int i = 0; i < 6; i++) lines = lines.Concat(new[] { "press Slash", "type textImputField line " + i }).ToArray();
        var shows = Game.Run(Game.NewDir(), lines.Append("show").ToArray()).Split("ApplicationController\n");
        Assert.DoesNotContain("ChatRow", shows[1]);
        Assert.Equal(5, Game.Count(shows[2], "Text: Ann: again"));
        Assert.Equal(1, Game.Count(shows[2], "DONT SPAM THE CHAT"));
        Assert.Equal(5, Game.Count(shows[3], "ChatRow(Clone)"));
        Assert.DoesNotContain("Text: Ann: again", shows[3]);
        Assert.DoesNotContain("Text: Ann: line 0", shows[3]);
        Assert.Contains("Text: Ann: line 5", shows[3]);
    }
}
