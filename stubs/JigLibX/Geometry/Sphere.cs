// Stand-in for JigLibX (JigLibX.Geometry): a solid sphere.
using Microsoft.Xna.Framework;
using JigLibX.Math;

namespace JigLibX.Geometry
{
    /// <summary>
    /// A sphere; it touches other shapes through its centre and radius.
    /// </summary>
    public class Sphere : Primitive
    {
        private Vector3 m_centre;
        private float m_radius;

        public Sphere(Vector3 pos, float radius)
        {
            m_centre = pos;
            m_radius = radius;
        }

        internal override void ApplyTransform(Transform transform)
        {
            m_centre = transform.Apply(m_centre);
        }

        internal override float Volume
        {
            get { return 4f / 3f * MathHelper.Pi * m_radius * m_radius * m_radius; }
        }

        internal override Vector3 Centre
        {
            get { return m_centre; }
        }

        internal override void AddInertia(float m, ref Vector3 r0, ref Vector3 r1, ref Vector3 r2)
        {
            // Solid sphere: I = 2/5 m r^2 about every axis.
            float i = 0.4f * m * m_radius * m_radius;
            r0.X += i;
            r1.Y += i;
            r2.Z += i;
        }

        internal override Vector3[] GetProbes(out float radius)
        {
            radius = m_radius;
            return new Vector3[] { m_centre };
        }
    }
}
