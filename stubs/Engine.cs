// Stand-in for the Unity player: the host's scene registry, the frame loop that sends the scripts'
// messages, coroutines, plain sphere physics, and Time, Input, Debug, Physics and SceneManager.
// The host (example/ or a test) builds a scene in code and drives the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.AI;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 0.02f;

        // The host's scenes by build index; each builds its objects in code.
        public static readonly Dictionary<int, Action> Scenes = new();

        // The scene's objects, children included; prefabs are not among them.
        public static readonly List<GameObject> Objects = new();

        internal static readonly List<(GameObject, float)> Doomed = new();
        internal static readonly List<Coroutine> Coroutines = new();
        internal static int? SceneToLoad;
        internal static int Frame;
        private static readonly Dictionary<(Type, string), MethodInfo> Messages = new();

        // Replaces the scene's objects with those that the registered scene builds, then wakes them.
        public static void Load(int index)
        {
            foreach (GameObject go in Objects)
                go.Destroyed = true;
            Objects.Clear();
            Coroutines.Clear();
            Doomed.Clear();
            Scenes[index]();
            foreach (MonoBehaviour b in Behaviours())
                Send(b, "Awake");
        }

        // Takes a hierarchy that the host built out of the scene, as a prefab asset: it never runs
        // and is not found.
        public static GameObject Prefab(GameObject go)
        {
            foreach (Transform t in go.GetComponentsInChildren<Transform>())
                Objects.Remove(t.gameObject);
            return go;
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--)
                Step();
        }

        public static void Step()
        {
            Frame++;
            // Each step advances a fixed 0.02 s scaled by timeScale, unlike Unity, where deltaTime
            // follows the real time the last frame took.
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;

            foreach (MonoBehaviour b in Behaviours().Where(b => b.enabled && !b.Started))
            {
                b.Started = true;
                Send(b, "Start");
            }
            Physics.Step();
            foreach (MonoBehaviour b in Behaviours().Where(b => b.enabled && b.Started))
                Send(b, "Update");
            foreach (Coroutine c in Coroutines.ToArray())
                c.Tick();
            Coroutines.RemoveAll(c => c.Done);
            foreach (MonoBehaviour b in Behaviours().Where(b => b.enabled && b.Started))
                Send(b, "LateUpdate");

            Input.EndFrame();
            var due = Doomed.Where(d => d.Item2 <= Time.time).ToList();
            Doomed.RemoveAll(due.Contains);
            foreach ((GameObject go, float _) in due.Where(d => d.Item1))
                go.Destroy();
            if (SceneToLoad is int index)
            {
                SceneToLoad = null;
                Load(index);
            }
        }

        // Behaviours are read before the pass, so what a pass creates waits for the next one.
        private static MonoBehaviour[] Behaviours() =>
            Objects.SelectMany(go => go.Components.OfType<MonoBehaviour>()).ToArray();

        // Calls a message by name, public or private, as Unity does.
        internal static void Send(MonoBehaviour b, string message, params object[] args)
        {
            Type type = b.GetType();
            if (!Messages.TryGetValue((type, message), out MethodInfo method))
                Messages[(type, message)] = method = type.GetMethod(message,
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(b, args);
        }

        internal static void SendAll(GameObject go, string message, object arg)
        {
            foreach (MonoBehaviour b in go.Components.OfType<MonoBehaviour>().ToArray())
                Send(b, message, arg);
        }
    }

    public class Coroutine
    {
        private readonly MonoBehaviour _owner;
        private readonly IEnumerator _routine;
        private Func<bool> _ready;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _routine = routine;
            Engine.Coroutines.Add(this);
            Next();
        }

        internal void Tick()
        {
            if (!_owner)
                Done = true;
            else if (!Done && _ready())
                Next();
        }

        private void Next()
        {
            if (!_routine.MoveNext())
            {
                Done = true;
                return;
            }
            int frame = Engine.Frame;
            if (_routine.Current is WaitForSeconds wait)
            {
                float until = Time.time + wait.Seconds;
                _ready = () => Time.time >= until;
            }
            else if (_routine.Current is WaitUntil condition)
                _ready = condition.Predicate;
            else
                _ready = () => Engine.Frame > frame;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public class WaitUntil
    {
        internal readonly Func<bool> Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            Predicate = predicate;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1f;
    }

    // The gamepad: the host sets the axes and buttons that the scripts read.
    public static class Input
    {
        private static readonly Dictionary<string, float> Axes = new();
        private static readonly HashSet<string> Held = new();
        private static readonly HashSet<string> HeldLastFrame = new();

        /// <summary>
        /// A name that was never set reads as 0 or not held here, unlike Unity, which throws an
        /// ArgumentException for an axis or button missing from the Input Manager.
        /// </summary>
        public static float GetAxis(string axisName) => Axes.TryGetValue(axisName, out float value) ? value : 0f;
        public static bool GetButton(string buttonName) => Held.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) =>
            Held.Contains(buttonName) && !HeldLastFrame.Contains(buttonName);

        public static void SetAxis(string axisName, float value) => Axes[axisName] = value;

        public static void SetButton(string buttonName, bool held)
        {
            if (held)
                Held.Add(buttonName);
            else
                Held.Remove(buttonName);
        }

        public static void Clear()
        {
            Axes.Clear();
            Held.Clear();
        }

        internal static void EndFrame()
        {
            HeldLastFrame.Clear();
            HeldLastFrame.UnionWith(Held);
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    // Moves bodies and agents, then tells colliders that start to touch; every collider is a sphere.
    public static class Physics
    {
        private static readonly HashSet<(int, int)> Ignored = new();
        private static readonly HashSet<(Collider, Collider)> Touching = new();

        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            Ignored.Add((layer1, layer2));
            Ignored.Add((layer2, layer1));
        }

        internal static void Step()
        {
            foreach (GameObject go in Engine.Objects.ToArray())
            {
                Rigidbody body = go.GetComponent<Rigidbody>();
                // Bodies move only by their velocity, with no gravity, drag or push-back from what
                // they hit, unlike Unity's Rigidbody, which falls under gravity by default.
                if (body && !body.isKinematic)
                    go.transform.position += body.velocity * Time.deltaTime;
                NavMeshAgent agent = go.GetComponent<NavMeshAgent>();
                if (agent && agent.enabled)
                    agent.Move(Time.deltaTime);
            }

            Touching.RemoveWhere(pair => !pair.Item1 || !pair.Item2);
            Collider[] colliders = Engine.Objects.Select(go => go.GetComponent<Collider>())
                .Where(c => c != null).ToArray();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (Ignored.Contains((a.gameObject.layer, b.gameObject.layer)))
                        continue;
                    Vector3 between = b.transform.position - a.transform.position;
                    if (between.magnitude > a.radius + b.radius)
                        Touching.Remove((a, b));
                    else if (Touching.Add((a, b)))
                        Touch(a, b, between);
                }
            }
        }

        /// <summary>
        /// Any two touching colliders get messages here, even with no Rigidbody on either, unlike
        /// Unity, which needs a Rigidbody on one of them for triggers and a non-kinematic one for
        /// collisions. Exit and stay messages are never sent.
        /// </summary>
        private static void Touch(Collider a, Collider b, Vector3 between)
        {
            if (a.isTrigger || b.isTrigger)
            {
                Engine.SendAll(a.gameObject, "OnTriggerEnter", b);
                Engine.SendAll(b.gameObject, "OnTriggerEnter", a);
                return;
            }
            Vector3 point = a.transform.position + between.normalized * a.radius;
            Engine.SendAll(a.gameObject, "OnCollisionEnter", new Collision(b.gameObject, point, -between.normalized));
            Engine.SendAll(b.gameObject, "OnCollisionEnter", new Collision(a.gameObject, point, between.normalized));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The registered scene replaces this one at the end of the frame.
        public static void LoadScene(int sceneBuildIndex) => Engine.SceneToLoad = sceneBuildIndex;
    }
}
