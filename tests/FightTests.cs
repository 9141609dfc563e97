/*
 * Plays fights from the example through scripted commands and checks the ragdoll's HP, sounds,
 * analytics and HUD in each look. Game.Fight and Game.LockedChest give command lists, Then appends
 * more commands to them, and Game.Hp reads the shown health. Damage checks use remainders: the HP
 * lost from the start value must be a multiple of one hit, which is 4 for the turret, 6 for the
 * cannon and 8 for the crossbow. Expected start values come from the health formula in the
 * comments: 53 is 50 plus 3 for the starter chest.
 */
using System.Text.RegularExpressions;
using Xunit;

// The fight, as a user plays it from the example: each weapon class, death, rewards, combo, streak.
public class FightTests
{
    [Fact]
    public void PlayPausesAndResumesTheFight()
    {
        var looks = Game.Looks(Game.Run(Game.Fight("Turret").Then(
            "wait 0.1", "look", "click PlayButton", "look", "wait 3", "look", "click PlayButton", "wait 3", "look")));
        // 50 + 0 kills / 2 + 3 * 1 chest, with no streak and a kill rate of a half.
        Assert.Equal(53, Game.Hp(looks[1]));
        // While the fight is paused, HP holds and the turret fires no shot. After resuming, HP
        // drops.
        Assert.Equal(Game.Hp(looks[2]), Game.Hp(looks[3]));
        Assert.Equal(0, Game.Count(looks[2], "Sound: TurretShot"));
        Assert.True(Game.Hp(looks[4]) < Game.Hp(looks[3]));
    }

    [Fact]
    public void TurretFiresBurstsUpToItsMaxShots()
    {
        string output = Game.Run(Game.Fight("Turret").Then("wait 1.5", "look", "wait 15", "look"));
        var looks = Game.Looks(output);
        // Four shots land within 1.5 s, and the turret stops at 12 shots over the whole run. The
        // HP range shows at least one hit and a ragdoll still alive.
        Assert.Equal(4, Game.Count(looks[0], "Sound: TurretShot"));
        Assert.Equal(12, Game.Count(output, "Sound: TurretShot"));
        Assert.InRange(Game.Hp(looks[2]), 5, 49);
        Assert.Equal(0, (53 - Game.Hp(looks[2])) % 4);
    }

    [Fact]
    public void CannonShellsHitTheRagdoll()
    {
        string output = Game.Run(Game.Fight("Cannon").Then("wait 6", "look"));
        Assert.Contains("Sound: CannonShot", output);
        // The HP lost from 56 must be a whole number of 6-damage shells, and at least one must
        // have hit.
        Assert.Equal(0, (56 - Game.Hp(output)) % 6);
        Assert.True(Game.Hp(output) < 56);
    }

    [Fact]
    public void CrossbowArrowsHitTheRagdoll()
    {
        string output = Game.Run(Game.Fight("Crossbow").Then("wait 4", "look"));
        Assert.Contains("Sound: CrossbowShot", output);
        Assert.True(Game.Hp(output) < 53);
        Assert.Equal(0, (53 - Game.Hp(output)) % 8);
    }

    [Fact]
    public void LaserDamagesInTicksWhileItsTargetIsInRange()
    {
        // Ticks at 0, 0.2, 0.4, 0.6 and 0.8 s deal 15. The range allows 12 in case the last tick
        // has not landed yet.
        var looks = Game.Looks(Game.Run(Game.Fight("Laser").Then("wait 1", "look")));
        Assert.Contains("Sound: LaserShot", looks[0]);
        // 3 damage every 0.2 s, the first tick at once.
        Assert.InRange(56 - Game.Hp(looks[1]), 12, 15);
    }

    [Fact]
    public void MineExplodesOnceAndIsBackAfterARestart()
    {
        var looks = Game.Looks(Game.Run(Game.Fight("Mine").Then(
            "wait 3", "look", "click RestartButton", "click PlayButton", "wait 3", "look")));
        // After Restart and a new Play, the mine explodes once more and the new ragdoll reads 36.
        Assert.Equal(1, Game.Count(looks[0], "Sound: MineExplosion"));
        Assert.Equal(36, Game.Hp(looks[1]));
        Assert.Equal(1, Game.Count(looks[1], "Sound: MineExplosion"));
    }

    [Fact]
    public void SpringboardJumpsUseCountTimesAndDealsNoDamage()
    {
        string output = Game.Run(Game.Fight("Springboard").Then("wait 8", "look"));
        // Two jumps in eight seconds with HP still at 56: the springboard only pushes and deals no
        // damage.
        Assert.Equal(2, Game.Count(output, "Sound: SpringboardShot"));
        Assert.Equal(56, Game.Hp(output));
    }

    [Fact]
    public void DeathPaysARewardAndContinueSpawnsTheNextRagdoll()
    {
        var looks = Game.Looks(Game.Run(Game.Fight("Turret", "Crossbow").Then(
            "look", "wait 20", "look", "click ContinueButton", "wait 0.1", "look")));
        // The death is logged with 53, and the result screen shows HP 0.
        Assert.Contains("GameAnalytics design: RagdollDie 53", looks[1]);
        Assert.Equal("HP 0", Game.Shown(looks[2], "HealthText"));
        int money = int.Parse(Game.Shown(looks[2], "MoneyReward/Amount"));
        int combo = int.Parse(Game.Shown(looks[2], "ComboBonus/ComboMoney"));
        Assert.Matches("^COMBO x\\d+$", Game.Shown(looks[2], "ComboCount"));
        // The first reward holds the 5 starter diamonds, and one more at a 5% chance.
        int diamonds = int.Parse(Game.Shown(looks[2], "DiamondsReward/Amount"));
        Assert.InRange(diamonds, 5, 6);
        // Continuing adds the money reward plus the combo bonus to the HUD money, and adds the
        // diamond reward to the HUD diamonds.
        Assert.Equal(int.Parse(Game.Shown(looks[1], "HUD/Money")) + money + combo, int.Parse(Game.Shown(looks[3], "HUD/Money")));
        Assert.Equal(int.Parse(Game.Shown(looks[1], "HUD/Diamonds")) + diamonds, int.Parse(Game.Shown(looks[3], "HUD/Diamonds")));
        // One kill and a streak of one: 53 * 1.05.
        Assert.Equal("HP 56", Game.Shown(looks[3], "HealthText"));
    }

    [Fact]
    public void HitsCountUpTheComboAndTheBestIsKept()
    {
        string data = Game.NewDataDir();
        // The pause at the end of the first run, in a kept data directory, comes before the second
        // run shows the same BEST text without fighting.
        var looks = Game.Looks(Game.RunIn(data, Game.Fight("Turret").Then("wait 1.5", "look", "wait 20", "look", "pause")));
        // During the first burst the combo reads x1 to x4. After the fight it reads BEST with a
        // number.
        Assert.Matches("^x[1-4]$", Game.Shown(looks[1], "ComboText"));
        Assert.Matches("^BEST \\d+$", Game.Shown(looks[2], "ComboText"));
        string best = Game.Shown(looks[2], "ComboText");
        Assert.Equal(best, Game.Shown(Game.RunIn(data, "click PlayButton", "look"), "ComboText"));
    }

    [Fact]
    public void EveryFifthKillInARowDropsAChest()
    {
        string output = Game.Run(Game.LockedChest());
        // Five deaths make one streak of five, logged once, which drops exactly one Level_1 chest
        // with its drop sound.
        Assert.Equal(5, Regex.Matches(output, "RagdollDie ").Count);
        Assert.Equal(1, Game.Count(output, "GameAnalytics design: 5KillsInARow"));
        Assert.Equal(1, Game.Count(output, "GameAnalytics design: Chest:Spawn:Level_1"));
        Assert.Contains("Sound: ChestDrop", output);
    }

    [Fact]
    public void RestartStopsTheGameAndPlayStartsANewOne()
    {
        var looks = Game.Looks(Game.Run(Game.Fight("Turret").Then(
            "wait 1", "look", "click RestartButton", "look", "click PlayButton", "look")));
        // Restart stops the game: the restart button and the health text go away, and the store
        // button reads BUILD.
        Assert.NotNull(Game.Shown(looks[1], "RestartButton/Label"));
        Assert.Contains("GameAnalytics design: Game:Stopped", looks[1]);
        Assert.Null(Game.Shown(looks[2], "RestartButton/Label"));
        Assert.Null(Game.Shown(looks[2], "HealthText"));
        Assert.Equal("BUILD", Game.Shown(looks[2], "StoreButton/Label"));
        Assert.Contains("GameAnalytics design: Game:Started", looks[2]);
        // A second start with no kill lowers the kill rate to 9 of 20: 53 * 0.96.
        Assert.Equal("HP 51", Game.Shown(looks[3], "HealthText"));
    }
}
