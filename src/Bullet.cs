/*
 * Flies straight along its forward axis at the speed the shooter set, and on its first collision
 * applies damage, knockback and effects, then destroys itself. A hit on an object with an Enemy
 * component deals the rolled damage, pushes the enemy's navmesh agent away, and spawns the hit and
 * floating damage prefabs. Any other collider only gets the environment effect. Every hit also
 * shakes the camera. Speed and Damage must be set before Start runs, because Start reads both.
 */
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(Rigidbody))]
public class Bullet : MonoBehaviour
{
    public int Damage { get; set; }
    public float Speed { get; set; }

    [SerializeField] private GameObject _environmentHitFX;
    [SerializeField] private GameObject _enemyHitFX;
    [SerializeField] private GameObject _floatingDamage;
    private Rigidbody _rigidbody;
    [SerializeField] private float _shakeForce = 1.0f;
    [SerializeField] private float _knockBackForce = 5.0f;

    void Start()
    {
        _rigidbody = GetComponent<Rigidbody>();
        _rigidbody.velocity = transform.forward.normalized * Speed;

        // Adds a random bonus of up to half the base damage, so the result lies between Damage and
        // 1.5 times Damage; for example 5 with Random.value 0.8 gives 5 + round(2.0) = 7.
        Damage += Mathf.RoundToInt(Damage / 2f * Random.value);
    }

    void OnCollisionEnter(Collision collision)
    {
        Enemy enemy = collision.gameObject.GetComponent<Enemy>();

        if (enemy)
        {
            enemy.AddDamage(Damage);

            NavMeshAgent agent = enemy.GetComponent<NavMeshAgent>();
            // Enemy requires a NavMeshAgent, so this lookup finds one for KnockBack.
            KnockBack(agent);

            if (_enemyHitFX)
                Instantiate(_enemyHitFX, collision.contacts[0].point,
                    Quaternion.LookRotation(collision.contacts[0].normal, Vector3.up));

            if (_floatingDamage)
            {
                GameObject floatingCanvas = Instantiate(_floatingDamage, collision.contacts[0].point, Quaternion.identity);
                
                FloatingCanvas floating = floatingCanvas.GetComponent<FloatingCanvas>();
                // The canvas is turned to match the main camera's rotation so the number faces the
                // view.
                floating.GetComponent<RectTransform>().SetPositionAndRotation(collision.contacts[0].point, Camera.main.transform.rotation);
                floating.SetText(Damage.ToString());
            }
                
        }
        else
        {
            EnvironmentParticles(collision.contacts[0]);
        }
        
        CameraManager.Instance.OnCameraShake?.Invoke(_shakeForce);
        
        Destroy(gameObject);
    }

    void EnvironmentParticles(ContactPoint contact)
    {
        if (_environmentHitFX)
            Instantiate(_environmentHitFX, contact.point, Quaternion.LookRotation(contact.normal, Vector3.up));
    }

    void KnockBack(NavMeshAgent agent)
    {
        Vector3 direction = agent.transform.position - transform.position;
        direction.y = 0;
        
        // Replaces the agent's velocity with a push away from the bullet; the height is zeroed
        // first so the push stays horizontal.
        agent.velocity = direction.normalized * _knockBackForce;
    }
}
