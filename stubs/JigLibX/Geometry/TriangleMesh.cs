// Stand-in for JigLibX (JigLibX.Geometry): a static mesh of triangles tested one by one.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using JigLibX.Math;

namespace JigLibX.Geometry
{
    /// <summary>
    /// Triangles for the static world. Tests are two-sided and brute force over all triangles, behind a
    /// bounding-box check; the cell arguments of CreateMesh are accepted and not needed.
    /// </summary>
    public class TriangleMesh : Primitive
    {
        private Vector3[] m_vertices = new Vector3[0];
        private TriangleVertexIndices[] m_triangles = new TriangleVertexIndices[0];
        private Vector3 m_min;
        private Vector3 m_max;

        public TriangleMesh()
        {
        }

        /// <summary>
        /// In JigLibX this builds an octree over the triangles, limited by maxTrianglesPerCell and
        /// minCellSize; this stub ignores both and keeps only flat copies of the two lists, so
        /// every later test walks all triangles.
        /// </summary>
        public void CreateMesh(List<Vector3> vertices, List<TriangleVertexIndices> triangleVertexIndices,
                               int maxTrianglesPerCell, float minCellSize)
        {
            m_vertices = vertices.ToArray();
            m_triangles = triangleVertexIndices.ToArray();
            UpdateBounds();
        }

        private void UpdateBounds()
        {
            m_min = new Vector3(float.MaxValue);
            m_max = new Vector3(float.MinValue);
            foreach (Vector3 v in m_vertices)
            {
                m_min = Vector3.Min(m_min, v);
                m_max = Vector3.Max(m_max, v);
            }
        }

        internal override void ApplyTransform(Transform transform)
        {
            for (int i = 0; i < m_vertices.Length; i++)
            {
                m_vertices[i] = transform.Apply(m_vertices[i]);
            }
            UpdateBounds();
        }

        /// <summary>True if the box from a to b, grown by margin, misses the mesh's bounds.</summary>
        private bool OutsideBounds(Vector3 a, Vector3 b, float margin)
        {
            Vector3 lo = Vector3.Min(a, b) - new Vector3(margin);
            Vector3 hi = Vector3.Max(a, b) + new Vector3(margin);
            return hi.X < m_min.X || hi.Y < m_min.Y || hi.Z < m_min.Z ||
                   lo.X > m_max.X || lo.Y > m_max.Y || lo.Z > m_max.Z;
        }

        internal override bool SegmentIntersect(Vector3 origin, Vector3 delta, ref float frac, ref Vector3 normal)
        {
            if (m_triangles.Length == 0 || OutsideBounds(origin, origin + delta, 0f))
            {
                return false;
            }
            bool hit = false;
            for (int i = 0; i < m_triangles.Length; i++)
            {
                Vector3 v0 = m_vertices[m_triangles[i].I0];
                Vector3 e1 = m_vertices[m_triangles[i].I1] - v0;
                Vector3 e2 = m_vertices[m_triangles[i].I2] - v0;
                // Solve origin + t * delta = v0 + u * e1 + v * e2 (Cramer's rule).
                Vector3 p = Vector3.Cross(delta, e2);
                float det = Vector3.Dot(e1, p);
                if (det > -1e-12f && det < 1e-12f)
                {
                    continue;
                }
                float inv = 1f / det;
                Vector3 s = origin - v0;
                float u = Vector3.Dot(s, p) * inv;
                if (u < 0f || u > 1f)
                {
                    continue;
                }
                Vector3 q = Vector3.Cross(s, e1);
                float v = Vector3.Dot(delta, q) * inv;
                if (v < 0f || u + v > 1f)
                {
                    continue;
                }
                float t = Vector3.Dot(e2, q) * inv;
                if (t < 0f || t > 1f || t >= frac)
                {
                    continue;
                }
                Vector3 n = Vector3.Normalize(Vector3.Cross(e1, e2));
                frac = t;
                normal = Vector3.Dot(n, delta) > 0f ? -n : n;
                hit = true;
            }
            return hit;
        }

        internal override bool ProbeContact(Vector3 oldPos, Vector3 newPos, float radius, out Vector3 normal, out float depth)
        {
            normal = Vector3.Zero;
            depth = 0f;
            if (m_triangles.Length == 0 || OutsideBounds(oldPos, newPos, radius))
            {
                return false;
            }
            if (radius <= 0f)
            {
                // A point touches the first triangle its path crosses this step.
                float frac = float.MaxValue;
                if (oldPos == newPos || !SegmentIntersect(oldPos, newPos - oldPos, ref frac, ref normal))
                {
                    return false;
                }
                depth = Vector3.Dot(normal, oldPos - newPos) * (1f - frac);
                return true;
            }
            // A sphere touches a triangle its centre lies within radius of, over the triangle's face.
            for (int i = 0; i < m_triangles.Length; i++)
            {
                Vector3 v0 = m_vertices[m_triangles[i].I0];
                Vector3 v1 = m_vertices[m_triangles[i].I1];
                Vector3 v2 = m_vertices[m_triangles[i].I2];
                Vector3 n = Vector3.Cross(v1 - v0, v2 - v0);
                if (n == Vector3.Zero)
                {
                    continue;
                }
                n.Normalize();
                float dist = Vector3.Dot(newPos - v0, n);
                float d = radius - System.Math.Abs(dist);
                if (d <= depth)
                {
                    continue;
                }
                Vector3 p = newPos - n * dist;
                if (Vector3.Dot(Vector3.Cross(v1 - v0, p - v0), n) < 0f ||
                    Vector3.Dot(Vector3.Cross(v2 - v1, p - v1), n) < 0f ||
                    Vector3.Dot(Vector3.Cross(v0 - v2, p - v2), n) < 0f)
                {
                    continue;
                }
                depth = d;
                normal = dist >= 0f ? n : -n;
            }
            return depth > 0f;
        }
    }
}
