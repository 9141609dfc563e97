/*
 * Calls the fight rules straight on the shared scene: ragdoll health, nested pausing, projectile
 * hits, turret bursts, pooled explosions, arrows, range tracking, the springboard, part damage,
 * slow motion and the kill streak. Fired builds a projectile from a weapon's private prefab field,
 * so a test can place and tune a single shot without firing the weapon itself. Each test stops the
 * scene first. Afterwards it destroys what it made or resets the game, because the collection
 * shares one scene and its singletons.
 */
using UnityEngine;
using Xunit;

// The rules under the fight, called directly on the example's scene.
[Collection("Scene")]
public class FightRuleTests
{
    // A new projectile of the weapon's kind, as the weapon would fire it.
    static T Fired<T>(string weapon) where T : Projectile
    {
        // Looks up the named weapon among all weapons, reads its m_projectilePrefab field and
        // instantiates a copy. The cast fails if that prefab is not a T.
        return Object.Instantiate((T)Scene.Get(Scene.Weapons.AllWeapons.Find(w => w.Name == weapon), "m_projectilePrefab"));
    }

    [Fact]
    public void RagdollHealthFollowsKillsChestsStreakKillRateAndCheating()
    {
        Scene.Stop();
        var game = Scene.Game;
        // 41 kills add 41 / 2 = 20 once truncated, two chests add 3 each, and a streak of four
        // gives 1 + 0.05 * 4 = 1.2. 0xFFFFF sets all twenty low bits of the kill-rate mask. The
        // result is 76 * 1.2 = 91.2, then times 1.4 = 127.68.
        game.RagdollKills = 41;
        game.TotalChests = 2;
        game.KillsInRow = 4;
        game.KillRateMask = 0xFFFFF;
        game.SpawnRagdoll();
        // (50 + 20 + 6) * (1 + 0.05 * 4) * 1.4
        Assert.Equal(127.68f, game.CurrentRagdoll.MaxHealth, 2);
        game.RestartLevel();
        // A cheater's ragdoll gets a fixed 100000000 health. The flag is cleared right after the
        // spawn so that no later spawn in the shared scene sees it.
        DoNotUseCheats.IsCheater = true;
        game.SpawnRagdoll();
        DoNotUseCheats.IsCheater = false;
        Assert.Equal(100000000f, game.CurrentRagdoll.MaxHealth);
        game.RestartLevel();
        game.ResetGame();
    }

    [Fact]
    public void PauseNestsAndFreezesBodyPartsAndProjectiles()
    {
        Scene.Stop();
        // Pause and Unpause nest as a count. Right after Scene.Stop, one Pause undone by one
        // Unpause still leaves the game paused.
        GameController.Pause();
        GameController.Unpause();
        Assert.True(GameController.Paused);
        var ragdoll = Scene.Play();
        Assert.True(GameController.IsGameStarted);
        var bullet = Fired<Projectile>("Turret");
        // Two Pauses need two Unpauses before body parts and projectiles simulate again.
        GameController.Pause();
        GameController.Pause();
        GameController.Unpause();
        Assert.False(ragdoll.Chest.Rigidbody2D.simulated);
        Assert.False(bullet.Rigidbody.simulated);
        GameController.Unpause();
        Assert.True(ragdoll.Chest.Rigidbody2D.simulated && bullet.Rigidbody.simulated);
        // An extra Unpause beyond the Pauses does not stop the next Pause from pausing.
        GameController.Unpause();
        GameController.Pause();
        Assert.True(GameController.Paused);
        Object.Destroy(bullet.gameObject);
        GameController.Unpause();
    }

    [Fact]
    public void AProjectileHurtsOnlyTheFirstRagdollPartItHits()
    {
        Scene.Stop();
        var ragdoll = Scene.Play();
        var bullet = Fired<Bullet>("Turret");
        // The bullet stays alive after a hit, so it could touch both parts. Losing only 5 shows
        // that just the first part it hit takes damage.
        bullet.DeactiveWhenCollide = false;
        bullet.Damage = 5;
        // Between the chest and the head, touching both.
        bullet.transform.position = new Vector3(0, ragdoll.Chest.transform.position.y + 0.47f, 0);
        Scene.Run(0.1f);
        Assert.Equal(ragdoll.MaxHealth - 5, ragdoll.Health);
        Object.Destroy(bullet.gameObject);
    }

    [Fact]
    public void TurretCoolsDownBetweenBurstsReusesItsBulletsAndGreysOutAtMaxShots()
    {
        Scene.Stop();
        var turret = Scene.Place<BulletWeapon>("Turret", 0, -4.5f, 90);
        Scene.Play();
        Scene.Run(1.5f);
        var bar = (CooldownBar)Scene.Get(turret, "m_cooldownBar");
        // After 1.5 s the turret is between bursts and its cooldown bar is showing. Six seconds
        // later it has spent its shots, so the bar is hidden and the greyed disabled material is
        // on.
        Assert.True(bar.gameObject.activeSelf);
        Assert.Equal("Default", Scene.Material(turret));
        Scene.Run(6);
        Assert.False(bar.gameObject.activeSelf);
        Assert.Equal("WeaponPlaceDisabledMaterial", Scene.Material(turret));
        // Bullets are reused, so the pool holds 1 to 4 no matter how many shots were fired.
        Assert.InRange(((System.Collections.IList)Scene.Get(turret, "m_bulletsPool")).Count, 1, 4);
    }

    [Fact]
    public void AnExplosiveShellBlastsAndShakesTheCameraAndItsExplosionIsPooled()
    {
        Scene.Stop();
        var ragdoll = Scene.Play();
        var shell = Fired<Bullet>("Cannon");
        // Placed on the chest, the shell hits within 0.05 s, deals exactly its 6, goes inactive
        // and leaves an explosion pushing with force 20.
        shell.Damage = 6;
        shell.transform.position = ragdoll.Chest.transform.position;
        Scene.Run(0.05f);
        Assert.Equal(ragdoll.MaxHealth - 6, ragdoll.Health);
        Assert.False(shell.gameObject.activeSelf);
        var explosion = (Explosion)Object.FindObjectsOfType(typeof(Explosion))[0];
        var effector = explosion.GetComponent<PointEffector2D>();
        Assert.True(effector.enabled);
        Assert.Equal(20f, effector.forceMagnitude);
        // The pooled one is busy, so a new one is made, pushing with the prefab's force times 3.
        Explosion.Create(Vector3.zero, 3);
        var second = (Explosion)System.Array.Find(Object.FindObjectsOfType(typeof(Explosion)), e => e != explosion);
        Assert.Equal(30f, second.GetComponent<PointEffector2D>().forceMagnitude);
        Assert.True(MonoBehaviourSingleton<CamShakeSimple>.Instance.Shaking);
        // The effector pushes only briefly and is off within 0.3 s. The explosion itself is back
        // in the pool within another second, so the next Create reuses that same object.
        Scene.Run(0.3f);
        Assert.False(effector.enabled);
        Scene.Run(1);
        Assert.False(explosion.gameObject.activeSelf);
        Explosion.Create(Vector3.zero, 1);
        Assert.True(explosion.gameObject.activeSelf);
        Object.Destroy(shell.gameObject);
    }

    /// <summary>
    /// Sets the arrow's velocity directly, so a test chooses the impact speed on each side of the
    /// threshold in the test's name.
    /// </summary>
    static Arrow Shoot(Vector3 from, Vector2 velocity)
    {
        var arrow = Fired<Arrow>("Crossbow");
        arrow.transform.position = from;
        arrow.Rigidbody.velocity = velocity;
        arrow.Damage = 8;
        return arrow;
    }

    [Fact]
    public void ArrowsStickIntoPartsAboveFiveUnitsASecondAndIntoWallsThenGo()
    {
        Scene.Stop();
        var ragdoll = Scene.Play();
        // At 4 units a second the arrow leaves health unchanged. At 10 it deals its 8 and is held
        // to the part by the ragdoll joint.
        var slow = Shoot(new Vector3(-1.5f, 0.5f, 0), new Vector2(4, 0));
        Scene.Run(0.5f);
        Assert.Equal(ragdoll.MaxHealth, ragdoll.Health);
        var fast = Shoot(new Vector3(-2f, 0.5f, 0), new Vector2(10, 0));
        Scene.Run(0.3f);
        Assert.Equal(ragdoll.MaxHealth - 8, ragdoll.Health);
        Assert.True(((FixedJoint2D)Scene.Get(fast, "m_ragdollJoint")).enabled);
        // Shot leftward from high up, this arrow hits the border, is held by the border joint and
        // stops.
        var wall = Shoot(new Vector3(-3f, 3f, 0), new Vector2(-10, 0));
        Scene.Run(0.3f);
        Assert.True(((FixedJoint2D)Scene.Get(wall, "m_borderJoint")).enabled);
        Assert.Equal(Vector2.zero, wall.Rigidbody.velocity);
        // Two seconds later, both the wall arrow and the arrow stuck in a part are inactive.
        Scene.Run(2);
        Assert.False(wall.gameObject.activeSelf);
        Assert.False(fast.gameObject.activeSelf);
        // Reused from the pool, a wall arrow turns with its flight again.
        wall.gameObject.SetActive(true);
        Assert.True(wall.RotateBySpeed);
        Object.Destroy(slow.gameObject);
        Object.Destroy(fast.gameObject);
        Object.Destroy(wall.gameObject);
    }

    /// <summary>
    /// Makes a body on the range's ragdoll layer, far away at (100, 100). It reports the body by
    /// calling the trigger-enter method directly, so no physics overlap is needed.
    /// </summary>
    static Rigidbody2D Body(RangeDetector range)
    {
        var body = new GameObject("Body", typeof(Rigidbody2D), typeof(CircleCollider2D));
        body.layer = LayerMask.NameToLayer(range.RagdollLayer);
        body.transform.position = new Vector3(100, 100, 0);
        range.OnTriggerEnter2D(body.GetComponent<Collider2D>());
        return body.GetComponent<Rigidbody2D>();
    }

    [Fact]
    public void ARangeLetsGoOfEachBodyThatLeavesTheRagdollLayer()
    {
        var range = new GameObject("Range").AddComponent<RangeDetector>();
        var lost = new System.Collections.Generic.List<Rigidbody2D>();
        range.OnRangeTriggerEnter = b => { };
        // The exit handler records each body the range lets go of. The enter handler does nothing.
        range.OnRangeTriggerExit = lost.Add;
        var first = Body(range);
        var second = Body(range);
        // Moving the second body to Ragdoll_unconnected makes the next Update drop it and report
        // it once. The first body stays the current target.
        second.gameObject.layer = LayerMask.NameToLayer("Ragdoll_unconnected");
        range.Update();
        Assert.Equal(new[] { second }, lost);
        Assert.Equal(first, range.CurrentTarget);
        Object.Destroy(range.gameObject);
        Object.Destroy(first.gameObject);
        Object.Destroy(second.gameObject);
    }

    [Fact]
    public void SpringboardPushesTheChestUpAndGreysOutAfterItsLastUse()
    {
        Scene.Stop();
        var springboard = Scene.Place<Springboard>("Springboard", 0, -4.5f, 90);
        var ragdoll = Scene.Play();
        // The chest is moving up within half a second. After the springboard's last use it takes
        // the disabled material.
        Scene.Run(0.5f);
        Assert.True(ragdoll.Chest.Rigidbody2D.velocity.y > 0);
        Assert.Equal("Default", Scene.Material(springboard));
        Scene.Run(3);
        Assert.Equal("WeaponPlaceDisabledMaterial", Scene.Material(springboard));
    }

    [Fact]
    public void DamageFillsTheBarBleedsAndDeadPartsGoAfterOneAndAHalfSeconds()
    {
        Scene.Stop();
        var ragdoll = Scene.Play();
        var arm = ragdoll.BodyParts.Find(p => p.name == "LeftArm");
        // One more than the arm's health kills it. The first health bar then fills to the
        // ragdoll's health fraction, and the blood particles play.
        arm.ApplyDamage(arm.CurrentHealth + 1);
        var bar = (UnityEngine.UI.Image)Scene.Get(Resources.FindObjectsOfTypeAll<HealthBar>()[0], "FirstBar");
        Assert.Equal(ragdoll.Health / ragdoll.MaxHealth, bar.fillAmount, 4);
        Assert.True(((RagdollBlood)Object.FindObjectsOfType(typeof(RagdollBlood))[0]).GetComponent<ParticleSystem>().isPlaying);
        Scene.Run(0.1f);
        // Within 0.1 s the dead arm moves to Ragdoll_unconnected while the chest stays on Ragdoll.
        // After 1.5 s more the arm is destroyed and removed from BodyParts.
        Assert.Equal(LayerMask.NameToLayer("Ragdoll_unconnected"), arm.gameObject.layer);
        Assert.Equal(LayerMask.NameToLayer("Ragdoll"), ragdoll.Chest.gameObject.layer);
        Scene.Run(1.5f);
        // Unity's overloaded == reports a destroyed object as null.
        Assert.True(arm == null);
        Assert.DoesNotContain(arm, ragdoll.BodyParts);
        int kills = Scene.Game.RagdollKills;
        // Damage equal to the whole health kills the ragdoll, adds exactly one kill, and the
        // ragdoll is destroyed within two seconds.
        ragdoll.ApplyDamage(ragdoll.Health);
        Assert.Equal(kills + 1, (int)Scene.Game.RagdollKills);
        Scene.Run(2);
        Assert.True(ragdoll == null);
        Scene.Game.ResetGame();
    }

    [Fact]
    public void TimeSlowsWhileProjectilesNearTheRagdollCarryMoreThanItsHealth()
    {
        Scene.Stop();
        var ragdoll = Scene.Play();
        var bullet = Fired<Bullet>("Turret");
        bullet.transform.position = new Vector3(1.5f, ragdoll.Chest.transform.position.y, 0);
        // A bullet 1.5 units from the chest that carries more than the ragdoll's health slows time
        // to 0.1. Once the bullet is inactive, time runs at 1 again.
        bullet.Damage = ragdoll.Health + 1;
        Scene.Run(0.1f);
        Assert.Equal(0.1f, Time.timeScale);
        bullet.gameObject.SetActive(false);
        Scene.Run(0.1f);
        Assert.Equal(1f, Time.timeScale);
        Object.Destroy(bullet.gameObject);
    }

    [Fact]
    public void KillsInRowShowsTheStreakModFiveAndDropsNoChestWhenTheSlotsAreFull()
    {
        Scene.Stop();
        var chests = MonoBehaviourSingleton<ChestController>.Instance;
        // A streak of 7 lights 7 mod 5 = 2 points. A streak of 10 lights all 5 rather than none.
        Scene.Game.KillsInRow = 7;
        var kills = Resources.FindObjectsOfTypeAll<KillsInRow>()[0];
        Assert.Equal(2, kills.Points.FindAll(p => p.activeSelf).Count);
        // Spawns chests until SpawnChest returns null, which happens once every slot is full.
        while (chests.SpawnChest(Chest.Grade.Level_1) != null)
        {
        }
        int count = chests.GetAllChests().Length;
        // A streak that is a multiple of five, set while every slot is full, adds no chest.
        Scene.Game.KillsInRow = 10;
        Assert.Equal(5, kills.Points.FindAll(p => p.activeSelf).Count);
        Assert.Equal(count, chests.GetAllChests().Length);
        Scene.Game.KillsInRow = 0;
        chests.OnGameReset();
    }
}
