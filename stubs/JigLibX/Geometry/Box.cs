// Stand-in for JigLibX (JigLibX.Geometry): a solid box.
using Microsoft.Xna.Framework;
using JigLibX.Math;

namespace JigLibX.Geometry
{
    /// <summary>
    /// A box centred on its position, its axes the rows of the orientation, with the given side lengths.
    /// It touches other shapes through its eight corners.
    /// </summary>
    public class Box : Primitive
    {
        private Vector3 m_centre;
        private Matrix m_orientation;
        private Vector3 m_sideLengths;

        public Box(Vector3 pos, Matrix orient, Vector3 sideLengths)
        {
            m_centre = pos;
            m_orientation = Rotation.Strip(orient);
            m_sideLengths = sideLengths;
        }

        internal override void ApplyTransform(Transform transform)
        {
            m_centre = transform.Apply(m_centre);
            m_orientation = m_orientation * Rotation.Strip(transform.Orientation);
        }

        internal override float Volume
        {
            get { return m_sideLengths.X * m_sideLengths.Y * m_sideLengths.Z; }
        }

        internal override Vector3 Centre
        {
            get { return m_centre; }
        }

        internal override void AddInertia(float m, ref Vector3 r0, ref Vector3 r1, ref Vector3 r2)
        {
            // Solid box: I = m/12 (b^2 + c^2) about each own axis, turned into the skin frame.
            float x2 = m_sideLengths.X * m_sideLengths.X;
            float y2 = m_sideLengths.Y * m_sideLengths.Y;
            float z2 = m_sideLengths.Z * m_sideLengths.Z;
            Rotation.AddOuter(ref r0, ref r1, ref r2, m_orientation.Right, m_orientation.Right, m * (y2 + z2) / 12f);
            Rotation.AddOuter(ref r0, ref r1, ref r2, m_orientation.Up, m_orientation.Up, m * (x2 + z2) / 12f);
            Rotation.AddOuter(ref r0, ref r1, ref r2, m_orientation.Backward, m_orientation.Backward, m * (x2 + y2) / 12f);
        }

        internal override Vector3[] GetProbes(out float radius)
        {
            radius = 0f;
            Vector3[] corners = new Vector3[8];
            for (int i = 0; i < 8; i++)
            {
                Vector3 half = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f,
                                           (i & 4) == 0 ? -0.5f : 0.5f);
                half = new Vector3(half.X * m_sideLengths.X, half.Y * m_sideLengths.Y, half.Z * m_sideLengths.Z);
                corners[i] = m_centre + Vector3.TransformNormal(half, m_orientation);
            }
            return corners;
        }
    }
}
