// Stand-in for the game engine's Transform (UnityEngine): position, rotation as Euler angles (applied
// z, then x, then y) and scale, in a hierarchy where a parent's rotation and scale apply to its children.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [NonSerialized] Transform up_;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        Vector3 lp, le, ls = Vector3.one;
        [NonSerialized] bool dirty = true;
        // world columns with scale (c0..c2), world origin (t) and world rotation columns (r0..r2)
        [NonSerialized] Vector3 c0, c1, c2, t, r0, r1, r2;

        public Transform parent { get { return up_; } set { SetParent(value); } }
        public int childCount => children.Count;
        public Transform GetChild(int index) { return children[index]; }
        /// <summary>
        /// A root transform gives 0 here, while Unity gives its index among the scene's root
        /// objects.
        /// </summary>
        public int GetSiblingIndex() { return up_ == null ? 0 : up_.children.IndexOf(this); }

        public Vector3 localPosition { get { return lp; } set { lp = value; Moved(); } }
        public Vector3 localEulerAngles { get { return le; } set { le = Normalize(value); Moved(); } }
        public Vector3 localScale { get { return ls; } set { ls = value; Moved(); } }

        public Vector3 position
        {
            get { Refresh(); return t; }
            set { lp = up_ == null ? value : up_.InverseTransformPoint(value); Moved(); }
        }

        public Vector3 eulerAngles
        {
            get { Refresh(); return up_ == null ? le : Euler(r0, r1, r2); }
            set
            {
                if (up_ == null)
                {
                    localEulerAngles = value;
                    return;
                }
                up_.Refresh();
                Vector3 a0, a1, a2;
                Columns(value, out a0, out a1, out a2);
                // the parent's rotation is orthonormal, so its inverse is its transpose
                Vector3 p0 = up_.r0, p1 = up_.r1, p2 = up_.r2;
                Func<Vector3, Vector3> back = v => new Vector3(Dot(p0, v), Dot(p1, v), Dot(p2, v));
                localEulerAngles = Euler(back(a0), back(a1), back(a2));
            }
        }

        public Vector3 forward { get { Refresh(); return r2; } }
        public Vector3 up { get { Refresh(); return r1; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Refresh();
            return c0 * p.x + c1 * p.y + c2 * p.z + t;
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Refresh();
            Vector3 b = p - t;
            float det = Dot(c0, Cross(c1, c2));
            return new Vector3(Dot(b, Cross(c1, c2)) / det, Dot(c0, Cross(b, c2)) / det, Dot(c0, Cross(c1, b)) / det);
        }

        /// <summary>Half extents in world axes of a box with these local half extents.</summary>
        internal Vector3 WorldHalf(Vector3 h)
        {
            Refresh();
            return Abs(c0) * h.x + Abs(c1) * h.y + Abs(c2) * h.z;
        }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 pos = Vector3.zero, rot = Vector3.zero;
            if (worldPositionStays)
            {
                pos = position;
                rot = eulerAngles;
            }
            bool was = gameObject.activeInHierarchy;
            if (up_ != null)
            {
                up_.children.Remove(this);
            }
            up_ = p;
            if (p != null)
            {
                p.children.Add(this);
            }
            Moved();
            if (worldPositionStays)
            {
                position = pos;
                eulerAngles = rot;
            }
            if (!was && gameObject.activeInHierarchy)
            {
                Engine.Activate(gameObject);
            }
            else if (was && !gameObject.activeInHierarchy)
            {
                Engine.Deactivate(gameObject);
            }
        }

        internal void Moved()
        {
            dirty = true;
            Engine.Moved.Add(this);
            foreach (var child in children)
            {
                child.Moved();
            }
        }

        void Refresh()
        {
            if (!dirty)
            {
                return;
            }
            Vector3 l0, l1, l2;
            Columns(le, out l0, out l1, out l2);
            if (up_ == null)
            {
                r0 = l0; r1 = l1; r2 = l2;
                c0 = l0 * ls.x; c1 = l1 * ls.y; c2 = l2 * ls.z;
                t = lp;
            }
            else
            {
                up_.Refresh();
                r0 = up_.Rotate(l0); r1 = up_.Rotate(l1); r2 = up_.Rotate(l2);
                c0 = up_.Apply(l0 * ls.x); c1 = up_.Apply(l1 * ls.y); c2 = up_.Apply(l2 * ls.z);
                t = up_.TransformPoint(lp);
            }
            dirty = false;
        }

        Vector3 Rotate(Vector3 v) { return r0 * v.x + r1 * v.y + r2 * v.z; }
        Vector3 Apply(Vector3 v) { return c0 * v.x + c1 * v.y + c2 * v.z; }

        static void Columns(Vector3 e, out Vector3 a0, out Vector3 a1, out Vector3 a2)
        {
            float sx = Mathf.Sin(e.x * Mathf.Deg2Rad), cx = Mathf.Cos(e.x * Mathf.Deg2Rad);
            float sy = Mathf.Sin(e.y * Mathf.Deg2Rad), cy = Mathf.Cos(e.y * Mathf.Deg2Rad);
            float sz = Mathf.Sin(e.z * Mathf.Deg2Rad), cz = Mathf.Cos(e.z * Mathf.Deg2Rad);
            a0 = new Vector3(cy * cz + sy * sx * sz, cx * sz, -sy * cz + cy * sx * sz);
            a1 = new Vector3(-cy * sz + sy * sx * cz, cx * cz, sy * sz + cy * sx * cz);
            a2 = new Vector3(sy * cx, -sx, cy * cx);
        }

        static Vector3 Euler(Vector3 a0, Vector3 a1, Vector3 a2)
        {
            const double deg = 180 / Math.PI;
            double x = Math.Asin(Math.Max(-1, Math.Min(1, -a2.y))), y, z;
            if (Math.Abs(a2.y) < 0.9999f)
            {
                y = Math.Atan2(a2.x, a2.z);
                z = Math.Atan2(a0.y, a1.y);
            }
            else
            {
                y = Math.Atan2(-a0.z, a0.x);
                z = 0;
            }
            return Normalize(new Vector3((float)Math.Round(x * deg, 3), (float)Math.Round(y * deg, 3), (float)Math.Round(z * deg, 3)));
        }

        static Vector3 Normalize(Vector3 e)
        {
            for (int i = 0; i < 3; i++)
            {
                float a = e[i] % 360;
                a = a < 0 ? a + 360 : a;
                e[i] = a >= 360 ? 0 : a;
            }
            return e;
        }

        static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
        static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
        static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
    }
}
