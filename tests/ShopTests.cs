/*
 * Opens the dog shop from a level-3 save and works its rows. The checks cover what each row
 * offers, what a purchase costs, the upgrade offer that may follow a buy, a refused buy when no
 * box is free, and the interstitial that closing the shop may show.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>The dog shop, and the income packs.</summary>
public class ShopTests
{
    const string Rows = "P/PopupLayer/DogShop(Clone)/UIAlbum/UI_album/Controls/Scroll View/Viewport/Content";

    /// <summary>
    /// The save has 3000 money and Cat1_1 to Cat1_7 owned, and the given ids fill boxes from 0. The
    /// shop then opens, and one more frame passes.
    /// </summary>
    static Play DogShop(params string[] boxes) => new Play(s =>
    {
        s.StageDatas[0].Level = 3;
        s.StageDatas[0].Money = 3000;
        s.StageDatas[0].DogeHave = Enumerable.Range(1, 7).Select(n => "Cat1_" + n).ToList();
        for (int i = 0; i < boxes.Length; i++) s.StageDatas[0].DogePlaceStates[i].ID = boxes[i];
    }).Start().Tap("P/BackgroundLayer/RunwayPanel/Runway/DogShop").Step();

    static Transform Row(Play play, int index) => play.Find(Rows).GetChild(index);

    static bool Shown(Transform row, string child) => row.Find(child).gameObject.activeSelf;

    [Fact]
    public void RowsOfferAFreeDogADiscountAndTheDogsBelowTheBest()
    {
        var play = DogShop("Cat1_1");
        Assert.Equal(8, play.Find(Rows).childCount);
        var rows = Enumerable.Range(0, 8).Select(i => Row(play, i)).ToList();
        // With seven dogs owned, only row 7 of the eight is drawn black.
        Assert.Equal(new[] { 7 }, rows.Select((r, i) => (r, i)).Where(x => x.r.Find("Dog").GetComponent<Image>().color.Equals(Color.black)).Select(x => x.i));
        Assert.Equal(new[] { true, false, false, false }, rows.Take(4).Select(r => Shown(r, "IsFree")));
        Assert.Equal(new[] { false, false, true, false }, rows.Take(4).Select(r => Shown(r, "Is20Per")));
        Assert.Equal(new[] { true, true, true, false }, rows.Take(4).Select(r => Shown(r, "Buy")));
        Assert.Equal("8", rows[3].Find("CanNotBuy/Dog/Index").GetComponent<Text>().text);

        // A free dog arrives caged and costs nothing, so money stays at 3000.
        play.Tap(Rows + "/DogShopItem(Clone)[0]/IsFree");
        Assert.Contains(play.Stage.boxes, b => b.data.IsCage && b.data.ID == "Cat1_1" && b.cage.cageType == CageType.Cage);
        Assert.Equal(3000, play.Data.Money);

        play.Step().Tap(Rows + "/DogShopItem(Clone)[2]/Is20Per");
        Assert.Equal("624", rows[2].Find("Buy/Text").GetComponent<Text>().text);
        Assert.True(rows[2].Find("Buy/20Per").GetComponent<Image>().enabled);

        // Restart saves on quit and reloads, and the cage is still there.
        play.Restart();
        Assert.Contains(play.Stage.boxes, b => b.data.IsCage && b.cage.cageType == CageType.Cage);
    }

    [Fact]
    public void ABuyMaySwapForTheNextDogAfterAVideoAndNeedsRoom()
    {
        var play = DogShop();
        // Seeding Random with 4 makes the upgrade offer appear within the six tries.
        UnityEngine.Random.InitState(4);
        for (int i = 0; i < 6 && play.Popup<BuyUpgrade>() == null; i++) play.Tap(Rows + "/DogShopItem(Clone)[0]/Buy");
        // The Cat1_1 dogs are counted before the video swaps one for Cat1_2. The charge checked
        // below is the Cat1_1 price at this count.
        var bought = play.Dogs.Count(d => d == "Cat1_1");
        var money = play.Data.Money;
        var box = play.Popup<BuyUpgrade>().boxIndex;
        Assert.Equal(BoxState.Booking, play.Stage.boxes[box].state);
        play.Step().Tap("P/PopupLayer/BuyUpgrade(Clone)/Video");
        Assert.Equal("Cat1_2", play.Dogs[box]);
        Assert.Equal(money - GameConfig.Shared.GetCostMoney("Cat1_1", bought), play.Data.Money, 3);

        // Buys until boxes 0 to 5 are all filled, closing any upgrade offer so that Buy can be
        // tapped again.
        while (play.Dogs.Take(6).Contains(null))
        {
            play.Step().Tap(Rows + "/DogShopItem(Clone)[0]/Buy");
            if (play.Popup<BuyUpgrade>() != null) play.Step().Tap("P/PopupLayer/BuyUpgrade(Clone)/Close");
        }
        money = play.Data.Money;
        // With no empty box the buy is refused: money is unchanged and a Hint appears.
        play.Tap(Rows + "/DogShopItem(Clone)[0]/Buy").Step();
        Assert.Equal(money, play.Data.Money);
        Assert.NotNull(play.Popup<Hint>());
    }

    [Fact]
    public void ClosingTheDogShopSometimesShowsAnInterstitial()
    {
        var play = DogShop();
        // Runs up to ten close-and-reopen rounds, two frames apart, and stops once the
        // interstitial has been logged.
        for (int i = 0; i < 10 && !play.Logged("interstitial shown"); i++)
            play.Tap("P/PopupLayer/DogShop(Clone)/UIAlbum/UI_album/Controls/Close").Step(2).Tap("P/BackgroundLayer/RunwayPanel/Runway/DogShop");
        Assert.True(play.Logged("interstitial shown"));
    }
}
