/*
 * Fires while the Fire button is held, at most one volley per fire-rate interval. Each volley
 * spawns one instance of every configured bullet prefab at the spawn point. Each bullet's yaw
 * combines this object's and the prefab's rotations plus a random spread. The total damage is
 * split evenly among the bullets before each Bullet's Start adds its random bonus. The volley then
 * triggers the firing animation, shot sound, muzzle flash and camera shake.
 */
using UnityEngine;

public class WeaponController : MonoBehaviour
{
    [SerializeField] private GameObject[] _bullets;
    [SerializeField] private float _bulletSpeed = 10;
    [SerializeField] private int _bulletDamage = 10;
    [SerializeField] private Transform _bulletSpawnPoint;
    [SerializeField] private float _fireRate = 0.25f;
    private float _throwForce;
    [SerializeField] private float _throwChargeRatio;
    [SerializeField] private float _maxThrowForce;
    [SerializeField] private float _fireShakeForce;
    [SerializeField] private float _spreadRatio;
    private PlayerSounds _playerSounds;
    private float _nextFire;
    private PlayerAnimator _playerAnimator;
    private MuzzleFlash _muzzleFlash;

    void Start()
    {
        _muzzleFlash = GetComponentInChildren<MuzzleFlash>();
        _playerAnimator = GetComponent<PlayerAnimator>();
        _playerSounds = GetComponentInChildren<PlayerSounds>();
    }

    void Update()
    {
        if (Input.GetButton("Fire"))
        {
            TryFire();
        }
    }

    void TryFire()
    {
        if (Time.time >= _nextFire)
        {
            // The next allowed time counts from now, so with 0.25 a held button fires at most four
            // volleys per second.
            _nextFire = Time.time + _fireRate;
            Fire();
        }
    }

    void Fire()
    {
        foreach (GameObject bullet in _bullets)
        {
            GameObject currentBullet = Instantiate(bullet, _bulletSpawnPoint.position,
                SpreadRotation(bullet.transform.rotation));
            Bullet bul = currentBullet.GetComponent<Bullet>();
            bul.Speed = _bulletSpeed;
            // For example, 10 damage over 3 prefabs gives round(3.33) = 3 each, so the rounded
            // shares need not add up to the total.
            bul.Damage = Mathf.RoundToInt((float)_bulletDamage / _bullets.Length);
        }

        _playerAnimator.Fire();
        _playerSounds.PlayShotSound();
        _muzzleFlash.PlayMuzzleFlash();
        CameraManager.Instance.OnCameraShake?.Invoke(_fireShakeForce);
    }

    Quaternion SpreadRotation(Quaternion origin)
    {
        Vector3 euler = transform.rotation.eulerAngles + origin.eulerAngles;
        float randomValue = Random.Range(-_spreadRatio, _spreadRatio);

        // Pitch and roll are dropped so bullets fly level, and the spread adds up to plus or minus
        // _spreadRatio degrees of yaw.
        return Quaternion.Euler(0, euler.y + randomValue, 0);
    }
}
