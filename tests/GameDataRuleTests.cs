/*
 * Drives the example's loaded scene directly, with no child process, to check the store, the
 * response to altered memory, menu snapshots, analytics output, save rotation and loading, event
 * unsubscription, reset and volume. Every test in the "Scene" collection shares one scene, one
 * save folder and the game's static state. That is why most tests first call Scene.Stop and then
 * undo what they changed. Printed captures console output so that the analytics lines the game
 * writes can be matched as text.
 */
using System;
using System.IO;
using System.Reflection;
using CodeStage.AntiCheat.ObscuredTypes;
using GameAnalyticsSDK;
using GameAnalyticsSDK.Events;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// Store, settings, saves, reset, cheats, menus and analytics, called directly on the example's scene.
[Collection("Scene")]
public class GameDataRuleTests
{
    /// <summary>
    /// Swaps Console.Out for a StringWriter while action runs and returns what was written. The
    /// finally puts the old writer back even when an assertion inside action throws, so later tests
    /// still print to the real console.
    /// </summary>
    static string Printed(Action action)
    {
        var console = Console.Out;
        var printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return printed.ToString();
    }

    [Fact]
    public void APaidPurchaseAddsDiamondsConsumesTheProductSavesAndReportsTheSale()
    {
        Scene.Stop();
        var menu = MenuController.Open<iAPMenu>();
        int diamonds = Scene.Game.Diamonds;
        string printed = Printed(() =>
        {
            // The paid flag is set only for the click and the frames after it, and is cleared
            // again before the checks.
            UM_InAppPurchaseManager.PaidForTests = true;
            // The button is found by its ProductID and clicked through the event system, as a tap
            // would be.
            var button = Array.Find(menu.GetComponentsInChildren<iAPButton>(), b => b.ProductID == "diamonds_300");
            EventSystem.current.Click(button.gameObject);
            Scene.Run(0.05f);
            UM_InAppPurchaseManager.PaidForTests = false;
        });
        // After the frames have run, the diamonds have grown by 300 and the product is consumed.
        // Save slot 1 on disk already holds the new total, and a business event line with exactly
        // these fields was printed.
        Assert.Equal(diamonds + 300, Scene.Game.Diamonds);
        Assert.Contains(UM_InAppPurchaseManager.Client.Consumed, p => p.id == "diamonds_300");
        Assert.Contains("\"Diamonds\":" + (diamonds + 300), File.ReadAllText(Path.Combine(Application.persistentDataPath, "save_data_1.sd")));
        Assert.Contains("GameAnalytics business: USD 299 300 Diamonds diamonds_300 iAPMenu", printed);
        MenuController.CloseAll();
    }

    [Fact]
    public void AlteredMemoryMarksTheCheaterAndGivesTheNextRagdollHugeHealth()
    {
        Scene.Stop();
        var game = Scene.Game;
        // The value in m_money is read by reflection, its m_fakeValue is changed, and the same
        // object is written back. This way the change reaches the game's field whether or not
        // ObscuredInt is a value type.
        var money = typeof(GameController).GetField("m_money", BindingFlags.Instance | BindingFlags.NonPublic);
        object altered = money.GetValue(game);
        typeof(ObscuredInt).GetField("m_fakeValue", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(altered, 999999);
        money.SetValue(game, altered);
        int count = ObscuredPrefs.GetInt("cheater", 0);
        // Reading Money is what triggers the check. The getter must not return 999999; the read
        // prints the cheat event and raises the "cheater" count in ObscuredPrefs by one.
        string printed = Printed(() => Assert.NotEqual(999999, game.Money));
        Assert.Contains("GameAnalytics design: Cheat detected", printed);
        Assert.Equal(count + 1, ObscuredPrefs.GetInt("cheater", 0));
        // FindObjectsOfTypeAll also finds inactive objects, so the banner can be looked up
        // whatever its state.
        var banner = Resources.FindObjectsOfTypeAll<DoNotUseCheats>()[0];
        Assert.True(banner.gameObject.activeSelf);
        Assert.Equal("CHEATER", banner.GetComponent<Text>().text);
        game.SpawnRagdoll();
        Assert.Equal(100000000f, game.CurrentRagdoll.MaxHealth);
        // Restarts the level, clears the static cheater flag, hides the banner and sets Money to
        // 0, so the next test starts unmarked.
        game.RestartLevel();
        DoNotUseCheats.IsCheater = false;
        banner.gameObject.SetActive(false);
        game.Money = 0;
    }

    [Fact]
    public void AnOpenMenuShowsASnapshotOfTheGameAndThePreviewedChestTurns()
    {
        Scene.Stop();
        // The backdrop's texture is cleared first, so any RenderTexture found after the menu opens
        // can only have come from that open.
        var backdrop = Resources.FindObjectsOfTypeAll<BackgroundImage>()[0].GetComponent<RawImage>();
        backdrop.texture = null;
        var chest = MonoBehaviourSingleton<ChestController>.Instance.CreateChest(Chest.Grade.Level_1);
        MenuController.Open<ChestPreviewMenu>().PreviewChest(chest);
        var snapshot = Assert.IsType<RenderTexture>(backdrop.texture);
        // While the menu is showing, no camera counts as main; closing the menu brings one back.
        Assert.Null(Camera.main);
        var panel = Resources.FindObjectsOfTypeAll<AutorotateObject>()[0].transform;
        float turn = panel.rotation.eulerAngles.y;
        Scene.Run(1);
        // Adding 360 before the modulo keeps the turn correct across the wrap. For example, going
        // from 350 to 20 degrees gives (20 - 350 + 360) % 360 = 30 for one second of frames.
        Assert.Equal(30f, (panel.rotation.eulerAngles.y - turn + 360) % 360, 0);
        MenuController.CloseAll();
        Assert.NotNull(Camera.main);
        // The check below runs only after frames have passed. It uses == rather than Assert.Null,
        // so the type's own equality decides whether the released snapshot counts as null.
        Scene.Run(0.05f);
        // The snapshot goes with the menu; the next one takes a new one.
        Assert.True(snapshot == null);
        // Resets the chest controller after the Level_1 chest created above.
        MonoBehaviourSingleton<ChestController>.Instance.OnGameReset();
    }

    [Fact]
    public void AnalyticsEventsReachTheWrapperWithTheirValues()
    {
        string printed = Printed(() =>
        {
            GA_Design.NewEvent("Design:Valued", 2.5f);
            GA_Design.NewEvent("Design:Plain");
            GA_Business.NewEvent("USD", 99, "Diamonds", "diamonds_100", "iAPMenu");
            GA_Business.NewEventGooglePlay("USD", 99, "Diamonds", "diamonds_100", "iAPMenu", "receipt", "signature");
            GA_Progression.NewEvent(GAProgressionStatus.Start, "World1");
            GA_Progression.NewEvent(GAProgressionStatus.Complete, "World1", "Level2", 120);
            GA_Resource.NewEvent(GAResourceFlowType.Sink, "Gold", 50, "PowerUp", "Speed");
            GA_Error.NewEvent(GAErrorSeverity.Warning, "low memory");
        });
        // The eight lines must appear in this order with nothing in between. The trailing empty
        // string makes the join end with a newline, so the last line must be terminated too. The
        // Google Play variant appends the store name, receipt and signature to the plain business
        // line.
        Assert.Equal(string.Join(Environment.NewLine,
            "GameAnalytics design: Design:Valued 2.5",
            "GameAnalytics design: Design:Plain",
            "GameAnalytics business: USD 99 Diamonds diamonds_100 iAPMenu",
            "GameAnalytics business: USD 99 Diamonds diamonds_100 iAPMenu store google_play receipt receipt signature signature",
            "GameAnalytics progression: Start World1",
            "GameAnalytics progression: Complete World1:Level2 score 120",
            "GameAnalytics resource: Sink Gold 50 PowerUp Speed",
            "GameAnalytics error: Warning low memory", ""), printed);
    }

    [Fact]
    public void SavesRotateThroughFiveSlotsAndLoadingFallsBackPastMissingOrAlteredOnes()
    {
        Scene.Stop();
        string data = Application.persistentDataPath;
        // Saves go to a fresh folder so the file count starts from zero. The real path is restored
        // in finally, even when an assertion fails.
        Application.persistentDataPath = Directory.CreateTempSubdirectory("saves").FullName;
        try
        {
            // Six saves with Money set to 1 through 6 leave five files. The loads below show that
            // save_data_1 holds the newest save (6), slot 2 holds 5 and slot 3 holds 4.
            for (int i = 1; i <= 6; i++)
            {
                Scene.Game.Money = i;
                SaveGameSystem.SaveGame();
            }
            Assert.Equal(5, Directory.GetFiles(Application.persistentDataPath, "save_data_*.sd").Length);
            Assert.Equal(6, SaveGameSystem.LoadSaveDataFromFile().Money);
            // Deleting slot 1 makes the loader fall back to slot 2 (Money 5). Cutting slot 2 down
            // to broken JSON makes it fall back to slot 3 (Money 4).
            File.Delete(Path.Combine(Application.persistentDataPath, "save_data_1.sd"));
            Assert.Equal(5, SaveGameSystem.LoadSaveDataFromFile().Money);
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "save_data_2.sd"), "{\"Money\":");
            Assert.Equal(4, SaveGameSystem.LoadSaveDataFromFile().Money);
            // CheckHash accepts slot 3 as it was written but rejects it once Money is changed
            // without updating the hash.
            var older = JObject.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, "save_data_3.sd")));
            Assert.True(SaveGameSystem.CheckHash(older));
            older["Money"] = 100;
            Assert.False(SaveGameSystem.CheckHash(older));
        }
        finally
        {
            Application.persistentDataPath = data;
            Scene.Game.Money = 0;
        }
    }

    [Fact]
    public void ALoadSkipsABuiltWeaponThatNoPrototypeHas()
    {
        Scene.Stop();
        // The placed turret's save data is used twice: once renamed to "Removed", a name no
        // prototype has, and once unchanged.
        var turret = Scene.Place<BulletWeapon>("Turret", 0, -4.5f, 90);
        var gone = turret.GetSaveData();
        gone.Name = "Removed";
        var data = new GameSaveData();
        data.BuildedWeapons.Add(gone);
        data.BuildedWeapons.Add(turret.GetSaveData());
        // The turret is destroyed and frames run, so that only what OnLoad builds can be counted
        // afterwards.
        UnityEngine.Object.Destroy(turret.gameObject);
        Scene.Run(0.05f);
        Scene.Weapons.OnLoad(data);
        // Exactly one built weapon remains, and it is the Turret. The unknown entry was skipped
        // without stopping the rest of the load.
        Assert.Equal("Turret", Assert.Single(Scene.Weapons.GetBuildedWeapons()).name);
    }

    /// <summary>
    /// True when any handler in the invocation list is bound to target itself, so other subscribers
    /// to the same event don't count.
    /// </summary>
    static bool Listens(Delegate handlers, object target)
    {
        return Array.Exists(handlers.GetInvocationList(), h => ReferenceEquals(h.Target, target));
    }

    [Fact]
    public void DestroyedHudPartsLeaveTheGameEvents()
    {
        // Copies of existing HUD parts are made, so the originals in the scene keep their own
        // subscriptions.
        var coins = UnityEngine.Object.Instantiate(Resources.FindObjectsOfTypeAll<CoinsParticles>()[0]);
        var play = UnityEngine.Object.Instantiate(Resources.FindObjectsOfTypeAll<PlayButton>()[0]);
        var build = UnityEngine.Object.Instantiate(Resources.FindObjectsOfTypeAll<WeaponWorkshopBuildButton>()[0]);
        build.gameObject.SetActive(true);
        Assert.True(Listens(GameController.OnMoneyIncome, coins) && Listens(GameController.PauseStateChanged, play));
        Assert.True(Listens(WeaponWorkshopElement.OnWeaponSelect, build) && Listens(WeaponWorkshopElement.OnWeaponUnselect, build));
        UnityEngine.Object.Destroy(coins.gameObject);
        UnityEngine.Object.Destroy(play.gameObject);
        UnityEngine.Object.Destroy(build.gameObject);
        // Frames run after Destroy, and only then is it checked that no destroyed copy remains on
        // any of the four events.
        Scene.Run(0.05f);
        Assert.False(Listens(GameController.OnMoneyIncome, coins) || Listens(GameController.PauseStateChanged, play));
        Assert.False(Listens(WeaponWorkshopElement.OnWeaponSelect, build) || Listens(WeaponWorkshopElement.OnWeaponUnselect, build));
    }

    [Fact]
    public void ResetReachesInactiveHandlers()
    {
        Scene.Stop();
        // The element is added while the workshop menu is inactive in the hierarchy, as the next
        // assert confirms. The reset must still clear it.
        WeaponWorkshopMenu.Instance.AddWeapon(Scene.Weapons.Create("Turret"));
        Assert.False(WeaponWorkshopMenu.Instance.gameObject.activeInHierarchy);
        Scene.Game.ResetGame();
        Assert.Empty(WeaponWorkshopElement.AllElements);
        Assert.False(GameController.IsGameStarted);
        Assert.True(GameController.Paused);
    }

    [Fact]
    public void TheVolumeSliderSetsTheMixerAndIsStored()
    {
        Scene.Stop();
        var slider = MenuController.Open<ConfigMenu>().GetComponentInChildren<Slider>();
        // Setting the value directly, with no drag, must push the level to the mixer and store it.
        slider.value = -30;
        var mixer = MonoBehaviourSingleton<AudioController>.Instance.Mixer;
        // The mixer's OverallVolume is read from its private m_Parameters dictionary through
        // Scene.Get. The same value must be stored in PlayerPrefs under "Volume".
        Assert.Equal(-30f, ((System.Collections.Generic.Dictionary<string, float>)Scene.Get(mixer, "m_Parameters"))["OverallVolume"]);
        Assert.Equal(-30f, PlayerPrefs.GetFloat("Volume", 0));
        // The slider is returned to 0 and the menus are closed for the next test.
        slider.value = 0;
        MenuController.CloseAll();
    }
}
