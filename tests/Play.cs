using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test's game: its own prefs file and an empty scene; the save it starts from, the frames it
/// steps with a fixed deltaTime, and a player's taps and drags by path (P = the stage panel).
/// </summary>
public class Play
{
    public const string P = "/SafeAreaCanvas/SafeArea/Panel";
    public readonly List<string> Log = new List<string>();
    static Play current;

    static Play() => Application.logMessageReceived += (message, trace, type) => current?.Log.Add(type + ": " + message);

    public Play(Action<GameState> save = null)
    {
        Engine.Reset();
        UnityEngine.Random.InitState(0);
        Screen.SetResolution(1080, 1920, false);
        var prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", prefs);
        if (save != null)
        {
            var state = GameState.CreateDefault();
            save(state);
            PlayerPrefs.SetString(GameConfig.GameStateKey, JsonConvert.SerializeObject(state));
        }
        current = this;
    }

    /// <summary>The main scene, run until its stage has started and its ads have loaded.</summary>
    public Play Start()
    {
        Engine.LoadScene("MainScene");
        return Step(3);
    }

    /// <summary>Quit (which saves), then a fresh scene started from that save, one frame in.</summary>
    public Play Restart()
    {
        Engine.Quit();
        Engine.Reset();
        Engine.LoadScene("MainScene");
        return Step();
    }

    public Play Step(int frames = 1, float deltaTime = 1 / 60f)
    {
        for (int i = 0; i < frames; i++) Engine.Step(deltaTime);
        return this;
    }

    public Play Wait(float seconds) => Step((int)Math.Ceiling(seconds * 10), 0.1f);

    public Stage Stage => Engine.FindPath(P).GetComponent<Stage>();

    public StageData Data => Stage.data;

    public Transform Find(string path) => Engine.FindPath(path.Replace("P/", P + "/"));

    public T Get<T>(string path) => Find(path).GetComponent<T>();

    public string Text(string path) => Get<UnityEngine.UI.Text>(path).text;

    public Play Tap(string path)
    {
        Engine.Tap(Find(path).gameObject);
        return Step();
    }

    public Play Drag(Transform from, Transform to)
    {
        Engine.Drag(from.gameObject, to.position);
        return Step();
    }

    public Play Drag(string from, string to) => Drag(Find(from), Find(to));

    /// <summary>The dog shown in a box: the idle image on the runway layer.</summary>
    public Transform Dog(int box) => Stage.boxes[box].idleDog.transform;

    public Transform Box(int box) => Stage.boxes[box].transform;

    public string[] Dogs => Stage.boxes.Select(b => b.data.ID).ToArray();

    public bool Logged(string text) => Log.Any(l => l.Contains(text));

    public T Popup<T>() => Stage.popupLayer.GetComponentInChildren<T>();

    public void NoExceptions() => Assert.DoesNotContain(Log, l => l.StartsWith("Exception"));
}
