// Stand-in for the debug tools (PerformanceMeasuring.GameDebugTools): the drawing components, which draw nothing.
using Microsoft.Xna.Framework;

namespace PerformanceMeasuring.GameDebugTools
{
    /// <summary>
    /// Shared debug drawing resources; draws nothing.
    /// </summary>
    public class DebugManager : DrawableGameComponent
    {
        public DebugManager(Game game)
            : base(game)
        {
        }
    }

    /// <summary>
    /// Frame-rate display; draws nothing.
    /// </summary>
    public class FpsCounter : DrawableGameComponent
    {
        public FpsCounter(Game game)
            : base(game)
        {
        }
    }

    /// <summary>
    /// Frame-time ruler; keeps its ShowLog switch and draws nothing.
    /// </summary>
    public class TimeRuler : DrawableGameComponent
    {
        public TimeRuler(Game game)
            : base(game)
        {
        }

        public bool ShowLog { get; set; }
    }
}
