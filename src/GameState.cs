/*
 * Root of the saved game: the tutorial step with a change callback kept out of JSON, the stage
 * list, and the app version recorded at creation. CreateDefault starts it with one Normal stage.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class GameState
{
    NoobStepType noobStep = NoobStepType.NoobCompleted;
    [JsonIgnore]
    public Action<NoobStepType> OnNoobStepChanged;

    [JsonProperty]
    public NoobStepType NoobStep {
        get { return noobStep; }
        set {
            var was = noobStep;
            noobStep = value;
            if (was != value)
            {
                OnNoobStepChanged?.Invoke(value);
            }
        }
    }


    public List<StageData> StageDatas = new List<StageData>();

    public string AppVersion = GameConfig.AppVersion;

    public static GameState CreateDefault()
    {
        var gameState = new GameState();
        gameState.StageDatas.Add(new StageData(StageType.Normal));
        return gameState;
    }
}
