/*
 * Restarts every particle system under this object and enables the light flicker found among its
 * children each time the weapon fires.
 */
using UnityEngine;

public class MuzzleFlash : MonoBehaviour {

    ParticleSystem[] _particles;
    WFX_LightFlicker _flicker;

    void Start () {
        _particles = GetComponentsInChildren<ParticleSystem>();
        _flicker = GetComponentInChildren<WFX_LightFlicker>();
    }

    public void PlayMuzzleFlash()
    {
        foreach (ParticleSystem particle in _particles)
        {
            // Stopping first makes each system start again from the beginning even if it is still
            // playing.
            particle.Stop();
            particle.Play();
        }

        _flicker.enabled = true;
    }
}
