// Stand-in for XNA 3.1 (Microsoft.Xna.Framework): the game window.
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// The window of Game.Run: shows the device's back buffer and feeds its key events to the keyboard.
    /// </summary>
    internal sealed class GameForm : Form
    {
        private readonly GraphicsDevice m_device;

        public GameForm(GraphicsDevice device)
        {
            m_device = device;
            Text = "RescueChopper";
            ClientSize = device == null
                ? new Size(800, 600)
                : new Size(device.PresentationParameters.BackBufferWidth, device.PresentationParameters.BackBufferHeight);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            KeyPreview = true;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
            KeyDown += delegate(object sender, KeyEventArgs e) { OnKey(e, true); };
            KeyUp += delegate(object sender, KeyEventArgs e) { OnKey(e, false); };
        }

        private static void OnKey(KeyEventArgs e, bool down)
        {
            // The game's key codes are the same virtual-key codes as the window's.
            Keyboard.SetKey((Input.Keys)(int)e.KeyCode, down);
            e.Handled = true;
        }

        protected override bool IsInputKey(System.Windows.Forms.Keys keyData)
        {
            // Arrow keys, Enter and the rest reach KeyDown instead of moving focus.
            return true;
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (m_device != null)
            {
                e.Graphics.DrawImageUnscaled(m_device.BackBuffer, 0, 0);
            }
        }
    }
}
