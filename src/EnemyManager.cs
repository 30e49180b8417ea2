/*
 * Spawns enemies forever from a coroutine started in Start, one at a time at a random spawn point,
 * as children of this object. Each round waits while the tracked list is at the cap. It then picks
 * the big prefab with the configured probability, records the new Enemy, and waits a delay. That
 * delay shrinks by a fixed fraction after each spawn, down to a floor. Enemies remove themselves
 * from the list when they explode, which makes room again below the cap.
 */
using System.Collections;
using System.Collections.Generic;
using calnoto.Scripts.Utility;
using UnityEngine;

public class EnemyManager : Singleton<EnemyManager> {
    [SerializeField] private GameObject _enemyPrefab;
    [SerializeField] private GameObject _bigEnemyPrefab;
    [SerializeField] private Transform[] _spawnLocations;
    [SerializeField] private float _spawnDelay = 5.0f;
    [SerializeField] private int _maxEnemies = 30;
    [SerializeField] private float _minSpawnTime = 0.5f;
    [SerializeField] private float _bigEnemyRatio = 0.15f;
    [Range(0.01f,1)] [SerializeField] private float _spawnDifficultyIncrease;
    public List<Enemy> Enemies { get; set; }

    void Start()
    {
        Enemies = new List<Enemy>();

        StartCoroutine(SpawnEnemy());
    }

    IEnumerator SpawnEnemy()
    {
        while (true)
        {
            yield return new WaitUntil(() => Enemies.Count < _maxEnemies);
            // Above half the cap, for example more than 15 of 30, the medium music call is made on
            // each spawn.
            if (Enemies.Count > Mathf.RoundToInt(_maxEnemies/2f))
                MusicManager.Instance.Medium();

            int randomIndex = Random.Range(0, _spawnLocations.Length);
            
            GameObject enemyObj;
            // True with a probability of about _bigEnemyRatio; with 0.15, Random.value must exceed
            // 0.85.
            if (Random.value > 1 - _bigEnemyRatio)
                enemyObj = Instantiate(_bigEnemyPrefab, _spawnLocations[randomIndex].position,
                    Quaternion.identity, transform);
            else
                enemyObj = Instantiate(_enemyPrefab, _spawnLocations[randomIndex].position,
                    Quaternion.identity, transform);


            Enemies.Add(enemyObj.GetComponent<Enemy>());

            yield return new WaitForSeconds(_spawnDelay);

            // With an increase of 0.1, a 5 second delay becomes 4.5, then 4.05, and so on, never
            // dropping below the minimum spawn time.
            _spawnDelay *= 1 - _spawnDifficultyIncrease;
            _spawnDelay = Mathf.Clamp(_spawnDelay, _minSpawnTime, float.MaxValue);
        }
    }
}
