/*
 * Holds the shared list of damageable transforms that explosions search. It reloads scene index
 * one when the Start button is pressed, and slows time to a tenth when the game ends.
 */
using System.Collections.Generic;
using calnoto.Scripts.Utility;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class GameManager : Singleton<GameManager>
{
    public List<Transform> Damageables;
    
    protected override void Awake()
    {
        // Created in Awake so the list exists before the Start methods of House, Enemy and Player
        // add to it.
        Damageables = new List<Transform>();
        base.Awake();
    }

    private void Update()
    {
        if(Input.GetButtonDown("Start"))
        {
            // Undoes the slow motion of EndGame, which would otherwise outlast the reload.
            Time.timeScale = 1f;
            SceneManager.LoadScene(1);
        }
    }

    public void EndGame()
    {
        Debug.Log("Game End");
        Time.timeScale = 0.1f;
    }
}
