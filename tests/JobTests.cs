/*
 * Checks through played stages that the plug-in reads its settings, stops adding turrets once
 * unloaded, tops natural turrets up at scaled prices and leaves intermissions alone.
 */
using Xunit;

public class JobTests : GameTest
{
    [Fact]
    public void SettingsAreReadAndUnloadingStopsTheStages()
    {
        Load("Minimum = 3\nMaximum = 3");
        Assert.Equal("first: 3 turrets, prices 25, 25, 25", Game.PlayStage("first:0:20"));
        Unload();
        Assert.Equal("second: 0 turrets, prices ", Game.PlayStage("second:0:20"));
    }

    [Fact]
    public void NaturalTurretsAreToppedUpToTheRollAtScaledPrices()
    {
        Load();
        Game.PlayStage("first:0:20");
        // The natural turret keeps 25, and the added one costs (int)(25 × 1.5) = 37.
        Assert.Equal("second: 2 turrets, prices 25, 37", Game.PlayStage("second:1:20"));
        Assert.Contains("second: rolled 2 (range 2-4), 1 natural, spawned 1\n", Log);
    }

    [Fact]
    public void AnIntermissionGetsNothing()
    {
        Load();
        Assert.Equal("bazaar: 0 turrets, prices ", Game.PlayStage("bazaar:0:20:Intermission"));
        Assert.Equal("", Log);
    }
}
