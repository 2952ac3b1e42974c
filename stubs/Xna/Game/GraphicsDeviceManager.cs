// Stand-in for XNA 3.1 (Microsoft.Xna.Framework): the graphics device manager.
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Makes the game's graphics device at once; the preferred back-buffer size sizes the device's back buffer.
    /// </summary>
    public class GraphicsDeviceManager
    {
        private readonly GraphicsDevice m_device = new GraphicsDevice(800, 600);

        public GraphicsDeviceManager(Game game)
        {
            game.GraphicsManager = this;
        }

        internal GraphicsDevice Device
        {
            get { return m_device; }
        }

        public int PreferredBackBufferWidth
        {
            get { return m_device.PresentationParameters.BackBufferWidth; }
            set { m_device.Resize(value, PreferredBackBufferHeight); }
        }

        public int PreferredBackBufferHeight
        {
            get { return m_device.PresentationParameters.BackBufferHeight; }
            set { m_device.Resize(PreferredBackBufferWidth, value); }
        }

        public DepthFormat PreferredDepthStencilFormat { get; set; }

        public bool SynchronizeWithVerticalRetrace { get; set; }
    }
}
