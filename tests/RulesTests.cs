/*
 * Checks the game's pure rules through GameConfig and GameUtil without a running scene. The pack
 * test is the exception: it builds a Play so that prefs point at a new file.
 */
using UnityEngine;
using Xunit;

/// <summary>The rules the game rests on: number format, prices, exp, the dog chain, packs, the track.</summary>
public class RulesTests
{
    /// <summary>
    /// Below 10000, values are grouped with commas. Beyond that, each thousandfold step takes a
    /// suffix (K, M, B, T, then AA, AB), trailing zeros drop as in 2M, and the sign carries over.
    /// </summary>
    [Theory]
    [InlineData(0, false, "0")]
    [InlineData(9999, false, "9,999")]
    [InlineData(1.5, true, "1.5")]
    [InlineData(12340, false, "12.34K")]
    [InlineData(1500000, false, "1.5M")]
    [InlineData(2000000, false, "2M")]
    [InlineData(3.2e9, false, "3.2B")]
    [InlineData(1e12, false, "1T")]
    [InlineData(1e15, false, "1AA")]
    [InlineData(2.5e18, false, "2.5AB")]
    [InlineData(-12340, false, "-12.34K")]
    public void FormatNumberHasBandsAndSuffixes(double value, bool canFloat, string expected)
    {
        Assert.Equal(expected, GameUtil.FormatNumber(value, canFloat));
    }

    [Fact]
    public void CostRisesPerPurchaseAndTakesTheDiscount()
    {
        var config = GameConfig.Shared;
        Assert.Equal(100, config.GetCostMoney("Cat1_1"));
        Assert.Equal(501.8, config.GetCostMoney("Cat1_1", 10, false), 1);
        // The discounted price is 80% of the full one: 501.8 × 0.8 = 401.44, checked to one
        // decimal.
        Assert.Equal(401.4, config.GetCostMoney("Cat1_1", 10, true), 1);
        Assert.True(config.GetCostMoney("Cat1_2") > config.GetCostMoney("Cat1_1", 5, false));
    }

    [Fact]
    public void ExpAboveTheLastLevelKeepsTheLastRequirement()
    {
        // The requirement at level 150 is held equal to the one at 99.
        Assert.Equal(GameConfig.Shared.RequireExp(99), GameConfig.Shared.RequireExp(150));
        Assert.True(GameConfig.Shared.RequireExp(2) > GameConfig.Shared.RequireExp(1));
    }

    [Fact]
    public void DogChainGivesIdsAndIndexes()
    {
        var config = GameConfig.Shared;
        Assert.Equal("Cat1_1", config.GetDogID(StageType.Normal, 0));
        Assert.Equal("Cat1_4", config.GetDogID(StageType.Normal, 3));
        // The index is the number after the underscore minus one. An unknown id gives -1, and
        // index 11's Next is None, which ends the chain.
        Assert.Equal(11, config.GetDogIndex("Cat1_12"));
        Assert.Equal(-1, config.GetDogIndex("Cat9_1"));
        Assert.Equal("None", config.DogConfigs[config.GetDogID(StageType.Normal, 11)].Next);
    }

    [Theory]
    [InlineData(new string[0], 1, 4)]
    [InlineData(new[] { "IAP_double1" }, 2, 6)]
    [InlineData(new[] { "IAP_double1", "IAP_double2" }, 4, 10)]
    [InlineData(new[] { "IAP_double1", "IAP_double2", "IAP_double3" }, 8, 18)]
    [InlineData(new[] { "IAP_double2", "IAP_double3" }, 1, 4)]
    [InlineData(new[] { "IAP_double1", "IAP_double3" }, 2, 6)]
    public void PacksCountOnlyInOrder(string[] bought, int multiple, int hours)
    {
        new Play();
        foreach (var pack in bought) PlayerPrefs.SetInt(pack, 1);
        Assert.Equal(multiple, GameConfig.GetProfitMultiple(StageType.Normal));
        Assert.Equal(hours, GameConfig.Shared.GetMaxAwayHours(GameState.CreateDefault()));
        Assert.Equal(GameConfig.Shared.DogConfigs["Cat1_3"].Profit * multiple, GameConfig.Shared.GetProfit("Cat1_3", StageType.Normal));
    }

    [Fact]
    public void TrackGoesOnceRoundInItsLapTimeAndRefusesAPointOffIt()
    {
        // With a 10 s lap, fifty 0.1 s steps make half a lap, from (-440, 0) facing 270 to (440,
        // 0) facing 90, and fifty more bring it back. From the right end, 2.5 s is a quarter lap,
        // ending at (0, -740). A point off the track gives null.
        var pos = new PosAndAngle(-440, 0, 270);
        for (int i = 0; i < 50; i++) pos = GameConfig.CalculatePosAndAngle(pos, 0.1f, 10);
        Assert.Equal(440, pos.Position.x, 2);
        Assert.Equal(0, pos.Position.y, 1);
        Assert.Equal(90, pos.Angle, 2);
        for (int i = 0; i < 50; i++) pos = GameConfig.CalculatePosAndAngle(pos, 0.1f, 10);
        Assert.Equal(-440, pos.Position.x, 2);
        Assert.Equal(0, pos.Position.y, 1);
        pos = GameConfig.CalculatePosAndAngle(new PosAndAngle(440, 0, 90), 2.5f, 10);
        Assert.Equal(0, pos.Position.x, 1);
        Assert.Equal(-740, pos.Position.y, 1);
        Assert.Null(GameConfig.CalculatePosAndAngle(new PosAndAngle(-200, 0, 0), 0.1f, 10));
    }
}
