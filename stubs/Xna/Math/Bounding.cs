// Stand-in for XNA 3.1 (Microsoft.Xna.Framework): bounding volumes used for culling and range tests.
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// How one volume holds another.
    /// </summary>
    public enum ContainmentType
    {
        Disjoint,
        Contains,
        Intersects
    }

    /// <summary>
    /// An axis-aligned box from Min to Max.
    /// </summary>
    public struct BoundingBox
    {
        public Vector3 Min;
        public Vector3 Max;

        public BoundingBox(Vector3 min, Vector3 max)
        {
            Min = min;
            Max = max;
        }

        public ContainmentType Contains(Vector3 point)
        {
            bool inside = point.X >= Min.X && point.X <= Max.X && point.Y >= Min.Y && point.Y <= Max.Y
                && point.Z >= Min.Z && point.Z <= Max.Z;
            return inside ? ContainmentType.Contains : ContainmentType.Disjoint;
        }
    }

    /// <summary>
    /// A sphere of Radius around Center.
    /// </summary>
    public struct BoundingSphere
    {
        public Vector3 Center;
        public float Radius;

        public BoundingSphere(Vector3 center, float radius)
        {
            Center = center;
            Radius = radius;
        }
    }

    /// <summary>
    /// The six planes of a view * projection matrix (clip depth 0..1), normals pointing inwards.
    /// </summary>
    public class BoundingFrustum
    {
        private readonly Vector4[] m_planes = new Vector4[6];

        public BoundingFrustum(Matrix value)
        {
            // Clip coordinates are v * M, so each plane is a combination of the matrix columns.
            Vector4 c1 = new Vector4(value.M11, value.M21, value.M31, value.M41);
            Vector4 c2 = new Vector4(value.M12, value.M22, value.M32, value.M42);
            Vector4 c3 = new Vector4(value.M13, value.M23, value.M33, value.M43);
            Vector4 c4 = new Vector4(value.M14, value.M24, value.M34, value.M44);
            m_planes[0] = Plane(c4, c1, 1f);   // left
            m_planes[1] = Plane(c4, c1, -1f);  // right
            m_planes[2] = Plane(c4, c2, 1f);   // bottom
            m_planes[3] = Plane(c4, c2, -1f);  // top
            m_planes[4] = Plane(c3, c4, 0f);   // near (z >= 0)
            m_planes[5] = Plane(c4, c3, -1f);  // far (z <= w)
        }

        /// <summary>The plane a + sign * b, scaled to a unit normal.</summary>
        private static Vector4 Plane(Vector4 a, Vector4 b, float sign)
        {
            Vector4 p = new Vector4(a.X + sign * b.X, a.Y + sign * b.Y, a.Z + sign * b.Z, a.W + sign * b.W);
            float inv = 1f / (float)Math.Sqrt(p.X * p.X + p.Y * p.Y + p.Z * p.Z);
            return new Vector4(p.X * inv, p.Y * inv, p.Z * inv, p.W * inv);
        }

        /// <summary>True unless the sphere lies wholly outside one of the planes.</summary>
        public void Intersects(ref BoundingSphere sphere, out bool result)
        {
            result = true;
            foreach (Vector4 p in m_planes)
            {
                float distance = p.X * sphere.Center.X + p.Y * sphere.Center.Y + p.Z * sphere.Center.Z + p.W;
                if (distance < -sphere.Radius)
                {
                    result = false;
                    return;
                }
            }
        }
    }
}
