// Stand-in for XNA 3.1 (Microsoft.Xna.Framework): the time of a frame.
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Time of the current frame: the fixed step that elapsed and the game time so far.
    /// </summary>
    public class GameTime
    {
        internal GameTime(TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            TotalGameTime = totalGameTime;
            ElapsedGameTime = elapsedGameTime;
        }

        public TimeSpan ElapsedGameTime { get; internal set; }

        public TimeSpan TotalGameTime { get; internal set; }
    }
}
