using Microsoft.Xna.Framework;

namespace CyreDex.Rendering
{
    /// <summary>
    /// Moves a transition item by Offset over Duration milliseconds, starting Start milliseconds
    /// after the item first updates with this movement in its list.
    /// </summary>
    public class TransitionMovement
    {
        public TransitionMovement(int startMs, int durationMs, Vector2 offset)
        {
            Start = startMs;
            Duration = durationMs;
            Offset = offset;
        }

        internal int Start { get; private set; }

        internal int Duration { get; private set; }

        internal Vector2 Offset { get; private set; }

        /// <summary>
        /// Milliseconds this movement has been running in its item.
        /// </summary>
        internal float Elapsed { get; set; }

        /// <summary>
        /// How far along the movement is, from 0 before its start to 1 when done.
        /// </summary>
        internal float Progress
        {
            get
            {
                if (Elapsed < Start)
                    return 0f;
                if (Duration <= 0 || Elapsed >= Start + Duration)
                    return 1f;
                return (Elapsed - Start) / Duration;
            }
        }
    }
}
