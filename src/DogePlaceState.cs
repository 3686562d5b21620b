/*
 * Serializable state for placement slots and dog purchases. DogePlaceState holds a slot's race and
 * cage flags and its position. PosAndAngle pairs a 2D position with an angle. DogeBuyState tracks
 * a purchase count and a flag and raises change callbacks, which are kept out of the JSON.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

public class DogePlaceState
{
    public string ID;
    public bool IsCage = false;

    bool _IsOnRace = false;

    public DogeRunState DogeRunStateNow = DogeRunState.Normal;

    /// <summary>
    /// Setting the race flag, to either value, resets a Clicked run state to Normal.
    /// </summary>
    [JsonProperty]
    public bool IsOnRace {
        get => _IsOnRace;
        set {
            _IsOnRace = value;
            if (DogeRunStateNow == DogeRunState.Clicked)
            {
                DogeRunStateNow = DogeRunState.Normal;
            }
        }
    }
    public CageType CageType = CageType.CageBlue;
    public PosAndAngle NowPos = new PosAndAngle(0, 0, 0);   //裝備場所的位置資訊
}

public class PosAndAngle
{
    public float Angle;
    public Vector2 Position = Vector2.zero;

    public PosAndAngle(float x, float y, float angle)
    {
        Position = new Vector2(x, y);
        Angle = angle;
    }

    public override string ToString()
    {
        return String.Format("x:{0}, y:{1}, a:{2}", Position.x, Position.y, Angle);
    }
}
   
public class DogeBuyState
{
    int times = 0;
    bool is20Per = false;

    [JsonIgnore]
    internal Action<int, bool> OnTimesChanged;
    [JsonIgnore]
    internal Action<int, bool> OnIs20PerChanged;

    [JsonProperty]
    public int Times
    {
        get { return times; }
        set {
            // The old value is kept so the callback fires only on a real change; it receives the
            // current flag along with the new count.
            var was = times;
            times = value;
            if (was != value)
            {
                OnTimesChanged?.Invoke(value, Is20Per);
            }
        }
    }

    public bool Is20Per
    {
        get { return is20Per; }
        set {
            var was = is20Per;
            is20Per = value;
            if (was != value)
            {
                OnIs20PerChanged?.Invoke(Times, value);
            }
        }
    }
}
