/*
 * Starts the game on the DropdownSample scene and checks that the button reports an error with
 * nothing selected, then the two chosen values.
 */
using Xunit;

public class DropdownTests
{
    [Fact]
    public void ButtonShowsTheSelectionOrAnError()
    {
        using var game = new Game(Game.NewDir(), "Ann", "DropdownSample");
        var output = game.Type("click button", "show", "select dropdownWithPlaceholder 2", "select dropdownWithoutPlaceholder 1", "click button", "show").Close();
        Assert.Contains("text: Error: Please make a selection", output);
        Assert.Contains("text: Selected values:\n1 - 2", output);
    }
}
