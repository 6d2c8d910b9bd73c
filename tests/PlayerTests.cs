/*
 * Hosts a lobby, feeds key presses and frame waits, and reads the player's last printed position
 * to check walking speed, the Sprint toggle and a jump that lands back on the floor.
 */
using System.Linq;
using Xunit;

public class PlayerTests
{
    static float[] After(params string[] lines) => Game.Position(Game.Run(Game.NewDir(), Game.Host.Concat(lines).Append("show").ToArray()));

    [Fact]
    public void WalksAtTwoUnitsASecondAndSprintToggles()
    {
        var walk = new[] { "hold W", "wait 60", "release W" };
        // Sixty frames at a fixed sixtieth of a second is one second of walking forward.
        Assert.Equal(new[] { 0f, 0f, 2.17f }, After(walk));
        Assert.Equal(3.79f, After(walk.Prepend("press LeftShift").ToArray())[2]);
        // Pressing LeftShift twice toggles sprint back off, so the walk matches the plain one.
        Assert.Equal(2.17f, After(walk.Prepend("press LeftShift").Prepend("press LeftShift").ToArray())[2]);
        Assert.Equal(new[] { 4.17f, 0f, 0f }, After("hold D", "wait 120"));
    }

    [Fact]
    public void JumpsAndLandsOnTheFloor()
    {
        var top = After("press Space", "wait 19");
        Assert.InRange(top[1], 1.1f, 1.2f);
        // Sixty frames after the jump the player is expected back at height 0, the floor.
        Assert.Equal(0f, After("press Space", "wait 60")[1]);
    }
}
