/*
 * Owning builds an unstarted Play owning Cat1_1 up to Cat1_n, optionally with two Cat1_n in places
 * 0 and 1, so a test can set PlayerPrefs or config before Start. MergeFirstTwo then merges that
 * pair into the next, unowned dog and closes the new-dog popup, whose arrival several of the
 * popups checked here depend on.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Settings, theme, rate, album and share, help.</summary>
public class MenuTests
{
    const string Settings = "P/PopupLayer/Settings(Clone)/UISetting/UI_setting/Controls/";

    static Play Owning(int dogs, string merge = null) => new Play(s =>
    {
        s.StageDatas[0].DogeHave = Enumerable.Range(1, dogs).Select(n => "Cat1_" + n).ToList();
        if (merge != null) s.StageDatas[0].DogePlaceStates[0].ID = s.StageDatas[0].DogePlaceStates[1].ID = merge;
    });

    /// <summary>
    /// Example: Owning(6, "Cat1_6") makes the merge produce Cat1_7, the seventh dog; the 1.5 s wait
    /// lets the new-dog popup open before its button is tapped.
    /// </summary>
    static Play MergeFirstTwo(Play play) => play.Drag(play.Dog(0), play.Dog(1)).Wait(1.5f).Tap("P/PopupLayer/NewDog(Clone)/Button");

    [Fact]
    public void MuteTogglesAreKeptAndAppliedAtStart()
    {
        var play = new Play().Start().Tap("P/BackgroundLayer/Settings").Tap(Settings + "Music").Tap(Settings + "Effect");
        Assert.Equal(1, PlayerPrefs.GetInt("MuteMusic"));
        Assert.Equal(1, PlayerPrefs.GetInt("MuteEffect"));
        Assert.All(play.Find("/Controller").GetComponentsInChildren<AudioSource>(), a => Assert.True(a.mute));
        // Clearing the log leaves only what the next tap writes, so the absence of a play entry
        // shows muted effects stay silent.
        play.Log.Clear();
        play.Tap("P/BackgroundLayer/RunwayPanel/Runway/Buy");
        Assert.False(play.Logged("play "));
        // Theme is off in the default save; the theme test opens it with seven dogs owned.
        Assert.False(play.Get<Button>(Settings + "Theme").interactable);

        play = new Play();
        // The preference is set after the Play is made but before Start, so the muting must be
        // read at start: music is muted, effect sounds are not.
        PlayerPrefs.SetInt("MuteMusic", 1);
        play.Start();
        Assert.True(play.Get<AudioSource>("/Controller/music").mute);
        Assert.False(play.Get<AudioSource>("/Controller/effect/pop").mute);
    }

    [Fact]
    public void AThemeChosenAfterAVideoRecoloursTheStageAndIsSaved()
    {
        var play = Owning(7).Start().Tap("P/BackgroundLayer/Settings").Tap(Settings + "Theme");
        play.Tap("P/PopupLayer/Theme(Clone)/Theme/UI_Theme/Controls/Themes/t2").Step();
        Assert.Equal(new Color(234 / 255f, 154 / 255f, 133 / 255f), play.Get<Image>("/SafeAreaCanvas").color);
        Assert.Equal("cao", play.Get<Image>("P/BackgroundLayer/Grass").sprite.name);
        Assert.Contains("\"skin\":2", PlayerPrefs.GetString("GameSave"));
        Assert.Equal("New theme set!", play.Text("P/PopupLayer/Hint(Clone)/UIHint/UI_hint/Controls/Image/Text"));
    }

    [Theory]
    [InlineData(0, 0, true)]
    [InlineData(2, 0, false)]
    [InlineData(0, 1, false)]
    public void TheSeventhDogOffersAThemeAndMayAskForARatingUnderTheCountAfterTheStartDate(int rated, int daysToStart, bool asked)
    {
        var play = Owning(6, "Cat1_6");
        PlayerPrefs.SetInt("RateCount", rated);
        var start = GameConfig.Shared.rateStart;
        // rateStart is shared configuration, so it is moved for this case and put back afterwards;
        // a rating is asked only with RateCount 0 and a start date not in the future.
        GameConfig.Shared.rateStart = DateTime.Now.AddDays(daysToStart);
        MergeFirstTwo(play.Start());
        GameConfig.Shared.rateStart = start;
        Assert.NotNull(play.Popup<Theme>());
        Assert.Equal(asked, play.Popup<Rate>() != null);
    }

    [Fact]
    public void FourOrFiveStarsOpenTheStorePageAndCountIt()
    {
        var play = MergeFirstTwo(Owning(3, "Cat1_3").Start());
        const string rate = "P/PopupLayer/Rate(Clone)/UI_hint/UI_hint/Controls/";
        // Two stars close the popup without opening the store page; four, reached again through
        // Settings, open it and count the rating once.
        play.Tap(rate + "Star2").Tap(rate + "Rate");
        Assert.Null(play.Popup<Rate>());
        Assert.False(play.Logged("open URL"));
        play.Tap("P/BackgroundLayer/Settings").Tap(Settings + "Rate").Tap(rate + "Star4").Tap(rate + "Rate");
        Assert.True(play.Logged("open URL"));
        Assert.Equal(1, PlayerPrefs.GetInt("RateCount"));
    }

    [Fact]
    public void AlbumSharesAnOwnedDogAndOnlyTheFirstShareOfADayPays()
    {
        var play = Owning(3).Start().Tap("P/BackgroundLayer/Album").Step();
        var items = play.Find("P/PopupLayer/Album(Clone)").GetComponentsInChildren<AlbumItem>();
        Assert.Equal(12, items.Length);
        Assert.Equal(new[] { true, true, true, false }, items.Take(4).Select(i => i.GetComponent<Button>().interactable));
        var marks = play.Find("P/PopupLayer/Album(Clone)/UIAlbum/UI_album/Controls/Footprints").GetComponentsInChildren<FootprintItem>();
        // Dragging the scroll view to the runway's footprints moves the album so that the second
        // of the two page marks becomes the selected one.
        play.Drag("P/PopupLayer/Album(Clone)/UIAlbum/UI_album/Controls/Scroll View", "P/BackgroundLayer/RunwayPanel/Runway/Footprints");
        Assert.Equal(new[] { false, true }, marks.Select(m => m.selected));
        // Item 3 is not owned and so not interactable, and tapping it opens no share popup.
        play.Tap("P/PopupLayer/Album(Clone)/UIAlbum/UI_album/Controls/Scroll View/Viewport/Content/AlbumPage(Clone)/AlbumItem(Clone)[3]");
        Assert.Null(play.Popup<Share>());

        const string share = "P/PopupLayer/Share(Clone)/UIShare/UI_share/Controls/";
        play.Tap("P/PopupLayer/Album(Clone)/UIAlbum/UI_album/Controls/Scroll View/Viewport/Content/AlbumPage(Clone)/AlbumItem(Clone)[2]");
        Assert.Equal("Corgi", play.Text(share + "Image/Text"));
        Assert.Equal("Share for coins", play.Text(share + "Share/Text"));
        play.Tap(share + "Share");
        Assert.True(play.Logged("Share: \"Look at my dog!\" https://example.com/merge-dogs"));
        // The day's first share pays: from 2000 the money lands between 2040 and 2060.
        Assert.InRange(play.Data.Money, 2040, 2060);
        Assert.Null(play.Popup<Share>());

        play.Tap("P/PopupLayer/Album(Clone)/UIAlbum/UI_album/Controls/Scroll View/Viewport/Content/AlbumPage(Clone)/AlbumItem(Clone)[0]");
        Assert.Equal("Share", play.Text(share + "Share/Text"));
        var money = play.Data.Money;
        // A second share that day shows a plain Share label, pays nothing and keeps the popup
        // open.
        play.Tap(share + "Share").Step();
        Assert.Equal(money, play.Data.Money);
        Assert.NotNull(play.Popup<Share>());
    }

    [Fact]
    public void TheFifthDogOpensHelpWhoseCloseLeavesATip()
    {
        // Merging Cat1_4 into the fifth dog opens Help marked first; closing it leaves a hint
        // pointing back to Settings.
        var play = MergeFirstTwo(Owning(4, "Cat1_4").Start());
        Assert.True(play.Popup<Help>().first);
        play.Tap("P/PopupLayer/Help(Clone)/UIAlbum/UI_album/Controls/Close");
        Assert.Equal("Find help again in Settings.", play.Text("P/PopupLayer/Hint(Clone)/UIHint/UI_hint/Controls/Image/Text"));
    }
}
