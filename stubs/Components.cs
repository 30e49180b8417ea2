// Stand-in for the Unity components that the game's scripts use (physics bodies, animation, sound,
// particles, camera, navigation, UI and text), keeping what the scripts set so that a test can read
// it; nothing is drawn or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
    }

    // Every collider is a sphere of this radius about its object's position.
    public class Collider : Component
    {
        public float radius = 0.5f;
        public bool isTrigger;
    }

    public class Collision
    {
        public readonly GameObject gameObject;
        public readonly ContactPoint[] contacts;

        internal Collision(GameObject other, Vector3 point, Vector3 normal)
        {
            gameObject = other;
            contacts = new[] { new ContactPoint { point = point, normal = normal } };
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
    }

    public class Animator : Behaviour
    {
        public readonly Dictionary<string, float> Floats = new();
        public readonly List<string> Triggers = new();

        public void SetFloat(string name, float value) => Floats[name] = value;
        public void SetTrigger(string name) => Triggers.Add(name);
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public float pitch = 1f;
        public AudioClip PlayedClip;
        public float PlayedVolume;

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            PlayedClip = clip;
            PlayedVolume = volumeScale;
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Camera : Behaviour
    {
        public static Camera main => Object.FindObjectOfType<Camera>();
    }

    // Editor drawing: only compiles.
    public static class Gizmos
    {
        public static Color color;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }
}

namespace UnityEngine.AI
{
    // Walks straight toward its destination, speeding up and braking at a fixed acceleration, so a
    // velocity set from outside pushes it for a moment. The navmesh is the ground at y = 0: an agent
    // enabled away from it fails to attach and stays put.
    public class NavMeshAgent : Behaviour
    {
        private const float Acceleration = 8f;
        public float speed = 3.5f;
        public bool updateRotation = true;
        public Vector3 velocity;
        private Vector3? _destination;
        private bool _onNavMesh = true;

        internal override void OnEnabled() => _onNavMesh = Math.Abs(transform.position.y) < 1;

        public Vector3 destination
        {
            get => _destination ?? transform.position;
            set => _destination = value;
        }

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        internal void Move(float deltaTime)
        {
            if (!_onNavMesh)
                return;
            Vector3 way = destination - transform.position;
            Vector3 wanted = way.normalized * Math.Min(speed, (float)Math.Sqrt(2 * Acceleration * way.magnitude));
            Vector3 change = wanted - velocity;
            float most = Acceleration * deltaTime;
            velocity += change.magnitude > most ? change.normalized * most : change;
            transform.position += velocity * deltaTime;
        }
    }

    public class NavMeshObstacle : Behaviour
    {
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public float fillAmount = 1f;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text;
    }
}
