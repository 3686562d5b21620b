/*
 * Checks the systems around play: the periodic and on-quit save and what a restart restores, the
 * reminder set on pause, the video buttons and ad networks, the canvas fit per screen size, and
 * the splash light. Several checks read the log lines that Play collects from the notification and
 * ad code.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Saving, reminders, ads, screen fit and the splash's light.</summary>
public class SystemTests
{
    /// <summary>
    /// Reads the save directly from prefs, as JSON under the game-state key.
    /// </summary>
    static GameState Saved() => JsonConvert.DeserializeObject<GameState>(PlayerPrefs.GetString(GameConfig.GameStateKey));

    [Fact]
    public void TheGameSavesEveryFiveSecondsAndOnQuitAndRestoresRacersAndTheBoost()
    {
        var play = new Play(s => (s.StageDatas[0].Level, s.StageDatas[0].Exp) = (3, 4)).Start();
        play.Tap("P/BackgroundLayer/RunwayPanel/Runway/Buy").Tap("P/BackgroundLayer/RunwayPanel/Runway/Buy");
        play.Drag(play.Stage.boxes.First(b => b.idleDog != null).idleDog.transform, play.Find("P/BackgroundLayer/RunwayPanel/Runway/Footprints"));
        // Wait(5) is fifty 0.1 s frames. A save has been written by then, holding both bought
        // dogs.
        play.Tap("P/BackgroundLayer/Accelerator").Wait(5);
        Assert.Equal(2, Saved().StageDatas[0].DogePlaceStates.Count(p => p.ID == "Cat1_1"));
        play.Wait(1);
        var racer = play.Stage.boxes.Single(b => b.data.IsOnRace);
        // The racer's box, its track position and the money are taken just before the restart,
        // which saves on quit.
        var (index, at, money) = (play.Stage.boxes.IndexOf(racer), racer.racingDog.transform.localPosition, play.Data.Money);

        play.Restart();
        Assert.Equal(3, play.Data.Level);
        Assert.Equal(4, play.Data.Exp);
        Assert.Equal(money, play.Data.Money, 3);
        Assert.Equal(2, play.Dogs.Count(d => d == "Cat1_1"));
        Assert.True(play.Stage.boxes[index].data.IsOnRace);
        // With zero decimals, the restored y only has to match the saved one within rounding.
        Assert.Equal(at.y, play.Stage.boxes[index].racingDog.transform.localPosition.y, 0);
        Assert.Equal("1/3", play.Text("P/OtherLayer/Board/Normal/Text"));
        Assert.Equal("4/s", play.Text("P/BackgroundLayer/MoneyPanel/Money/MoneyPerSecond"));
        Assert.True(play.Stage.accelerator.IsFaster());
        // The boost survives the restart with 148 to 150 s left.
        Assert.InRange(play.Stage.accelerator.remainSeconds, 148, 150);
    }

    [Theory]
    [InlineData(3, true)]
    [InlineData(2, false)]
    public void PauseWithThreeDogsSetsAReminderForTheNextNoonOrSixThatResumeCancels(int dogs, bool reminded)
    {
        var play = new Play(s => s.StageDatas[0].DogeHave = Enumerable.Range(1, dogs).Select(n => "Cat1_" + n).ToList()).Start();
        Engine.Pause();
        Assert.Equal(reminded, play.Logged("Notification: in"));
        if (!reminded) return;
        var delay = TimeSpan.Parse(Regex.Match(play.Log.Last(l => l.Contains("Notification: in")), @"in (\S+)").Groups[1].Value);
        var now = DateTime.Now;
        // The expected time is noon if the hour is before 12, 18:00 if it is before 18, and
        // otherwise noon tomorrow. At 13:30, for example, it is 18:00 today.
        var next = now.Hour < 12 ? now.Date.AddHours(12) : now.Hour < 18 ? now.Date.AddHours(18) : now.Date.AddDays(1).AddHours(12);
        // The scheduled time must land between 5 s before and 1 s after the computed one.
        Assert.InRange((now + delay - next).TotalSeconds, -5, 1);
        play.Log.Clear();
        Engine.Resume();
        Assert.True(play.Logged("Notification: all cancelled"));
    }

    [Fact]
    public void VideoButtonsFollowTheAdsAndAShowPicksAReadyNetwork()
    {
        // The scene is loaded without Start so that single frames can be observed. The accelerator
        // is disabled on the first frame and enabled by the second.
        var play = new Play(s => s.StageDatas[0].Level = 3);
        Engine.LoadScene("MainScene");
        play.Step();
        Assert.False(play.Get<Button>("P/BackgroundLayer/Accelerator").interactable);
        play.Step();
        Assert.True(play.Get<Button>("P/BackgroundLayer/Accelerator").interactable);
        var accelerator = play.Find("P/BackgroundLayer/Accelerator").gameObject;
        Engine.Tap(accelerator);
        Assert.True(play.Logged("Rewarded Video Ready: Admob, Chartboost, "));
        Assert.True(play.Logged("Flurry: event Click accelerator"));
        Engine.Tap(accelerator);
        // The second show reports just one network ready, and either of the two is accepted.
        Assert.Contains(play.Log.Last(l => l.Contains("Rewarded Video Ready")), new[] { "Log: Rewarded Video Ready: Admob, ", "Log: Rewarded Video Ready: Chartboost, " });
        // Showing an ad disables the button until the next frame.
        Assert.False(play.Get<Button>("P/BackgroundLayer/Accelerator").interactable);
        play.Step();
        Assert.True(play.Get<Button>("P/BackgroundLayer/Accelerator").interactable);

        // The platform is set to iPhone only while the second game starts, so its logs carry the
        // iOS keys. It is set back to Linux afterwards.
        Application.platform = RuntimePlatform.IPhonePlayer;
        play = new Play().Start();
        Application.platform = RuntimePlatform.LinuxPlayer;
        Assert.True(play.Logged("Flurry: started with key placeholder-flurry-ios-api-key"));
        Assert.True(play.Logged("Admob: initialized placeholder-admob-ios-app-id"));
        Assert.True(play.Logged("Admob: loading placeholder-admob-ios-video-id"));
    }

    [Theory]
    [InlineData(1125, 2436, 2436)]
    [InlineData(1080, 1920, 2000)]
    public void TheCanvasFitsTallAndNormalScreens(int width, int height, float reference)
    {
        var play = new Play();
        // The resolution is set after the Play constructor, which sets 1080 × 1920, and before
        // Start.
        Screen.SetResolution(width, height, false);
        play.Start();
        Assert.Equal(reference, play.Get<CanvasScaler>("/SafeAreaCanvas").referenceResolution.y);
        var safeArea = play.Get<RectTransform>("/SafeAreaCanvas/SafeArea");
        Assert.Equal(new Vector2(0, 0), safeArea.anchorMin);
        Assert.Equal(new Vector2(1, 1), safeArea.anchorMax);
    }

    [Fact]
    public void TheSplashLightCirclesAndItsTargetTilts()
    {
        var play = new Play();
        Host.Program.Start();
        var light = play.Find("/LightShader");
        var target = light.Find("Target");
        var seen = Enumerable.Range(0, 30).Select(_ =>
        {
            play.Step();
            return (light.position, tilt: target.localEulerAngles.x);
        }).ToList();
        Assert.Equal(30, seen.Select(s => s.position.ToString()).Distinct().Count());
        // Tilt stays between about -5° and 15°. Euler angles wrap, so -5° reads as 355°.
        Assert.All(seen, s => Assert.True(s.tilt <= 15.01f || s.tilt >= 354.99f, s.tilt.ToString()));
        // Every position lies 1.697 from (1.2, 1.2, 0), which is about 1.2 × √2, so the light
        // moves on a circle. The 30 frames give 30 distinct positions.
        Assert.All(seen, s => Assert.Equal(1.697f, (s.position - new Vector3(1.2f, 1.2f, 0)).magnitude, 2));
    }
}
