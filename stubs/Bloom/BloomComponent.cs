// Stand-in for the bloom post-process (BloomPostprocess): a component that draws nothing.
using Microsoft.Xna.Framework;

namespace BloomPostprocess
{
    /// <summary>
    /// The bloom post-process; draws nothing.
    /// </summary>
    public class BloomComponent : DrawableGameComponent
    {
        public BloomComponent(Game game)
            : base(game)
        {
        }
    }
}
