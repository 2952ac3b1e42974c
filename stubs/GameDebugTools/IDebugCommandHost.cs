// Stand-in for the debug tools (PerformanceMeasuring.GameDebugTools): the command host interface.
using System.Collections.Generic;

namespace PerformanceMeasuring.GameDebugTools
{
    /// <summary>
    /// Runs a registered debug command; command is the registered name, arguments the rest of the line.
    /// </summary>
    public delegate void DebugCommandExecute(IDebugCommandHost host, string command, IList<string> arguments);

    /// <summary>
    /// A console that runs registered debug commands.
    /// </summary>
    public interface IDebugCommandHost
    {
        void RegisterCommand(string command, string description, DebugCommandExecute callback);
    }
}
