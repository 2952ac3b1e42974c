using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CyreDex.Rendering
{
    /// <summary>
    /// Shows HUD textures and strings that move, fade and grow or shrink over time. Update
    /// advances every item in TexturesToFade, removes the faded ones and draws the rest.
    /// </summary>
    public class UITransitionHelper
    {
        private readonly SpriteBatch m_spriteBatch;

        public UITransitionHelper(Viewport viewport, SpriteBatch spriteBatch)
        {
            m_spriteBatch = spriteBatch;
            TexturesToFade = new List<TextureTransitionInstances>();
        }

        /// <summary>
        /// The items being shown.
        /// </summary>
        public List<TextureTransitionInstances> TexturesToFade { get; set; }

        public TextureTransitionInstances CreateAndAddTexture(Texture2D texture, Vector2 origin, int msBeforeFade, int fadeMs, float growShrink, Color color)
        {
            var instance = new TextureTransitionInstances(texture, null, null, origin, msBeforeFade, fadeMs, growShrink, color);
            TexturesToFade.Add(instance);
            return instance;
        }

        public TextureTransitionInstances CreateAndAddString(SpriteFont font, string text, Vector2 origin, int msBeforeFade, int fadeMs, float growShrink, Color color)
        {
            var instance = CreateString(font, text, origin, msBeforeFade, fadeMs, growShrink, color);
            TexturesToFade.Add(instance);
            return instance;
        }

        /// <summary>
        /// Makes a string item without showing it; add it to TexturesToFade to show it.
        /// </summary>
        public TextureTransitionInstances CreateString(SpriteFont font, string text, Vector2 origin, int msBeforeFade, int fadeMs, float growShrink, Color color)
        {
            return new TextureTransitionInstances(null, font, text, origin, msBeforeFade, fadeMs, growShrink, color);
        }

        public void Update(GameTime gameTime)
        {
            float elapsedMs = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            for (int i = TexturesToFade.Count - 1; i >= 0; i--)
            {
                TexturesToFade[i].Advance(elapsedMs);
                if (TexturesToFade[i].Faded)
                    TexturesToFade.RemoveAt(i);
            }

            if (TexturesToFade.Count == 0)
                return;

            m_spriteBatch.Begin();
            foreach (TextureTransitionInstances item in TexturesToFade)
            {
                // Scaling is about the item's centre, so a growing item stays centred where it was.
                float fade = item.FadeProgress;
                float scale = 1 + item.GrowShrink * fade;
                Color color = item.Color;
                color.A = (byte)(color.A * (1 - fade));
                if (item.Texture != null)
                {
                    Vector2 centre = new Vector2(item.Texture.Width, item.Texture.Height) / 2;
                    m_spriteBatch.Draw(item.Texture, item.Position + centre, null, color, 0, centre, scale, SpriteEffects.None, 0);
                }
                else
                {
                    Vector2 centre = item.Font.MeasureString(item.Text) / 2;
                    m_spriteBatch.DrawString(item.Font, item.Text, item.Position + centre, color, 0, centre, scale, SpriteEffects.None, 0);
                }
            }
            m_spriteBatch.End();
        }
    }
}
