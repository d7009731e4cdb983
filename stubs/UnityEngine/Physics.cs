// Stand-in for the engine's physics, in its plainest form: a rigidbody moves by its velocity (with
// gravity when asked); when it overlaps an enabled collider (a box from position and scale) it sends
// OnCollisionEnter, or OnTriggerEnter when either collider is a trigger, once per contact.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyConstraints { FreezeRotation = 1 }
    public enum ForceMode { Impulse }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
        internal HashSet<Collider> contacts = new HashSet<Collider>();

        /// <summary>An impulse on a body of unit mass.</summary>
        public void AddForce(Vector3 force, ForceMode mode) => velocity += force;

        internal override void OnCloned() => contacts = new HashSet<Collider>();
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        /// <summary>The box's size before the object's scale.</summary>
        public Vector3 size = Vector3.one;

        internal bool Overlaps(Collider other)
        {
            Vector3 a = transform.position, b = other.transform.position;
            Vector3 ha = Vector3.Scale(transform.lossyScale, size) / 2, hb = Vector3.Scale(other.transform.lossyScale, other.size) / 2;
            return Mathf.Abs(a.x - b.x) <= Mathf.Abs(ha.x) + Mathf.Abs(hb.x)
                && Mathf.Abs(a.y - b.y) <= Mathf.Abs(ha.y) + Mathf.Abs(hb.y)
                && Mathf.Abs(a.z - b.z) <= Mathf.Abs(ha.z) + Mathf.Abs(hb.z);
        }
    }

    public class BoxCollider : Collider { }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        const float MaxStep = 0.1f;

        internal static void Simulate(float dt)
        {
            if (dt <= 0) return;
            List<GameObject> scene = FrameDriver.SceneObjects().Where(g => g.activeInHierarchy).ToList();
            List<Collider> colliders = scene.SelectMany(g => g.components).OfType<Collider>().ToList();
            foreach (Rigidbody rb in scene.SelectMany(g => g.components).OfType<Rigidbody>().ToList())
            {
                if (rb.isKinematic || !rb.gameObject.activeInHierarchy) continue;
                if (rb.useGravity) rb.velocity += gravity * dt;
                Vector3 delta = rb.velocity * dt;
                Collider own = rb.GetComponent<Collider>();
                int steps = Mathf.CeilToInt(delta.magnitude / MaxStep);
                var touching = new HashSet<Collider>();
                for (int s = 0; s < steps && rb.gameObject.activeInHierarchy; s++)
                {
                    rb.transform.position += delta / steps;
                    if (own == null || !own.enabled) continue;
                    foreach (Collider other in colliders)
                    {
                        if (!rb.gameObject.activeInHierarchy) break;
                        if (!other.enabled || other.destroyed || !other.gameObject.activeInHierarchy || other.transform.IsChildOf(rb.transform) || !own.Overlaps(other)) continue;
                        touching.Add(other);
                        if (rb.contacts.Contains(other)) continue;
                        rb.contacts.Add(other);
                        Contact(own, other);
                    }
                }
                if (steps > 0) rb.contacts.IntersectWith(touching);
            }
        }

        static void Contact(Collider body, Collider other)
        {
            bool trigger = body.isTrigger || other.isTrigger;
            foreach (MonoBehaviour mb in body.gameObject.components.OfType<MonoBehaviour>().ToList())
                if (trigger) FrameDriver.Send(mb, "OnTriggerEnter", other);
                else FrameDriver.Send(mb, "OnCollisionEnter", new Collision { collider = other });
            foreach (MonoBehaviour mb in other.gameObject.components.OfType<MonoBehaviour>().ToList())
                if (trigger) FrameDriver.Send(mb, "OnTriggerEnter", body);
                else FrameDriver.Send(mb, "OnCollisionEnter", new Collision { collider = body });
        }

        static bool IsChildOf(this Transform t, Transform parent)
        {
            for (; t != null; t = t.parent) if (t == parent) return true;
            return false;
        }
    }
}
