/*
 * Drives the accelerator, the offline-earnings popup and the shop pack through saves built by
 * Away: stage 0 at a given level with one Cat1_1 racing from place 0, a leave time some seconds
 * back and a boost ending some seconds ahead or, if negative, already past. Each Play is
 * configured by a lambda over the save, started, then moved by taps, waits and steps before its
 * texts, popups and saved data are checked.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The accelerator, offline earnings and the income packs.</summary>
public class AwayTests
{
    /// <summary>A save at the level with one Cat1_1 racing, left some seconds ago.</summary>
    static Play Away(int level, double seconds, double boostSeconds = 0) => new Play(s =>
    {
        var stage = s.StageDatas[0];
        stage.Level = level;
        stage.DogePlaceStates[0].ID = "Cat1_1";
        stage.DogePlaceStates[0].IsOnRace = true;
        stage.DogePlaceStates[0].NowPos = new PosAndAngle(-440, -400, 270);
        // How far back this lies is the away time: at level 2, 3600 s pays 7,200 coins, 2 per
        // second, while 36000 s pays only 28,800, which is four hours' worth.
        stage.LeaveStageTime = DateTime.Now.AddSeconds(-seconds);
        stage.SpeedUpEndTime = DateTime.Now.AddSeconds(boostSeconds);
    }).Start();

    const string Accelerator = "P/BackgroundLayer/Accelerator";

    [Fact]
    public void AVideoStartsADoubleSpeedBoostAndASecondAddsTime()
    {
        var play = Away(3, 0);
        Assert.True(play.Get<UnityEngine.UI.Button>(Accelerator).interactable);
        play.Tap(Accelerator);
        Assert.NotNull(play.Popup<AcceleratorPanel>());
        play.Wait(2.5f);
        Assert.Null(play.Popup<AcceleratorPanel>());
        Assert.True(play.Stage.accelerator.IsFaster());
        Assert.Equal("02:29", play.Text(Accelerator + "/InProgress/Text"));
        Assert.Equal("4/s", play.Text("P/BackgroundLayer/MoneyPanel/Money/MoneyPerSecond"));
        play.Tap(Accelerator);
        // Right after the second tap about 300 s remain and the saved end time matches; the ranges
        // allow for the time already run.
        Assert.InRange(play.Stage.accelerator.remainSeconds, 299, 300);
        Assert.InRange((play.Data.SpeedUpEndTime - DateTime.Now).TotalSeconds, 298, 300);
        play.Wait(300);
        Assert.False(play.Stage.accelerator.IsFaster());
        // Once the 300 s run out the boost ends and the racing dog in box 0 is back to its normal
        // run state.
        Assert.Equal(DogeRunState.Normal, play.Stage.boxes[0].data.DogeRunStateNow);
    }

    [Fact]
    public void ABoostStillRunningIsRestored()
    {
        var play = Away(3, 0, 90);
        Assert.True(play.Stage.accelerator.IsFaster());
        Assert.InRange(play.Stage.accelerator.remainSeconds, 89, 90);
        // A boost end already past restores nothing, and at level 2 the accelerator stays hidden
        // even with a boost saved.
        Assert.False(Away(3, 0, -5).Stage.accelerator.IsFaster());
        Assert.False(Away(2, 0, 90).Find(Accelerator).gameObject.activeSelf);
    }

    [Fact]
    public void OfflineEarningsAreCollectedOrDoubled()
    {
        var play = Away(2, 3600);
        Assert.Equal("7,200", play.Text("P/PopupLayer/OfflineCoins(Clone)/Coins"));
        Assert.False(play.Find("P/PopupLayer/OfflineCoins(Clone)/Bar2/MaxAway").gameObject.activeSelf);
        play.Tap("P/PopupLayer/OfflineCoins(Clone)/Bar1/Close");
        // Closing pays the shown amount once: 2000 starting money plus 7200 gives 9200.
        Assert.Equal(9200, play.Data.Money, 0);
        Assert.Null(play.Popup<OfflineCoins>());

        play = Away(2, 3600).Tap("P/PopupLayer/OfflineCoins(Clone)/Video");
        // The video pays double: 2000 plus 2 × 7200 gives 16400, and a completion popup follows.
        Assert.Equal(16400, play.Data.Money, 0);
        Assert.NotNull(play.Popup<OfflineComplete>());
    }

    [Theory]
    [InlineData(2, 36000, "28.8K")]
    [InlineData(2, 59, null)]
    [InlineData(1, 3600, null)]
    public void OfflineEarningsAreCappedAndSkippedShortOrAtLevelOne(int level, double seconds, string coins)
    {
        var play = Away(level, seconds);
        Assert.Equal(coins, play.Popup<OfflineCoins>()?.transform.Find("Coins").GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void MaxAwayOpensTheShopWhosePackTheStoreRefuses()
    {
        var play = Away(7, 3600).Tap("P/PopupLayer/OfflineCoins(Clone)/Bar2/MaxAway");
        const string buy = "P/PopupLayer/Shop(Clone)/UIShop22/UI_shop_2_2/Controls/Buy";
        Assert.Equal(Vector3.one, play.Find(buy + "1").localScale);
        Assert.Equal(Vector3.zero, play.Find(buy + "2").localScale);
        Engine.Tap(play.Find(buy + "1").gameObject);
        Assert.NotNull(play.Popup<Wait>());
        play.Step(2);
        Assert.Null(play.Popup<Wait>());
        Assert.Equal("Purchase failed.", play.Text("P/PopupLayer/Hint(Clone)/UIHint/UI_hint/Controls/Image/Text"));
        Assert.Equal(1, GameConfig.GetProfitMultiple(StageType.Normal));

        // A completed purchase is simulated by invoking the IAP button's event directly; it is
        // recorded under the product ID, swaps the two buy buttons and raises the away limit shown
        // to six hours.
        play.Get<IAPButton>(buy + "1").onPurchaseComplete.Invoke(new Product(new ProductDefinition("IAP_double1")));
        play.Step();
        Assert.Equal(1, PlayerPrefs.GetInt("IAP_double1"));
        Assert.Equal(Vector3.zero, play.Find(buy + "1").localScale);
        Assert.Equal(Vector3.one, play.Find(buy + "2").localScale);
        Assert.Equal("Away <color=red>1.0h</color> (max 6h)", play.Text("P/PopupLayer/OfflineCoins(Clone)/Bar2/Time"));
        Assert.Equal("4/s", play.Text("P/BackgroundLayer/MoneyPanel/Money/MoneyPerSecond"));
    }
}
