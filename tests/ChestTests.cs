/*
 * Plays the example as a user would, through scripted commands, and checks what each look shows
 * about chests. It covers the tutorial's starter chest, unlock timers, cutting a timer short with
 * diamonds or an ad, the rewards of opening, the store's chest, debug drops, and the notifications
 * scheduled when the app goes to the background. Game.Run plays a list of commands and Game.Looks
 * splits the output it prints. Game.Shown reads one named element's text from a look; the tests
 * expect null where the element is not on screen and "[disabled]" for a disabled button.
 */
using Xunit;

// Chests as a user meets them in the example: the starter chest, unlocking, opening, the store's
// chest, debug drops and notifications.
public class ChestTests
{
    [Fact]
    public void TheTutorialPlacesTheStarterChestOnlyOnAFirstStart()
    {
        // A new data directory makes this run a first start. The later run in the same directory
        // is not a first start, so the tutorial must not complete again.
        string data = Game.NewDataDir();
        var looks = Game.Looks(Game.RunIn(data, "wait 2.5", "look", "wait 1", "click ChestStarterKitChest"));
        Assert.DoesNotContain("Tutorial:Completed", looks[0]);
        Assert.Contains("GameAnalytics design: Tutorial:Completed", looks[1]);
        Assert.DoesNotContain("Not found", looks[1]);
        string later = Game.RunIn(data, "wait 5");
        Assert.DoesNotContain("Tutorial:Completed", later);
    }

    [Fact]
    public void UnlockStartsATimerShownInTheSlotAndThePreview()
    {
        var looks = Game.Looks(Game.Run(Game.LockedChest().Then(
            "click ChestLevel_1", "look", "click UnlockButton", "wait 1", "look")));
        // Before unlocking, the slot reads UNLOCK 0.5H and no timer is shown. One second after
        // unlocking starts, the timer has counted down from 00:30:00, so it reads 00:29:5x in both
        // the preview and the slot.
        Assert.Equal("UNLOCK 0.5H", Game.Shown(looks[1], "UnlockText"));
        Assert.Null(Game.Shown(looks[1], "InfoTimer"));
        Assert.Matches("^00:29:5\\d$", Game.Shown(looks[2], "ChestPreviewMenu/InfoPanel/InfoTimer"));
        Assert.Matches("^00:29:5\\d$", Game.Shown(looks[2], "ChestPlace1/ChestTimer(Clone)"));
        Assert.Null(Game.Shown(looks[2], "UnlockText"));
    }

    [Fact]
    public void DiamondsOpenAnUnlockingChestAtOnce()
    {
        var looks = Game.Looks(Game.Run(Game.LockedChest().Then(
            "click ChestLevel_1", "click UnlockButton", "wait 0.1", "look", "click OpenWithDiamondsButton", "look", "click ChestPreviewMenu")));
        // One diamond per started 10 minutes of the 30 left.
        Assert.Equal("3", Game.Shown(looks[1], "DiamondsCount"));
        Assert.Contains("GameAnalytics design: Chest:OpenWithDiamonds", looks[1]);
        // Paying takes exactly those three diamonds off the HUD count.
        Assert.Equal(int.Parse(Game.Shown(looks[1], "HUD/Diamonds")) - 3, int.Parse(Game.Shown(looks[2], "HUD/Diamonds")));
        Assert.Contains("GameAnalytics design: Chest:Openned:Level_1", looks[2]);
    }

    [Fact]
    public void AWatchedAdTakesTwentyMinutesOffAndTheNextAdLoads()
    {
        var looks = Game.Looks(Game.Run(Game.LockedChest().Then(
            "click ChestLevel_1", "click UnlockButton", "look", "click SkipWithADButton", "wait 0.1", "look")));
        // The ad button keeps its label after an ad, ready for the next one. Twenty minutes off
        // thirty leaves about ten, which reads 00:09:5x once a few seconds have passed.
        Assert.Equal("SKIP 20 MIN", Game.Shown(looks[1], "SkipWithADButton/Label"));
        Assert.Contains("Rewarded video shown", looks[1]);
        Assert.Contains("GameAnalytics design: Chest:SkipWithAd", looks[1]);
        Assert.Matches("^00:09:5\\d$", Game.Shown(looks[2], "InfoTimer"));
        Assert.Equal("SKIP 20 MIN", Game.Shown(looks[2], "SkipWithADButton/Label"));
    }

    [Fact]
    public void OpeningPaysAndClosingEarlyDealsTheRestIntoTheWorkshop()
    {
        string output = Game.Run(
            "wait 4", "look", "click ChestStarterKitChest", "click ChestPreviewMenu", "wait 1", "look",
            "click CloseButton", "click ChestStarterKitChest", "click StoreButton", "click WorkshopButton",
            "click Turret", "look", "click Crossbow", "look");
        var looks = Game.Looks(output);
        Assert.Contains("GameAnalytics design: Chest:Openned:StarterKitChest", looks[1]);
        // 250 money times 0.8 to 1.15, 5 diamonds times 0.9 to 1.2, and 2 gears.
        Assert.InRange(int.Parse(Game.Shown(looks[2], "HUD/Money")), 200, 288);
        Assert.InRange(int.Parse(Game.Shown(looks[2], "HUD/Diamonds")), 4, 6);
        Assert.Equal("0/2", Game.Shown(looks[2], "HUD/Gears"));
        // Opening saves the game to save_data_1.sd and empties the starter chest's slot.
        Assert.Contains("save_data_1.sd", looks[2]);
        Assert.Contains("Not found: ChestStarterKitChest", looks[2]);
        // Both Turret and Crossbow then show a build price of 100, with no element missing in
        // either look.
        Assert.Equal("100", Game.Shown(looks[3], "BuildButton/Price"));
        Assert.Equal("100", Game.Shown(looks[4], "BuildButton/Price"));
        Assert.DoesNotContain("Not found", looks[3] + looks[4]);
    }

    [Fact]
    public void TheStoresChestCostsDiamondsAndOpensWithoutACloseButton()
    {
        var looks = Game.Looks(Game.Run(
            "wait 4", "click InAppButton", "look", "click CloseButton", "click WoohoooButton", "click WoohoooButton",
            "click InAppButton", "click BuyChestButton", "look", "click ChestPreviewMenu", "wait 1", "look"));
        // The chest button is disabled at first. After the later purchase, the HUD shows 0
        // diamonds.
        Assert.Equal("[disabled]", Game.Shown(looks[1], "BuyChestButton"));
        Assert.Equal("0", Game.Shown(looks[2], "HUD/Diamonds"));
        // The store's chest opens with no close button and no unlock text, and it is logged as
        // Store_1.
        Assert.Null(Game.Shown(looks[2], "CloseButton/Label"));
        Assert.Null(Game.Shown(looks[2], "UnlockText"));
        Assert.Contains("GameAnalytics design: Chest:Openned:Store_1", looks[2]);
    }

    [Fact]
    public void DebugDropsOpenChestsWhileASlotIsFree()
    {
        var looks = Game.Looks(Game.Run(
            "wait 4", "click DropChestButton", "click ChestLevel_1", "look", "click ChestPreviewMenu", "click CloseButton",
            "click DropChestButton", "click DropChestButton", "click DropChestButton", "click DropChestButton"));
        // A debug drop spawns a Level_1 chest that opens without any unlocking.
        Assert.Contains("GameAnalytics design: Chest:Spawn:Level_1", looks[0]);
        Assert.Null(Game.Shown(looks[1], "UnlockText"));
        Assert.Contains("GameAnalytics design: Chest:Openned:Level_1", looks[1]);
        // With the starter chest, two more drops fill the three slots.
        Assert.Equal(2, Game.Count(looks[1], "GameAnalytics design: Chest:Spawn:Level_1"));
        // Once no slot is free, a further drop logs that there is no empty space.
        Assert.Contains("No empty spaces", looks[1]);
    }

    [Fact]
    public void TheBackgroundSchedulesChestNotificationsAndComingBackCancelsThem()
    {
        var looks = Game.Looks(Game.Run(Game.LockedChest().Then(
            "look", "pause", "resume", "look", "click ChestLevel_1", "click UnlockButton", "click CloseButton", "pause", "resume")));
        // Going to the background while a chest waits locked schedules a 300 s reminder to start
        // opening it. Unlocking replaces that reminder with a notice for when the chest will be
        // open, about 1790 s away. Each time the app comes back, the one pending notification is
        // cancelled.
        Assert.Contains("Notification scheduled: Chest opening - It seems you forgot to start opening the chest in 300 s", looks[1]);
        Assert.Contains("Notifications cancelled: 1", looks[1]);
        Assert.Matches("Notification scheduled: Chest opened - Chest opened! in 179\\d s", looks[2]);
        Assert.DoesNotContain("Chest opening", looks[2]);
        Assert.Contains("Notifications cancelled: 1", looks[2]);
    }
}
