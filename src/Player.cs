/*
 * Moves the player from input. The left stick sets a navmesh destination two units ahead each
 * frame, and the right stick turns the body toward its direction at a capped rate. Holding Fire
 * halves the movement speed. AddDamage lowers health, and at zero the player manager deactivates
 * the player. ResetPlayer restores full health and the position captured in Awake.
 */
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(NavMeshAgent))]
[RequireComponent(typeof(PlayerAnimator))]
public class Player : MonoBehaviour, IDamageable
{
    [SerializeField] private int _health;
    [SerializeField] private float _minAngleDistance = 15;
    [SerializeField] private float _lerpTime;

    private int _currentHealth;
    
    private Vector3 _startPosition, _movement, _rotation;
    float _defaultAgentSpeed;
    NavMeshAgent _agent;
    PlayerAnimator _playerAnimator;
    private float _currentAngle, _targetAngle;
    private Vector3 _axis;

    void Awake()
    {
        _agent = GetComponent<NavMeshAgent>();
        _playerAnimator = GetComponent<PlayerAnimator>();
        
        InitializeVariables();
        ResetPlayer();
    }

    void InitializeVariables()
    {
        // Agent rotation is off so Rotate alone sets the facing, which lets the player move one
        // way while aiming another.
        _agent.updateRotation = false;
        _defaultAgentSpeed = _agent.speed;
        _startPosition = transform.position;
    }

    private void Start()
    {
        GameManager.Instance.Damageables.Add(transform);
    }

    void Update()
    {
        HandleInputs();
        Move();
        Rotate();
    }

    void LateUpdate()
    {
        // Divides by the current agent speed, so while Fire halves it, the same velocity gives
        // twice the animation ratio.
        _playerAnimator.AnimateMovement(_agent.velocity.magnitude/_agent.speed);
    }
    

    public void AddDamage(int damage)
    {
        _currentHealth -= damage;

        if (_currentHealth <= 0)
        {
            PlayerManager.Instance.DeactivatePlayer();
        }
    }

    public void ResetPlayer()
    {
        _currentHealth = _health;
        transform.position = _startPosition;
    }

    void HandleInputs()
    {
        _movement = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical")).normalized;
        _rotation = new Vector3(Input.GetAxis("RHorizontal"), 0,Input.GetAxis("RVertical")).normalized;

        if (Input.GetButton("Fire"))
        {
            _agent.speed = _defaultAgentSpeed / 2;
        }
        else
        {
            _agent.speed = _defaultAgentSpeed;
        }
    }

    void Rotate()
    {
        if (_rotation != Vector3.zero)
        {
            // Atan2(x, z) gives a yaw measured from +Z toward +X, matching Unity's rotation about
            // Y; stick input (1, 0) gives 90 degrees.
            float targetAngle = Mathf.Atan2(_rotation.x, _rotation.z) * Mathf.Rad2Deg;
            // Turns at most _lerpTime degrees per second, taking the shorter way round.
            transform.eulerAngles = Vector3.up * Mathf.MoveTowardsAngle(transform.eulerAngles.y, targetAngle, _lerpTime * Time.deltaTime);
            
        }
    }

    void Move()
    {
        // _movement is already unit length or zero, so the destination is two units ahead, or the
        // player's own position when the stick is idle, which stops the agent.
        _agent.destination = _movement.normalized * 2 + transform.position;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.white;
        // Draws the aim direction in white and the movement direction in cyan, each two units
        // long, from the current input.
        Gizmos.DrawLine(transform.position, transform.position + new Vector3(Input.GetAxis("RHorizontal"), 0, Input.GetAxis("RVertical")).normalized*2);
        Gizmos.color = Color.cyan;
        Gizmos.DrawLine(transform.position, transform.position + new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical")).normalized*2);
    }
}
