/*
 * Starts the example, looks, presses Play, waits and looks again.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void StartShowsTheHudAndPlayStartsAGame()
    {
        string output = Game.Run("look", "click PlayButton", "wait 2", "look");
        // The HUD values and the PLAY label are checked only in the output before Game:Started;
        // the HP line may come from either look.
        string beforePlay = output.Substring(0, output.IndexOf("Game:Started"));
        Assert.Equal("0", Game.Shown(beforePlay, "HUD/Money"));
        Assert.Equal("0/0", Game.Shown(beforePlay, "HUD/Gears"));
        Assert.Contains("PlayButton/Label: PLAY", beforePlay);
        Assert.Matches("HealthBar/HealthText: HP \\d+", output);
    }
}
