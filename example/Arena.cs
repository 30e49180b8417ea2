/*
 * Builds scene 1 in code. Engine.Load runs Build before it sends Awake, so every field set here is
 * in place when the scripts wake. Make creates and places each object. Add attaches a component
 * and fills its fields by name through Set. The Enemy, Bullet and Blank helpers build hierarchies
 * that Engine.Prefab then takes out of the scene, so they stay inert templates until Instantiate
 * copies them.
 */
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// The host's scene: builds the arena in code, as the game's scene file would, with blank objects
/// for art and effects, and sets serialized fields as Unity's loader does.
/// </summary>
public static class Arena
{
    /// <summary>
    /// Physics.Step skips every pair of layers passed to IgnoreLayerCollision, so bullets on layer
    /// 8 never touch each other or the player on layer 9.
    /// </summary>
    public const int BulletLayer = 8, PlayerLayer = 9;

    public static void Build()
    {
        Physics.IgnoreLayerCollision(BulletLayer, BulletLayer);
        Physics.IgnoreLayerCollision(BulletLayer, PlayerLayer);

        GameObject camera = Make("Main Camera", new Vector3(0, 20, -16));
        camera.transform.rotation = Quaternion.Euler(60, 0, 0);
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraManager>();
        Make("GameManager").AddComponent<GameManager>();
        Make("PlayerManager").AddComponent<PlayerManager>();
        Make("CanvasManager").AddComponent<CanvasManager>();

        GameObject music = Make("MusicManager");
        rock_free_master master = music.AddComponent<rock_free_master>();
        Add<MusicManager>(music, "_music", master);
        // The zones lie six apart at x = -9, -3, 3 and 9, each a trigger of radius 1.5, so the
        // player, of radius 0.5, can touch at most one at a time.
        MusicZone(-9).AddComponent<rock_free_soft>().rock_free_master_script = master;
        MusicZone(-3).AddComponent<rock_free_med>().rock_free_master_script = master;
        MusicZone(3).AddComponent<rock_free_forte>().rock_free_master_script = master;
        MusicZone(9).AddComponent<rock_free_stop>().rock_free_master_script = master;

        GameObject house = Make("House", new Vector3(0, 0, -8));
        Add<Collider>(house, "radius", 1.5f);
        house.AddComponent<House>();
        // Twenty-four walls, one every 15 degrees, sit 26 from the centre. Neighbours are about
        // 6.8 apart (2 × 26 × sin 7.5°), less than their two radii of 4, so the spheres overlap
        // into a closed ring.
        for (int angle = 0; angle < 360; angle += 15)
            Add<Collider>(Make("Wall", Quaternion.Euler(0, angle, 0) * new Vector3(0, 0, 26)), "radius", 4f);

        GameObject gates = Make("FenceManager", new Vector3(0, 0, 8));
        for (int x = -8; x <= 8; x += 8)
        {
            // The fences are children of the manager at local x = -8, 0 and 8, so they stand at
            // world z = 8 and GetComponentsInChildren<Fence> on the manager finds all three.
            GameObject fence = Make("Fence", new Vector3(x, 0, 0), gates);
            fence.AddComponent<Animator>();
            fence.AddComponent<Fence>();
        }
        gates.AddComponent<FenceManager>();

        Transform[] spawns =
        {
            Make("Spawn", new Vector3(-10, 0, 16)).transform,
            Make("Spawn", new Vector3(0, 0, 16)).transform,
            Make("Spawn", new Vector3(10, 0, 16)).transform,
        };
        // After the object, the arguments alternate field name and value. The regular enemy gets
        // health 5, radius 0.5, speed 2 and explosion radius 3 with damage 1; the big one gets 15,
        // 0.8, 1.5, 4 and 3.
        Add<EnemyManager>(Make("EnemyManager"), "_enemyPrefab", Enemy("Enemy", 5, 0.5f, 2f, 3f, 1),
            "_bigEnemyPrefab", Enemy("BigEnemy", 15, 0.8f, 1.5f, 4f, 3), "_spawnLocations", spawns,
            "_spawnDifficultyIncrease", 0.1f);

        GameObject player = Make("Player", new Vector3(0, 0, -3));
        player.layer = PlayerLayer;
        player.AddComponent<Collider>();
        player.AddComponent<NavMeshAgent>();
        Make("Model", Vector3.zero, player).AddComponent<Animator>();
        player.AddComponent<PlayerAnimator>();
        Add<Player>(player, "_health", 3, "_lerpTime", 360f);
        GameObject gun = Make("Gun", new Vector3(0, 0, 0.6f), player);
        gun.AddComponent<AudioSource>();
        Add<PlayerSounds>(gun, "_shotSounds", new[] { new AudioClip() });
        // The flash sits 0.4 ahead of the gun, which sits 0.6 ahead of the player, so its world
        // position is 1 unit from the player's centre along the player's heading.
        GameObject flash = Make("MuzzleFlash", new Vector3(0, 0, 0.4f), gun);
        flash.AddComponent<MuzzleFlash>();
        flash.AddComponent<WFX_LightFlicker>();
        Make("Sparks", Vector3.zero, flash).AddComponent<ParticleSystem>();
        Make("Smoke", Vector3.zero, flash).AddComponent<ParticleSystem>();
        GameObject bullet = Bullet();
        Add<WeaponController>(player, "_bullets", new[] { bullet, bullet, bullet }, "_bulletSpawnPoint",
            flash.transform, "_bulletSpeed", 20f, "_spreadRatio", 10f, "_fireShakeForce", 0.05f);
    }

    public static GameObject Make(string name, Vector3 position = default, GameObject parent = null)
    {
        var go = new GameObject(name);
        // With worldPositionStays false, the localPosition set next is measured from the parent; a
        // null parent leaves the object at the root.
        go.transform.SetParent(parent?.transform, false);
        go.transform.localPosition = position;
        return go;
    }

    /// <summary>
    /// The fields come in name and value pairs. An odd count throws IndexOutOfRangeException at the
    /// last name.
    /// </summary>
    public static T Add<T>(GameObject go, params object[] fields) where T : Component, new()
    {
        T component = go.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2)
            Set(component, (string)fields[i], fields[i + 1]);
        return component;
    }

    /// <summary>
    /// Without DeclaredOnly, GetField finds the type's own private fields and inherited public
    /// ones, but not private fields declared in a base class. An unknown name gives null and then a
    /// NullReferenceException.
    /// </summary>
    public static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .SetValue(target, value);

    private static GameObject MusicZone(float x)
    {
        GameObject zone = Make("MusicZone", new Vector3(x, 0, -16));
        Add<Collider>(zone, "radius", 1.5f, "isTrigger", true);
        return zone;
    }

    private static GameObject Blank(string name) => Engine.Prefab(Make(name));

    private static GameObject Enemy(string name, int health, float radius, float speed, float blastRadius,
        int blastDamage)
    {
        GameObject enemy = Make(name);
        Add<Collider>(enemy, "radius", radius);
        Add<Rigidbody>(enemy, "isKinematic", true);
        Add<NavMeshAgent>(enemy, "speed", speed);
        Make("Model", Vector3.zero, enemy).AddComponent<Animator>();
        enemy.AddComponent<EnemyAnimator>();
        Image bar = Make("HealthBar", new Vector3(0, 2, 0), enemy).AddComponent<Image>();
        Add<Enemy>(enemy, "_health", health, "_explosionRadius", blastRadius, "_explosionDamage", blastDamage,
            "_healthImage", bar, "_explosionFx", Blank("Explosion"));
        // Prefab finds the enemy's Model and HealthBar children through
        // GetComponentsInChildren<Transform> and removes them from the scene along with the enemy.
        return Engine.Prefab(enemy);
    }

    private static GameObject Bullet()
    {
        GameObject popup = Make("FloatingDamage");
        popup.AddComponent<RectTransform>();
        popup.AddComponent<FloatingCanvas>();
        Make("Text", Vector3.zero, popup).AddComponent<TextMeshProUGUI>();
        GameObject bullet = Make("Bullet");
        bullet.layer = BulletLayer;
        Add<Collider>(bullet, "radius", 0.2f);
        bullet.AddComponent<Rigidbody>();
        Add<Bullet>(bullet, "_environmentHitFX", Blank("EnvironmentHit"), "_enemyHitFX", Blank("EnemyHit"),
            "_floatingDamage", Engine.Prefab(popup));
        return Engine.Prefab(bullet);
    }
}
