// Stand-in for Unity's physics, plainly: gravity, velocities, static box floors, raycasts against boxes,
// and contacts that the host declares (no collision detection).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public Vector3 linearVelocity;
        public bool isKinematic;
        public bool detectCollisions = true;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            // Changes linearVelocity at once; Unity stores the force and applies it in the next
            // simulation step, and also has Acceleration and VelocityChange modes.
            linearVelocity += (mode == ForceMode.Impulse ? force : force * Time.fixedDeltaTime) / mass;
        }
    }

    public class Collider : Behaviour
    {
        public bool isTrigger;

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class MeshCollider : Collider
    {
        public bool convex;
    }

    public struct ContactPoint
    {
        public Vector3 normal;
    }

    public class Collision
    {
        public GameObject gameObject;
        public Rigidbody rigidbody;
        public ContactPoint[] contacts;

        public Transform transform => gameObject.transform;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static readonly List<Contact> contacts = new List<Contact>();

        internal class Contact
        {
            public Collider a, b;
            public bool inside, parted;
        }

        // Host: the two colliders start touching.
        public static void Touch(Collider a, Collider b) => contacts.Add(new Contact { a = a, b = b });

        // Host: the two colliders stop touching.
        public static void Part(Collider a, Collider b) =>
            contacts.Where(c => c.a == a && c.b == b || c.a == b && c.b == a).ToList().ForEach(c => c.parted = true);

        /// <summary>
        /// Tests only enabled, non-trigger BoxColliders, as axis-aligned boxes; Unity also tests
        /// other collider shapes, rotated boxes and, by default, triggers.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask = DefaultRaycastLayers)
        {
            foreach (BoxCollider box in Boxes().Where(b => (layerMask & 1 << b.gameObject.layer) != 0))
            {
                Bounds(box, out Vector3 min, out Vector3 max);
                float near = 0, far = maxDistance;
                bool inside = true;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    inside &= origin[i] > min[i] && origin[i] < max[i];
                    if (System.MathF.Abs(direction[i]) < 1e-6f)
                    {
                        if (origin[i] < min[i] || origin[i] > max[i]) near = far + 1;
                        continue;
                    }
                    float t1 = (min[i] - origin[i]) / direction[i], t2 = (max[i] - origin[i]) / direction[i];
                    near = System.MathF.Max(near, System.MathF.Min(t1, t2));
                    far = System.MathF.Min(far, System.MathF.Max(t1, t2));
                }
                if (near <= far && !inside) return true;
            }
            return false;
        }

        private static IEnumerable<BoxCollider> Boxes() =>
            Object.FindObjectsByType<BoxCollider>(FindObjectsSortMode.None).Where(b => b.enabled && !b.isTrigger);

        private static void Bounds(Collider c, out Vector3 min, out Vector3 max)
        {
            BoxCollider box = c as BoxCollider;
            Vector3 centre = c.transform.TransformPoint(box ? box.center : Vector3.zero);
            Vector3 half = box ? Vector3.Scale(box.size, c.transform.lossyScale) * 0.5f : Vector3.zero;
            half = new Vector3(System.MathF.Abs(half.x), System.MathF.Abs(half.y), System.MathF.Abs(half.z));
            min = centre - half;
            max = centre + half;
        }

        internal static void Step()
        {
            foreach (Rigidbody rb in Object.FindObjectsByType<Rigidbody>(FindObjectsSortMode.None))
            {
                if (rb.isKinematic) continue;
                rb.linearVelocity += gravity * Time.fixedDeltaTime;
                Vector3 from = rb.transform.position, to = from + rb.linearVelocity * Time.fixedDeltaTime;
                foreach (BoxCollider floor in Boxes().Where(b => b.attachedRigidbody == null))
                {
                    Bounds(floor, out Vector3 min, out Vector3 max);
                    if (to.x >= min.x && to.x <= max.x && to.z >= min.z && to.z <= max.z && from.y >= max.y - 0.001f && to.y < max.y)
                    {
                        to.y = max.y;
                        rb.linearVelocity.y = 0;
                    }
                }
                rb.transform.position = to;
            }
            foreach (Contact c in contacts.ToList())
            {
                bool live = !c.parted && Live(c.a) && Live(c.b);
                string phase = live ? (c.inside ? "Stay" : "Enter") : c.inside ? "Exit" : null;
                c.inside = live;
                if (c.parted || !c.a || !c.b)
                {
                    contacts.Remove(c);
                }
                if (phase == null) continue;
                Tell(c.a, c.b, phase);
                Tell(c.b, c.a, phase);
            }
        }

        private static bool Live(Collider c) => c && c.enabled && c.gameObject.activeInHierarchy && (c.attachedRigidbody?.detectCollisions ?? true);

        /// <summary>
        /// Messages go whether or not either collider has a Rigidbody, and only to scripts on the
        /// collider's own object; Unity needs a Rigidbody for contact messages and also tells the
        /// Rigidbody's object.
        /// </summary>
        private static void Tell(Collider self, Collider other, string phase)
        {
            if (!self || !other) return;
            bool trigger = self.isTrigger || other.isTrigger;
            object arg = trigger ? other : new Collision
            {
                gameObject = other.gameObject,
                rigidbody = other.attachedRigidbody,
                contacts = new[] { new ContactPoint { normal = Normal(self, other) } }
            };
            foreach (MonoBehaviour mb in self.GetComponents<MonoBehaviour>())
            {
                World.Send(mb, (trigger ? "OnTrigger" : "OnCollision") + phase, arg);
            }
        }

        // The main axis from the other to this one: the axis along which the two boxes lie apart the most.
        private static Vector3 Normal(Collider self, Collider other)
        {
            Bounds(self, out Vector3 a0, out Vector3 a1);
            Bounds(other, out Vector3 b0, out Vector3 b1);
            Vector3 d = a0 + a1 - b0 - b1, s = a1 - a0 + b1 - b0;
            float x = System.MathF.Abs(d.x / s.x), y = System.MathF.Abs(d.y / s.y), z = System.MathF.Abs(d.z / s.z);
            if (y >= x && y >= z) return new Vector3(0, Mathf.Sign(d.y), 0);
            return x >= z ? new Vector3(Mathf.Sign(d.x), 0, 0) : new Vector3(0, 0, Mathf.Sign(d.z));
        }
    }

    public struct LayerMask
    {
        private static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "Soap" };

        /// <summary>
        /// Layer names are fixed here; Unity reads them from the project's layer settings.
        /// </summary>
        public static int NameToLayer(string layerName) => System.Array.IndexOf(names, layerName);
        public static int GetMask(params string[] layerNames) => layerNames.Sum(n => 1 << NameToLayer(n));
    }
}
