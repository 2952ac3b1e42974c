using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CyreDex.Rendering
{
    /// <summary>
    /// One texture or string shown by UITransitionHelper: it stays opaque for its time before
    /// fading, then fades out (scaling by GrowShrink) and is removed. Its Movements move it; a
    /// finished movement leaves it exactly Offset away from where it was.
    /// </summary>
    public class TextureTransitionInstances
    {
        private Vector2 m_restPosition;

        internal TextureTransitionInstances(Texture2D texture, SpriteFont font, string text, Vector2 origin, int msBeforeFade, int fadeMs, float growShrink, Color color)
        {
            Texture = texture;
            Font = font;
            Text = text;
            m_restPosition = origin;
            Position = origin;
            MsBeforeFade = msBeforeFade;
            FadeMs = fadeMs;
            GrowShrink = growShrink;
            Color = color;
            Movements = new List<TransitionMovement>();
        }

        /// <summary>
        /// Top-left corner on screen.
        /// </summary>
        public Vector2 Position { get; private set; }

        public List<TransitionMovement> Movements { get; private set; }

        internal Texture2D Texture { get; private set; }

        internal SpriteFont Font { get; private set; }

        internal string Text { get; private set; }

        internal int MsBeforeFade { get; private set; }

        internal int FadeMs { get; private set; }

        internal float GrowShrink { get; private set; }

        internal Color Color { get; private set; }

        internal float Elapsed { get; private set; }

        /// <summary>
        /// How far the fade has gone, 0 (opaque) to 1 (gone).
        /// </summary>
        internal float FadeProgress
        {
            get
            {
                if (Elapsed < MsBeforeFade)
                    return 0f;
                if (FadeMs <= 0 || Elapsed >= MsBeforeFade + FadeMs)
                    return 1f;
                return (Elapsed - MsBeforeFade) / FadeMs;
            }
        }

        internal bool Faded
        {
            get { return Elapsed >= MsBeforeFade + FadeMs; }
        }

        /// <summary>
        /// Advances the item and its movements by elapsedMs.
        /// </summary>
        internal void Advance(float elapsedMs)
        {
            Elapsed += elapsedMs;

            // Finished movements are folded into the rest position, so the item lands exactly
            // on origin plus the sum of their offsets.
            Vector2 moving = Vector2.Zero;
            for (int i = Movements.Count - 1; i >= 0; i--)
            {
                TransitionMovement movement = Movements[i];
                movement.Elapsed += elapsedMs;
                float progress = movement.Progress;
                if (progress >= 1f)
                {
                    m_restPosition += movement.Offset;
                    Movements.RemoveAt(i);
                }
                else
                {
                    moving += movement.Offset * progress;
                }
            }

            Position = m_restPosition + moving;
        }
    }
}
