// Stand-in for JigLibX (JigLibX.Geometry): an infinite plane bounding a solid half-space.
using Microsoft.Xna.Framework;
using JigLibX.Math;

namespace JigLibX.Geometry
{
    /// <summary>
    /// The points p with n.p + d = 0; the side the normal points to is free space and the other side is
    /// solid, so new Plane(Vector3.Up, 0) is the ground at y = 0.
    /// </summary>
    public class Plane : Primitive
    {
        private Vector3 m_normal;
        private float m_d;

        public Plane(Vector3 n, float d)
        {
            float length = n.Length();
            m_normal = n / length;
            m_d = d / length;
        }

        internal override void ApplyTransform(Transform transform)
        {
            Vector3 point = transform.Apply(-m_normal * m_d);
            m_normal = Vector3.TransformNormal(m_normal, Rotation.Strip(transform.Orientation));
            m_d = -Vector3.Dot(m_normal, point);
        }

        private float Distance(Vector3 p)
        {
            return Vector3.Dot(m_normal, p) + m_d;
        }

        internal override bool SegmentIntersect(Vector3 origin, Vector3 delta, ref float frac, ref Vector3 normal)
        {
            float d0 = Distance(origin);
            float d1 = Distance(origin + delta);
            if (d0 == d1 || d0 * d1 > 0f)
            {
                return false;
            }
            float t = d0 / (d0 - d1);
            if (t >= frac)
            {
                return false;
            }
            frac = t;
            normal = d0 >= 0f ? m_normal : -m_normal;
            return true;
        }

        internal override bool ProbeContact(Vector3 oldPos, Vector3 newPos, float radius, out Vector3 normal, out float depth)
        {
            normal = m_normal;
            depth = radius - Distance(newPos);
            return depth > 0f;
        }
    }
}
