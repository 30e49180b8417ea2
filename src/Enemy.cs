/*
 * Walks toward the House in the scene and refreshes its navmesh destination on a randomized
 * interval. AddDamage lowers its health. At zero it explodes and damages every registered
 * damageable within its radius, plays its death, turns off its agent and health bar, hands itself
 * to physics, and is destroyed five seconds later. It adds its transform to GameManager's list in
 * Start. When it explodes it removes itself from that list and from EnemyManager's list. With no
 * House present it disables itself.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Random = UnityEngine.Random;

[RequireComponent(typeof(NavMeshAgent))]
public class Enemy : MonoBehaviour, IDamageable
{
    [SerializeField] private int _health = 5;
    [SerializeField] private int _explosionDamage = 1;
    [SerializeField] private float _explosionRadius = 1;
    [SerializeField] private GameObject _explosionFx;
    [SerializeField] private float _renewPathTime = 15.0f;
    [SerializeField] private Image _healthImage;
    [SerializeField] private float _hitShakeForce = 0.2f;
    [SerializeField] private float _explosionShakeForce = 2.0f;

    private Transform _target;
    private NavMeshAgent _agent;
    private EnemyAnimator _animator;
    private float _maxHealth;
    private Coroutine _renewPathCo;

    void Start()
    {
        _agent = GetComponent<NavMeshAgent>();
        _animator = GetComponent<EnemyAnimator>();
        House house = FindObjectOfType<House>();
        _target = house ? house.transform : null;

        if (!_target)
            enabled = false;

        // Spreads the refresh interval between half and one and a half times the configured value;
        // 15 gives a value from 7.5 to 22.5 seconds, so enemies repath at different times.
        _renewPathTime = Random.Range(_renewPathTime * 0.5f, _renewPathTime * 1.5f);

        GameManager.Instance.Damageables.Add(transform);

        _renewPathCo = StartCoroutine(RenewPath());

        // Kept as a float so the fill ratio below uses float division; 3 health out of 5 gives
        // 0.6.
        _maxHealth = _health;
    }

    void Update()
    {
        if (_animator)
            _animator.AnimateMovement(_agent.velocity.magnitude / _agent.speed);
    }

    public void AddDamage(int damage)
    {
        // Damage to an enemy that is already dead is ignored, so it cannot explode twice.
        if (_health <= 0)
            return;
        _health -= damage;

        _healthImage.fillAmount = _health / _maxHealth;

        _animator.Hit();

        CameraManager.Instance.OnCameraShake?.Invoke(_hitShakeForce);

        if (_health <= 0)
        {
            StopCoroutine(_renewPathCo);
            Explode();
            _animator.Die();
            _agent.enabled = false;
            _healthImage.enabled = false;
            GetComponent<Rigidbody>().isKinematic = false;
            enabled = false;
        }
    }

    public void Explode()
    {
        // Removing itself first keeps its own transform out of the blast.
        GameManager.Instance.Damageables.Remove(transform);
        // The loop runs over a copy because damaging a neighbour can make it explode and remove
        // itself from the same list.
        Transform[] damageables = GameManager.Instance.Damageables.ToArray();
        
        foreach (Transform damageable in damageables)
        {
            float distance = Vector3.Distance(damageable.position, transform.position);
            
            // Distance is taken between transform origins, so a radius of 1 reaches only
            // damageables whose origin is within one unit.
            if (distance <= _explosionRadius)
            {
                IDamageable damageComponent = damageable.GetComponent<IDamageable>();

                if (damageComponent != null)
                    damageComponent.AddDamage(_explosionDamage);
            }
        }
        
        CameraManager.Instance.OnCameraShake?.Invoke(_explosionShakeForce);
        
        Instantiate(_explosionFx, transform.position, _explosionFx.transform.rotation);

        EnemyManager.Instance.Enemies.Remove(this);

        // The delay leaves the body in the scene for five seconds while the death and physics play
        // out.
        Destroy(gameObject, 5.0f);
    }

    IEnumerator RenewPath()
    {
        while (_target)
        {
            _agent.SetDestination(_target.position);
            yield return new WaitForSeconds(_renewPathTime);
        }
    }
}
