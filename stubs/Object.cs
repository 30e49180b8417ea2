// Stand-in for Unity's object model (UnityEngine.Object, GameObject, components, Transform and the
// script attributes), with only the members that the game's scripts and the host call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal const BindingFlags Fields =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal virtual bool Alive => true;

        // As in Unity, a destroyed object compares equal to null and tests false.
        public static implicit operator bool(Object o) => o is not null && o.Alive;
        public static bool operator ==(Object a, Object b)
        {
            bool x = a, y = b;
            return x && y ? ReferenceEquals(a, b) : x == y;
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static T FindObjectOfType<T>() where T : Component =>
            Engine.Objects.Select(go => go.GetComponent<T>()).FirstOrDefault(c => c != null);

        public static void Destroy(Object obj, float t = 0f)
        {
            // Only a GameObject is queued; passing a component does nothing in this stub, while
            // Unity removes that component.
            if (obj is GameObject go)
                Engine.Doomed.Add((go, Time.time + t));
        }

        // Clones the whole hierarchy; fields that point into the original point at the clone's
        // own parts. Awake runs on the clone at once.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation,
            Transform parent = null)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = original.Clone(map);
            foreach (Component c in map.Keys.OfType<Component>())
                c.CopyTo((Component)map[c], map);
            clone.transform.parent = parent;
            clone.transform.SetPositionAndRotation(position, rotation);
            foreach (MonoBehaviour b in clone.GetComponentsInChildren<MonoBehaviour>())
                Engine.Send(b, "Awake");
            return clone;
        }
    }

    public class GameObject : Object
    {
        public string name;
        public string tag = "Untagged";
        public int layer;
        public Transform transform;
        internal readonly List<Component> Components = new();
        internal bool Destroyed;

        internal override bool Alive => !Destroyed;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.Objects.Add(this);
        }

        // Adding a Transform, such as a RectTransform, replaces the object's transform, as in Unity.
        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            if (c is Transform t)
            {
                Components.Remove(transform);
                transform = t;
            }
            Components.Add(c);
            return c;
        }

        public bool CompareTag(string value) => tag == value;

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() =>
            Components.OfType<T>().Concat(transform.Children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>()))
                .ToArray();

        internal GameObject Clone(Dictionary<Object, Object> map)
        {
            var clone = new GameObject(name + "(Clone)") { tag = tag, layer = layer };
            clone.Components.Clear();
            map[this] = clone;
            foreach (Component c in Components)
            {
                var copy = (Component)Activator.CreateInstance(c.GetType());
                clone.Components.Add(copy);
                map[c] = copy;
            }
            clone.transform = (Transform)map[transform];
            foreach (Transform child in transform.Children)
                child.gameObject.Clone(map).transform.SetParent(clone.transform, false);
            return clone;
        }

        internal void Destroy()
        {
            Destroyed = true;
            Engine.Objects.Remove(this);
            transform.parent = null;
            foreach (Transform child in transform.Children.ToArray())
                child.gameObject.Destroy();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        internal override bool Alive => gameObject.Alive;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

        // Copies what Unity would serialize, with references into the original pointed at the
        // clone's own parts; other fields keep the copy's initial value.
        internal void CopyTo(Component copy, Dictionary<Object, Object> map)
        {
            // Every instance field of the type chain is copied, private unserialized ones
            // included, unlike Unity, which copies only serialized fields. A List or other
            // non-array collection keeps the copy's initial value, though Unity serializes
            // List<T>. Arrays are cloned shallowly, so Objects inside them still point at the
            // original's parts rather than the clone's.
            for (Type t = GetType(); t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    object value = f.GetValue(this);
                    if (value is Object o)
                        f.SetValue(copy, map.TryGetValue(o, out Object own) ? own : o);
                    else if (value is Array a)
                        f.SetValue(copy, a.Clone());
                    else if (value is string || f.FieldType.IsValueType)
                        f.SetValue(copy, value);
                }
            }
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            // Switching enabled sends no OnEnable or OnDisable message to scripts, unlike Unity;
            // only the internal OnEnabled hook runs, and only on a change from off to on.
            set
            {
                if (value && !_enabled)
                    OnEnabled();
                _enabled = value;
            }
        }

        internal virtual void OnEnabled()
        {
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool Started;

        public Coroutine StartCoroutine(IEnumerator routine) => new Coroutine(this, routine);

        public void StopCoroutine(Coroutine routine) => routine.Done = true;

        public void Invoke(string methodName, float time) => StartCoroutine(InvokeAfter(methodName, time));

        IEnumerator InvokeAfter(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Engine.Send(this, methodName);
        }
    }

    // Rotations compose by adding Euler angles, which is exact for turns about y.
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        internal readonly List<Transform> Children = new();
        private Transform _parent;

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public void SetParent(Transform value, bool worldPositionStays)
        {
            Vector3 position = this.position;
            Quaternion rotation = this.rotation;
            _parent?.Children.Remove(this);
            _parent = value;
            _parent?.Children.Add(this);
            if (worldPositionStays)
                SetPositionAndRotation(position, rotation);
        }

        public Vector3 position
        {
            get => _parent is null ? localPosition : _parent.position + _parent.rotation * localPosition;
            set => localPosition = _parent is null
                ? value
                : Quaternion.Euler(-_parent.rotation.Angles) * (value - _parent.position);
        }

        public Quaternion rotation
        {
            get => _parent is null ? localRotation : Quaternion.Euler(_parent.rotation.Angles + localRotation.Angles);
            set => localRotation = _parent is null ? value : Quaternion.Euler(value.Angles - _parent.rotation.Angles);
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 forward => rotation * Vector3.forward;

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.rotation = rotation;
            this.position = position;
        }
    }

    public class RectTransform : Transform
    {
    }

    public class SerializeField : Attribute
    {
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    /// <summary>
    /// RequireComponent does nothing here, unlike Unity, where adding a script that carries it also
    /// adds the required component.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type)
        {
        }
    }
}
