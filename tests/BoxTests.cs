/*
 * Checks what the runway's boxes do with dogs, starting either from the default save or from With,
 * which writes the given dog IDs into the first places of stage 0. Each case taps, drags and
 * waits, then reads play.Dogs, the money and the popups.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Buying, moving, swapping, merging, selling and cages.</summary>
public class BoxTests
{
    const string Buy = "P/BackgroundLayer/RunwayPanel/Runway/Buy";

    static Play With(params string[] boxes) => new Play(s =>
    {
        for (int i = 0; i < boxes.Length; i++) s.StageDatas[0].DogePlaceStates[i].ID = boxes[i];
        // Cat1_2 is owned so that merging into it raises no first-unlock popup, as the merge case
        // expects.
        s.StageDatas[0].DogeHave.Add("Cat1_2");
    }).Start();

    [Fact]
    public void BuyPutsTheFirstDogInAnEmptyBoxAndRaisesThePrice()
    {
        var play = new Play().Start().Tap(Buy);
        Assert.Equal(new[] { "Cat1_1" }, play.Dogs.Where(d => d != null));
        Assert.Equal(1900, play.Data.Money);
        // From 2000 money the first dog costs 100, leaving 1900, and the next one is priced 118.
        Assert.Equal("118", play.Text(Buy + "/Text"));
        play.Tap(Buy).Tap(Buy).Tap(Buy);
        Assert.Equal(4, play.Dogs.Count(d => d == "Cat1_1"));
        var money = play.Data.Money;
        // The default save has four boxes, so a fifth buy spends nothing and only shows the hint.
        play.Tap(Buy).Step();
        Assert.Equal(money, play.Data.Money);
        Assert.Equal("No empty box. Merge or sell a dog.", play.Text("P/PopupLayer/Hint(Clone)/UIHint/UI_hint/Controls/Image/Text"));
    }

    [Fact]
    public void BuyIsOffAboveTheMoneyAndFillsTheBoxASaleFreed()
    {
        // 99 is below the 100 price, so Buy starts disabled and a tap does nothing.
        var play = new Play(s => s.StageDatas[0].Money = 99).Start();
        Assert.False(play.Get<Button>(Buy).interactable);
        play.Tap(Buy);
        Assert.Equal(99, play.Data.Money);

        play = With("Cat1_1", "Cat1_1", "Cat1_2", "Cat1_1");
        play.Drag(play.Dog(2), play.Find("P/BackgroundLayer/Trashcan")).Step();
        // Selling the Cat1_2 pays 280; the next buy goes into the freed box 2.
        Assert.Equal(2000 + 280, play.Data.Money);
        play.Tap(Buy);
        Assert.Equal(new[] { "Cat1_1", "Cat1_1", "Cat1_1", "Cat1_1" }, play.Dogs.Take(4));
    }

    [Fact]
    public void ADropSwapsMovesOrMergesByWhatLiesUnderIt()
    {
        var play = With("Cat1_1", "Cat1_1", "Cat1_2");
        play.Drag(play.Dog(0), play.Dog(2)).Step();
        Assert.Equal(new[] { "Cat1_2", "Cat1_1", "Cat1_1", null }, play.Dogs.Take(4));
        play.Drag(play.Dog(0), play.Box(3)).Step();
        Assert.Equal(new[] { null, "Cat1_1", "Cat1_1", "Cat1_2" }, play.Dogs.Take(4));

        // Equal dogs merge into the box they are dropped on: box 2 sits in Merging at first, then
        // holds Cat1_2 while box 1 is empty, and the exp point lands within the following 5 s.
        play.Drag(play.Dog(1), play.Dog(2));
        Assert.Equal(BoxState.Merging, play.Stage.boxes[2].state);
        play.Wait(1);
        Assert.Equal(new[] { null, null, "Cat1_2", "Cat1_2" }, play.Dogs.Take(4));
        Assert.Null(play.Popup<NewDog>());
        Assert.NotNull(play.Box(2).Find("Explode(Clone)"));
        play.Wait(5);
        Assert.Equal(1, play.Data.Exp);
    }

    [Fact]
    public void AFirstUnlockOpensTheNewDogPopupWhoseCloseAddsExp()
    {
        var play = new Play(s => s.StageDatas[0].DogePlaceStates[2].ID = s.StageDatas[0].DogePlaceStates[3].ID = "Cat1_1").Start();
        play.Drag(play.Dog(2), play.Dog(3)).Wait(1.5f);
        Assert.Contains("Cat1_2", play.Data.DogeHave);
        Assert.Equal("Pug", play.Text("P/PopupLayer/NewDog(Clone)/Armature/bone_name/Text"));
        play.Tap("P/PopupLayer/NewDog(Clone)/Button").Wait(5);
        Assert.Equal(1, play.Data.Exp);
    }

    [Fact]
    public void TwoTopDogsStayWhereTheyAre()
    {
        var play = With("Cat1_12", "Cat1_12");
        var home = play.Dog(0).position;
        // Cat1_12 has nothing to merge into, so the drop is undone: both dogs stay, the dragged
        // one returns home and box 0 stays Idle.
        play.Drag(play.Dog(0), play.Dog(1)).Wait(1);
        Assert.Equal(new[] { "Cat1_12", "Cat1_12" }, play.Dogs.Take(2));
        Assert.Equal(home, play.Dog(0).position);
        Assert.Equal(BoxState.Idle, play.Stage.boxes[0].state);
    }
}
