/*
 * Checks the arithmetic in WeaponParams for experience, combining, selling and parameter growth,
 * using objects built in memory by Params with no scene.
 */
using Xunit;

// The workshop's rules: experience per level, combining, selling and parameter growth.
public class WeaponParamsTests
{
    /// <summary>
    /// Builds params with a grade and a level, adding each (type, value) pair as a parameter.
    /// </summary>
    static WeaponParams Params(int grade, int level = 0, params (ParameterType Type, float Value)[] parameters)
    {
        var p = new WeaponParams { Grade = grade, Level = level };
        foreach (var (type, value) in parameters)
        {
            p.Parameters.Add(new WeaponParameter(type, value));
        }
        return p;
    }

    [Theory]
    [InlineData(3, 576)]
    [InlineData(25, 25600)]
    public void LevelExperienceGrowsWithTheSquareAndStopsAtMaxLevel(int level, int experience)
    {
        Assert.Equal(experience, Params(1).GetLevelExp(level));
    }

    /// <summary>
    /// The large case shows that experience far past the top still reads as level 20.
    /// </summary>
    [Theory]
    [InlineData(576, 3)]
    [InlineData(1000000, 20)]
    public void LevelByExperienceInvertsLevelExperienceUpToMaxLevel(int experience, int level)
    {
        Assert.Equal(level, Params(1).GetLevelByExperience(experience));
    }

    [Fact]
    public void CombinePriceAndExperienceComeFromTheOtherWeaponsGradeAndLevel()
    {
        var target = Params(2);
        Assert.Equal(73, target.GetExperinceWithCombine(Params(1, 2)));
        Assert.Equal(1039, target.GetCombinePrice(Params(1, 2)));
    }

    [Fact]
    public void SellPriceGrowsWithGradeAndLevel()
    {
        Assert.Equal(425, Params(1, 2).GetSellPrice());
    }

    [Fact]
    public void ParametersGrowFromTheCurrentLevelAndOthersStay()
    {
        var p = Params(2, 2, (ParameterType.Damage, 10), (ParameterType.Delay, 0.5f));
        // 16.9 is 10 × 1.3 × 1.3, two steps from level 2 to level 4. Delay stays at 0.5, and a
        // parameter that was never added reads as 0.
        Assert.Equal(16.9f, p.GetParameterValueForLevel(ParameterType.Damage, 4), 3);
        Assert.Equal(0.5f, p.GetParameterValueForLevel(ParameterType.Delay, 4));
        Assert.Equal(0f, p.GetParameterValueForLevel(ParameterType.Force, 4));
        Assert.Equal(0f, p.GetParameter(ParameterType.Force));
    }

    [Fact]
    public void CombineAddsExperienceRaisesLevelAndScalesParameters()
    {
        var p = Params(2, 0, (ParameterType.Damage, 10), (ParameterType.CooldownTime, 2), (ParameterType.Delay, 0.5f));
        // Combining with a grade 2, level 1 weapon takes experience from 0 to 109 and the level to
        // 1. Damage grows once (10 × 1.3 = 13), CooldownTime drops from 2 to 1.9, and Delay is
        // unchanged.
        p.Combine(Params(2, 1));
        Assert.Equal(109, (int)p.Experience);
        Assert.Equal(1, (int)p.Level);
        Assert.Equal(13f, p.GetParameter(ParameterType.Damage), 3);
        Assert.Equal(1.9f, p.GetParameter(ParameterType.CooldownTime), 3);
        Assert.Equal(0.5f, p.GetParameter(ParameterType.Delay));
    }

    [Fact]
    public void CombineWithoutALevelUpKeepsParameters()
    {
        var p = Params(2, 0, (ParameterType.Damage, 10));
        // The grade 1, level 2 weapon from the price test leaves p at level 0, so Damage stays at
        // 10.
        p.Combine(Params(1, 2));
        Assert.Equal(0, (int)p.Level);
        Assert.Equal(10f, p.GetParameter(ParameterType.Damage));
    }
}
