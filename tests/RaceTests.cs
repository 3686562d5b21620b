/*
 * Checks racing on the runway: a dog dragged onto the footprints laps and earns, a tapped racer
 * speeds up for a while, and tapping the statue recalls the racer to its box. Racing builds a save
 * in which box 1 is already on the track, so those tests begin mid-race.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Racing round the track for coins, and recalling a dog.</summary>
public class RaceTests
{
    const string Footprints = "P/BackgroundLayer/RunwayPanel/Runway/Footprints";

    /// <summary>
    /// Boxes 0 and 1 hold Cat1_1, and box 1 is saved as already racing at (-440, -400) facing 270.
    /// </summary>
    static Play Racing(int level) => new Play(s =>
    {
        s.StageDatas[0].Level = level;
        var places = s.StageDatas[0].DogePlaceStates;
        places[0].ID = places[1].ID = "Cat1_1";
        places[1].IsOnRace = true;
        places[1].NowPos = new PosAndAngle(-440, -400, 270);
    }).Start();

    [Fact]
    public void ADogOnTheRunwayPaysEachLapAndAFullRunwayRefusesMore()
    {
        var play = new Play(s => s.StageDatas[0].DogePlaceStates[0].ID = s.StageDatas[0].DogePlaceStates[1].ID = "Cat1_1").Start();
        play.Drag(play.Dog(0), play.Find(Footprints)).Step();
        Assert.True(play.Stage.boxes[0].data.IsOnRace);
        Assert.Equal("1/1", play.Text("P/OtherLayer/Board/Normal/Text"));
        Assert.Equal(1, play.Get<Footprints>(Footprints).Current);
        Assert.Equal("2/s", play.Text("P/BackgroundLayer/MoneyPanel/Money/MoneyPerSecond"));

        // At the default level the runway holds one dog, as the 1/1 board shows, so the second
        // drag is refused with a hint.
        play.Drag(play.Dog(1), play.Find(Footprints)).Step();
        Assert.False(play.Stage.boxes[1].data.IsOnRace);
        Assert.Equal("The runway is full.", play.Text("P/PopupLayer/Hint(Clone)/UIHint/UI_hint/Controls/Image/Text"));

        // 330 frames at 1/60 s is 5.5 s. By then one lap has paid 20 on top of 2000, and 600 more
        // frames (10 s) pay exactly one more lap.
        play.Step(330);
        Assert.Equal(2020, play.Data.Money);
        Assert.Equal("20", play.Text("P/OtherLayer/AddMoney(Clone)/Text"));
        play.Step(600);
        Assert.Equal(2040, play.Data.Money);
    }

    [Fact]
    public void ATappedRacerRunsTwiceAsFastForThreeSeconds()
    {
        var play = Racing(1);
        var racer = play.Find("P/BackgroundLayer/DogShadow/RacingDog(Clone)");
        var y = racer.localPosition.y;
        // Ten frames are measured before the tap and ten after it. Play.Tap steps one frame
        // itself, so y is read again only after that frame, and both spans cover ten frames.
        play.Step(10);
        var normal = racer.localPosition.y - y;
        play.Tap("P/BackgroundLayer/DogShadow/RacingDog(Clone)");
        y = racer.localPosition.y;
        play.Step(10);
        Assert.Equal(DogeRunState.Clicked, play.Stage.boxes[1].data.DogeRunStateNow);
        Assert.Equal(normal * 2, racer.localPosition.y - y, 1);
        // 180 frames is 3 s at 1/60 s.
        play.Step(180);
        Assert.Equal(DogeRunState.Normal, play.Stage.boxes[1].data.DogeRunStateNow);
    }

    [Fact]
    public void TappingTheStatueBringsTheDogBack()
    {
        var play = Racing(2);
        Assert.True(play.Stage.boxes[1].staticDog.gameObject.activeSelf);
        // Wait(1) gives the recall ten 0.1 s frames before the box is checked.
        play.Tap("P/DogLayer/Runway/static").Wait(1);
        Assert.False(play.Stage.boxes[1].data.IsOnRace);
        Assert.Equal(BoxState.Idle, play.Stage.boxes[1].state);
        Assert.Equal(play.Box(1).position, play.Dog(1).position);
        Assert.Null(play.Find("P/BackgroundLayer/DogShadow/RacingDog(Clone)"));
        Assert.Equal("0/2", play.Text("P/OtherLayer/Board/Normal/Text"));
    }
}
