/*
 * Levels stage 0 up through merges and watches cages appear, mostly from saves built by Pairs,
 * which sets the level, places pairs of one dog from place 0, owns Cat1_1 to Cat1_12 and sets the
 * tutorial step. Owning all twelve means no merge here is a first unlock, so the level-up is the
 * popup left to check.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Levelling up from merges, and cages.</summary>
public class LevelTests
{
    /// <summary>A save at the level with pairs of the given dog from box 0, every dog up to it owned.</summary>
    static Play Pairs(int level, string dog, int pairs, NoobStepType step = NoobStepType.NoobCompleted) => new Play(s =>
    {
        var stage = s.StageDatas[0];
        stage.Level = level;
        for (int i = 0; i < 2 * pairs; i++) stage.DogePlaceStates[i].ID = dog;
        stage.DogeHave = Enumerable.Range(1, 12).Select(n => "Cat1_" + n).ToList();
        s.NoobStep = step;
    }).Start();

    [Fact]
    public void ExpFromMergesOpensTheLevelUpWhichOpensABoxAndASlot()
    {
        var play = new Play(s =>
        {
            s.StageDatas[0].DogeHave = Enumerable.Range(1, 12).Select(n => "Cat1_" + n).ToList();
            var places = s.StageDatas[0].DogePlaceStates;
            places[0].ID = places[1].ID = "Cat1_2";
            places[2].ID = "Cat1_3";
        }).Start();
        // Two merges into box 1, 0.6 s apart: both exp stars reach the level badge within one pulse.
        play.Drag(play.Dog(0), play.Dog(1)).Step(36);
        // Box 1 now holds Cat1_3, so dog 2 merges with it too; together the two merges bring Exp
        // to 5 and the level-up popup opens.
        play.Drag(play.Dog(2), play.Dog(1)).Wait(6);
        Assert.Equal(5, play.Data.Exp);
        var levelUp = play.Popup<LevelUp>();
        Assert.True(levelUp.transform.Find("reward/box").gameObject.activeSelf);
        Assert.True(levelUp.transform.Find("reward/footprint").gameObject.activeSelf);
        Assert.False(levelUp.transform.Find("reward/coins").gameObject.activeSelf);
        play.Tap("P/PopupLayer/LevelUp(Clone)/Button");
        // Closing the popup applies the level: level 2 resets Exp and opens a fifth box and a
        // second footprint slot.
        Assert.Equal(2, play.Data.Level);
        Assert.Equal(0, play.Data.Exp);
        Assert.Equal(5, play.Stage.boxes.Count(b => b.gameObject.activeSelf));
        Assert.Equal(2, play.Stage.footprints.Total);
    }

    [Fact]
    public void AtMaximumBoxesAndSlotsALevelUpPaysCoins()
    {
        var play = Pairs(12, "Cat1_11", 6);
        // At level 12 the six merges level up again, and with boxes and slots at their maximum the
        // reward is 1,755,000 coins, shown as 1.75M.
        for (int i = 0; i < 6; i++) play.Drag(play.Dog(2 * i), play.Dog(2 * i + 1));
        play.Wait(8);
        Assert.Equal("1.75M", play.Text("P/PopupLayer/LevelUp(Clone)/reward/coins/Text"));
        Assert.False(play.Find("P/PopupLayer/LevelUp(Clone)/reward/box").gameObject.activeSelf);
        Assert.False(play.Find("P/PopupLayer/LevelUp(Clone)/reward/footprint").gameObject.activeSelf);
        var money = play.Data.Money;
        play.Tap("P/PopupLayer/LevelUp(Clone)/Button");
        Assert.Equal(money + 1755000, play.Data.Money);
        Assert.Equal(15, play.Stage.boxes.Count(b => b.gameObject.activeSelf));
    }

    [Fact]
    public void CagesDropIntoEmptyBoxesAndOpenIntoDogs()
    {
        // Left alone at level 1 for 120 s, the default stage drops cages into empty boxes, each
        // holding Cat1_1; tapping one opens it within a second into an idle dog.
        var play = new Play().Start().Wait(120);
        var caged = play.Stage.boxes.Where(b => b.data.IsCage).ToList();
        Assert.NotEmpty(caged);
        Assert.All(caged, b => Assert.Equal("Cat1_1", b.data.ID));
        play.Tap("P/DogLayer/Runway/" + caged[0].cage.name).Wait(1);
        Assert.False(caged[0].data.IsCage);
        Assert.Equal(BoxState.Idle, caged[0].state);
        Assert.NotNull(caged[0].idleDog);
    }

    [Fact]
    public void CageDogsAreWeightedTowardTheLowestAndWaitForTheTutorial()
    {
        var play = new Play(s =>
        {
            s.StageDatas[0].Level = 12;
            s.StageDatas[0].DogeHave = Enumerable.Range(1, 6).Select(n => "Cat1_" + n).ToList();
        }).Start().Wait(400);
        var dogs = play.Stage.boxes.Where(b => b.data.IsCage).Select(b => b.data.ID).ToList();
        Assert.True(dogs.Count > 5);
        Assert.Subset(new[] { "Cat1_1", "Cat1_2", "Cat1_3" }.ToHashSet(), dogs.ToHashSet());
        Assert.True(dogs.Count(d => d == "Cat1_1") > dogs.Count / 2);

        // With the tutorial at Race1 and the boxes empty, 200 s still bring no cage.
        play = Pairs(1, "Cat1_1", 0, NoobStepType.Race1).Wait(200);
        Assert.DoesNotContain(play.Stage.boxes, b => b.data.IsCage);
    }
}
