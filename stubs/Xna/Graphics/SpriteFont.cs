// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Graphics): a sprite font backed by a System.Drawing font.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using SD = System.Drawing;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// A sans-serif System.Drawing font of a pixel size; measures text the way SpriteBatch draws it.
    /// </summary>
    public class SpriteFont
    {
        private static readonly ReadOnlyCollection<char> s_characters =
            Enumerable.Range(32, 95).Select(c => (char)c).ToList().AsReadOnly();

        private static readonly SD.Graphics s_measurer = SD.Graphics.FromImage(new SD.Bitmap(1, 1));

        private readonly SD.Font m_font;

        internal SpriteFont(int pixelSize)
        {
            m_font = new SD.Font(SD.FontFamily.GenericSansSerif, pixelSize, SD.GraphicsUnit.Pixel);
            lock (s_measurer)
            {
                LineSpacing = (int)Math.Ceiling(m_font.GetHeight(s_measurer));
            }
        }

        /// <summary>Layout used to measure and draw: no padding, trailing spaces counted.</summary>
        internal static readonly SD.StringFormat Format = MakeFormat();

        internal SD.Font Font
        {
            get { return m_font; }
        }

        /// <summary>The printable ASCII characters.</summary>
        public ReadOnlyCollection<char> Characters
        {
            get { return s_characters; }
        }

        /// <summary>Kept; the stand-in draws with the font's own spacing.</summary>
        public float Spacing { get; set; }

        public int LineSpacing { get; set; }

        /// <summary>Width of the widest line and LineSpacing times the number of lines.</summary>
        public Vector2 MeasureString(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            SD.SizeF size;
            lock (s_measurer)
            {
                size = s_measurer.MeasureString(text, m_font, SD.PointF.Empty, Format);
            }
            int lines = 1 + text.Count(c => c == '\n');
            return new Vector2(text.Length == 0 ? 0f : size.Width, lines * LineSpacing);
        }

        private static SD.StringFormat MakeFormat()
        {
            SD.StringFormat format = (SD.StringFormat)SD.StringFormat.GenericTypographic.Clone();
            format.FormatFlags |= SD.StringFormatFlags.MeasureTrailingSpaces | SD.StringFormatFlags.NoClip;
            return format;
        }
    }
}
