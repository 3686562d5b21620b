/*
 * Loads the game's data tables once, when GameConfig is first used, and answers lookups from them.
 * The private constructor reads four JSON files through GameUtil.ReadAllText, counts dogs per
 * stage by ID prefix and caches prefabs and sprites from Resources. Cost, profit and offline-hour
 * rules combine those tables with purchase flags read from PlayerPrefs, and CalculatePosAndAngle
 * moves racing dogs around a fixed track.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class GameConfig
{
    internal static readonly bool EnableAds = true;
    internal static readonly string GameStateKey = "GameSave";
    internal static readonly string AppVersion = "1.0";
    internal static readonly int InitialBoxCount = 4;
    private static readonly string iOSAppID = "YOUR_IOS_APP_ID";
    private static readonly string AndroidPackageName = "com.weltefen.mergecats";
    internal static readonly double InitialMoney = 2000;
    public static readonly int MaxBoxes = 15;
    public static readonly int MaxRacingDogs = 10;
    internal Dictionary<StageType, int> MaxDogs = new Dictionary<StageType, int>() {
        { StageType.Normal, 0 },
        { StageType.Winter, 0 },
    };
    public static readonly int MaxLevel = 99;
    internal Dictionary<string, DogConfig> DogConfigs = new Dictionary<string, DogConfig>();
    private Dictionary<int, ExpConfig> ExpConfigs = new Dictionary<int, ExpConfig>();
    private Dictionary<string, Sprite> DogSprites = new Dictionary<string, Sprite>();
    internal Dictionary<string, Dictionary<string, string>> Localizations = new Dictionary<string, Dictionary<string, string>>();
    private Dictionary<string, GameObject> DogPrefabs = new Dictionary<string, GameObject>();
    private Dictionary<string, GameObject> RacingDogPrefabs = new Dictionary<string, GameObject>();
    internal static string GetCageName(CageType cageType)
    {
        switch (cageType)
        {
            case CageType.Cage:
                return "Cage";
            case CageType.CageBlue:
                return "CageBlue";
            case CageType.CageGold:
                return "CageGold";
            case CageType.CageOrange:
                return "CageOrange";
            case CageType.CageRed:
                return "CageRed";
            case CageType.CageWater:
                return "CageWater";
            default:
                return "Cage";
        }
    }
    /// <summary>
    /// Only places with IsOnRace set contribute; an empty list gives 0.
    /// </summary>
    internal double GetStageProfitPerSecond(StageData stageData)
    {
        double profit = 0;
        foreach (DogePlaceState place in stageData.DogePlaceStates)
        {
            if (place.IsOnRace)
            {
                profit += Shared.GetProfitPerSecond(place.ID, stageData.stageType);
            }
        }
        return profit;
    }
    /// <summary>
    /// Speed is also the number of seconds CalculatePosAndAngle needs for one full lap. Example:
    /// Profit 100 with one doubler bought and Speed 10 gives 200 / 10 = 20 per second.
    /// </summary>
    private double GetProfitPerSecond(string dogID, StageType stageType)
    {
        return Shared.GetProfit(dogID, stageType) / Shared.DogConfigs[dogID].Speed;
    }
    /// <summary>
    /// Per stage, only an unbroken run of bought keys from the start of its multipleIAPs list
    /// counts, and the j-th adds 2^(j+1) hours. The result is the best stage's total, never below
    /// BaseAwayHours. Example: first two bought gives 4 + 2 + 4 = 10, all three give 18, and only
    /// the second gives 4.
    /// </summary>
    internal int GetMaxAwayHours(GameState state)
    {
        int awayHours = BaseAwayHours;
        for (int i = 0; i < state.StageDatas.Count(); i++)
        {
            var stageData = state.StageDatas[i];
            var iaps = Shared.multipleIAPs[stageData.stageType];
            var maxHours = BaseAwayHours;
            for (int j = 0; j < iaps.Length; j++)
            {
                if (PlayerPrefs.GetInt(iaps[j], 0) == 0)
                {
                    break;
                }
                maxHours += (int)Math.Pow(2, j + 1);
            }
            awayHours = Math.Max(awayHours, maxHours);
        }
        return awayHours;
    }
    /// <summary>
    /// Key order decides which purchases count in GetMaxAwayHours and GetProfitMultiple; a
    /// StageType absent here throws KeyNotFoundException there.
    /// </summary>
    internal Dictionary<StageType, string[]> multipleIAPs = new Dictionary<StageType, string[]>() {
        { StageType.Normal, new string[] { "IAP_double1","IAP_double2","IAP_double3"} },
        { StageType.Winter, new string[] { "IAP_double_cash1","IAP_double_cash2","IAP_double_cash3"} }
    };
    internal static float AccelerateSeconds = 150;
    internal static float SaveInterval = 5;
    internal static float CageInterval = 10;
    internal static readonly string MuteMusicKey = "MuteMusic";
    internal static readonly string MuteEffectKey = "MuteEffect";
    internal static int RateOfDeliverCage = 10;
    internal static int RateOfBuyUpgrade = 3;
    /// <summary>
    /// Created during static initialization. Initializers run in text order, so static fields
    /// declared below, such as BaseAwayHours, still hold their defaults while the constructor runs,
    /// and the constructor must not read them.
    /// </summary>
    public static GameConfig Shared = new GameConfig();
    public DateTime rateStart;
    internal string GetRateURL()
    {
        return "https://l.taptap.com/6XykXuem";
    }
    private static int BaseAwayHours = 4;
    /// <summary>
    /// Uses only the first stage's LeaveStageTime, which Save stamps on every stage, so this is the
    /// time since the last save.
    /// </summary>
    internal TimeSpan GetAwayTime(GameState state)
    {
        return DateTime.Now - state.StageDatas[0].LeaveStageTime;
    }
    internal static readonly double MaxIdleSeconds = 10;
    internal static readonly string RateCountKey = "RateCount";
    private string GetLocale()
    {
        string locale = "EN";
        if (Application.systemLanguage == SystemLanguage.ChineseSimplified || Application.systemLanguage == SystemLanguage.Chinese)
        {
            locale = "ZH_CH";
        }
        else if (Application.systemLanguage == SystemLanguage.ChineseTraditional)
        {
            locale = "ZH_TW";
        }
        return locale;
    }
    /// <summary>
    /// A missing LocalName entry or locale column throws KeyNotFoundException; GetLocale picks the
    /// column, "EN" for any non-Chinese system language.
    /// </summary>
    internal string GetLocalDogName(string dogID)
    {
        var locale = GetLocale();
        string key = DogConfigs[dogID].LocalName;
        return Localizations[key][locale];
    }
    internal string GetLocalDogDesc(string dogID)
    {
        var locale = GetLocale();
        string key = DogConfigs[dogID].LocalName;
        return Localizations[key + "_Desc"][locale];
    }
    internal string GetLocalString(string key)
    {
        var locale = GetLocale();
        return Localizations[key][locale];
    }
    /// <summary>
    /// Replaces each field initializer's empty dictionary with the deserialized one. A missing
    /// RateStart, UniqueURL4China or UniqueURL entry throws here, and that surfaces as
    /// TypeInitializationException on any use of GameConfig.
    /// </summary>
    private GameConfig()
    {
        var json = GameUtil.ReadAllText("CatTable.json");
        DogConfigs = JsonConvert.DeserializeObject<Dictionary<string, DogConfig>>(json);
        foreach (var dog in DogConfigs)
        {
            // Keys starting with "Cat1_" count toward Normal; every other key counts toward
            // Winter.
            if (dog.Key.StartsWith("Cat1_", StringComparison.Ordinal))
            {
                MaxDogs[StageType.Normal]++;
            }
            else
            {
                MaxDogs[StageType.Winter]++;
            }
            DogPrefabs[dog.Key] = Resources.Load<GameObject>("Prefabs/Cats/" + dog.Key);
            RacingDogPrefabs[dog.Key] = Resources.Load<GameObject>("Prefabs/Cats/" + dog.Key + "_run");

            // Sprites are keyed by Name, not by dog ID, so GetDogSprite goes through Name, and
            // dogs sharing a Name share one sprite.
            var sprite = Resources.Load<Sprite>("Texture2D/Dogs/" + dog.Value.Name);
            DogSprites[dog.Value.Name] = sprite;
        }
        json = GameUtil.ReadAllText("ExpTable.json");
        ExpConfigs = JsonConvert.DeserializeObject<Dictionary<int, ExpConfig>>(json);

        json = GameUtil.ReadAllText("LocalizationTable.json");
        Localizations = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(json);
        json = GameUtil.ReadAllText("GameConfig.json");

        var configs = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
        if (!DateTime.TryParse(configs["RateStart"], out rateStart))
        {
            rateStart = DateTime.Now;
        }
        uniqueURLChina = configs["UniqueURL4China"];
        uniqueURL = configs["UniqueURL"];
    }

    /// <summary>
    /// The dog runs clockwise over quarter arcs of radius r centred at (±right, ±top), joined by
    /// straights at y = ±(top + r) and x = ±(right + r). The lap length is 2πr + 4·top + 4·right ≈
    /// 4136, so speed is the number of seconds per lap; for example, speed 10 and deltaTime 0.5
    /// move about 206.8. Each pass of the loop either returns a point inside the current segment or
    /// snaps to that segment's end and subtracts its length. A point that matches no branch logs an
    /// error and returns null.
    /// </summary>
    internal static PosAndAngle CalculatePosAndAngle(PosAndAngle oldPos, float deltaTime, float speed)
    {
        float left = -100;
        float right = 100;
        int top = 400;
        float r = 340;
        float circumference = 2 * Mathf.PI * r + 4 * top + 4 * right;
        float deltaX = 10;
        float distance = circumference / speed * deltaTime;
        float percent90 = Mathf.PI / 2;
        // Branch order matters: each snapped end point fails its own branch's test and matches the
        // next segment's. For example, (440, 400) fails y > top and takes the right straight;
        // deltaX absorbs float drift.
        while (distance > 0)
        {
            if (oldPos.Position.x < left && oldPos.Position.y >= top - deltaX)
            {
                float diffX = oldPos.Position.x - left;
                // Arc branches recover the angle from the arc's centre with Atan and take (π/2 −
                // |angle|)·r as the arc remaining before its end; here and on the bottom-right
                // arc Atan gives a negative angle.
                float angle = Mathf.Atan((oldPos.Position.y - top) / diffX);
                var d = (percent90 + angle) * r;
                if (d > distance)
                {
                    // The point's polar angle is π + angle, and clockwise motion lowers it by
                    // distance / r. Rotation is that angle in degrees minus 270, giving −90 at the
                    // arc start and −180 at its end.
                    angle = Mathf.PI + angle - distance / r;
                    float eulerAngle = angle * 180 / Mathf.PI;
                    return new PosAndAngle(Mathf.Cos(angle) * r + left, Mathf.Sin(angle) * r + top, eulerAngle - 270);
                }
                else
                {
                    distance -= d;
                    oldPos = new PosAndAngle(left, top + r, -270);
                }
            }
            else if (oldPos.Position.x < right && oldPos.Position.y >= top + r - deltaX)
            {
                float d = right - oldPos.Position.x;
                if (d > distance)
                {
                    return new PosAndAngle(oldPos.Position.x + distance, top + r, -180);
                }
                else
                {
                    distance -= d;
                    oldPos = new PosAndAngle(right, top + r, -180);
                }
            }
            else if (oldPos.Position.x >= right - deltaX && oldPos.Position.y > top)
            {
                float diffX = oldPos.Position.x - right;
                float diffY = oldPos.Position.y - top;
                // This angle is measured from the upward vertical, so the polar angle is π/2 −
                // angle, reaching 0 where the right straight starts.
                float angle = Mathf.Atan(diffX / diffY);
                var d = (percent90 - angle) * r;
                if (d > distance)
                {
                    angle = percent90 - angle - distance / r;
                    float eulerAngle = angle * 180 / Mathf.PI;
                    return new PosAndAngle(Mathf.Cos(angle) * r + right, Mathf.Sin(angle) * r + top, eulerAngle + 90);
                }
                else
                {
                    distance -= d;
                    oldPos = new PosAndAngle(right + r, top, 90);
                }
            }
            else if (oldPos.Position.x > right && oldPos.Position.y > -top)
            {
                var d = oldPos.Position.y + top;
                if (d > distance)
                {
                    return new PosAndAngle(right + r, oldPos.Position.y - distance, 90);
                }
                else
                {
                    distance -= d;
                    oldPos = new PosAndAngle(right + r, -top, 90);
                }
            }
            else if (oldPos.Position.x > right && oldPos.Position.y <= -top + deltaX)
            {
                float diffX = oldPos.Position.x - right;
                float diffY = oldPos.Position.y + top;
                // Here the atan result is the polar angle itself, from −π/2 to 0; rotation is the
                // polar angle plus 90.
                float angle = Mathf.Atan(diffY / diffX);
                var d = (percent90 + angle) * r;
                if (d > distance)
                {
                    angle = angle - distance / r;
                    float eulerAngle = angle * 180 / Mathf.PI;
                    return new PosAndAngle(Mathf.Cos(angle) * r + right, Mathf.Sin(angle) * r - top, eulerAngle + 90);
                }
                else
                {
                    distance -= d;
                    oldPos = new PosAndAngle(right, -top - r, 0);
                }
            }
            else if (oldPos.Position.x > -right && oldPos.Position.y >= -top - r - deltaX)
            {
                float d = oldPos.Position.x + right;
                if (d > distance)
                {
                    return new PosAndAngle(oldPos.Position.x - distance, -top - r, 0);
                }
                else
                {
                    distance -= d;
                    oldPos = new PosAndAngle(-right, -top - r, 0);
                }
            }
            else if (oldPos.Position.x <= -right + deltaX && oldPos.Position.y < -top)
            {
                float diffX = oldPos.Position.x + right;
                float diffY = oldPos.Position.y + top;
                // Both offsets are negative, so angle is measured from the downward vertical and
                // the polar angle is 3π/2 − angle, ending at π where the left straight starts.
                float angle = Mathf.Atan(diffX / diffY);
                var d = (percent90 - angle) * r;
                if (d > distance)
                {
                    angle = 3 * percent90 - angle - distance / r;
                    float eulerAngle = angle * 180 / Mathf.PI;
                    return new PosAndAngle(Mathf.Cos(angle) * r - right, Mathf.Sin(angle) * r - top, eulerAngle + 90);
                }
                else
                {
                    distance -= d;
                    oldPos = new PosAndAngle(-right - r, -top, 270);
                }
            }
            else if (oldPos.Position.x <= -right - r + deltaX && oldPos.Position.y < top)
            {
                var d = top - oldPos.Position.y;
                if (d > distance)
                {
                    return new PosAndAngle(-right - r, oldPos.Position.y + distance, 270);
                }
                else
                {
                    distance -= d;
                    oldPos = new PosAndAngle(-right - r, top, 270);
                }
            }
            else
            {
                Debug.LogError("Can not Calculate Position and Angle");
                return null;
            }
        }
        return oldPos;
    }
    /// <summary>
    /// Each step of times multiplies the cost by e^0.1613 ≈ 1.175, so times 10 gives about 5.02 ×
    /// BaseCost; is20Per takes 20% off.
    /// </summary>
    internal double GetCostMoney(string dogID, int times = 0, bool is20Per = false)
    {
        double eRate = 0.1613;
        return DogConfigs[dogID].BaseCost * Math.Exp(eRate * times) * (is20Per ? 0.8 : 1);
    }

    /// <summary>
    /// Levels above 99 reuse level 99's entry; a level absent from ExpTable throws
    /// KeyNotFoundException.
    /// </summary>
    public int RequireExp(int level)
    {
        level = Math.Min(level, MaxLevel);
        return ExpConfigs[level].Exp;
    }
    /// <summary>
    /// Position keeps z at 0 and only the z rotation is set; a dog with a box also mirrors the pose
    /// into box.data.NowPos.
    /// </summary>
    public static void SetDogPos(RacingDog racingDog, PosAndAngle posAndAngle)
    {
        racingDog.transform.localPosition = new Vector3(posAndAngle.Position.x, posAndAngle.Position.y);
        racingDog.transform.eulerAngles = new Vector3(0, 0, posAndAngle.Angle);
        var box = racingDog.box;
        if (box != null)
        {
            box.data.NowPos = posAndAngle;
        }
    }
    public static PosAndAngle GetDogPos(RacingDog racingDog)
    {
        return new PosAndAngle(racingDog.transform.localPosition.x, racingDog.transform.localPosition.y, racingDog.transform.eulerAngles.z);
    }

    /// <summary>
    /// Starts from "Cat{n}_1" with n = (int)stageType + 1 and follows Next dogIndex times. Zero or
    /// a negative index returns the first ID, and every Next on the way must be a DogConfigs key.
    /// </summary>
    public string GetDogID(StageType stageType, int dogIndex)
    {
        string dogID = "Cat" + ((int)stageType + 1) + "_1";
        for (int i = 0; i < dogIndex; i++)
        {
            dogID = Shared.DogConfigs[dogID].Next;
        }
        return dogID;
    }

    /// <summary>
    /// IDs not starting with "Cat2_" are searched in the Normal chain. The walk stops at the Next
    /// value "None" and returns −1 if the ID is not found.
    /// </summary>
    public int GetDogIndex(string dogID)
    {
        var stageType = StageType.Normal;
        if (dogID.StartsWith("Cat2_", StringComparison.Ordinal))
        {
            stageType = StageType.Winter;
        }
        var i = 0;
        string id = GetDogID(stageType, i);
        while (id != "None")
        {
            if (id == dogID)
            {
                return i;
            }
            id = Shared.DogConfigs[id].Next;
            i++;
        }
        return -1;
    }

    public GameObject GetDogRunPrefab(string dogID)
    {
        return RacingDogPrefabs[dogID];
    }

    public Sprite GetDogSprite(string dogID)
    {
        var name = Shared.DogConfigs[dogID].Name;
        return Shared.DogSprites[name];
    }

    /// <summary>
    /// Doubles once per bought key, stopping at the first unbought one: none gives 1, the first two
    /// give 4, all three give 8.
    /// </summary>
    public static int GetProfitMultiple(StageType stageType)
    {
        var iaps = Shared.multipleIAPs[stageType];
        int multiple = 1;
        foreach (var iap in iaps)
        {
            if (PlayerPrefs.GetInt(iap, 0) == 0)
            {
                break;
            }
            multiple *= 2;
        }
        return multiple;
    }

    internal double GetProfit(string dogID, StageType stageType)
    {
        return Shared.DogConfigs[dogID].Profit * GetProfitMultiple(stageType);
    }

    private string uniqueURLChina;
    private string uniqueURL;
    public string GetUniqueURL()
    {
        var locale = GetLocale();
        if (locale == "ZH_CH")
        {
            return uniqueURLChina;
        }
        return uniqueURL;
    }

    internal readonly static int ShareCountPerDay = 1;
    internal readonly static int CanShop = 7;
    internal readonly static int CanAccelerator = 3;
    internal readonly static int CanDogShop = 6;
    internal readonly static int CanChangeTheme = 7;
    internal readonly static int CanShowMaoXian = 6;
    /// <summary>
    /// Random.Range(0, 2) gives 0 or 1, so with 10 owned dogs n is 5 or 3. In the 0 branch, fewer
    /// than 5 owned makes n negative, and GetDogID then returns the first dog, whose BaseCost
    /// becomes the reward.
    /// </summary>
    public double GetMaoXianProfit(StageData data)
    {
        int index = UnityEngine.Random.Range(0, 2);
        var n = data.DogeHave.Count - 5;
        if (index != 0)
        {
            n = Mathf.Max(0, data.DogeHave.Count - 7);
        }
        string dogID = GetDogID(data.stageType, n);
        return Shared.DogConfigs[dogID].BaseCost;
    }
    public double GetShareProfit(StageData data)
    {
        // Half that reward times a random factor from 0.8 to 1.2; for example, BaseCost 1000 gives
        // 400 to 600.
        var profit = GetMaoXianProfit(data) * 0.5;
        return profit * (1 + UnityEngine.Random.Range(-0.2f, 0.2f));
    }
}
