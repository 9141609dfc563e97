/*
 * Drives weapon placement and the workshop on the shared scene: choosing the nearest surface,
 * clamping a moved weapon, allowing one selection at a time, checking gears on the build button,
 * and paying for a build with diamonds. Tests that add workshop elements reset the menu before and
 * after, so those elements don't carry into later tests.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The rules under the workshop and edit mode, called directly on the example's scene.
[Collection("Scene")]
public class WorkshopRuleTests
{
    /// <summary>
    /// Short names for the surface flags, which are combined with | to say which surfaces are
    /// allowed.
    /// </summary>
    const WeaponSurface.SurfaceType Top = WeaponSurface.SurfaceType.Top;
    const WeaponSurface.SurfaceType Bottom = WeaponSurface.SurfaceType.Bottom;
    const WeaponSurface.SurfaceType Left = WeaponSurface.SurfaceType.Left;

    [Fact]
    public void TheNearestAllowedSurfaceWinsOnlyWhenClearlyCloser()
    {
        // From (-3.9, -4.9), Bottom is chosen. At y = -2, Left has come close enough to win. With
        // only Top allowed, Top is returned from the same low point.
        Assert.Equal(Bottom, WeaponSurfaces.GetNearestSurface(new Vector3(-3.9f, -4.9f, 0), Bottom | Left).Type);
        // Left is 1.4 closer than Bottom here: not enough to replace the surface listed first.
        Assert.Equal(Bottom, WeaponSurfaces.GetNearestSurface(new Vector3(-3.9f, -3f, 0), Bottom | Left).Type);
        Assert.Equal(Left, WeaponSurfaces.GetNearestSurface(new Vector3(-3.9f, -2f, 0), Bottom | Left).Type);
        Assert.Equal(Top, WeaponSurfaces.GetNearestSurface(new Vector3(-3.9f, -4.9f, 0), Top).Type);
    }

    static void PointAt(float x, float y)
    {
        // Converts a world point to screen space with the main camera, then runs frames so the
        // moving weapon follows the pointer.
        Input.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(x, y, 0)));
        Scene.Run(0.1f);
    }

    [Fact]
    public void AMovedWeaponIsClampedToItsSurfaceAndTurnedToIt()
    {
        Scene.Stop();
        var turret = Scene.Place<BulletWeapon>("Turret", 0, -4.5f, 90);
        Scene.Weapons.SelectWeapon(turret);
        Scene.Weapons.MoveSelected();
        // Pointing at (10, -6) stops the turret at x = 3.5 on y = -4.5, turned 90 degrees.
        // Pointing at (-6, 2) puts it at x = -3.5, turned 0 degrees.
        PointAt(10, -6);
        Assert.Equal(new Vector3(3.5f, -4.5f, 0), turret.transform.position);
        Assert.Equal(90f, turret.transform.rotation.eulerAngles.z, 3);
        PointAt(-6, 2);
        Assert.Equal(new Vector3(-3.5f, 2, 0), turret.transform.position);
        Assert.Equal(0f, turret.transform.rotation.eulerAngles.z, 3);
        Scene.Weapons.UnselectWeapon();
    }

    static WeaponWorkshopElement Owned(string name)
    {
        // Adds a newly created weapon to the workshop and returns the first element with that
        // name.
        WeaponWorkshopMenu.Instance.AddWeapon(Scene.Weapons.Create(name));
        return WeaponWorkshopElement.AllElements.Find(e => e.Weapon.Name == name);
    }

    [Fact]
    public void OneWorkshopWeaponIsSelectedAtATimeAndBuildingNeedsFreeGears()
    {
        Scene.Stop();
        WeaponWorkshopMenu.Instance.OnGameReset();
        var workshop = MenuController.Open<WeaponWorkshopMenu>();
        var turret = Owned("Turret");
        var crossbow = Owned("Crossbow");
        // Two gears, both in use, leave none free.
        Scene.Game.Gears = 2;
        Scene.Game.UsedGears = 2;
        turret.Select();
        // Selecting the Crossbow unselects the Turret. The Turret's element returns to WeaponsList
        // and the Crossbow's moves to PreviewSlot.
        crossbow.Select();
        Assert.False(turret.Selected);
        Assert.Equal("WeaponsList", turret.transform.parent.name);
        Assert.Equal("PreviewSlot", crossbow.transform.parent.name);
        var build = workshop.GetComponentInChildren<WeaponWorkshopBuildButton>();
        // With no free gear, the build button is disabled and its gear count is red.
        Assert.False(build.GetComponent<Button>().interactable);
        Assert.Equal(new Color(1, 0, 0), ((Text)Scene.Get(build, "m_buildGears")).color);
        // A third gear frees one, and the Turret is selected again so that the button updates.
        Scene.Game.Gears = 3;
        turret.Select();
        Assert.True(build.GetComponent<Button>().interactable);
        MenuController.CloseAll();
        WeaponWorkshopMenu.Instance.OnGameReset();
    }

    [Fact]
    public void AShortBuildAsksForDiamondsAndTooFewDiamondsOpenTheStore()
    {
        Scene.Stop();
        WeaponWorkshopMenu.Instance.OnGameReset();
        var workshop = MenuController.Open<WeaponWorkshopMenu>();
        // One free gear, 30 money and no diamonds.
        Scene.Game.Gears = 1;
        Scene.Game.UsedGears = 0;
        Owned("Turret").Select();
        Scene.Game.Money = 30;
        Scene.Game.Diamonds = 0;
        EventSystem.current.Click(workshop.GetComponentInChildren<WeaponWorkshopBuildButton>().gameObject);
        Scene.Run(0.05f);
        var exchange = Resources.FindObjectsOfTypeAll<ExchangeDiamondsPopupMenu>()[0];
        Assert.True(exchange.gameObject.activeSelf);
        // The popup offers 70 money's worth for 1 diamond.
        Assert.Equal("70", ((Text)Scene.Get(exchange, "m_moneyText")).text);
        Assert.Equal("1", ((Text)Scene.Get(exchange, "m_diamondsText")).text);
        // With no diamonds, exchanging closes the popup and the workshop and opens the diamond
        // store instead; the 30 money is not spent.
        exchange.OnExchangeButtonPress();
        Assert.False(exchange.gameObject.activeSelf);
        Assert.False(workshop.gameObject.activeSelf);
        Assert.True(Resources.FindObjectsOfTypeAll<iAPMenu>()[0].gameObject.activeSelf);
        Assert.Equal(30, Scene.Game.Money);
        MenuController.CloseAll();
        WeaponWorkshopMenu.Instance.OnGameReset();
    }
}
