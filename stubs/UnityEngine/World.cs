// Stand-in for the Unity engine's loop: the host's calls (Reset, Play, Run), the frame loop with fixed steps,
// messages called by name, coroutines, timers, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class World
    {
        public static readonly List<GameObject> Objects = new List<GameObject>();
        internal static bool playing;
        private static readonly List<Coroutine> routines = new List<Coroutine>();
        private static readonly List<(float at, Action act)> timers = new List<(float, Action)>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // Host: an empty world, as before a scene loads.
        public static void Reset()
        {
            Objects.ToList().ForEach(Forget);
            routines.Clear();
            timers.Clear();
            Physics.contacts.Clear();
            Input.downFrame.Clear();
            PrimeTween.Sequence.running.Clear();
            playing = false;
            Time.frameCount = 0;
            Time.time = 0;
        }

        // Host: the scene is loaded; every active object wakes.
        public static void Play()
        {
            playing = true;
            foreach (GameObject g in Objects.Where(g => g.transform.parent == null && g.active).ToList())
            {
                Switch(g, true);
            }
        }

        // Host: run the game for the given time.
        public static void Run(float seconds)
        {
            // Each stub frame runs one fixed step and one Update, and the loop ignores
            // Time.timeScale; in Unity the two rates differ.
            for (int n = Mathf.RoundToInt(seconds / Time.fixedDeltaTime); n > 0; n--)
            {
                Frame();
            }
        }

        private static void Frame()
        {
            Time.time = Time.frameCount++ * Time.fixedDeltaTime;
            Time.deltaTime = Time.fixedDeltaTime;
            foreach (MonoBehaviour mb in Live().Where(mb => !mb.started))
            {
                mb.started = true;
                Send(mb, "Start");
            }
            foreach (MonoBehaviour mb in Live())
            {
                Send(mb, "FixedUpdate");
            }
            Physics.Step();
            foreach (MonoBehaviour mb in Live())
            {
                Send(mb, "Update");
            }
            foreach (Coroutine c in routines.Where(c => Time.time >= c.wakeAt).ToList())
            {
                Step(c);
            }
            foreach (var timer in timers.Where(t => Time.time >= t.at).ToList())
            {
                timers.Remove(timer);
                timer.act();
            }
            PrimeTween.Sequence.Tick();
        }

        private static IEnumerable<MonoBehaviour> Live() => Objects.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList()
            .Where(mb => mb && mb.enabled && mb.gameObject.activeInHierarchy);

        internal static void After(float seconds, Action act) => timers.Add((Time.time + seconds, act));

        // Calls a script's message by name; an exception is logged and play goes on.
        internal static void Send(MonoBehaviour mb, string name, object arg = null)
        {
            if (!methods.TryGetValue((mb.GetType(), name), out MethodInfo m))
            {
                methods[(mb.GetType(), name)] = m = mb.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            try
            {
                m?.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void Enable(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                // OnValidate runs here before Awake in play; Unity calls OnValidate only in the
                // editor.
                Send(mb, "OnValidate");
                Send(mb, "Awake");
            }
            if (mb && mb.enabled && mb.gameObject.activeInHierarchy)
            {
                Send(mb, "OnEnable");
            }
        }

        // An object became active or inactive in the hierarchy: so did its children that are active themselves.
        internal static void Switch(GameObject g, bool on)
        {
            foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
            {
                if (on)
                {
                    Enable(mb);
                    continue;
                }
                if (mb.awoken && mb.enabled)
                {
                    Send(mb, "OnDisable");
                }
                StopCoroutines(mb);
            }
            foreach (Transform child in g.transform.children.Where(c => c.gameObject.active).ToList())
            {
                Switch(child.gameObject, on);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            routines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner) => routines.RemoveAll(c => c.owner == owner);

        private static void Step(Coroutine c)
        {
            try
            {
                while (c.stack.Count > 0)
                {
                    IEnumerator top = c.stack.Peek();
                    if (!top.MoveNext())
                    {
                        c.stack.Pop();
                    }
                    else if (top.Current is IEnumerator nested)
                    {
                        c.stack.Push(nested);
                    }
                    else
                    {
                        c.wakeAt = Time.time + (top.Current is WaitForSeconds w ? w.seconds : Time.fixedDeltaTime / 2);
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            routines.Remove(c);
        }

        /// <summary>
        /// With t = 0 the object goes at once and OnDestroy is never sent; Unity delays destruction
        /// to the end of the frame and calls OnDestroy.
        /// </summary>
        internal static void Destroy(Object obj, float t)
        {
            if (t > 0)
            {
                After(t, () => Destroy(obj, 0));
                return;
            }
            if (!obj) return;
            if (obj is Component c)
            {
                if (c is MonoBehaviour mb && mb.awoken && mb.enabled && c.gameObject.activeInHierarchy)
                {
                    Send(mb, "OnDisable");
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                return;
            }
            GameObject g = (GameObject)obj;
            if (g.activeInHierarchy)
            {
                Switch(g, false);
            }
            g.transform.SetParent(null);
            foreach (Transform child in g.GetComponentsInChildren<Transform>(true))
            {
                Forget(child.gameObject);
            }
        }

        private static void Forget(GameObject g)
        {
            g.destroyed = true;
            g.components.ForEach(c => c.destroyed = true);
            Objects.Remove(g);
        }

        // A copy of the object and its children; references inside the original point inside the copy.
        internal static T Clone<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            bool was = playing;
            playing = false;
            GameObject copy = Copy(source, null, map);
            copy.name = source.name + "(Clone)";
            copy.active = true;
            foreach (var (from, to) in map.Where(p => p.Key is Component))
            {
                CopyFields(from, to, map);
            }
            playing = was;
            if (playing)
            {
                Switch(copy, true);
            }
            return (T)map[original];
        }

        private static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject g = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes)
            {
                tag = source.tag,
                layer = source.layer,
                active = source.active
            };
            map[source] = g;
            map[source.transform] = g.transform;
            g.transform.SetParent(parent);
            foreach (Component c in source.components.Skip(1))
            {
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(n);
                map[c] = n;
            }
            foreach (Transform child in source.transform.children)
            {
                Copy(child.gameObject, g.transform, map);
            }
            return g;
        }

        // Like Unity's serializer: public and [SerializeField] fields.
        private static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                    object value = f.GetValue(from);
                    // Lists and arrays are shared with the original by reference; Unity's
                    // serializer copies them.
                    f.SetValue(to, value is Object o && map.TryGetValue(o, out Object mapped) ? mapped : value);
                }
            }
            if (from is Behaviour b)
            {
                ((Behaviour)to).enabled = b.enabled;
            }
        }
    }
}
