// Stand-in for Unity's Collider, BoxCollider, Collider2D, BoxCollider2D, Physics2D and RaycastHit2D (UnityEngine): axis-aligned boxes, trigger messages, 2D raycasts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        internal readonly int id = ++Triggers.ids;
        internal virtual bool Box(out Vector3 min, out Vector3 max) { min = max = Vector3.zero; return false; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero, size = Vector3.one;
        internal override bool Box(out Vector3 min, out Vector3 max)
        {
            Triggers.Bounds(transform, center, size, out min, out max);
            return true;
        }
    }

    public class Collider2D : Behaviour
    {
        internal readonly int id = ++Triggers.ids;
        internal virtual bool Box(out Vector3 min, out Vector3 max) { min = max = Vector3.zero; return false; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 offset = Vector2.zero, size = Vector2.one;
        internal override bool Box(out Vector3 min, out Vector3 max)
        {
            Triggers.Bounds(transform, offset, size, out min, out max);
            return true;
        }
    }

    /// <summary>
    /// Only the collider is recorded, while Unity's hit also carries point, normal, distance and
    /// fraction.
    /// </summary>
    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, float.PositiveInfinity); }

        // The nearest enabled box on an active scene object along the ray; a box holding the origin is hit at distance 0.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            // Unlike Unity's overloads, no layer mask or trigger setting is consulted here; a zero
            // direction hits only boxes that contain the origin, since each Slab then just tests
            // the origin's range and t0 stays 0.
            Vector2 d = direction.magnitude > 0 ? direction.normalized : Vector2.zero;
            var hit = new RaycastHit2D();
            float best = float.PositiveInfinity;
            foreach (var c in Triggers.Live<Collider2D>())
            {
                if (!c.enabled || !c.Box(out var min, out var max)) continue;
                float t0 = 0, t1 = distance;
                if (!Slab(origin.x, d.x, min.x, max.x, ref t0, ref t1) || !Slab(origin.y, d.y, min.y, max.y, ref t0, ref t1)) continue;
                if (t0 < best) { best = t0; hit = new RaycastHit2D { collider = c }; }
            }
            return hit;
        }

        static bool Slab(float o, float d, float min, float max, ref float t0, ref float t1)
        {
            if (d == 0) return o >= min && o <= max;
            float a = (min - o) / d, b = (max - o) / d;
            if (a > b) { float t = a; a = b; b = t; }
            t0 = Math.Max(t0, a); t1 = Math.Min(t1, b);
            return t0 <= t1;
        }
    }

    // Each frame: trigger enter/exit messages for boxes that start or stop overlapping.
    internal static class Triggers
    {
        internal static int ids;
        static readonly Dictionary<long, (Component a, Component b, bool is2D)> pairs = new Dictionary<long, (Component, Component, bool)>();

        static Triggers()
        {
            Host.Tick += Step;
            Host.Resetting += () => pairs.Clear();
        }

        // World box of a collider: centred on the object's position (plus the scaled center), scaled by its world scale; rotation ignored.
        internal static void Bounds(Transform t, Vector3 center, Vector3 size, out Vector3 min, out Vector3 max)
        {
            Vector3 s = t.lossyScale;
            Vector3 c = t.position + Vector3.Scale(center, s);
            Vector3 h = Vector3.Scale(size, s) * 0.5f;
            h = new Vector3(Math.Abs(h.x), Math.Abs(h.y), Math.Abs(h.z));
            min = c - h; max = c + h;
        }

        // Components of type T on active scene objects (enabled or not), in creation order.
        internal static List<T> Live<T>()
        {
            var list = new List<T>();
            foreach (var go in Host.objects.ToArray())
                if (go.InScene && go.activeInHierarchy)
                    foreach (var c in go.m_Components) if (c is T t && !c.m_Destroyed) list.Add(t);
            return list;
        }

        /// <summary>
        /// Unlike Unity, which sends trigger messages only when a collider has isTrigger set and a
        /// Rigidbody is involved, every pair of overlapping enabled boxes on different objects gets
        /// them here, and no OnTriggerStay is sent; boxes that only touch faces do not count, as
        /// Overlap compares strictly.
        /// </summary>
        static void Step()
        {
            var now = new Dictionary<long, (Component, Component, bool)>();
            var c3 = new List<Collider>(); foreach (var c in Live<Collider>()) if (c.enabled) c3.Add(c);
            var c2 = new List<Collider2D>(); foreach (var c in Live<Collider2D>()) if (c.enabled) c2.Add(c);
            for (int i = 0; i < c3.Count; i++)
                for (int j = i + 1; j < c3.Count; j++)
                    if (c3[i].Box(out var a0, out var a1) && c3[j].Box(out var b0, out var b1) && Overlap(a0, a1, b0, b1, 3))
                        Add(now, c3[i], c3[j], c3[i].id, c3[j].id, false);
            for (int i = 0; i < c2.Count; i++)
                for (int j = i + 1; j < c2.Count; j++)
                    if (c2[i].Box(out var a0, out var a1) && c2[j].Box(out var b0, out var b1) && Overlap(a0, a1, b0, b1, 2))
                        Add(now, c2[i], c2[j], c2[i].id, c2[j].id, true);

            var ended = new List<(Component, Component, bool)>();
            foreach (var kv in pairs) if (!now.ContainsKey(kv.Key)) ended.Add(kv.Value);
            var started = new List<(Component, Component, bool)>();
            foreach (var kv in now) if (!pairs.ContainsKey(kv.Key)) started.Add(kv.Value);
            pairs.Clear();
            foreach (var kv in now) pairs[kv.Key] = kv.Value;
            foreach (var p in ended) Send(p, "Exit");
            foreach (var p in started) Send(p, "Enter");
        }

        static void Add(Dictionary<long, (Component, Component, bool)> now, Component a, Component b, int ia, int ib, bool is2D)
        {
            if (ReferenceEquals(a.gameObject, b.gameObject)) return;
            if (ia > ib) { var t = a; a = b; b = t; int n = ia; ia = ib; ib = n; }
            now[((long)ia << 32) | (uint)ib] = (a, b, is2D);
        }

        static bool Overlap(Vector3 a0, Vector3 a1, Vector3 b0, Vector3 b1, int dims)
        {
            return a0.x < b1.x && b0.x < a1.x && a0.y < b1.y && b0.y < a1.y && (dims == 2 || (a0.z < b1.z && b0.z < a1.z));
        }

        // Both objects hear it, each with the other's collider; a destroyed or inactive object hears nothing.
        static void Send((Component a, Component b, bool is2D) p, string what)
        {
            string msg = "OnTrigger" + what + (p.is2D ? "2D" : "");
            if (Alive(p.a)) Host.SendMessage(p.a.gameObject, msg, p.b);
            if (Alive(p.b)) Host.SendMessage(p.b.gameObject, msg, p.a);
        }
        static bool Alive(Component c) { return c != null && c.gameObject != null && c.gameObject.activeInHierarchy; }
    }
}
