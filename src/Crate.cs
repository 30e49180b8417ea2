/*
 * A crate that can be parented to a carrier, held at a fixed local height while parented, and then
 * released or destroyed. Its navmesh obstacle is off while it is held and on again after release.
 * Landing on an object tagged Ground triggers a light camera shake.
 */
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(Rigidbody))]
public class Crate : MonoBehaviour {
    public Rigidbody Rigidbody { get; private set; }
    private NavMeshObstacle _obstacle;
    [SerializeField] private float _shakeForce = 0.25f;
    
    void Start () {
        Rigidbody = GetComponent<Rigidbody>();
        _obstacle = GetComponent<NavMeshObstacle>();
    }

    void Update()
    {
        // Only a parented crate is pinned; a loose crate moves freely under physics.
        if (!transform.parent)
            return;

        Vector3 pos = transform.localPosition;
        // Holds a carried crate half a unit above its parent's origin, whatever its other local
        // coordinates are.
        pos.y = 0.5f;
        transform.localPosition = pos;
    }

    public void Consume()
    {
        Destroy(gameObject);
    }

    public void Grab(Transform newParent)
    {
        transform.parent = newParent;
        _obstacle.enabled = false;
    }

    public void Release()
    {
        transform.parent = null;
        _obstacle.enabled = true;
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Ground"))
        {
            CameraManager.Instance.OnCameraShake?.Invoke(_shakeForce);
        }
    }
}
