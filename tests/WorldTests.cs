/*
 * Checks the arena's world systems: enemy spawn timing, the spawn cap and its floor, gate cycles,
 * difficulty, music cues, crate carrying, and restarting with the Start button. RecordSpawns steps
 * frames and logs Time.time whenever EnemyManager's enemy list grows. Spawn tests therefore
 * compare the gaps between logged times. Some tests retune private fields with Arena.Set before
 * stepping, and the crate test loads its own small scene into slot 2 instead of the arena.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class WorldTests : ArenaTest
{
    /// <summary>
    /// The list carries over between calls, so a second call with a higher count continues from the
    /// spawns already logged. The 1000-frame limit ends the loop when spawns stop. Each new enemy
    /// must stand on one of the three spawn points.
    /// </summary>
    private static void RecordSpawns(List<float> times, int count)
    {
        for (int frame = 0; times.Count < count && frame < 1000; frame++)
        {
            Engine.Step();
            if (EnemyManager.Instance.Enemies.Count > times.Count)
            {
                times.Add(Time.time);
                Vector3 at = EnemyManager.Instance.Enemies.Last().transform.position;
                Assert.Contains(at, new[] { new Vector3(-10, 0, 16), new Vector3(0, 0, 16), new Vector3(10, 0, 16) });
            }
        }
    }

    [Fact]
    public void SpawnerSpawnsAtASpawnPointThenWaitsAShorterDelayEachTime()
    {
        var times = new List<float>();
        RecordSpawns(times, 3);
        // The default delays are 5 s and then 4.5 s, so each spawn shortens the next wait by 0.5
        // s. The small margin covers frame rounding.
        Assert.InRange(times[1] - times[0], 4.99f, 5.05f);
        Assert.InRange(times[2] - times[1], 4.49f, 4.55f);
    }

    [Fact]
    public void SpawnerKeepsItsFloorPausesAtTheCapAndStepsTheMusicUpPastHalfOfIt()
    {
        var spawner = Find<EnemyManager>();
        Arena.Set(spawner, "_maxEnemies", 4);
        Arena.Set(spawner, "_spawnDelay", 0.6f);
        // Cutting 0.5 from a 0.6 s delay would fall far below this 0.55 floor, so the fourth gap
        // must stay at the floor.
        Arena.Set(spawner, "_minSpawnTime", 0.55f);
        Arena.Set(spawner, "_bigEnemyRatio", 1f);
        var master = Find<rock_free_master>();
        var times = new List<float>();
        RecordSpawns(times, 3);
        // Three spawns leave the cue at Stop; the fourth must raise it to Med.
        Assert.Equal("Stop", master.Cue);
        RecordSpawns(times, 4);
        Assert.Equal("Med", master.Cue);
        Assert.InRange(times[3] - times[2], 0.55f, 0.61f);
        Assert.All(All<Enemy>(), e => Assert.Equal("BigEnemy(Clone)", e.gameObject.name));

        // At the cap of four, 2 s pass with no spawn. A kill leaves the list at once, and a
        // replacement arrives within 0.04 s.
        Engine.Run(2);
        Assert.Equal(4, EnemyManager.Instance.Enemies.Count);
        EnemyManager.Instance.Enemies[0].AddDamage(100);
        Assert.Equal(3, EnemyManager.Instance.Enemies.Count);
        Engine.Run(0.04f);
        Assert.Equal(4, EnemyManager.Instance.Enemies.Count);
    }

    [Fact]
    public void GatesOpenOneAtATimeForTheOpenTimeThenCloseForTheAlertTime()
    {
        Fence[] fences = All<Fence>();
        Engine.Step();
        Fence open = Assert.Single(fences, f => f.IsOpen);
        Assert.Equal(new[] { "Open" }, open.GetComponent<Animator>().Triggers);
        // Open through 7.4 s and shut by 7.6 s, so the open time falls between them.
        Engine.Run(7.4f);
        Assert.True(open.IsOpen);
        Engine.Run(0.2f);
        Assert.DoesNotContain(fences, f => f.IsOpen);
        Assert.Equal("Close", open.GetComponent<Animator>().Triggers.Last());
        // All gates stay shut up to 9.9 s, and one reopens by 10.1 s.
        Engine.Run(2.3f);
        Assert.DoesNotContain(fences, f => f.IsOpen);
        Engine.Run(0.2f);
        Assert.Single(fences, f => f.IsOpen);
    }

    [Fact]
    public void RaisedDifficultyTurnsHardcoreOnceWithTwoGatesAndTheLoudMusic()
    {
        Arena.Set(Find<FenceManager>(), "_raiseDifficultyTime", 0.5f);
        Fence[] fences = All<Fence>();
        // The cue stays Stop through 2.4 s and turns Forte within the next half second. At that
        // moment only one gate is open, and two are open together within 7 s.
        Engine.Run(2.4f);
        Assert.Equal("Stop", Find<rock_free_master>().Cue);
        RunUntil(() => Find<rock_free_master>().Cue == "Forte", 0.5f);
        Assert.Single(fences, f => f.IsOpen);
        RunUntil(() => fences.Count(f => f.IsOpen) == 2, 7);
    }

    [Fact]
    public void WalkingIntoAMusicZoneSwitchesTheMusicToItsCue()
    {
        // Stick values beyond ±1 are passed as they stand; the walk must reach a Med zone within 6
        // s.
        Input.SetAxis("Horizontal", -3);
        Input.SetAxis("Vertical", -13);
        RunUntil(() => Find<rock_free_master>().Cue == "Med", 6);
    }

    [Fact]
    public void MusicOnlyStepsUp()
    {
        var master = Find<rock_free_master>();
        MusicManager.Instance.Medium();
        Assert.Equal("Med", master.Cue);
        // The cue is set to Soft directly on the player. A second Medium call is no step up, so
        // the cue stays Soft. Hard then raises it, and nothing lowers it again.
        master.Soft_OnClick();
        MusicManager.Instance.Medium();
        Assert.Equal("Soft", master.Cue);
        MusicManager.Instance.Hard();
        Assert.Equal("Forte", master.Cue);
        MusicManager.Instance.Medium();
        Assert.Equal("Forte", master.Cue);
    }

    [Fact]
    public void CrateIsCarriedAtHalfAUnitThenReleasedAndShakesTheCameraOnTheGround()
    {
        // A small scene on its own: a camera, ground tagged Ground with a radius-4 collider, a
        // physics crate at height 3, and a bare carrier.
        Engine.Scenes[2] = () =>
        {
            Arena.Make("Camera", new Vector3(0, 10, 0)).AddComponent<CameraManager>();
            GameObject ground = Arena.Make("Ground", new Vector3(0, -5, 0));
            ground.tag = "Ground";
            Arena.Add<Collider>(ground, "radius", 4f);
            GameObject box = Arena.Make("Crate", new Vector3(0, 3, 0));
            box.AddComponent<Collider>();
            box.AddComponent<Rigidbody>();
            box.AddComponent<NavMeshObstacle>();
            box.AddComponent<Crate>();
            Arena.Make("Carrier", new Vector3(5, 0, 0));
        };
        Engine.Load(2);
        Engine.Step();
        var crate = Find<Crate>();
        var obstacle = crate.GetComponent<NavMeshObstacle>();
        Transform carrier = Engine.Objects.First(go => go.name == "Carrier").transform;

        crate.Grab(carrier);
        Assert.Same(carrier, crate.transform.parent);
        Assert.False(obstacle.enabled);
        carrier.position = new Vector3(8, 2, 0);
        Engine.Step();
        // The carrier is lifted to y = 2, so y = 2.5 shows the crate rides half a unit above it.
        Assert.Equal(2.5f, crate.transform.position.y, 4);

        crate.Release();
        Assert.False(crate.transform.parent);
        Assert.True(obstacle.enabled);
        Transform camera = CameraManager.Instance.transform;
        // The crate is dropped at the origin, moving down fast. On the landing frame the camera is
        // still at rest, and it must have shaken by 0.06 s later.
        crate.transform.position = Vector3.zero;
        crate.Rigidbody.velocity = new Vector3(0, -10, 0);
        Engine.Step();
        Assert.Equal(new Vector3(0, 10, 0), camera.position);
        Engine.Run(0.06f);
        Assert.NotEqual(new Vector3(0, 10, 0), camera.position);

        crate.Consume();
        Engine.Step();
        Assert.False(crate);
    }

    [Fact]
    public void StartPressReloadsTheSceneWithNewSingletons()
    {
        Engine.Step();
        // Reads every Instance afresh on each call, so the singletons from before the reload can
        // be compared with the ones after it.
        Component[] Singletons() => new Component[]
        {
            GameManager.Instance, CameraManager.Instance, EnemyManager.Instance, FenceManager.Instance,
            PlayerManager.Instance, CanvasManager.Instance, MusicManager.Instance,
        };
        Component[] old = Singletons();
        Enemy oldEnemy = Find<Enemy>();
        GameManager.Instance.EndGame();
        Input.SetButton("Start", true);
        // One frame with Start held after the game ends must restore time, destroy the old
        // singletons and enemy, and bring up new ones.
        Engine.Step();
        Assert.Equal(1, Time.timeScale);
        Assert.All(old, o => Assert.False(o));
        Assert.False(oldEnemy);
        Component[] fresh = Singletons();
        Assert.All(fresh, f => Assert.True(f));

        Engine.Step();
        // The new singletons must persist into the next frame, which spawns the first enemy.
        Assert.Equal(fresh, Singletons());
        Assert.Single(EnemyManager.Instance.Enemies);
    }
}
