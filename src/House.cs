/*
 * The structure the enemies head for. It registers itself as a damageable, kills any enemy that
 * touches it, and ends the game when its health reaches zero.
 */
using UnityEngine;

public class House : MonoBehaviour, IDamageable
{
    [SerializeField] private int _health = 10;

    void Start()
    {
        GameManager.Instance.Damageables.Add(transform);
    }

    void OnCollisionEnter(Collision collision)
    {
        Enemy enemy = collision.gameObject.GetComponent<Enemy>();

        if (enemy)
            enemy.AddDamage(int.MaxValue);
    }

    public void AddDamage(int damage)
    {
        _health -= damage;

        if (_health > 0)
            return;
        
        // Taken out of the list before destruction so later explosions don't look up a destroyed
        // transform.
        GameManager.Instance.Damageables.Remove(transform);
        
        GameManager.Instance.EndGame();
        Destroy(gameObject);
    }
}
