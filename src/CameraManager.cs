/*
 * Shakes the camera by offsetting it randomly around the position it had at Awake. Other scripts
 * invoke OnCameraShake with a force. The handler keeps only the strongest shake while one runs and
 * restarts a fixed-length countdown coroutine. LateUpdate puts the camera back at its start each
 * frame and adds a random offset while the shaking flag is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using calnoto.Scripts.Utility;
using UnityEngine;

public class CameraManager : Singleton<CameraManager>
{
    /// <summary>
    /// Starts with an empty handler, so invoking it is valid before Awake subscribes DoScreenShake.
    /// </summary>
    public Action<float> OnCameraShake = force => { };
    [SerializeField] private float _shakeDuration = 0.1f;
    private bool _isShakingScreen;
    private float _shakeForce;
    private Vector3 _startPosition;
    private Coroutine _currentCoroutine;

    protected override void Awake()
    {
        base.Awake();

        OnCameraShake += DoScreenShake;
        _startPosition = transform.position;
    }
    
    void LateUpdate()
    {
        // Resetting first stops offsets from piling up across frames and puts the camera exactly
        // back at its start when shaking ends.
        transform.position = _startPosition;
        if (_isShakingScreen)
        {
            transform.position += RandomVector3Force();
        }
    }

    void DoScreenShake(float force)
    {
        if (_isShakingScreen)
        {
            // Only a strictly stronger force replaces a running shake; an equal or weaker one is
            // dropped.
            if (force > _shakeForce)
                StartNewShakeScreenWith(force);
        }
        else
            StartNewShakeScreenWith(force);
    }

    void StartNewShakeScreenWith(float force)
    {
        _shakeForce = force;

        // Stopping the old countdown keeps it from clearing the flag partway through the new
        // shake.
        if (_currentCoroutine != null)
            StopCoroutine(_currentCoroutine);

        _currentCoroutine = StartCoroutine(ShakeCountdown());
    }

    IEnumerator ShakeCountdown()
    {
        _isShakingScreen = true;
        yield return new WaitForSeconds(_shakeDuration);
        _isShakingScreen = false;
    }

    Vector3 RandomVector3Force()
    {
        // Each axis is drawn between minus and plus the force, so a force of 2 moves the camera up
        // to 2 units per axis.
        float x = UnityEngine.Random.Range(-_shakeForce, _shakeForce);
        float y = UnityEngine.Random.Range(-_shakeForce, _shakeForce);
        float z = UnityEngine.Random.Range(-_shakeForce, _shakeForce);
        return new Vector3(x,y,z);
    }
}
