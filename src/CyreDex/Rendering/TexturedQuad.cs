using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CyreDex.Rendering
{
    /// <summary>
    /// A textured rectangle centred on origin, facing along normal with up along up, kept as two
    /// triangles (six vertices of a triangle list). PreDrawTransform places the vertices in the
    /// world for batching; Draw places and draws them at once.
    /// </summary>
    public class TexturedQuad
    {
        private readonly Vector3[] m_corners = new Vector3[6];
        private readonly Vector2[] m_textureCoordinates = new Vector2[6];
        private readonly Vector3 m_normal;
        private readonly VertexPositionColorTexture[] m_vertices = new VertexPositionColorTexture[6];
        private readonly BasicEffect m_effect;
        private readonly VertexDeclaration m_vertexDeclaration;

        public TexturedQuad(Vector3 origin, Vector3 normal, Vector3 up, float width, float height, GraphicsDevice device, Texture2D texture)
        {
            m_normal = normal;
            Vector3 left = Vector3.Cross(normal, up);
            Vector3 upperCenter = origin + up * (height / 2);
            Vector3 upperLeft = upperCenter + left * (width / 2);
            Vector3 upperRight = upperCenter - left * (width / 2);
            Vector3 lowerLeft = upperLeft - up * height;
            Vector3 lowerRight = upperRight - up * height;

            // Clockwise as seen from the side the normal points to.
            SetCorner(0, upperLeft, new Vector2(0, 0));
            SetCorner(1, upperRight, new Vector2(1, 0));
            SetCorner(2, lowerLeft, new Vector2(0, 1));
            SetCorner(3, lowerLeft, new Vector2(0, 1));
            SetCorner(4, upperRight, new Vector2(1, 0));
            SetCorner(5, lowerRight, new Vector2(1, 1));

            m_effect = new BasicEffect(device, null);
            m_effect.Texture = texture;
            m_effect.TextureEnabled = true;
            m_effect.VertexColorEnabled = true;
            m_vertexDeclaration = new VertexDeclaration(device, VertexPositionColorTexture.VertexElements);
        }

        /// <summary>
        /// The vertices placed by the last PreDrawTransform or Draw.
        /// </summary>
        public IEnumerable<VertexPositionColorTexture> BatchVertices
        {
            get { return m_vertices; }
        }

        /// <summary>
        /// Places the vertices by world and tints them. A negative depthOffset moves the quad that
        /// far toward the side its normal faces, so it draws over quads at the same spot.
        /// </summary>
        public void PreDrawTransform(Matrix world, Color color, float depthOffset)
        {
            for (int i = 0; i < 6; i++)
            {
                Vector3 position = m_corners[i] - m_normal * depthOffset;
                Vector3.Transform(ref position, ref world, out position);
                m_vertices[i] = new VertexPositionColorTexture(position, color, m_textureCoordinates[i]);
            }
        }

        public void Draw(ref Matrix world, ref Matrix view, ref Matrix projection, GraphicsDevice device, Color color, float depthOffset)
        {
            PreDrawTransform(world, color, depthOffset);
            m_effect.World = Matrix.Identity;
            m_effect.View = view;
            m_effect.Projection = projection;
            device.VertexDeclaration = m_vertexDeclaration;
            m_effect.Begin();
            foreach (EffectPass pass in m_effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                device.DrawUserPrimitives(PrimitiveType.TriangleList, m_vertices, 0, 2);
                pass.End();
            }
            m_effect.End();
        }

        private void SetCorner(int index, Vector3 position, Vector2 textureCoordinate)
        {
            m_corners[index] = position;
            m_textureCoordinates[index] = textureCoordinate;
        }
    }
}
