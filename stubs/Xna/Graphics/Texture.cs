// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Graphics): graphics resources and textures.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Something that belongs to a graphics device.
    /// </summary>
    public abstract class GraphicsResource : IDisposable
    {
        private readonly GraphicsDevice m_graphicsDevice;

        internal GraphicsResource(GraphicsDevice graphicsDevice)
        {
            m_graphicsDevice = graphicsDevice;
        }

        public GraphicsDevice GraphicsDevice
        {
            get { return m_graphicsDevice; }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A texture of any kind.
    /// </summary>
    public abstract class Texture : GraphicsResource
    {
        internal Texture(GraphicsDevice graphicsDevice)
            : base(graphicsDevice)
        {
        }
    }

    /// <summary>
    /// A blank white texture, named after its asset; SpriteBatch draws it as a labelled rectangle.
    /// </summary>
    public class Texture2D : Texture
    {
        private readonly int m_width;
        private readonly int m_height;

        internal Texture2D(GraphicsDevice graphicsDevice, string name, int width, int height)
            : base(graphicsDevice)
        {
            Name = name;
            m_width = width;
            m_height = height;
        }

        public int Width
        {
            get { return m_width; }
        }

        public int Height
        {
            get { return m_height; }
        }

        /// <summary>The asset name it was loaded by.</summary>
        internal string Name { get; private set; }

        /// <summary>Copies the pixels (all white) into a Color array.</summary>
        public void GetData<T>(T[] data)
            where T : struct
        {
            Color[] pixels = data as Color[];
            if (pixels == null)
            {
                throw new NotSupportedException("The texture stand-in gives its pixels as Color only.");
            }
            int count = Math.Min(pixels.Length, m_width * m_height);
            for (int i = 0; i < count; i++)
            {
                pixels[i] = Color.White;
            }
        }
    }

    /// <summary>
    /// A texture to render into; the stand-in makes none.
    /// </summary>
    public class RenderTarget2D : Texture
    {
        private RenderTarget2D()
            : base(null)
        {
        }
    }
}
