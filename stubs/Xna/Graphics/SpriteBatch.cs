// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Graphics): a sprite batch that paints the back buffer with System.Drawing.
using System;
using SD = System.Drawing;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Paints at once, in call order, on the device's back buffer: a texture as a rectangle of its size filled
    /// with the tint, outlined darker and labelled with its asset name; text in the sprite font's System.Drawing
    /// font. Position, origin, rotation and scale are honoured; sort and blend modes and sprite effects are not.
    /// </summary>
    public class SpriteBatch : GraphicsResource
    {
        private static readonly SD.Font s_labelFont = new SD.Font(SD.FontFamily.GenericSansSerif, 10f, SD.GraphicsUnit.Pixel);
        private static readonly SD.SolidBrush s_brush = new SD.SolidBrush(SD.Color.White);
        private static readonly SD.Pen s_pen = new SD.Pen(SD.Color.Black);
        private static readonly SD.StringFormat s_labelFormat = new SD.StringFormat(SD.StringFormatFlags.NoWrap)
        {
            Trimming = SD.StringTrimming.EllipsisCharacter,
        };

        public SpriteBatch(GraphicsDevice graphicsDevice)
            : base(graphicsDevice)
        {
        }

        public void Begin()
        {
        }

        public void Begin(SpriteBlendMode blendMode)
        {
        }

        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
        }

        public void End()
        {
        }

        public void Draw(Texture2D texture, Vector2 position, Color color)
        {
            PaintTexture(texture, color, position, 0f, Vector2.Zero, 1f, 1f, null);
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
            Draw(texture, destinationRectangle, null, color, 0f, Vector2.Zero, SpriteEffects.None, 0f);
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color,
            float rotation, Vector2 origin, SpriteEffects effects, float layerDepth)
        {
            Rectangle source = sourceRectangle ?? new Rectangle(0, 0, texture.Width, texture.Height);
            PaintTexture(texture, color, new Vector2(destinationRectangle.X, destinationRectangle.Y), rotation, origin,
                (float)destinationRectangle.Width / source.Width, (float)destinationRectangle.Height / source.Height, source);
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color,
            float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            PaintTexture(texture, color, position, rotation, origin, scale, scale, sourceRectangle);
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            DrawString(spriteFont, text, position, color, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color,
            float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            SD.Graphics canvas = Place(color, position, rotation, Math.Abs(origin.X) + Math.Abs(origin.Y) + Math.Abs(scale));
            if (canvas == null || scale == 0f)
            {
                return;
            }
            canvas.ScaleTransform(scale, scale);
            canvas.TranslateTransform(-origin.X, -origin.Y);
            s_brush.Color = GraphicsDevice.ToDrawing(color);
            canvas.DrawString(text, spriteFont.Font, s_brush, 0f, 0f, SpriteFont.Format);
            canvas.ResetTransform();
        }

        /// <summary>
        /// Fills the texture's (source) rectangle, scaled about the origin, at the position, rotated about it; the
        /// outline and label keep their pixel size.
        /// </summary>
        private void PaintTexture(Texture2D texture, Color color, Vector2 position, float rotation, Vector2 origin,
            float scaleX, float scaleY, Rectangle? sourceRectangle)
        {
            float width = (sourceRectangle.HasValue ? sourceRectangle.Value.Width : texture.Width) * scaleX;
            float height = (sourceRectangle.HasValue ? sourceRectangle.Value.Height : texture.Height) * scaleY;
            float left = -origin.X * scaleX;
            float top = -origin.Y * scaleY;
            SD.Graphics canvas = Place(color, position, rotation, Math.Abs(left) + Math.Abs(top) + Math.Abs(width) + Math.Abs(height));
            if (canvas == null || width == 0f || height == 0f)
            {
                return;
            }
            SD.RectangleF box = new SD.RectangleF(Math.Min(left, left + width), Math.Min(top, top + height), Math.Abs(width), Math.Abs(height));
            SD.Color dark = SD.Color.FromArgb(color.A, color.R / 3, color.G / 3, color.B / 3);
            // The fill is half transparent, so placeholders drawn over others (the minimap's markers under its
            // compass) still show through.
            s_brush.Color = SD.Color.FromArgb(color.A / 2, GraphicsDevice.ToDrawing(color));
            canvas.FillRectangle(s_brush, box);
            s_pen.Color = dark;
            canvas.DrawRectangle(s_pen, box.X, box.Y, box.Width - 1f, box.Height - 1f);
            if (box.Width >= 24f && box.Height >= 12f)
            {
                string name = texture.Name ?? string.Empty;
                s_brush.Color = dark;
                box.Inflate(-2f, -2f);
                canvas.DrawString(name.Substring(name.LastIndexOf('/') + 1), s_labelFont, s_brush, box, s_labelFormat);
            }
            canvas.ResetTransform();
        }

        /// <summary>
        /// The back buffer's canvas moved to the position and rotated, or null when nothing would show. Sprites at
        /// NaN or far off screen (e.g. projected from a degenerate vector) are skipped, as System.Drawing rejects them.
        /// </summary>
        private SD.Graphics Place(Color color, Vector2 position, float rotation, float size)
        {
            float extent = Math.Abs(position.X) + Math.Abs(position.Y) + Math.Abs(rotation) + size;
            if (color.A == 0 || !(extent < 1e6f) || GraphicsDevice.RenderState.ColorWriteChannels == ColorWriteChannels.None)
            {
                return null;
            }
            SD.Graphics canvas = GraphicsDevice.Canvas;
            canvas.TranslateTransform(position.X, position.Y);
            if (rotation != 0f)
            {
                canvas.RotateTransform(rotation * 180f / (float)Math.PI);
            }
            return canvas;
        }
    }
}
