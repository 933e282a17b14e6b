// Stand-in for Unity's object model (Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject, Transform):
// plain C# objects; World (World.cs) calls their messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum FindObjectsSortMode { None }

    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a ? (object)a == b : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object b ? this == b : o is null && !this;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => World.Clone(original);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T clone = World.Clone(original);
            Transform t = (clone as GameObject ?? (clone as Component).gameObject).transform;
            t.position = position;
            t.rotation = rotation;
            return clone;
        }

        public static void Destroy(Object obj, float t = 0) => World.Destroy(obj, t);
        /// <summary>
        /// Does nothing in this stub; Unity keeps the object alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T[] FindObjectsByType<T>(FindObjectsSortMode mode) where T : Component =>
            World.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only constructs the instance; Unity's CreateInstance also calls Awake and OnEnable on
        /// it.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal bool active = true;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name = "GameObject", params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(transform);
            World.Objects.Add(this);
            foreach (Type t in components.Where(t => t != typeof(RectTransform)))
            {
                AddComponent(t);
            }
        }

        public Transform transform { get; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            if (World.playing && was != activeInHierarchy)
            {
                World.Switch(this, value);
            }
        }

        public bool CompareTag(string t) => tag == t;
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes<RequireComponent>(true))
            {
                if (!Search(r.type, 0, true).Any())
                {
                    AddComponent(r.type);
                }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            if (World.playing && activeInHierarchy && c is MonoBehaviour mb)
            {
                World.Enable(mb);
            }
        }

        public T GetComponent<T>() => (T)(object)Search(typeof(T), 0, true).FirstOrDefault();
        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
        public T[] GetComponents<T>() => Search(typeof(T), 0, true).Cast<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Search(typeof(T), 1, includeInactive).Cast<T>().ToArray();
        /// <summary>
        /// Searches inactive parents too; Unity's GetComponentInParent without includeInactive
        /// skips components on inactive GameObjects.
        /// </summary>
        public T GetComponentInParent<T>() => (T)(object)Search(typeof(T), -1, true).FirstOrDefault();

        public void SendMessage(string methodName)
        {
            foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
            {
                World.Send(mb, methodName);
            }
        }

        // direction 0: this object; 1: it and its children; -1: it and its parents.
        internal IEnumerable<Component> Search(Type type, int direction, bool includeInactive)
        {
            IEnumerable<GameObject> where = direction == 0 ? new[] { this } : direction > 0 ? Tree().Where(g => includeInactive || g.activeInHierarchy) : Parents();
            return where.SelectMany(g => g.components.ToList()).Where(type.IsInstanceOfType);
        }

        private IEnumerable<GameObject> Tree() => new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.Tree()));

        private IEnumerable<GameObject> Parents()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                yield return t.gameObject;
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        private bool on = true;

        public bool enabled
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (this is MonoBehaviour mb && mb.awoken && gameObject.activeInHierarchy)
                {
                    World.Send(mb, value ? "OnEnable" : "OnDisable");
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => World.StartCoroutine(this, routine);
        public void StopAllCoroutines() => World.StopCoroutines(this);
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent => parentTransform;
        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 eulerAngles => rotation.eulerAngles;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            return Vector3.Scale(Quaternion.Inverse(rotation) * (p - position), new Vector3(1 / s.x, 1 / s.y, 1 / s.z));
        }

        // Keeps the world position and rotation, as Unity does.
        public void SetParent(Transform newParent)
        {
            Vector3 p = position;
            Quaternion r = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            position = p;
            rotation = r;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float wakeAt;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }
}
