/*
 * Drives the game through scripted commands and checks the text it prints. Each test extends a
 * shared start sequence with clicks, presses, mouse moves, waits and looks, runs it with Game.Run
 * and splits the output with Game.Looks. Going by the indices used, looks[n] holds everything from
 * the nth look up to the next one, so events caused after a look are checked in that look's
 * snapshot, and looks[0] holds what came before the first look. Game.Shown reads the text at one
 * path in a snapshot, and the tests read "[disabled]" there as a disabled control.
 */
using Xunit;

// The workshop and edit mode as a user meets them in the example.
public class WorkshopTests
{
    /// <summary>
    /// Opens the starter chest, then the store and the workshop; every test except the combine test
    /// starts from this sequence.
    /// </summary>
    static readonly string[] Workshop = Game.StarterChest.Then("click StoreButton", "click WorkshopButton");

    [Fact]
    public void TheWorkshopListsOwnedWeaponsAndASelectionFillsThePreview()
    {
        // Two looks give looks[1] after selecting the turret and looks[2] after selecting the
        // crossbow.
        var looks = Game.Looks(Game.Run(Workshop.Then("click Turret", "look", "click Crossbow", "look")));
        Assert.Equal("LEVEL 0", Game.Shown(looks[1], "PreviewLevel/Container/Level"));
        // Damage, max shots, cooldown and range: the turret's visible parameters.
        Assert.Equal(4, System.Text.RegularExpressions.Regex.Matches(looks[1], "PreviewParameter\\(Clone\\)/Value: ").Count);
        Assert.Contains("PreviewParameter(Clone)/Value: 12", looks[1]);
        Assert.Equal("100", Game.Shown(looks[1], "BuildButton/Price"));
        Assert.Equal("1", Game.Shown(looks[1], "BuildButton/Gears"));
        // BuildButton is not reported as "[disabled]" here, unlike DoneButton in edit mode.
        Assert.Null(Game.Shown(looks[1], "BuildButton"));
        Assert.Contains("PreviewParameter(Clone)/Value: 8", looks[2]);
    }

    [Fact]
    public void BuildLeavesTheWeaponUnbuiltAtTheSpawnPointInEditMode()
    {
        // The first look records the money before building, so looks[2] can show that Build itself
        // charged nothing.
        var looks = Game.Looks(Game.Run(Workshop.Then(
            "look", "click Turret", "click BuildButton", "look", "at WeaponSpawnPosition", "down", "up", "look")));
        Assert.Null(Game.Shown(looks[2], "BuildButton/Price"));
        Assert.Equal(Game.Shown(looks[1], "HUD/Money"), Game.Shown(looks[2], "HUD/Money"));
        Assert.Equal("[disabled]", Game.Shown(looks[2], "DoneButton"));
        Assert.Equal("[disabled]", Game.Shown(looks[2], "WorkshopButton"));
        Assert.Equal("MOVE", Game.Shown(looks[3], "MoveButton/Label"));
    }

    [Fact]
    public void ExchangeCoversTheShortfallWithDiamondsAndTheCombineGoesOn()
    {
        var looks = Game.Looks(Game.Run(Workshop.Then(
            "look", "click Turret", "press Crossbow", "mouse 360 280", "mouse 360 940", "up", "look", "click ExchangeButton", "look")));
        // These amounts are read before the combine, so the expected shortfall is worked out from
        // them: with 500 money it would be 148 and still cost one diamond.
        int money = int.Parse(Game.Shown(looks[1], "HUD/Money"));
        int diamonds = int.Parse(Game.Shown(looks[1], "HUD/Diamonds"));
        // Combining the crossbow costs 648: one diamond per started 1500 of the shortfall.
        Assert.Equal((648 - money).ToString(), Game.Shown(looks[2], "ExchangeDiamondsPopupMenu/MoneyAmount"));
        Assert.Equal("1", Game.Shown(looks[2], "ExchangeDiamondsPopupMenu/DiamondsAmount"));
        Assert.Contains("GameAnalytics design: Weapon:Combined:Turret", looks[2]);
        // The exchange spends all the money plus the diamond, leaving zero.
        Assert.Equal("0", Game.Shown(looks[3], "HUD/Money"));
        Assert.Equal((diamonds - 1).ToString(), Game.Shown(looks[3], "HUD/Diamonds"));
    }

    [Fact]
    public void PlacingChargesOnAFreeSpotAndAnOverlapSendsTheWeaponBack()
    {
        // Both weapons are built at the same point, 200,250, so the second placement has to be
        // resolved before DoneButton is enabled.
        string output = Game.Run(Workshop.Then(Game.Build("Turret", 200, 250)).Then(Game.Build("Crossbow", 200, 250)).Then(
            "look", "at WeaponSpawnPosition", "down", "up", "click MoveButton", "mouse 520 250", "down", "up", "look",
            "mouse 200 250", "down", "up", "click MoveButton", "mouse 520 250", "down", "up",
            "mouse 200 250", "down", "up", "look", "click MoveButton", "mouse 360 250", "down", "up",
            "mouse 360 250", "down", "up", "look", "click DoneButton", "look"));
        var looks = Game.Looks(output);
        // Both builds log the event, but only the first shows up before the first look.
        Assert.Equal(2, Game.Count(output, "GameAnalytics design: Weapon:Build:1"));
        Assert.Equal(1, Game.Count(looks[0], "GameAnalytics design: Weapon:Build:1"));
        Assert.Equal("[disabled]", Game.Shown(looks[1], "DoneButton"));
        Assert.Equal("2/2", Game.Shown(looks[2], "HUD/Gears"));
        Assert.Null(Game.Shown(looks[2], "DoneButton"));
        // The turret dropped on the crossbow went back, then moved to the middle for free.
        Assert.Equal("MOVE", Game.Shown(looks[3], "MoveButton/Label"));
        Assert.Equal("MOVE", Game.Shown(looks[4], "MoveButton/Label"));
        // Equal money before and after the overlap and the move means neither was charged.
        Assert.Equal(Game.Shown(looks[2], "HUD/Money"), Game.Shown(looks[4], "HUD/Money"));
        Assert.Equal("BUILD", Game.Shown(looks[5], "StoreButton/Label"));
    }

    [Fact]
    public void DestructSendsTheWeaponBackToTheWorkshopAndFreesItsGears()
    {
        // The destruct happens after the first look, so its sound appears in looks[1] while the
        // freed gear only shows in looks[2].
        var looks = Game.Looks(Game.Run(Workshop.Then(Game.Build("Turret", 200, 250)).Then(
            "look", "click WeaponsController/Turret", "click DestructButton", "look", "click WorkshopButton", "click Turret", "look")));
        Assert.Equal("1/2", Game.Shown(looks[1], "HUD/Gears"));
        Assert.Contains("Sound: WeaponDestruct", looks[1]);
        Assert.Equal("0/2", Game.Shown(looks[2], "HUD/Gears"));
        // The returned turret is offered again at its original build price of 100.
        Assert.Equal("100", Game.Shown(looks[3], "BuildButton/Price"));
    }

    [Fact]
    public void CombiningRaisesTheLevelAndParametersAndUsesUpTheOtherWeapon()
    {
        // StoreChest adds a Cannon, so the turret can be combined with it.
        var looks = Game.Looks(Game.Run(Game.StarterChest.Then(Game.StoreChest).Then(
            "click StoreButton", "click WorkshopButton", "look", "click Turret", "press Cannon", "mouse 360 280", "mouse 360 940",
            "wait 0.1", "look", "up", "look", "click Crossbow", "click Cannon", "look")));
        // The price, level step and parameter change are read while the cannon is still held over
        // the turret, before release.
        Assert.Equal("1195", Game.Shown(looks[2], "CombinePrice/Price"));
        Assert.Equal("+1", Game.Shown(looks[2], "IncreaseLevel"));
        Assert.Contains("PreviewParameter(Clone)/ChangeValue: +1.2", looks[2]);
        Assert.Contains("GameAnalytics design: Weapon:Combined:Turret", looks[2]);
        Assert.Contains("Sound: CombineWeapon", looks[2]);
        Assert.Equal(int.Parse(Game.Shown(looks[1], "HUD/Money")) - 1195, int.Parse(Game.Shown(looks[3], "HUD/Money")));
        Assert.Equal("LEVEL 1", Game.Shown(looks[3], "PreviewLevel/Container/Level"));
        Assert.Contains("PreviewParameter(Clone)/Value: 5.2", looks[3]);
        Assert.Equal("LEVEL 1", Game.Shown(looks[4], "Turret/LevelLabel/LevelText"));
        // The click on Cannon comes after the third look, so its absence is reported in looks[3].
        Assert.Contains("Not found: Cannon", looks[3]);
    }

    [Fact]
    public void SellingPaysThePriceAndRemovesTheWeapon()
    {
        var looks = Game.Looks(Game.Run(Workshop.Then(
            "look", "press Crossbow", "mouse 360 280", "mouse 620 140", "look", "up", "click Crossbow", "look")));
        // Dragging the crossbow to 620,140 brings up the sell price, and the release then sells it
        // for 215.
        Assert.Equal("SELL 215", Game.Shown(looks[2], "Trashcan/SellPrice/SellText"));
        Assert.Contains("GameAnalytics design: Weapon:Sold:Crossbow", looks[2]);
        Assert.Contains("Not found: Crossbow", looks[2]);
        Assert.Equal(int.Parse(Game.Shown(looks[1], "HUD/Money")) + 215, int.Parse(Game.Shown(looks[3], "HUD/Money")));
    }
}
