/*
 * Drives the player's Animator, found on this object or a child, with a Speed float for movement
 * and a Fire trigger for shots.
 */
using UnityEngine;

public class PlayerAnimator : MonoBehaviour
{
    private Animator _animator;
    private void Awake()
    {
        _animator = GetComponentInChildren<Animator>();
    }
    public void AnimateMovement(float percentage)
    {
        _animator.SetFloat("Speed",percentage);
    }
    public void Fire()
    {
        _animator.SetTrigger("Fire");
    }
}
