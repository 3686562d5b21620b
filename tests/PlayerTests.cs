/*
 * Exercises the runner that crosses the dog layer, the finger that points at the runway after
 * idling, and the tutorial's steps. Each test builds its save in the Play constructor, starts the
 * main scene, then taps, drags and steps frames. Play.Tap and Play.Drag advance one frame after
 * their input, while Engine.Tap does not, and the runner test relies on that difference.
 */
using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>The runner, the idle guide and the tutorial.</summary>
public class PlayerTests
{
    const string Runner = "P/DogLayer/MaoXian(Clone)";

    /// <summary>
    /// Steps 0.1 s frames until the runner exists, giving up after 2400 frames (240 simulated
    /// seconds). The Play comes back either way, so a runner that never arrives shows up later as a
    /// null lookup.
    /// </summary>
    static Play UntilTheRunnerComes(Play play)
    {
        for (int i = 0; i < 2400 && play.Find(Runner) == null; i++) play.Step(1, 0.1f);
        return play;
    }

    [Fact]
    public void TheRunnerPaysAfterAVideoOrFivePercentATapFiveTimes()
    {
        var play = UntilTheRunnerComes(new Play(s =>
        {
            s.StageDatas[0].Level = 3;
            s.StageDatas[0].Money = 10000;
            s.StageDatas[0].DogeHave = Enumerable.Range(1, 7).Select(n => "Cat1_" + n).ToList();
        }).Start());
        play.Tap(Runner).Tap("P/PopupLayer/Hint(Clone)/UIHint/UI_hint/Controls/OK");
        // Two payouts on the 10000 start are accepted, +100 or +780. The message argument prints
        // the actual amount on failure.
        Assert.True(play.Data.Money == 10100 || play.Data.Money == 10780, play.Data.Money.ToString());
        Assert.NotNull(play.Popup<OfflineComplete>());

        // Wait(20) is 200 frames of 0.1 s, and the helper then waits for the next runner.
        UntilTheRunnerComes(play.Wait(20));
        var money = play.Data.Money;
        // Engine.Tap is used instead of Play.Tap, so no frame passes between the accelerator taps
        // and the five runner taps.
        Engine.Tap(play.Find("P/BackgroundLayer/Accelerator").gameObject);
        Engine.Tap(play.Find("P/BackgroundLayer/Accelerator").gameObject);
        for (int i = 0; i < 5; i++) Engine.Tap(play.Find(Runner).gameObject);
        // Five taps compound by 5% each. With 10000 before, 10000 × 1.05^5 ≈ 12762.82, checked to
        // three decimals.
        Assert.Equal(money * Math.Pow(1.05, 5), play.Data.Money, 3);
        play.Step();
        Assert.Null(play.Find(Runner));
    }

    [Theory]
    [InlineData(2, 0, true)]
    [InlineData(1, 0, false)]
    [InlineData(2, 2, false)]
    public void AfterTenIdleSecondsAFingerShowsTheDragToTheRunwayUnlessLevelOneOrFull(int level, int racers, bool shown)
    {
        var play = new Play(s =>
        {
            s.StageDatas[0].Level = level;
            for (int i = 0; i < 3; i++) s.StageDatas[0].DogePlaceStates[i].ID = "Cat1_1";
        }).Start();
        // At level 2, two racers fill the runway, which is the full case. The drags start from the
        // idle images in boxes 0 and 1.
        if (racers > 0) play.Drag(play.Dog(0), play.Find("P/BackgroundLayer/RunwayPanel/Runway/Footprints")).Drag(play.Dog(1), play.Find("P/BackgroundLayer/RunwayPanel/Runway/Footprints"));
        // The idle period is 10.5 s of real time, not simulated frames. The ten steps after it
        // give the finger frames in which to appear.
        Thread.Sleep(10500);
        play.Step(10);
        Assert.Equal(shown, play.Find("P/OtherLayer/Finger")?.gameObject.activeSelf == true);
    }

    [Fact]
    public void TheTutorialWalksFromBuyingToTheDogShopAllowingOnlyTheAskedAction()
    {
        var play = new Play(s => s.NoobStep = NoobStepType.BuyOne).Start();
        NoobStepType Step() => play.Stage.controller.state.NoobStep;
        const string footprints = "P/BackgroundLayer/RunwayPanel/Runway/Footprints";
        Assert.True(play.Find("P/OtherLayer/Finger").gameObject.activeSelf);
        Assert.False(play.Find("P/BackgroundLayer/Settings").gameObject.activeSelf);
        play.Tap("P/BackgroundLayer/RunwayPanel/Runway/Buy");
        Thread.Sleep(10500);
        play.Step(2).Tap("P/BackgroundLayer/RunwayPanel/Runway/Buy");
        Assert.Equal(new[] { "Cat1_1", "Cat1_1" }, play.Dogs.Take(2));
        Assert.Equal(NoobStepType.Merge1, Step());
        Assert.True(play.Find("P/OtherLayer/Finger").gameObject.activeSelf);

        // Only the asked action counts. Dragging box 0 onto box 1 and then box 1 to the runway
        // leaves both Cat1_1 dogs in place, while the next drag, from box 1 onto box 0, moves on
        // to Merging1.
        play.Drag(play.Dog(0), play.Dog(1)).Drag(play.Dog(1), play.Find(footprints));
        Assert.Equal(new[] { "Cat1_1", "Cat1_1" }, play.Dogs.Take(2));
        play.Drag(play.Dog(1), play.Dog(0));
        Assert.Equal(NoobStepType.Merging1, Step());
        play.Wait(1.5f).Tap("P/PopupLayer/NewDog(Clone)/Button");
        Assert.Equal(NoobStepType.Race1, Step());
        Assert.True(play.Find("P/BackgroundLayer/Settings").gameObject.activeSelf);

        play.Drag(play.Dog(0), play.Find(footprints));
        Assert.Equal(NoobStepType.Wait1, Step());
        play.Tap("P/DogLayer/Runway/static");
        Assert.True(play.Stage.boxes[0].data.IsOnRace);
        // 700 frames at 1/60 s is about 11.7 s of racing.
        play.Step(700);
        Assert.Equal(NoobStepType.Back, Step());
        play.Tap("P/DogLayer/Runway/static").Wait(1);
        Assert.Equal(NoobStepType.Open, Step());
        Assert.True(play.Stage.boxes[1].data.IsCage);

        play.Tap("P/DogLayer/Runway/" + play.Stage.boxes[1].cage.name).Wait(1);
        Assert.Equal(NoobStepType.Merge2, Step());
        play.Drag(play.Dog(1), play.Dog(0)).Wait(1.5f).Tap("P/PopupLayer/NewDog(Clone)/Button");
        Assert.Equal(NoobStepType.Race2, Step());
        play.Drag(play.Dog(0), play.Find(footprints));
        Assert.Equal(NoobStepType.Wait2, Step());
        Assert.False(play.Find("P/BackgroundLayer/Trashcan").gameObject.activeSelf);

        // A second game starts directly at Wait2 with two Cat1_5 dogs and five kinds owned, so its
        // merge carries the tutorial to DogShop and then IceWorld.
        play = new Play(s =>
        {
            s.NoobStep = NoobStepType.Wait2;
            s.StageDatas[0].DogeHave = Enumerable.Range(1, 5).Select(n => "Cat1_" + n).ToList();
            s.StageDatas[0].DogePlaceStates[0].ID = s.StageDatas[0].DogePlaceStates[1].ID = "Cat1_5";
        }).Start();
        play.Drag(play.Dog(0), play.Dog(1)).Wait(1.5f).Tap("P/PopupLayer/NewDog(Clone)/Button");
        Assert.Equal(NoobStepType.DogShop, Step());
        play.Tap("P/BackgroundLayer/RunwayPanel/Runway/DogShop");
        Assert.Equal(NoobStepType.IceWorld, Step());
        Assert.True(play.Find("P/BackgroundLayer/Trashcan").gameObject.activeSelf);
    }
}
