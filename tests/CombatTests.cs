/*
 * Drives the arena scene through scripted gamepad input and frame stepping to check the player's
 * moving and aiming, weapon volleys, bullet impacts, enemy damage and chained death blasts, the
 * house ending the game, player respawn and camera shake. The base constructor loads a fresh scene
 * for each test. A test then retunes private fields with Arena.Set where it needs other values,
 * advances time with Engine.Step, Engine.Run or RunUntil, and asserts on components found by type
 * or object name. Engine, input, time scale and camera are static, so these tests depend on
 * running one at a time.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;

public class CombatTests : ArenaTest
{
    /// <summary>
    /// Looked up once per test; later tests disable, park and respawn this same instance rather
    /// than replacing it.
    /// </summary>
    private readonly Player _player;
    /// <summary>
    /// The assertions treat this as the camera's resting position: a shake shows up as any
    /// difference from it, and the end of a shake as an exact return to it.
    /// </summary>
    private readonly Vector3 _cameraStart = new Vector3(0, 20, -16);

    public CombatTests()
    {
        _player = Find<Player>();
    }

    [Fact]
    public void LeftStickWalksAndRightStickTurnsAtMostLerpTimeDegreesASecond()
    {
        Input.SetAxis("Horizontal", 1);
        Input.SetAxis("RHorizontal", 1);
        Engine.Run(0.1f);
        // After 0.1 s the yaw is 36° rather than the full 90°, so the turn is rate-limited: 36 /
        // 0.1 s gives 360° a second.
        Assert.Equal(36, _player.transform.eulerAngles.y, 0);
        Engine.Run(0.9f);
        Assert.Equal(90, _player.transform.eulerAngles.y, 1);
        Assert.True(_player.transform.position.x > 2);
        // Walking stays on the x axis from the start position (0, 0, -3), so z must not drift.
        Assert.Equal(-3, _player.transform.position.z, 3);
        Assert.Equal(1, _player.GetComponentInChildren<Animator>().Floats["Speed"], 2);

        // Firing while walking must cut the agent's speed to 1.75.
        Input.SetButton("Fire", true);
        Engine.Step();
        Assert.Equal(1.75f, _player.GetComponent<NavMeshAgent>().speed);

        // The 1 s settle lets the agent come to rest; the next 0.5 s must then leave the position
        // exactly unchanged, and the animator Speed must fall back to 0.
        Input.Clear();
        Engine.Run(1);
        Vector3 stopped = _player.transform.position;
        Engine.Run(0.5f);
        Assert.Equal(stopped, _player.transform.position);
        Assert.Equal(0, _player.GetComponentInChildren<Animator>().Floats["Speed"], 2);
    }

    [Fact]
    public void HoldingFireShootsSpreadVolleysAtTheFireRate()
    {
        var flash = Find<MuzzleFlash>();
        // Switched off first so that the later check proves firing turns the flicker back on.
        flash.GetComponent<WFX_LightFlicker>().enabled = false;
        Input.SetAxis("RHorizontal", 1);
        // Half a second of right stick brings the aim round to 90°, which needs only 0.25 s at the
        // rate above.
        Engine.Run(0.5f);
        Input.SetButton("Fire", true);
        Engine.Step();

        Bullet[] volley = All<Bullet>();
        Assert.Equal(3, volley.Length);
        foreach (Bullet bullet in volley)
        {
            Assert.Equal(20, bullet.Speed);
            Assert.Equal(3, bullet.Damage);
            Assert.InRange(bullet.transform.eulerAngles.y, 80, 100);
            // The player starts at (0, 0, -3) and now faces +x, so every bullet spawns one unit
            // ahead of it.
            Assert.Equal(new Vector3(1, 0, -3), bullet.transform.position);
        }
        // Three distinct yaws within 80–100° show the volley is spread, not stacked.
        Assert.Equal(3, volley.Select(b => b.transform.eulerAngles.y).Distinct().Count());
        AudioSource source = Find<PlayerSounds>().GetComponent<AudioSource>();
        Assert.InRange(source.pitch, 0.9f, 1.1f);
        Assert.InRange(source.PlayedVolume, 0.9f, 1f);
        Assert.NotNull(source.PlayedClip);
        Assert.All(flash.GetComponentsInChildren<ParticleSystem>(), p => Assert.True(p.isPlaying));
        Assert.True(flash.GetComponent<WFX_LightFlicker>().enabled);
        Assert.NotEqual(_cameraStart, Camera.main.transform.position);

        Engine.Run(0.98f);
        // Four Fire triggers fit into the first frame plus 0.98 s of held fire, which pins down
        // the fire rate.
        Assert.Equal(4, _player.GetComponentInChildren<Animator>().Triggers.Count(t => t == "Fire"));
    }

    [Fact]
    public void BulletHitsEnemyWithBonusDamageKnockBackAndPopup()
    {
        // One frame first, so that an enemy exists to find.
        Engine.Step();
        var enemy = Find<Enemy>();
        // With health at 100, the bar's fill reads directly as 1 minus the damage / 100.
        Arena.Set(enemy, "_health", 100);
        // Five units straight ahead of the player's start at z = -3, in its default facing.
        enemy.transform.position = new Vector3(0, 0, 2);
        Image bar = enemy.GetComponentInChildren<Image>();
        Input.SetButton("Fire", true);
        RunUntil(() => bar.fillAmount < 1, 1);

        FloatingCanvas[] popups = All<FloatingCanvas>();
        // Each popup shows one hit's damage, expected between the bullet's 3 and 5. For example,
        // hits of 4 and 5 leave the bar at 1 - 9/100 = 0.91.
        int[] damage = popups.Select(p => int.Parse(p.GetComponentInChildren<TextMeshProUGUI>().text)).ToArray();
        Assert.All(damage, d => Assert.InRange(d, 3, 5));
        Assert.Equal(1 - damage.Sum() / 100f, bar.fillAmount, 4);
        Assert.All(popups, p => Assert.Equal(Camera.main.transform.eulerAngles, p.transform.eulerAngles));
        Assert.Equal(popups.Length, Count("EnemyHit(Clone)"));
        Assert.Equal(0, Count("EnvironmentHit(Clone)"));
        // The knock-back appears as agent velocity: flat, exactly 5 long, and pointing +z, away
        // from the player.
        Vector3 push = enemy.GetComponent<NavMeshAgent>().velocity;
        Assert.Equal(0, push.y);
        Assert.Equal(5, push.magnitude, 3);
        Assert.True(push.z > 0);
        Assert.NotEqual(_cameraStart, Camera.main.transform.position);

        Engine.Step();
        // By the next frame, no bullet may remain within a unit of the enemy it struck.
        Assert.DoesNotContain(All<Bullet>(), b => Vector3.Distance(b.transform.position, enemy.transform.position) < 1);
    }

    [Fact]
    public void BulletHittingAnythingElseLeavesTheEnvironmentEffectAndGoes()
    {
        // Aims the right stick down, so the volleys fly where no enemy is placed.
        Input.SetAxis("RVertical", -1);
        Engine.Run(0.5f);
        Input.SetButton("Fire", true);
        Engine.Run(1);
        Input.SetButton("Fire", false);
        Engine.Run(2);
        Assert.Empty(All<Bullet>());
        // About one second of held fire makes four volleys of three bullets, so 3 × 4 = 12
        // environment effects. The 2 s pause lets every bullet land.
        Assert.Equal(12, Count("EnvironmentHit(Clone)"));
        Assert.Equal(0, Count("EnemyHit(Clone)"));
    }

    [Fact]
    public void EnemyHitLowersItsBarAndItsDeathBlastChainsAndHurtsThePlayer()
    {
        var spawner = Find<EnemyManager>();
        // Both enemies appear on this single spot, two units from the player, so one blast reaches
        // the other enemy and the player.
        Arena.Set(spawner, "_spawnLocations", new[] { Arena.Make("Spot", new Vector3(0, 0, -1)).transform });
        // A 0.02 s delay and a cap of 2 give exactly two enemies within 0.06 s. A ratio of 0 keeps
        // them all the regular kind.
        Arena.Set(spawner, "_spawnDelay", 0.02f);
        Arena.Set(spawner, "_maxEnemies", 2);
        Arena.Set(spawner, "_bigEnemyRatio", 0f);
        Engine.Run(0.06f);
        Enemy[] enemies = All<Enemy>();
        Assert.Equal(2, enemies.Length);
        Enemy first = enemies[0], second = enemies[1];
        Arena.Set(first, "_explosionDamage", 5);

        first.AddDamage(2);
        // A fill of 0.6 after 2 damage means 3/5 health is left, so this enemy starts at 5, and 3
        // more damage kills it.
        Assert.Equal(0.6f, first.GetComponentInChildren<Image>().fillAmount, 4);
        Assert.Equal(1, second.GetComponentInChildren<Image>().fillAmount);
        Assert.Contains("Hit", first.GetComponentInChildren<Animator>().Triggers);
        Engine.Step();
        Assert.NotEqual(_cameraStart, Camera.main.transform.position);

        // The killing hit must chain: the second enemy dies in the same blast, both leave the
        // enemy list and the damageables, and the player is downed.
        first.AddDamage(3);
        foreach (Enemy enemy in enemies)
        {
            Assert.Contains("Dead", enemy.GetComponentInChildren<Animator>().Triggers);
            Assert.False(enemy.GetComponent<NavMeshAgent>().enabled);
            Assert.DoesNotContain(enemy.transform, GameManager.Instance.Damageables);
        }
        Assert.Empty(EnemyManager.Instance.Enemies);
        Assert.Equal(2, Count("Explosion(Clone)"));
        Assert.False(_player.enabled);
        // The house stays damageable even though the blasts went off.
        Assert.Contains(Find<House>().transform, GameManager.Instance.Damageables);

        int hits = first.GetComponentInChildren<Animator>().Triggers.Count;
        // Damage to a dead enemy must add no animator trigger.
        first.AddDamage(1);
        Assert.Equal(hits, first.GetComponentInChildren<Animator>().Triggers.Count);
        // The bodies must last through 4.9 s and be gone by 5.1 s.
        Engine.Run(4.9f);
        Assert.True(first);
        Engine.Run(0.2f);
        Assert.False(first);
        Assert.False(second);
    }

    [Fact]
    public void EnemyWithoutAHouseTurnsItselfOff()
    {
        UnityEngine.Object.Destroy(Find<House>().gameObject);
        // Within 0.04 s, an enemy that finds no house must disable itself.
        Engine.Run(0.04f);
        Assert.False(Find<Enemy>().enabled);
    }

    [Fact]
    public void EnemiesTouchingTheHouseExplodeUntilItFallsAndTheGameEnds()
    {
        var house = Find<House>();
        // With health 2, two enemy explosions against the house end the game.
        Arena.Set(house, "_health", 2);
        var spawner = Find<EnemyManager>();
        Arena.Set(spawner, "_spawnLocations", new[] { Arena.Make("Spot", new Vector3(0, 0, -5)).transform });
        Arena.Set(spawner, "_spawnDelay", 1f);
        Arena.Set(spawner, "_bigEnemyRatio", 0f);
        var log = new StringWriter();
        TextWriter console = Console.Out;
        // "Game End" is only seen on the console, so output is captured; the finally block
        // restores it even if an assertion fails.
        Console.SetOut(log);
        try
        {
            // The first enemy to disable itself marks the first explosion, which must leave the
            // house alive and the time scale normal.
            RunUntil(() => All<Enemy>().Any(e => !e.enabled), 2);
            Assert.True(house);
            Assert.Equal(1, Time.timeScale);
            RunUntil(() => !house, 2);
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Contains("Game End", log.ToString());
        // Ending the game must slow time to 0.1 and drop the house from the damageables.
        Assert.Equal(0.1f, Time.timeScale);
        Assert.DoesNotContain(house.transform, GameManager.Instance.Damageables);
    }

    [Fact]
    public void DeadPlayerIsParkedThenRespawnsAtItsStartWithFullHealth()
    {
        // Walking away first lets the respawn check prove a return to the start, not to where the
        // player died.
        Input.SetAxis("Horizontal", 1);
        Engine.Run(0.5f);
        _player.AddDamage(2);
        Assert.True(_player.enabled);
        // Two damage is survived and a third is fatal, so the player's health is 3.
        _player.AddDamage(1);
        var weapon = _player.GetComponent<WeaponController>();
        var agent = _player.GetComponent<NavMeshAgent>();
        Assert.False(_player.enabled || weapon.enabled || agent.enabled);
        Assert.Equal(100, _player.transform.position.y);

        // Still off at 2.9 s and back by 3.1 s, so the respawn comes after about 3 s.
        Engine.Run(2.9f);
        Assert.False(_player.enabled);
        RunUntil(() => _player.enabled, 0.2f);
        Assert.True(weapon.enabled && agent.enabled);
        Assert.Equal(new Vector3(0, 0, -3), _player.transform.position);
        Engine.Run(0.5f);
        Assert.True(_player.transform.position.x > 0.5f);
        // Surviving 2 damage again shows health was refilled to 3.
        _player.AddDamage(2);
        Assert.True(_player.enabled);
        Input.SetButton("Fire", true);
        Engine.Step();
        Assert.NotEmpty(All<Bullet>());
    }

    [Fact]
    public void WeakerShakeDoesNotCutAStrongerShortAndAStrongerRestartsIt()
    {
        var shake = CameraManager.Instance.OnCameraShake;
        Engine.Step();
        // A strength of 1 must offset the camera by no more than 1 on each axis.
        shake(1);
        Engine.Step();
        Vector3 offset = Camera.main.transform.position - _cameraStart;
        Assert.True(offset != Vector3.zero && Math.Abs(offset.x) <= 1 && Math.Abs(offset.y) <= 1 && Math.Abs(offset.z) <= 1);
        Engine.Run(0.04f);
        // This weak call comes mid-shake. The camera must still be exactly at rest by the time the
        // strong shake's time runs out.
        shake(0.01f);
        Engine.Run(0.06f);
        Assert.Equal(_cameraStart, Camera.main.transform.position);

        shake(0.01f);
        Engine.Run(0.06f);
        // This strong call comes while a weak shake runs, and it must restart the shake: the
        // camera is still clearly offset 0.06 s later and at rest 0.06 s after that.
        shake(2);
        Engine.Run(0.06f);
        Assert.True((Camera.main.transform.position - _cameraStart).magnitude > 0.05f);
        Engine.Run(0.06f);
        Assert.Equal(_cameraStart, Camera.main.transform.position);
    }
}
