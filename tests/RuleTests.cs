/*
 * Checks the plug-in's rules through played stages: equal seeds repeat, the roll and natural
 * turrets combine as configured, a cramped stage takes what fits, final stages, InfiniteTowerRun
 * runs and inactive servers get nothing, and a missing spawn card logs one error.
 */
using RoR2;
using System.Linq;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using Xunit;

public class RuleTests : GameTest
{
    [Fact]
    public void TheSameSeedAndStagesRollTheSame()
    {
        string[] stages = { "a:0:20", "b:0:20", "c:0:20" };
        Load(seed: 5);
        string first = string.Concat(stages.Select(Game.PlayStage));
        Unload();
        Load(seed: 5);
        Assert.Equal(first, string.Concat(stages.Select(Game.PlayStage)));
    }

    /// <summary>
    /// A minimum above the maximum still gives the minimum; one natural turret counts toward 3
    /// unless counting is off, in which case 3 are added beside it; 5 natural ones exceed 3 and
    /// stay.
    /// </summary>
    [Theory]
    [InlineData("Minimum = 4\nMaximum = 2", "a:0:20", "a: 4 turrets")]
    [InlineData("Minimum = 3\nMaximum = 3", "a:1:20", "a: 3 turrets")]
    [InlineData("Minimum = 3\nMaximum = 3\nCountNaturalTurrets = false", "a:1:20", "a: 4 turrets")]
    [InlineData("Minimum = 3\nMaximum = 3", "a:5:20", "a: 5 turrets")]
    public void RollAndNaturalTurrets(string settings, string stage, string holds)
    {
        Load(settings);
        Assert.StartsWith(holds, Game.PlayStage(stage));
    }

    [Fact]
    public void AStageShortOfRoomGetsWhatFits()
    {
        Load("Minimum = 3\nMaximum = 3");
        // Room 2 has two slots, so two of the three rolled turrets fit.
        Assert.Equal("a: 2 turrets, prices 25, 25", Game.PlayStage("a:0:2"));
        Assert.EndsWith("spawned 2 of 3 (no room for the rest)\n", Log);
    }

    [Theory]
    [InlineData("final")]
    [InlineData("tower")]
    [InlineData("client")]
    public void SkippedStagesGetNothing(string skip)
    {
        Load();
        if (skip == "tower")
        {
            Run.instance = new InfiniteTowerRun();
        }

        NetworkServer.active = skip != "client";
        Assert.Equal("a: 0 turrets, prices ", Game.PlayStage("a:0:20:" + skip));
        Assert.Equal("", Log);
    }

    [Fact]
    public void AMissingSpawnCardIsReportedOnce()
    {
        Load();
        Addressables.assets.Clear();
        Assert.Equal("a: 0 turrets, prices ", Game.PlayStage("a:0:20"));
        Assert.Equal("b: 0 turrets, prices ", Game.PlayStage("b:0:20"));
        // Two stages are played, so the single matching line shows the error is not repeated per
        // stage.
        Assert.Single(Log.Split('\n'), line => line.StartsWith("[Error") && line.Contains("iscBrokenTurret1.asset"));
    }
}
