using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace CyreDex.Rendering
{
    /// <summary>
    /// Holds the HUD fonts by name and draws the 2D texts queued during a frame in one batch.
    /// </summary>
    public class TextManager
    {
        private static readonly string[] s_fontNames =
            { "nasaliza16", "nasaliza28", "nasaliza48", "nasa28tex", "nasa48numbers", "nasa120numbers" };

        private readonly SpriteBatch m_spriteBatch;
        private readonly List<QueuedText> m_texts = new List<QueuedText>();

        public TextManager(GraphicsDevice device, ContentManager content)
        {
            m_spriteBatch = new SpriteBatch(device);
            FontMapper = new Dictionary<string, SpriteFont>();
            foreach (string name in s_fontNames)
            {
                FontMapper.Add(name, content.Load<SpriteFont>("Fonts/" + name));
            }
        }

        /// <summary>
        /// The fonts by asset name (the name under Fonts/).
        /// </summary>
        public Dictionary<string, SpriteFont> FontMapper { get; private set; }

        public Vector2 MeasureString(string text, string fontKey)
        {
            return FontMapper[fontKey].MeasureString(text);
        }

        /// <summary>
        /// Queues text with its top-left corner at position, drawn at the next Draw.
        /// </summary>
        public void Add2DText(string text, Vector2 position, Color color, string fontKey)
        {
            m_texts.Add(new QueuedText { Text = text, Position = position, Color = color, Font = FontMapper[fontKey] });
        }

        /// <summary>
        /// Draws and clears the queued texts.
        /// </summary>
        public void Draw()
        {
            if (m_texts.Count == 0)
                return;

            m_spriteBatch.Begin();
            foreach (QueuedText text in m_texts)
            {
                m_spriteBatch.DrawString(text.Font, text.Text, text.Position, text.Color);
            }
            m_spriteBatch.End();
            m_texts.Clear();
        }

        /// <summary>
        /// One text waiting to be drawn.
        /// </summary>
        private struct QueuedText
        {
            public string Text;
            public Vector2 Position;
            public Color Color;
            public SpriteFont Font;
        }
    }
}
