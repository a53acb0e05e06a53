// Stand-in for the Unity engine's physics (UnityEngine): colliders as axis-aligned boxes,
// rigidbodies that fall under gravity onto no ground, LayerMask names, Physics.RaycastAll and the
// trigger messages (OnTriggerEnter/Stay/Exit) sent each fixed step by Physics.Simulate.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        internal static readonly List<Collider> s_All = new List<Collider>();

        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;

        protected Collider() { s_All.Add(this); }

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        /// <summary>The world box the collider covers; rotation is not taken into account.</summary>
        public abstract Bounds bounds { get; }
        /// <summary>The rigidbody on this object or the nearest parent with one.</summary>
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        /// <summary>Enabled, in the scene and on an active object: it takes part in physics.</summary>
        internal bool IsLive => this != null && m_Enabled && !gameObject.m_IsAsset && gameObject.activeInHierarchy;

        internal Bounds Box(Vector3 center, Vector3 size)
        {
            Vector3 s = Vector3.Scale(size, transform.lossyScale);
            return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }
        public override Bounds bounds => Box(m_Center, m_Size);
    }

    /// <summary>An upright capsule, taken as its bounding box.</summary>
    public class CharacterController : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Height = 2;
        [SerializeField] float m_Radius = 0.5f;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float height { get { return m_Height; } set { m_Height = value; } }
        public override Bounds bounds => Box(m_Center, new Vector3(m_Radius * 2, Math.Max(m_Height, m_Radius * 2), m_Radius * 2));
    }

    public class Rigidbody : Component
    {
        internal static readonly List<Rigidbody> s_All = new List<Rigidbody>();

        [SerializeField] bool m_UseGravity = true;
        [SerializeField] bool m_IsKinematic;
        Vector3 m_Velocity;
        bool m_Sleeping;

        public Rigidbody() { s_All.Add(this); }

        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
        /// <summary>A kinematic body is moved only by its transform and keeps no velocity.</summary>
        public bool isKinematic
        {
            get { return m_IsKinematic; }
            set { m_IsKinematic = value; if (value) m_Velocity = Vector3.zero; }
        }
        /// <summary>Asleep when the last physics step did not move it.</summary>
        public bool IsSleeping() => m_Sleeping;
        public void WakeUp() => m_Sleeping = false;

        internal void Step(float dt)
        {
            if (m_IsKinematic || gameObject.m_IsAsset || !gameObject.activeInHierarchy) { m_Sleeping = true; return; }
            if (m_UseGravity) m_Velocity += Physics.gravity * dt;
            m_Sleeping = m_Velocity == Vector3.zero;
            if (!m_Sleeping) transform.position += m_Velocity * dt;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public struct LayerMask
    {
        static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }, { "Player", 8 },
        };

        public static int NameToLayer(string layerName) => s_Layers.TryGetValue(layerName, out int layer) ? layer : -1;
    }

    public static class Physics
    {
        static Dictionary<(int, int), (Collider, Collider)> s_Touching = new Dictionary<(int, int), (Collider, Collider)>();

        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

        /// <summary>
        /// Every hit of the ray with the box of an enabled collider on an active object whose layer is
        /// in the mask, nearest first. Colliders the ray starts inside are not hit.
        /// </summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            direction.Normalize();
            if (direction == Vector3.zero) return hits.ToArray();
            Collider.s_All.RemoveAll(c => c == null);
            foreach (Collider c in Collider.s_All)
            {
                if (!c.IsLive || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (RayBox(origin, direction, c.bounds, out float t) && t <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = t });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        static bool RayBox(Vector3 o, Vector3 d, Bounds b, out float tNear)
        {
            tNear = float.NegativeInfinity;
            float tFar = float.PositiveInfinity;
            Vector3 min = b.min, max = b.max;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                tNear = Math.Max(tNear, Math.Min(t1, t2));
                tFar = Math.Min(tFar, Math.Max(t1, t2));
            }
            return tNear <= tFar && tNear >= 0;
        }

        /// <summary>
        /// One fixed step: moves the rigidbodies, then sends the trigger messages of the pairs of live
        /// colliders that overlap (at least one a trigger; colliders of one rigidbody never pair).
        /// A pair that ends because a collider was disabled, deactivated or destroyed gets no exit.
        /// </summary>
        internal static void Simulate(float dt)
        {
            Rigidbody.s_All.RemoveAll(b => b == null);
            foreach (Rigidbody body in Rigidbody.s_All.ToArray()) body.Step(dt);

            Collider.s_All.RemoveAll(c => c == null);
            var live = new List<(Collider c, Bounds box, Rigidbody body)>();
            foreach (Collider c in Collider.s_All)
                if (c.IsLive) live.Add((c, c.bounds, c.attachedRigidbody));

            var now = new Dictionary<(int, int), (Collider, Collider)>();
            foreach (var t in live)
            {
                if (!t.c.isTrigger) continue;
                foreach (var o in live)
                {
                    if (o.c == t.c || (o.c.isTrigger && o.c.m_InstanceID < t.c.m_InstanceID)) continue;
                    if (t.body != null && t.body == o.body) continue;
                    if (!t.box.Intersects(o.box)) continue;
                    var key = t.c.m_InstanceID < o.c.m_InstanceID ? (t.c.m_InstanceID, o.c.m_InstanceID) : (o.c.m_InstanceID, t.c.m_InstanceID);
                    now[key] = (t.c, o.c);
                }
            }

            Dictionary<(int, int), (Collider, Collider)> before = s_Touching;
            s_Touching = now;
            foreach (var pair in now)
                SendBoth(before.ContainsKey(pair.Key) ? "OnTriggerStay" : "OnTriggerEnter", pair.Value.Item1, pair.Value.Item2);
            foreach (var pair in before)
            {
                (Collider a, Collider b) = pair.Value;
                if (!now.ContainsKey(pair.Key) && a.IsLive && b.IsLive) SendBoth("OnTriggerExit", a, b);
            }
        }

        static void SendBoth(string message, Collider a, Collider b)
        {
            Send(message, a, b);
            Send(message, b, a);
        }

        // To the collider's object, and to its rigidbody's object when that is another one; a pair
        // that an earlier message of this step switched off is not told.
        static void Send(string message, Collider self, Collider other)
        {
            if (self == null || other == null || (message != "OnTriggerExit" && !(self.IsLive && other.IsLive))) return;
            self.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject)
                body.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
        }
    }
}
