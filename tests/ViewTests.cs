/*
 * Checks views against stage state: the runway board's count and full bonus, the footprint marks,
 * the rate popup's stars and button, and the help pages' snapping and marks. Popups open through
 * Settings with Play.Tap, so one frame passes per tap.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The stage's counters and the popups' controls, through the views and the game's code.</summary>
public class ViewTests
{
    [Fact]
    public void BoardCountsRacersAndShowsTheBonusWhenFull()
    {
        var play = new Play(s =>
        {
            s.StageDatas[0].Level = 2;
            s.StageDatas[0].DogePlaceStates[0].ID = s.StageDatas[0].DogePlaceStates[1].ID = "Cat1_1";
        }).Start();
        var footprints = play.Find("P/BackgroundLayer/RunwayPanel/Runway/Footprints");
        // Level 2 gives two runway slots, so the board counts out of 2. Filling both switches it
        // to the Full view showing +10%.
        Assert.Equal("0/2", play.Text("P/OtherLayer/Board/Normal/Text"));
        play.Drag(play.Dog(0), footprints).Step();
        Assert.Equal("1/2", play.Text("P/OtherLayer/Board/Normal/Text"));
        Assert.Equal(BoardState.Normal, play.Get<Board>("P/OtherLayer/Board").GetState());

        play.Drag(play.Dog(1), footprints).Step();
        Assert.Equal("+10%", play.Text("P/OtherLayer/Board/Full/Text"));
        Assert.False(play.Find("P/OtherLayer/Board/Normal").gameObject.activeSelf);
        Assert.Equal(BoardState.Full, play.Get<Board>("P/OtherLayer/Board").GetState());
    }

    [Fact]
    public void FootprintsShowOneMarkPerSlotAndLightOnePerRacer()
    {
        var play = new Play(s => s.StageDatas[0].Level = 3).Start();
        play.Tap("P/BackgroundLayer/RunwayPanel/Runway/Buy").Tap("P/BackgroundLayer/RunwayPanel/Runway/Buy");
        play.Drag(play.Stage.boxes.First(b => b.idleDog != null).idleDog.transform, play.Find("P/BackgroundLayer/RunwayPanel/Runway/Footprints"));
        var marks = Enumerable.Range(1, 10).Select(i => play.Get<Toggle>("P/BackgroundLayer/RunwayPanel/Runway/Footprints/Footprint" + i)).ToList();
        // Ten marks exist. At level 3 three are active, one per slot, and the single racer lights
        // the first.
        Assert.Equal(new[] { true, true, true, false, false, false, false, false, false, false }, marks.Select(m => m.gameObject.activeSelf));
        Assert.Equal(new[] { true, false, false }, marks.Take(3).Select(m => m.isOn));
        Assert.Equal(3, play.Stage.footprints.Total);
        Assert.False(marks[0].transform.Find("Background").GetComponent<Image>().enabled);
    }

    [Fact]
    public void RateStarsCascadeAndEnableTheRateButton()
    {
        var play = new Play().Start().Tap("P/BackgroundLayer/Settings").Tap("P/PopupLayer/Settings(Clone)/UISetting/UI_setting/Controls/Rate");
        const string controls = "P/PopupLayer/Rate(Clone)/UI_hint/UI_hint/Controls/";
        bool[] Stars() => Enumerable.Range(1, 5).Select(i => play.Get<Toggle>(controls + "Star" + i).isOn).ToArray();
        // With no star chosen, Rate is disabled.
        Assert.False(play.Get<Button>(controls + "Rate").interactable);

        play.Tap(controls + "Star3");
        Assert.Equal(new[] { true, true, true, false, false }, Stars());
        Assert.True(play.Get<Button>(controls + "Rate").interactable);
        // Tapping a lit star turns it and the stars above it off. After Star5 all five are lit, so
        // Star2 leaves only star 1, and Star1 then clears every star and disables Rate. Tapping an
        // unlit star lights it and every star below it.
        play.Tap(controls + "Star5").Tap(controls + "Star2");
        Assert.Equal(new[] { true, false, false, false, false }, Stars());
        play.Tap(controls + "Star1");
        Assert.Equal(new bool[5], Stars());
        Assert.False(play.Get<Button>(controls + "Rate").interactable);
    }

    [Fact]
    public void HelpPagesSnapToTheNearestPageAndMoveTheMark()
    {
        var play = new Play().Start().Tap("P/BackgroundLayer/Settings").Tap("P/PopupLayer/Settings(Clone)/UISetting/UI_setting/Controls/Help").Step();
        const string controls = "P/PopupLayer/Help(Clone)/UIAlbum/UI_album/Controls/";
        var marks = play.Find(controls + "Footprints").GetComponentsInChildren<FootprintItem>();
        // There are nine marks, one per help page, and the first is selected on open.
        Assert.Equal(9, marks.Length);
        Assert.Equal(new[] { true }, marks.Where(m => m.selected).Select(m => m == marks[0]));

        const string item = controls + "Scroll View/Viewport/Content/HelpPage(Clone)/HelpItem(Clone)/";
        play.Drag(controls + "Scroll View", item + "Image");
        var scroll = play.Get<ScrollRect>(controls + "Scroll View");
        play.Wait(3);
        // One drag plus 3 s of snapping lands on page 1 of 9. That is 1/8 = 0.125 of the
        // horizontal range, with mark 1 selected.
        Assert.Equal(0.125f, scroll.horizontalNormalizedPosition, 2);
        Assert.Equal(new[] { marks[1] }, marks.Where(m => m.selected));
        play.Drag(controls + "Scroll View", item + "Image").Wait(3);
        Assert.Equal(new[] { marks[2] }, marks.Where(m => m.selected));
        // Dragging to the text instead moves the mark back to page 1 at once, without a wait.
        play.Drag(controls + "Scroll View", item + "Text");
        Assert.Equal(new[] { marks[1] }, marks.Where(m => m.selected));
    }
}
