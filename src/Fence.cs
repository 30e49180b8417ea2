/*
 * Keeps IsOpen in step with the fence's animation by setting the flag and then firing the matching
 * Open or Close trigger.
 */
using UnityEngine;

public class Fence : MonoBehaviour
{
    public bool IsOpen;

    private Animator _animator;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
    }
    public void Open()
    {
        IsOpen = true;
        _animator.SetTrigger("Open");
    }
    public void Close()
    {
        IsOpen = false;
        _animator.SetTrigger("Close");
    }
}
