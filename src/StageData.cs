/*
 * Saved progress of one stage: level, experience, money, timers, a skin index, the placement
 * slots, the purchase state per dog and the owned dog ids. Level and Exp raise their callbacks
 * only on change, while Money raises its callback on every assignment.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class StageData
{
    [JsonProperty]
    public int Level {
        get { return level; }
        set
        {
            var was = level;
            level = value;
            if (was != value)
            {
                OnLevelChanged?.Invoke(value);
            }
        }
    }

    [JsonIgnore]
    public StageType stageType;
    [JsonIgnore]
    public Action<int> OnLevelChanged;

    int exp = 0;
    [JsonProperty]
    public int Exp {
        get { return exp; }
        set
        {
            var was = exp;
            exp = value;
            if (was != value)
            {
                OnExpChanged?.Invoke(value);
            }
        }
    }

    [JsonIgnore]
    public Action<int> OnExpChanged;

    int level = 1;
    
    double money = GameConfig.InitialMoney;
    public double Money
    {
        get => money; set {
            money = value; 
            if (OnMoneyChanged != null)
                OnMoneyChanged(value);
        }
    }

    [JsonIgnore]
    public Action<double> OnMoneyChanged;

    public DateTime LeaveStageTime = DateTime.Now;
    public DateTime SpeedUpEndTime = DateTime.Now;
    public int skin = 0;

    public List<DogePlaceState> DogePlaceStates = new List<DogePlaceState>();
    public Dictionary<string, DogeBuyState> DogeBuyStates = new Dictionary<string, DogeBuyState>();

    public List<string> DogeHave = new List<string>();

    /// <summary>
    /// Creates GameConfig.MaxBoxes empty slots and one DogeBuyState per dog of this stage type,
    /// keyed by GameConfig's dog id, then marks the dog at index 0 as owned. For example, with
    /// MaxDogs of 3, the ids for indices 0 to 2 get buy states.
    /// </summary>
    public StageData(StageType stageType)
    {
        this.stageType = stageType;
        for (int i = 0; i < GameConfig.MaxBoxes; i++)
        {
            DogePlaceStates.Add(new DogePlaceState());
        }
        for (int i = 0; i < GameConfig.Shared.MaxDogs[stageType]; i++)
        {
            DogeBuyStates[GameConfig.Shared.GetDogID(stageType, i)] = new DogeBuyState();
        }
        DogeHave.Add(GameConfig.Shared.GetDogID(stageType, 0));
    }
}
