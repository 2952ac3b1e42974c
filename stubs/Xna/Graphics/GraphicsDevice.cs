// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Graphics): the graphics device, its states and viewport.
using System;
using SD = System.Drawing;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// The device: a System.Drawing back buffer that Clear(Color) and SpriteBatch paint; 3D drawing does nothing,
    /// and the states keep the values set.
    /// </summary>
    public class GraphicsDevice
    {
        private readonly PresentationParameters m_presentation = new PresentationParameters();
        private readonly RenderState m_renderState = new RenderState();
        private readonly SamplerStateCollection m_samplerStates = new SamplerStateCollection();
        private readonly VertexStreamCollection m_vertices = new VertexStreamCollection();
        private SD.Bitmap m_backBuffer;
        private SD.Graphics m_canvas;

        internal GraphicsDevice(int width, int height)
        {
            Resize(width, height);
        }

        public IndexBuffer Indices { get; set; }

        public PresentationParameters PresentationParameters
        {
            get { return m_presentation; }
        }

        public RenderState RenderState
        {
            get { return m_renderState; }
        }

        public SamplerStateCollection SamplerStates
        {
            get { return m_samplerStates; }
        }

        public VertexDeclaration VertexDeclaration { get; set; }

        public VertexStreamCollection Vertices
        {
            get { return m_vertices; }
        }

        public Viewport Viewport { get; set; }

        /// <summary>The back buffer.</summary>
        internal SD.Bitmap BackBuffer
        {
            get
            {
                EnsureBackBuffer();
                return m_backBuffer;
            }
        }

        /// <summary>Draws on the back buffer.</summary>
        internal SD.Graphics Canvas
        {
            get
            {
                EnsureBackBuffer();
                return m_canvas;
            }
        }

        public void Clear(Color color)
        {
            Canvas.Clear(ToDrawing(color));
        }

        /// <summary>Clears depth or stencil, which the stand-in does not keep.</summary>
        public void Clear(ClearOptions options, Color color, float depth, int stencil)
        {
        }

        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount)
        {
        }

        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount)
            where T : struct
        {
        }

        internal void Resize(int width, int height)
        {
            m_presentation.BackBufferWidth = width;
            m_presentation.BackBufferHeight = height;
            Viewport = new Viewport { Width = width, Height = height };
        }

        /// <summary>Makes the back buffer anew when the presentation size has changed.</summary>
        private void EnsureBackBuffer()
        {
            int width = Math.Max(1, m_presentation.BackBufferWidth);
            int height = Math.Max(1, m_presentation.BackBufferHeight);
            if (m_backBuffer != null && m_backBuffer.Width == width && m_backBuffer.Height == height)
            {
                return;
            }
            if (m_backBuffer != null)
            {
                m_canvas.Dispose();
                m_backBuffer.Dispose();
            }
            m_backBuffer = new SD.Bitmap(width, height);
            m_canvas = SD.Graphics.FromImage(m_backBuffer);
            m_canvas.TextRenderingHint = SD.Text.TextRenderingHint.AntiAliasGridFit;
        }

        internal static SD.Color ToDrawing(Color color)
        {
            return SD.Color.FromArgb(color.A, color.R, color.G, color.B);
        }
    }

    /// <summary>
    /// The back buffer's size.
    /// </summary>
    public class PresentationParameters
    {
        public int BackBufferWidth { get; set; }

        public int BackBufferHeight { get; set; }
    }

    /// <summary>
    /// The area drawn into, and the projection of 3D points onto it.
    /// </summary>
    public struct Viewport
    {
        public int Width { get; set; }

        public int Height { get; set; }

        public float AspectRatio
        {
            get { return Height == 0 ? 0f : (float)Width / Height; }
        }

        /// <summary>
        /// Projects a point through world, view and projection to pixels (X right, Y down) and depth (0..1).
        /// </summary>
        public Vector3 Project(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            Matrix m = world * view * projection;
            float x = source.X * m.M11 + source.Y * m.M21 + source.Z * m.M31 + m.M41;
            float y = source.X * m.M12 + source.Y * m.M22 + source.Z * m.M32 + m.M42;
            float z = source.X * m.M13 + source.Y * m.M23 + source.Z * m.M33 + m.M43;
            float w = source.X * m.M14 + source.Y * m.M24 + source.Z * m.M34 + m.M44;
            if (w != 0f)
            {
                x /= w;
                y /= w;
                z /= w;
            }
            return new Vector3((x + 1f) * 0.5f * Width, (1f - y) * 0.5f * Height, z);
        }
    }

    /// <summary>
    /// Fixed-function render states; kept, not applied (except ColorWriteChannels.None, which hides sprites).
    /// </summary>
    public class RenderState
    {
        internal RenderState()
        {
            ColorWriteChannels = ColorWriteChannels.Red | ColorWriteChannels.Green | ColorWriteChannels.Blue | ColorWriteChannels.Alpha;
            StencilFunction = CompareFunction.Always;
            DepthBufferEnable = true;
        }

        public ColorWriteChannels ColorWriteChannels { get; set; }

        public CompareFunction StencilFunction { get; set; }

        public StencilOperation StencilPass { get; set; }

        public bool AlphaBlendEnable { get; set; }

        public bool AlphaTestEnable { get; set; }

        public bool DepthBufferEnable { get; set; }

        public bool StencilEnable { get; set; }

        public int ReferenceStencil { get; set; }
    }

    /// <summary>
    /// Texture addressing of one sampler; kept, not applied.
    /// </summary>
    public class SamplerState
    {
        internal SamplerState()
        {
            AddressU = TextureAddressMode.Wrap;
            AddressV = TextureAddressMode.Wrap;
        }

        public TextureAddressMode AddressU { get; set; }

        public TextureAddressMode AddressV { get; set; }
    }

    /// <summary>
    /// The device's samplers, by index.
    /// </summary>
    public sealed class SamplerStateCollection
    {
        private readonly SamplerState[] m_states = new SamplerState[16];

        internal SamplerStateCollection()
        {
        }

        public SamplerState this[int index]
        {
            get { return m_states[index] ?? (m_states[index] = new SamplerState()); }
        }
    }

    /// <summary>
    /// A vertex stream; keeps the source set.
    /// </summary>
    public sealed class VertexStream
    {
        private VertexBuffer m_source;
        private int m_offsetInBytes;
        private int m_vertexStride;

        internal VertexStream()
        {
        }

        public void SetSource(VertexBuffer vb, int offsetInBytes, int vertexStride)
        {
            m_source = vb;
            m_offsetInBytes = offsetInBytes;
            m_vertexStride = vertexStride;
        }
    }

    /// <summary>
    /// The device's vertex streams, by index.
    /// </summary>
    public sealed class VertexStreamCollection
    {
        private readonly VertexStream[] m_streams = new VertexStream[16];

        internal VertexStreamCollection()
        {
        }

        public VertexStream this[int index]
        {
            get { return m_streams[index] ?? (m_streams[index] = new VertexStream()); }
        }
    }
}
