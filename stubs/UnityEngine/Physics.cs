// Stands in for the Unity engine (no engine runs here): 2D box colliders and ray casts against them.
using System;
using System.Collections.Generic;
using System.Linq;
using EngineStandIn;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        private Vector2 _offset;

        public Vector2 offset { get { return _offset; } set { _offset = value; } }

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        /// <summary>Where the ray first meets the collider (distance along it), or false.</summary>
        internal virtual bool Intersect(Vector2 origin, Vector2 direction, float distance, out float hitDistance)
        {
            hitDistance = 0f;
            return false;
        }
    }

    /// <summary>A box of size around the offset, in the transform's space (it turns and scales with it).</summary>
    public class BoxCollider2D : Collider2D
    {
        private Vector2 _size = Vector2.one;

        public Vector2 size { get { return _size; } set { _size = value; } }

        public override Bounds bounds
        {
            get
            {
                float z = transform.position.z;
                Vector2 half = _size * 0.5f;
                Bounds box = new Bounds(Corner(-half.x, -half.y, z), Vector3.zero);
                box.Encapsulate(Corner(half.x, -half.y, z));
                box.Encapsulate(Corner(-half.x, half.y, z));
                box.Encapsulate(Corner(half.x, half.y, z));
                return box;
            }
        }

        private Vector3 Corner(float dx, float dy, float z)
        {
            Vector3 p = transform.TransformPoint(new Vector3(offset.x + dx, offset.y + dy, 0f));
            p.z = z;
            return p;
        }

        /// <summary>
        /// In the box's own space: a ray with no direction hits when its origin is inside; otherwise the slab test
        /// along the ray (a ray starting inside hits at distance 0, as the engine does).
        /// </summary>
        internal override bool Intersect(Vector2 origin, Vector2 direction, float distance, out float hitDistance)
        {
            hitDistance = 0f;
            Vector3 localOrigin = transform.InverseTransformPoint(new Vector3(origin.x, origin.y, transform.position.z));
            Vector2 o = new Vector2(localOrigin.x - offset.x, localOrigin.y - offset.y);
            Vector2 half = new Vector2(Math.Abs(_size.x) * 0.5f, Math.Abs(_size.y) * 0.5f);
            bool inside = Math.Abs(o.x) <= half.x && Math.Abs(o.y) <= half.y;
            if (inside) return true;
            if (direction.sqrMagnitude == 0f) return false;
            Vector3 localEnd = transform.InverseTransformPoint(new Vector3(origin.x + direction.x, origin.y + direction.y, transform.position.z));
            Vector2 d = new Vector2(localEnd.x - localOrigin.x, localEnd.y - localOrigin.y);
            double tMin = 0, tMax = double.PositiveInfinity;
            for (int axis = 0; axis < 2; axis++)
            {
                double oa = o[axis], da = d[axis], h = half[axis];
                if (Math.Abs(da) < 1e-12)
                {
                    if (Math.Abs(oa) > h) return false;
                    continue;
                }
                double t1 = (-h - oa) / da, t2 = (h - oa) / da;
                if (t1 > t2) { double swap = t1; t1 = t2; t2 = swap; }
                tMin = Math.Max(tMin, t1);
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            // t counts lengths of the world direction, which is normalised by the caller.
            if (tMin > distance) return false;
            hitDistance = (float)tMin;
            return true;
        }
    }

    public struct RaycastHit2D
    {
        private Collider2D _collider;
        private Vector2 _point;
        private float _distance;

        internal RaycastHit2D(Collider2D collider, Vector2 point, float distance)
        {
            _collider = collider;
            _point = point;
            _distance = distance;
        }

        public Collider2D collider { get { return _collider; } }
        public Transform transform { get { return _collider != null ? _collider.transform : null; } }
        public Vector2 point { get { return _point; } }
        public float distance { get { return _distance; } }
    }

    public static class Physics2D
    {
        /// <summary>Every layer but Ignore Raycast.</summary>
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>The nearest hit, or an empty hit (collider and transform null).</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D[] hits = RaycastAll(origin, direction, distance, layerMask);
            return hits.Length > 0 ? hits[0] : new RaycastHit2D();
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance)
        {
            return RaycastAll(origin, direction, distance, DefaultRaycastLayers);
        }

        /// <summary>
        /// Every enabled collider of an active object on the mask's layers that the ray meets, nearest first
        /// (creation order among equals). A ray with no direction hits the colliders holding its origin.
        /// </summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 unit = direction.sqrMagnitude > 0f ? direction.normalized : Vector2.zero;
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (GameObject go in Engine.LiveObjects)
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (Collider2D collider in go.GetComponents<Collider2D>())
                {
                    float at;
                    if (collider.enabled && collider.Intersect(origin, unit, distance, out at))
                        hits.Add(new RaycastHit2D(collider, origin + unit * at, at));
                }
            }
            return hits.OrderBy(hit => hit.distance).ToArray();
        }
    }
}
