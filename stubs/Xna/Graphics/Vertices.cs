// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Graphics): vertex and index buffers and vertex formats.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// A vertex buffer; the placeholder models have none, so GetData leaves the array as it is.
    /// </summary>
    public class VertexBuffer : GraphicsResource
    {
        internal VertexBuffer(GraphicsDevice graphicsDevice)
            : base(graphicsDevice)
        {
        }

        public void GetData<T>(int offsetInBytes, T[] data, int startIndex, int elementCount, int vertexStride)
            where T : struct
        {
        }
    }

    /// <summary>
    /// A 16-bit index buffer; the placeholder models have none, so GetData leaves the array as it is.
    /// </summary>
    public class IndexBuffer : GraphicsResource
    {
        internal IndexBuffer(GraphicsDevice graphicsDevice)
            : base(graphicsDevice)
        {
        }

        public IndexElementSize IndexElementSize
        {
            get { return IndexElementSize.SixteenBits; }
        }

        public void GetData<T>(int offsetInBytes, T[] data, int startIndex, int elementCount)
            where T : struct
        {
        }
    }

    /// <summary>
    /// A vertex format made of elements.
    /// </summary>
    public class VertexDeclaration : GraphicsResource
    {
        private readonly VertexElement[] m_elements;

        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements)
            : base(graphicsDevice)
        {
            m_elements = elements;
        }
    }

    /// <summary>
    /// One element of a vertex format.
    /// </summary>
    public struct VertexElement
    {
    }

    /// <summary>
    /// A vertex with a position, a colour and texture coordinates.
    /// </summary>
    public struct VertexPositionColorTexture
    {
        public static readonly VertexElement[] VertexElements = new VertexElement[3];

        public Vector3 Position;
        public Color Color;
        public Vector2 TextureCoordinate;

        public VertexPositionColorTexture(Vector3 position, Color color, Vector2 textureCoordinate)
        {
            Position = position;
            Color = color;
            TextureCoordinate = textureCoordinate;
        }
    }
}
