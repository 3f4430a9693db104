// Stand-in for the Unity engine's physics queries: box colliders and a ray cast against them.
using System;
using System.Linq;

namespace UnityEngine
{
    public class BoxCollider : Component
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public BoxCollider collider;
        public float distance;
    }

    public static class Physics
    {
        internal static BoxCollider[] ActiveColliders() =>
            Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<BoxCollider>()).ToArray();

        /// <summary>The nearest box the ray enters within maxDistance; a box that holds the origin is not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            direction = direction.normalized;
            // Every box on an active object counts; Unity's Raycast also applies a layer mask,
            // skips disabled colliders and can skip triggers, none of which exist here.
            foreach (BoxCollider box in ActiveColliders())
            {
                Quaternion toLocal = Quaternion.Inverse(box.transform.rotation);
                Vector3 o = toLocal * (origin - box.transform.position) - box.center, d = toLocal * direction, extents = box.size / 2;
                float[] from = { o.x, o.y, o.z }, along = { d.x, d.y, d.z }, half = { extents.x, extents.y, extents.z };
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                for (int axis = 0; axis < 3; axis++)
                {
                    if (MathF.Abs(along[axis]) < 1e-9f)
                    {
                        if (MathF.Abs(from[axis]) > half[axis]) near = float.PositiveInfinity;
                        continue;
                    }
                    float t1 = (-half[axis] - from[axis]) / along[axis], t2 = (half[axis] - from[axis]) / along[axis];
                    near = MathF.Max(near, MathF.Min(t1, t2));
                    far = MathF.Min(far, MathF.Max(t1, t2));
                }
                if (near > far || near < 0 || near > maxDistance || (hitInfo.collider is not null && near >= hitInfo.distance)) continue;
                hitInfo = new RaycastHit { point = origin + direction * near, collider = box, distance = near };
            }
            return hitInfo.collider is not null;
        }
    }
}
