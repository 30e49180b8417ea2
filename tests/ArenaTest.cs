using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The stand-in's loop and scene are shared, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on a fresh arena, as example/ builds it, with the gamepad at rest.
/// </summary>
public abstract class ArenaTest
{
    protected ArenaTest()
    {
        Time.timeScale = 1;
        Input.Clear();
        Engine.Scenes[1] = Arena.Build;
        Engine.Load(1);
    }

    protected static T Find<T>() where T : Component => UnityEngine.Object.FindObjectOfType<T>();

    protected static T[] All<T>() => Engine.Objects.Select(go => go.GetComponent<T>()).Where(c => c != null).ToArray();

    protected static int Count(string name) => Engine.Objects.Count(go => go.name == name);

    protected static void RunUntil(Func<bool> done, float seconds)
    {
        for (float t = 0; t < seconds && !done(); t += Engine.FrameTime)
            Engine.Step();
        Assert.True(done());
    }
}
