using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CyreDex.Extension
{
    /// <summary>
    /// Colour helpers.
    /// </summary>
    public static class ColorExtensions
    {
        /// <summary>
        /// The same colour with its alpha replaced; alpha is on the 0-255 scale and is clamped.
        /// </summary>
        public static Color ColorWithCustomAlpha(this Color color, float alpha)
        {
            color.A = (byte)MathHelper.Clamp(alpha, 0f, 255f);
            return color;
        }
    }
}
