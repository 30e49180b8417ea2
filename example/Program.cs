// The host's part: registers the arena as scene 1, plays it with a scripted gamepad while printing
// what happens, then presses Start and shows the fresh scene.
using System;
using System.Linq;
using UnityEngine;

Engine.Scenes[1] = Arena.Build;
Engine.Load(1);
Input.SetAxis("RVertical", 1);
Input.SetButton("Fire", true);
for (int second = 1; second <= 90; second++)
{
    Input.SetAxis("Horizontal", second % 4 < 2 ? 1 : -1);
    Engine.Run(1);
    if (second % 9 == 0)
        Status($"{second} s");
}
Input.Clear();
Input.SetButton("Start", true);
Engine.Step();
Input.SetButton("Start", false);
Console.WriteLine("Start pressed");
Engine.Run(1);
Status("fresh scene");

static void Status(string when)
{
    int gatesOpen = FenceManager.Instance.GetComponentsInChildren<Fence>().Count(f => f.IsOpen);
    House house = UnityEngine.Object.FindObjectOfType<House>();
    Console.WriteLine($"[{when}] enemies alive {EnemyManager.Instance.Enemies.Count}, gates open {gatesOpen}, " +
                      $"music {UnityEngine.Object.FindObjectOfType<rock_free_master>().Cue}, " +
                      $"house {(house ? "standing" : "fallen")}, time scale {Time.timeScale}");
}
