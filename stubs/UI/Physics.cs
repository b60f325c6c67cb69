// Stand-in for UnityEngine.Physics raycasts (Unity engine): rays against the active, enabled BoxColliders only.
namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled => m_Enabled;
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 size { get => m_Size; set => m_Size = value; }

        /// Distance along the (unit) world ray to where it enters this box, or -1 when it misses or starts inside.
        internal float Intersect(Vector3 origin, Vector3 direction)
        {
            Transform t = transform;
            Vector3 scale = Vector3.one;
            for (Transform p = t; p != null; p = p.parent) scale = Vector3.Scale(scale, p.localScale);
            Quaternion toLocal = Quaternion.Inverse(t.rotation);
            Vector3 o = toLocal * (origin - t.position), d = toLocal * direction;
            float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                // The box is centred on its transform's position here; Unity's BoxCollider also
                // has a center offset, which this stub lacks.
                float half = Mathf.Abs(m_Size[i] * scale[i]) / 2, c = 0f;
                if (Mathf.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < c - half || o[i] > c + half) return -1;
                    continue;
                }
                float t1 = (c - half - o[i]) / d[i], t2 = (c + half - o[i]) / d[i];
                if (t1 > t2) { float swap = t1; t1 = t2; t2 = swap; }
                tNear = Mathf.Max(tNear, t1);
                tFar = Mathf.Min(tFar, t2);
                if (tNear > tFar) return -1;
            }
            return tNear >= 0 ? tNear : -1;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
    }

    public static class Physics
    {
        /// <summary>
        /// Only BoxColliders are tested and no layer mask applies, whereas Unity's Physics.Raycast
        /// hits colliders of any shape and takes a layer mask.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity)
        {
            hitInfo = new RaycastHit();
            if (direction.sqrMagnitude == 0) return false;
            Vector3 dir = direction.normalized;
            float best = float.PositiveInfinity;
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
            {
                if (!box.enabled || !box.gameObject.activeInHierarchy) continue;
                float d = box.Intersect(origin, dir);
                if (d < 0 || d > maxDistance || d >= best) continue;
                best = d;
                hitInfo = new RaycastHit { point = origin + dir * d, distance = d, collider = box };
            }
            return hitInfo.collider != null;
        }
    }
}
