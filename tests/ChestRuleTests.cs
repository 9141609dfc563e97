/*
 * Calls the chest rules straight on the shared scene: how long an unlock takes, which weapon grade
 * a chest deals, and what happens when the user has too few diamonds to open a chest. The tests
 * belong to the Scene collection, so xUnit runs them one at a time. That matters because they all
 * share one scene and its singletons. For the same reason, each test stops the scene first and
 * then resets the chest controller or closes its menus at the end.
 */
using UnityEngine;
using Xunit;

// The rules under the chest jobs, called directly on the example's scene.
[Collection("Scene")]
public class ChestRuleTests
{
    static ChestController Chests
    {
        get { return MonoBehaviourSingleton<ChestController>.Instance; }
    }

    [Fact]
    public void AChestOpensOnlyOnceItsUnlockTimeHasPassed()
    {
        Scene.Stop();
        var chest = Chests.CreateChest(Chest.Grade.Level_1);
        Assert.False(chest.AvailableToOpen);
        chest.StartUnlocking();
        // A Level_1 chest unlocks in 30 minutes, which is 1800 s. The range allows a few seconds
        // to pass before the read.
        Assert.InRange(chest.OpenTimeLeftSeconds, 1795, 1800);
        Assert.False(chest.AvailableToOpen);
        // Skipping 20 of the 30 minutes leaves 600 s.
        chest.SkipMinutes(20);
        Assert.InRange(chest.OpenTimeLeftSeconds, 595, 600);
        chest.SkipMinutes(0);
        Assert.True(chest.AvailableToOpen);
        // A second argument of true makes a chest that can be opened at once, without unlocking
        // first.
        Assert.True(Chests.CreateChest(Chest.Grade.Level_2, true).AvailableToOpen);
        Chests.OnGameReset();
    }

    /// <summary>
    /// Returns the grade of the single weapon a chest deals for the given chances. The helper
    /// replaces the chest's chances, previews the chest and clicks the preview. It then runs the
    /// scene for one second so that the weapon preview holds the dealt weapon.
    /// </summary>
    static int DealtGrade(params Chest.ContentChances[] chances)
    {
        var chest = Chests.CreateChest(Chest.Grade.Level_1, true);
        chest.ItemsCount = 1;
        chest.Chances.Clear();
        chest.Chances.AddRange(chances);
        var menu = MenuController.Open<ChestPreviewMenu>();
        menu.PreviewChest(chest);
        menu.OnPointerClick(null);
        Scene.Run(1);
        int grade = menu.WeaponPreview.Weapon.Params.Grade;
        MenuController.CloseAll();
        return grade;
    }

    [Fact]
    public void TheRarestGradeIsRolledFirstAndGradeOneIsTheFallback()
    {
        Scene.Stop();
        // With chances of 1 and 0 the roll is certain, so the grade listed first, 3, wins. When
        // the only chance is zero, nothing is rolled and grade 1 is dealt.
        Assert.Equal(3, DealtGrade(new Chest.ContentChances { Chance = 1, WeaponGrade = 3 }, new Chest.ContentChances { Chance = 0, WeaponGrade = 2 }));
        Assert.Equal(1, DealtGrade(new Chest.ContentChances { Chance = 0, WeaponGrade = 3 }));
    }

    [Fact]
    public void TooFewDiamondsToOpenAChestOpenTheStore()
    {
        Scene.Stop();
        // Two diamonds is fewer than the three that a fresh 30-minute unlock costs. So the diamond
        // button opens the in-app store, leaves the diamonds at 2 and leaves the chest locked.
        Scene.Game.Diamonds = 2;
        Chests.OnGameReset();
        Scene.Run(0.1f);
        var chest = Chests.SpawnChest(Chest.Grade.Level_1);
        chest.OnPointerClick(null);
        var menu = Resources.FindObjectsOfTypeAll<ChestPreviewMenu>()[0];
        menu.StartUnlocking();
        menu.OpenWithDiamondsButtonPress();
        Assert.True(Resources.FindObjectsOfTypeAll<iAPMenu>()[0].gameObject.activeSelf);
        Assert.Equal(2, Scene.Game.Diamonds);
        Assert.False(chest.AvailableToOpen);
        MenuController.CloseAll();
        Chests.OnGameReset();
    }
}
