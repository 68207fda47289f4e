/*
 * Stand-in for Unity's 2D physics queries: BoxCollider2D boxes (offset and size, scaled by the
 * object's scale, rotation left aside) hit by Physics2D.RaycastAll and by the mouse (PlayerLoop).
 */
using System.Collections.Generic;

namespace UnityEngine {
    public class Collider2D : Behaviour {
        public Vector2 offset;

        internal virtual bool Bounds(out Vector2 min, out Vector2 max) {
            min = max = (Vector2)transform.position + offset;
            return false;
        }

        internal bool Contains(Vector2 p) {
            Vector2 min, max;
            return Bounds(out min, out max) && p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y;
        }
    }

    public class BoxCollider2D : Collider2D {
        public Vector2 size = new Vector2(1, 1);

        internal override bool Bounds(out Vector2 min, out Vector2 max) {
            Vector3 scale = transform.lossyScale;
            Vector2 center = (Vector2)transform.position + new Vector2(offset.x * scale.x, offset.y * scale.y);
            var half = new Vector2(System.Math.Abs(size.x * scale.x) / 2, System.Math.Abs(size.y * scale.y) / 2);
            min = center - half;
            max = center + half;
            return size.x > 0 && size.y > 0;
        }
    }

    /// <summary>
    /// Only collider and distance are kept; Unity's RaycastHit2D also has point, normal and
    /// fraction.
    /// </summary>
    public struct RaycastHit2D {
        public Collider2D collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics2D {
        /// <summary>Every active collider the ray crosses within distance, nearest first; a
        /// collider holding the origin is hit at distance 0.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance) {
            // Here distance must be given and no layer or depth is checked, while Unity's
            // RaycastAll defaults distance to infinity and its layer mask to one that skips the
            // Ignore Raycast layer.
            var hits = new List<RaycastHit2D>();
            float length = direction.magnitude;
            if (length == 0)
                return hits.ToArray();
            var d = new Vector2(direction.x / length, direction.y / length);
            foreach (Collider2D c in PlayerLoop.Colliders()) {
                Vector2 min, max;
                if (!c.Bounds(out min, out max))
                    continue;
                float near = 0, far = distance;
                if (Slab(origin.x, d.x, min.x, max.x, ref near, ref far) && Slab(origin.y, d.y, min.y, max.y, ref near, ref far))
                    hits.Add(new RaycastHit2D { collider = c, distance = near });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        static bool Slab(float o, float d, float min, float max, ref float near, ref float far) {
            if (d == 0)
                return o >= min && o <= max;
            float t1 = (min - o) / d, t2 = (max - o) / d;
            if (t1 > t2) {
                float t = t1;
                t1 = t2;
                t2 = t;
            }
            near = System.Math.Max(near, t1);
            far = System.Math.Min(far, t2);
            return near <= far;
        }
    }
}
