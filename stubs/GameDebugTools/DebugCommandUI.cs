// Stand-in for the debug tools (PerformanceMeasuring.GameDebugTools): the command console, fed from standard input.
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;

namespace PerformanceMeasuring.GameDebugTools
{
    /// <summary>
    /// The debug command console. A background thread reads command lines from standard input and queues them;
    /// Update runs them on the game's thread. Draws nothing.
    /// </summary>
    public class DebugCommandUI : DrawableGameComponent, IDebugCommandHost
    {
        /// <summary>
        /// A registered command: its name as registered and its callback.
        /// </summary>
        private class Command
        {
            public string Name;
            public DebugCommandExecute Callback;
        }

        private readonly Dictionary<string, Command> m_commands =
            new Dictionary<string, Command>(StringComparer.OrdinalIgnoreCase);
        private readonly Queue<string> m_lines = new Queue<string>();

        public DebugCommandUI(Game game)
            : base(game)
        {
        }

        public void RegisterCommand(string command, string description, DebugCommandExecute callback)
        {
            m_commands[command] = new Command { Name = command, Callback = callback };
        }

        /// <summary>
        /// Starts the daemon thread that queues the lines of standard input; it stops at end of input.
        /// </summary>
        internal void StartReading()
        {
            Thread reader = new Thread(ReadLines);
            reader.IsBackground = true;
            reader.Name = "Debug command reader";
            reader.Start();
        }

        private void ReadLines()
        {
            try
            {
                // A NUL character means binary input, not command lines: with standard input closed, Mono hands
                // descriptor 0 to the first file it opens (mscorlib.dll), so reading stops there too.
                string line;
                while ((line = Console.In.ReadLine()) != null && line.IndexOf('\0') < 0)
                {
                    lock (m_lines)
                    {
                        m_lines.Enqueue(line);
                    }
                }
            }
            catch (Exception)
            {
                // Standard input is closed or unreadable: there are no more commands.
            }
        }

        public override void Update(GameTime gameTime)
        {
            while (true)
            {
                string line;
                lock (m_lines)
                {
                    if (m_lines.Count == 0)
                    {
                        break;
                    }
                    line = m_lines.Dequeue();
                }
                Execute(line);
            }
            base.Update(gameTime);
        }

        private void Execute(string line)
        {
            string[] tokens = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (tokens.Length == 0)
            {
                return;
            }

            Command command;
            if (!m_commands.TryGetValue(tokens[0], out command))
            {
                Console.WriteLine("Unknown debug command: " + tokens[0]);
                return;
            }

            List<string> arguments = new List<string>();
            for (int i = 1; i < tokens.Length; i++)
            {
                arguments.Add(tokens[i]);
            }
            command.Callback(this, command.Name, arguments);
        }
    }
}
