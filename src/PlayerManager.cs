using calnoto.Scripts.Utility;
using UnityEngine;
using UnityEngine.AI;

public class PlayerManager : Singleton<PlayerManager> {
    private GameObject _player;
    [SerializeField] private float _playerDeadTime = 3.0f;

    void Start () {
        _player = FindObjectOfType<Player>().gameObject;
    }
	
    public void DeactivatePlayer()
    {
        // Schedules the respawn, disables control, and parks the player high above the arena so
        // nothing reaches it in the meantime.
        Invoke(nameof(ReactivatePlayer), _playerDeadTime);
        _player.GetComponent<Player>().enabled = false;
        _player.GetComponentInChildren<WeaponController>().enabled = false;
        _player.GetComponent<NavMeshAgent>().enabled = false;
        _player.transform.position = Vector3.up * 100;
    }

    void ReactivatePlayer()
    {
        // Health and the start position are restored before the agent is turned back on, so it
        // attaches to the navmesh at the start and not high above the arena.
        _player.GetComponent<Player>().ResetPlayer();
        _player.GetComponent<Player>().enabled = true;
        _player.GetComponentInChildren<WeaponController>().enabled = true;
        _player.GetComponent<NavMeshAgent>().enabled = true;
    }
}
