using Microsoft.Xna.Framework.Graphics;

namespace CyreDex.Rendering
{
    /// <summary>
    /// Draws sprites at projected screen positions through the owner's sprite batch. The game
    /// only creates one; nothing is drawn through it yet.
    /// </summary>
    public class ScreenSpaceSpriteRenderer
    {
        public ScreenSpaceSpriteRenderer(SpriteBatch spriteBatch, GraphicsDevice device)
        {
        }
    }
}
