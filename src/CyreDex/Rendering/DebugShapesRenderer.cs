/*
 * Collects debug geometry as coloured triangles in a CPU-side vertex list and draws it all in one
 * call at Draw. Cylinder only appends to that list; Draw uploads the list, renders it with a
 * vertex-coloured BasicEffect, and empties it. Shapes queued between two Draw calls therefore
 * appear in exactly one frame.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace CyreDex.Rendering
{
    /// <summary>
    /// Collects debug shapes during a frame and draws them all, in world space, at Draw.
    /// </summary>
    public class DebugShapesRenderer
    {
        /// <summary>
        /// Segments around the rim. Each segment adds 2 side triangles, plus 2 cap triangles when
        /// capped, so a capped cylinder is 12 × 4 × 3 = 144 vertices and an uncapped one is 72.
        /// </summary>
        private const int CylinderSides = 12;

        private readonly GraphicsDevice m_device;
        private readonly BasicEffect m_effect;
        private readonly VertexDeclaration m_vertexDeclaration;
        private readonly List<VertexPositionColorTexture> m_vertices = new List<VertexPositionColorTexture>();

        public DebugShapesRenderer(ContentManager content, GraphicsDevice device)
        {
            m_device = device;
            m_effect = new BasicEffect(device, null);
            m_effect.VertexColorEnabled = true;
            m_vertexDeclaration = new VertexDeclaration(device, VertexPositionColorTexture.VertexElements);
        }

        /// <summary>
        /// Queues a cylinder of the given radius from start to end, with flat end caps when
        /// capped is true.
        /// </summary>
        public void Cylinder(Vector3 start, Vector3 end, float radius, Color color, bool capped)
        {
            Vector3 axis = Vector3.Normalize(end - start);
            // The helper is Up unless the axis is nearly vertical (|Y| ≥ 0.99), because crossing
            // with a near-parallel vector gives almost zero. An axis of (0, 1, 0) uses Right.
            Vector3 side = Vector3.Cross(axis, Math.Abs(axis.Y) < 0.99f ? Vector3.Up : Vector3.Right);
            side.Normalize();
            // Already unit length, since axis and side are unit vectors at right angles; side,
            // other and axis form the cylinder's frame.
            Vector3 other = Vector3.Cross(axis, side);

            for (int i = 0; i < CylinderSides; i++)
            {
                Vector3 a = Rim(side, other, radius, i);
                // At i = 11 this is step 12, whose angle is 2π, the same point as step 0, so the
                // ring closes.
                Vector3 b = Rim(side, other, radius, i + 1);
                AddTriangle(start + a, end + a, start + b, color);
                // Together with the previous triangle, this fills the quad between rim points a
                // and b on both ends.
                AddTriangle(start + b, end + a, end + b, color);
                if (capped)
                {
                    // Fans from the centre of the cap. It is wound opposite to the end cap so the
                    // two caps face opposite ways.
                    AddTriangle(start, start + b, start + a, color);
                    AddTriangle(end, end + a, end + b, color);
                }
            }
        }

        /// <summary>
        /// Draws the queued shapes with the combined view and projection, then forgets them.
        /// </summary>
        public void Draw(ref Matrix viewProjection)
        {
            if (m_vertices.Count == 0)
                return;

            // Copied before clearing so the list is empty for the next frame's shapes.
            VertexPositionColorTexture[] vertices = m_vertices.ToArray();
            m_vertices.Clear();
            m_effect.World = Matrix.Identity;
            m_effect.View = Matrix.Identity;
            // With World and View at identity, the effect's whole transform is viewProjection.
            m_effect.Projection = viewProjection;
            m_device.VertexDeclaration = m_vertexDeclaration;
            m_effect.Begin();
            foreach (EffectPass pass in m_effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                // Every three vertices are one triangle, because AddTriangle always adds exactly
                // three.
                m_device.DrawUserPrimitives(PrimitiveType.TriangleList, vertices, 0, vertices.Length / 3);
                pass.End();
            }
            m_effect.End();
        }

        private static Vector3 Rim(Vector3 side, Vector3 other, float radius, int step)
        {
            // Step 3 gives 3 × 2π / 12 = π/2, so Rim returns other × radius.
            double angle = step * MathHelper.TwoPi / CylinderSides;
            return (side * (float)Math.Cos(angle) + other * (float)Math.Sin(angle)) * radius;
        }

        private void AddTriangle(Vector3 a, Vector3 b, Vector3 c, Color color)
        {
            m_vertices.Add(new VertexPositionColorTexture(a, color, Vector2.Zero));
            m_vertices.Add(new VertexPositionColorTexture(b, color, Vector2.Zero));
            m_vertices.Add(new VertexPositionColorTexture(c, color, Vector2.Zero));
        }
    }
}
