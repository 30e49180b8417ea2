/*
 * Plays a randomly picked shot clip through this object's AudioSource, with pitch and volume
 * varied on each shot; PlayShotSound relies on Start having already fetched the source.
 */
using UnityEngine;

public class PlayerSounds : MonoBehaviour
{
    [SerializeField] private AudioClip[] _shotSounds;

    private AudioSource _source;
    [SerializeField] private float _volume = 1f;
    [SerializeField] private float _variation = 0.1f;

    [SerializeField] private float _pitch = 1.1f;
    [SerializeField] private float _pichVariation = 0.2f;

    void Start()
    {
        _source = GetComponent<AudioSource>();
    }

    public void PlayShotSound()
    {
        // Pitch can only drop from _pitch: with the defaults it lands between 0.9 and 1.1.
        _source.pitch = _pitch - Random.value * _pichVariation;
        // Integer Random.Range excludes its upper bound, so the index stays inside the array;
        // volume falls between _volume - _variation and _volume, which is 0.9 to 1.0 with the
        // defaults.
        _source.PlayOneShot(_shotSounds[Random.Range(0,_shotSounds.Length)],_volume - _variation + Random.value* _variation);
    }
}
