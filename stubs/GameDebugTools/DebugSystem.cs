// Stand-in for the debug tools (PerformanceMeasuring.GameDebugTools): the entry point that creates the debug components.
using Microsoft.Xna.Framework;

namespace PerformanceMeasuring.GameDebugTools
{
    /// <summary>
    /// Creates the debug components once per game, adds them to the game's components and starts the command
    /// console reading standard input.
    /// </summary>
    public class DebugSystem
    {
        private static DebugSystem s_instance;
        private Game m_game;

        private DebugSystem()
        {
        }

        public static DebugSystem Instance
        {
            get { return s_instance; }
        }

        public DebugManager DebugManager { get; private set; }
        public DebugCommandUI DebugCommandUI { get; private set; }
        public FpsCounter FpsCounter { get; private set; }
        public TimeRuler TimeRuler { get; private set; }

        /// <summary>
        /// Creates the debug components for the game (the font name is not used: nothing is drawn).
        /// A second call for the same game returns the existing instance.
        /// </summary>
        public static DebugSystem Initialize(Game game, string debugFont)
        {
            if (s_instance != null && s_instance.m_game == game)
            {
                return s_instance;
            }

            DebugSystem system = new DebugSystem();
            system.m_game = game;
            system.DebugManager = new DebugManager(game);
            system.DebugCommandUI = new DebugCommandUI(game);
            system.FpsCounter = new FpsCounter(game);
            system.TimeRuler = new TimeRuler(game);
            game.Components.Add(system.DebugManager);
            game.Components.Add(system.DebugCommandUI);
            game.Components.Add(system.FpsCounter);
            game.Components.Add(system.TimeRuler);
            system.DebugCommandUI.StartReading();
            s_instance = system;
            return system;
        }
    }
}
