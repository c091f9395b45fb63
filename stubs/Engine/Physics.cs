// Stand-in for the game engine's physics (UnityEngine): box colliders in 3D and 2D taken as world
// boxes, raycasts by layer mask, a rigidbody that falls under gravity and is stopped by solid colliders,
// and the trigger and collision messages sent to the scripts of both objects when contact starts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class ColliderBase : Component
    {
        bool on = true;
        public bool isTrigger;
        public bool enabled { get { return on; } set { on = value; transform.Moved(); } }
        internal abstract bool Flat { get; }
        /// <summary>
        /// Each box is an axis-aligned world box that encloses the collider, so a rotated
        /// BoxCollider collides and is cast against as that larger box, while Unity tests the
        /// oriented box.
        /// </summary>
        internal abstract void Box(out Vector3 min, out Vector3 max);
        internal bool Live => this && on && gameObject.activeInHierarchy;

        protected void Box(Vector3 center, Vector3 half, out Vector3 min, out Vector3 max)
        {
            Vector3 c = transform.TransformPoint(center), h = transform.WorldHalf(half);
            min = c - h;
            max = c + h;
        }
    }

    public abstract class Collider : ColliderBase
    {
        internal override bool Flat => false;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override void Box(out Vector3 min, out Vector3 max) { Box(center, size / 2, out min, out max); }
    }

    public abstract class Collider2D : ColliderBase
    {
        internal override bool Flat => true;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 offset;
        public Vector2 size = new Vector2(1, 1);
        internal override void Box(out Vector3 min, out Vector3 max) { Box(offset, new Vector3(size.x / 2, size.y / 2, 0), out min, out max); }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        [NonSerialized] Vector3 force;
        [NonSerialized] Vector3? target;
        [NonSerialized] internal HashSet<Collider> touching = new HashSet<Collider>();

        /// <summary>
        /// The force is added without any mass, so it acts as it would on a body of mass 1; Unity
        /// divides it by Rigidbody.mass.
        /// </summary>
        public void AddForce(Vector3 f) { force += f; }
        public void MovePosition(Vector3 position) { target = position; }

        /// <summary>One fixed step: forces and gravity change the velocity, then the body moves axis by
        /// axis and stops at the face of any solid collider in its way.</summary>
        internal void Step(List<KeyValuePair<Collider, Vector3>> hits)
        {
            float dt = Engine.Step;
            // Gravity here is a fixed -9.81 on y, where Unity uses the settable Physics.gravity.
            velocity += force * dt + (useGravity ? new Vector3(0, -9.81f * dt, 0) : Vector3.zero);
            force = Vector3.zero;
            Vector3 delta = velocity * dt + (target.HasValue ? target.Value - transform.position : Vector3.zero);
            target = null;
            var own = GetComponent<Collider>();
            if (own && own.Live)
            {
                Vector3 min, max;
                own.Box(out min, out max);
                var solids = Physics.Shapes.OfType<Collider>().Where(s => s.Live && !s.isTrigger && s.gameObject != gameObject).ToList();
                for (int a = 0; a < 3; a++)
                {
                    float want = delta[a], d = want;
                    Collider hit = null;
                    foreach (var s in want == 0 ? new List<Collider>() : solids)
                    {
                        Vector3 omin, omax;
                        s.Box(out omin, out omax);
                        if (!Physics.Overlap(min, max, omin, omax, 3, a))
                        {
                            continue;
                        }
                        if (want > 0 && max[a] <= omin[a] + 1e-4f && max[a] + d > omin[a])
                        {
                            d = omin[a] - max[a];
                            hit = s;
                        }
                        else if (want < 0 && min[a] >= omax[a] - 1e-4f && min[a] + d < omax[a])
                        {
                            d = omax[a] - min[a];
                            hit = s;
                        }
                    }
                    min[a] += d;
                    max[a] += d;
                    delta[a] = d;
                    if (hit)
                    {
                        velocity[a] = 0;
                        Vector3 point = (min + max) / 2;
                        point[a] = want > 0 ? max[a] : min[a];
                        hits.Add(new KeyValuePair<Collider, Vector3>(hit, point));
                    }
                }
            }
            transform.position += delta;
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public Transform transform;
        public ContactPoint[] contacts;
    }

    public struct RaycastHit
    {
        public Transform transform;
        public float distance;
    }

    public struct RaycastHit2D
    {
        public Transform transform;
        public Collider2D collider;
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics
    {
        internal static List<Rigidbody> Bodies = new List<Rigidbody>();
        internal static List<ColliderBase> Shapes = new List<ColliderBase>();
        internal static HashSet<Tuple<ColliderBase, ColliderBase>> Pairs = new HashSet<Tuple<ColliderBase, ColliderBase>>();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            float distance;
            var hit = Cast(origin, direction, maxDistance, layerMask, false, out distance);
            hitInfo = new RaycastHit { transform = hit?.transform, distance = distance };
            return hit != null;
        }

        /// <summary>The nearest enabled collider of an active object on a layer in the mask; a collider
        /// that holds the origin is not hit.</summary>
        internal static ColliderBase Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, bool flat, out float distance)
        {
            int dims = flat ? 2 : 3;
            Vector3 dir = flat ? new Vector3(direction.x, direction.y, 0) : direction;
            dir = dir / dir.magnitude;
            ColliderBase best = null;
            distance = maxDistance;
            foreach (var s in Shapes.ToList())
            {
                if (s.Flat != flat || !s.Live || (layerMask & 1 << s.gameObject.layer) == 0)
                {
                    continue;
                }
                Vector3 min, max;
                s.Box(out min, out max);
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                for (int a = 0; a < dims; a++)
                {
                    if (Math.Abs(dir[a]) < 1e-6f)
                    {
                        if (origin[a] < min[a] || origin[a] > max[a])
                        {
                            exit = -1;
                        }
                        continue;
                    }
                    float t1 = (min[a] - origin[a]) / dir[a], t2 = (max[a] - origin[a]) / dir[a];
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (enter >= -1e-4f && enter <= exit && enter <= distance)
                {
                    best = s;
                    distance = Math.Max(0, enter);
                }
            }
            return best;
        }

        internal static bool Overlap(Vector3 amin, Vector3 amax, Vector3 bmin, Vector3 bmax, int dims, int skip = -1)
        {
            for (int a = 0; a < dims; a++)
            {
                if (a != skip && (amin[a] >= bmax[a] - 1e-4f || amax[a] <= bmin[a] + 1e-4f))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>Moves the bodies, then sends the contacts that started in this step.</summary>
        internal static void Step()
        {
            Shapes.RemoveAll(s => !s);
            Bodies.RemoveAll(b => !b);
            var events = new List<Action>();
            foreach (var body in Bodies.Where(b => b.gameObject.activeInHierarchy).ToList())
            {
                var hits = new List<KeyValuePair<Collider, Vector3>>();
                body.Step(hits);
                foreach (var hit in hits.Where(h => !body.touching.Contains(h.Key)))
                {
                    var point = new[] { new ContactPoint { point = hit.Value } };
                    // Only OnCollisionEnter is sent; this stub sends no OnCollisionStay or
                    // OnCollisionExit, which Unity does send.
                    events.Add(() => Message(body.gameObject, "OnCollisionEnter", new Collision { transform = hit.Key.transform, contacts = point }));
                    events.Add(() => Message(hit.Key.gameObject, "OnCollisionEnter", new Collision { transform = body.transform, contacts = point }));
                }
                body.touching = new HashSet<Collider>(hits.Select(h => h.Key));
            }
            var moved = Engine.Moved;
            Engine.Moved = new HashSet<Transform>();
            foreach (var m in Shapes.Where(s => moved.Contains(s.transform)).ToList())
            {
                if (!m.Live)
                {
                    Pairs.RemoveWhere(p => p.Item1 == m || p.Item2 == m);
                    continue;
                }
                Vector3 min, max;
                m.Box(out min, out max);
                foreach (var s in Shapes)
                {
                    // The Rigidbody check is skipped for 2D shapes, so two BoxCollider2D with no
                    // Rigidbody2D still trigger here, unlike Unity, which needs one on either
                    // object. Only enter messages are sent, never stay or exit.
                    if (s == m || s.Flat != m.Flat || !(s.isTrigger || m.isTrigger) || !s.Live
                        || !m.Flat && !s.GetComponent<Rigidbody>() && !m.GetComponent<Rigidbody>())
                    {
                        continue;
                    }
                    Vector3 smin, smax;
                    s.Box(out smin, out smax);
                    var pair = s.GetHashCode() < m.GetHashCode() ? Tuple.Create(s, m) : Tuple.Create(m, s);
                    if (!Overlap(min, max, smin, smax, m.Flat ? 2 : 3))
                    {
                        Pairs.Remove(pair);
                    }
                    else if (Pairs.Add(pair))
                    {
                        string name = m.Flat ? "OnTriggerEnter2D" : "OnTriggerEnter";
                        var a = s;
                        events.Add(() => Message(m.gameObject, name, a));
                        events.Add(() => Message(a.gameObject, name, m));
                    }
                }
            }
            foreach (var e in events)
            {
                e();
            }
        }

        static void Message(GameObject target, string name, object arg)
        {
            foreach (var b in target.components.OfType<MonoBehaviour>().ToList())
            {
                if (b && b.enabled && target.activeInHierarchy)
                {
                    Engine.Send(b, name, arg);
                }
            }
        }
    }

    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            float at;
            // Cast skips a collider that holds the origin, but Unity's Physics2D.Raycast reports
            // it, because queriesStartInColliders is on by default.
            var hit = (Collider2D)Physics.Cast(origin, direction, distance, layerMask, true, out at);
            return new RaycastHit2D { collider = hit, transform = hit?.transform };
        }
    }
}
