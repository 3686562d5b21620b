/*
 * Runs the host's own start from an empty Play and checks the splash roots first. It then checks
 * the fresh game's defaults: 2,000 money, level 1, four active boxes and a completed tutorial.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The host's own start: the splash, then a new game.</summary>
public class StartTests
{
    [Fact]
    public void SplashLeadsToANewGame()
    {
        var play = new Play();
        Host.Program.Start();
        play.Step(30);
        // After 30 frames only the splash roots exist; 40 more frames replace them with the main
        // scene's three roots.
        Assert.Equal(new[] { "Splash", "LightShader" }, Engine.Roots.Select(r => r.name));
        play.Step(40);
        Assert.Equal(new[] { "Backends", "Controller", "SafeAreaCanvas" }, Engine.Roots.Select(r => r.name));
        Assert.Equal("2,000", play.Text("P/BackgroundLayer/MoneyPanel/Money/Text"));
        Assert.Equal("1", play.Text("P/BackgroundLayer/Exp/Level/Text"));
        Assert.Equal(4, play.Stage.boxes.Count(b => b.gameObject.activeSelf));
        Assert.Equal(NoobStepType.NoobCompleted, play.Stage.controller.state.NoobStep);
        foreach (var shown in new[] { "RunwayPanel/Runway/Buy", "Settings", "Album" })
            Assert.True(play.Find("P/BackgroundLayer/" + shown).gameObject.activeSelf, shown);
        foreach (var hidden in new[] { "Shop", "RunwayPanel/Runway/DogShop", "Accelerator" })
            Assert.False(play.Find("P/BackgroundLayer/" + hidden).gameObject.activeSelf, hidden);
        // Fails if any collected log line starts with Exception.
        play.NoExceptions();
    }
}
