/*
 * Runs the built example as a child process through Game and reads its printed looks. The tests
 * cover an unpaid diamond purchase, the volume and a saved game surviving a restart, a tampered
 * save, reset, the screenshot key and the debug money button. Tests that need a second start reuse
 * one data folder through RunIn.
 */
using System.IO;
using Xunit;

// The store, settings, saves, reset, screenshots and debug tools as a user meets them in the example.
public class GameDataTests
{
    [Fact]
    public void ADiamondPurchaseAnswersUnpaidAndSaysSo()
    {
        // Looks splits the output at each look, so looks[1] also holds what the purchase click
        // printed before the next look; the warning is found there. The button itself prints no
        // value; only its Label child does.
        var looks = Game.Looks(Game.Run("click InAppButton", "look", "click diamonds_300", "look", "click OKButton", "look"));
        Assert.Null(Game.Shown(looks[1], "diamonds_300"));
        Assert.Equal("300 Diamonds", Game.Shown(looks[1], "diamonds_300/Label"));
        Assert.Contains("Warning: PURCHASE FAILED (1)", looks[1]);
        // looks[2] shows the failure popup and no diamonds added. After OK, looks[3] still shows
        // the store.
        Assert.Equal("PURCHASE FAILED", Game.Shown(looks[2], "NotifictionPopupMenu/Message"));
        Assert.Equal("0", Game.Shown(looks[2], "HUD/Diamonds"));
        Assert.Equal("300 Diamonds", Game.Shown(looks[3], "diamonds_300/Label"));
    }

    [Fact]
    public void TheVolumeSliderIsStoredAndShownOnTheNextStart()
    {
        string data = Game.NewDataDir();
        // Pressing at that screen point moves the slider from 0 to -20, and a second start on the
        // same folder reads -20 back.
        string first = Game.RunIn(data, "click ConfigButton", "look", "mouse 485 740", "down", "up", "look");
        var looks = Game.Looks(first);
        Assert.Equal("0", Game.Shown(looks[1], "VolumeSlider"));
        Assert.Equal("-20", Game.Shown(looks[2], "VolumeSlider"));
        Assert.Equal("-20", Game.Shown(Game.RunIn(data, "click ConfigButton", "look"), "VolumeSlider"));
    }

    [Fact]
    public void ASavedGameComesBackOnTheNextStart()
    {
        string data = Game.NewDataDir();
        // The first run ends with a pause after unlocking the chest. The second start's first look
        // must show the same money, gears and diamonds.
        var saved = Game.Looks(Game.RunIn(data, Game.LockedChest().Then(
            "click ChestLevel_1", "click UnlockButton", "click CloseButton", "look", "pause")));
        var loaded = Game.Looks(Game.RunIn(data,
            "look", "click StoreButton", "mouse 200 250", "down", "up", "look", "click DoneButton", "click PlayButton", "look"));
        foreach (var value in new[] { "HUD/Money", "HUD/Gears", "HUD/Diamonds" })
        {
            Assert.Equal(Game.Shown(saved[1], value), Game.Shown(loaded[1], value));
        }
        // The unlock timer reads just under 30 minutes, so the chest's remaining time survived the
        // restart.
        Assert.Matches("^00:29:5\\d$", Game.Shown(loaded[1], "ChestTimer(Clone)"));
        // The turret stands where it was built.
        Assert.Equal("MOVE", Game.Shown(loaded[2], "MoveButton/Label"));
        // 5 kills, 2 chests and 12 kills in the last 20 games: (50 + 2 + 6) * 1.08.
        Assert.Equal("HP 63", Game.Shown(loaded[3], "HealthText"));
        // A new game's best combo would be 0.
        Assert.Matches("^BEST [1-9]\\d*$", Game.Shown(loaded[3], "ComboText"));
    }

    [Fact]
    public void ASaveWithAWrongHashIsPassedOverForTheOlderOne()
    {
        string data = Game.NewDataDir();
        // Two presses of Woohooo, each followed by a pause, leave 20000 money in save_data_1 and
        // 10000 in the older slot.
        Game.RunIn(data, "click WoohoooButton", "pause", "resume", "click WoohoooButton", "pause");
        string newest = Path.Combine(data, "save_data_1.sd");
        // Changing the number without its hash makes the loader report WrongSaveFileHash and load
        // the older save's 10000.
        File.WriteAllText(newest, File.ReadAllText(newest).Replace("\"Money\":20000", "\"Money\":99999"));
        string output = Game.RunIn(data, "look");
        Assert.Contains("GameAnalytics design: SaveLoad:WrongSaveFileHash", output);
        Assert.Equal("10000", Game.Shown(output, "HUD/Money"));
    }

    [Fact]
    public void ResetClearsTheGameButKeepsDiamondsAndTheTutorialComesAgain()
    {
        // looks[1] follows Woohooo, looks[2] the reset, looks[3] the workshop after the Crossbow
        // is asked for, and looks[4] the new fight.
        var looks = Game.Looks(Game.Run(Game.Fight("Turret", "Crossbow").Then(
            "wait 20", "click ContinueButton", "click RestartButton", "click WoohoooButton", "look",
            "click ConfigButton", "click ResetButton", "look", "wait 1", "click StoreButton", "click WorkshopButton",
            "click Crossbow", "look", "click CloseButton", "click DoneButton", "click PlayButton", "look")));
        Assert.Contains("GameAnalytics design: Game:Reseted", looks[1]);
        // Money and gears are zero while diamonds keep their earlier value. The config menu is
        // closed, the tutorial runs again, and the old Crossbow is gone from the workshop.
        Assert.Equal("0", Game.Shown(looks[2], "HUD/Money"));
        Assert.Equal("0/0", Game.Shown(looks[2], "HUD/Gears"));
        Assert.Equal(Game.Shown(looks[1], "HUD/Diamonds"), Game.Shown(looks[2], "HUD/Diamonds"));
        Assert.Null(Game.Shown(looks[2], "ConfigMenu/VolumeSlider"));
        Assert.Contains("GameAnalytics design: Tutorial:Completed", looks[2]);
        Assert.Contains("Not found: Crossbow", looks[2]);
        Assert.Null(Game.Shown(looks[3], "ChestTimer(Clone)"));
        // No kills and a fresh kill rate again, with the new starter chest: 53.
        Assert.Equal("HP 53", Game.Shown(looks[4], "HealthText"));
    }

    [Fact]
    public void KeyOSavesAScreenshot()
    {
        string data = Game.NewDataDir();
        // Key O writes one PNG into the data folder's screenshots directory and prints that file's
        // full path.
        string output = Game.RunIn(data, "key O");
        var files = Directory.GetFiles(Path.Combine(data, "screenshots"), "*.png");
        Assert.Single(files);
        Assert.Contains("Screenshot saved at " + files[0], output);
    }

    [Fact]
    public void WoohoooAddsMoneyGearsAndDiamonds()
    {
        // One press gives 10000 money, 15 diamonds and five gears, none of them used.
        string output = Game.Run("click WoohoooButton", "look");
        Assert.Equal("10000", Game.Shown(output, "HUD/Money"));
        Assert.Equal("0/5", Game.Shown(output, "HUD/Gears"));
        Assert.Equal("15", Game.Shown(output, "HUD/Diamonds"));
    }
}
