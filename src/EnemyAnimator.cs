/*
 * Sends enemy movement, hit and death events to an Animator on this object or a child, as a Speed
 * float and Hit and Dead triggers.
 */
using UnityEngine;
public class EnemyAnimator : MonoBehaviour
{
    private Animator _animator;

    private void Awake()
    {
        _animator = GetComponentInChildren<Animator>();
    }

    public void AnimateMovement(float percentage)
    {
        _animator.SetFloat("Speed", percentage);
    }
    public void Hit()
    {
        _animator.SetTrigger("Hit");
    }
    public void Die()
    {
        _animator.SetTrigger("Dead");
    }
}
