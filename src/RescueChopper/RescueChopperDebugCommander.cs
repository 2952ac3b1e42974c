/*
 * Registers four debug console commands when a command host is given and routes them all to one
 * handler, which turns each command into an event sent through the EventManager.
 */
using System.Collections.Generic;
using CyreDex.Events;
using PerformanceMeasuring.GameDebugTools;

namespace RescueChopper
{
    class RescueChopperDebugCommander
    {
        EventManager m_eventManager;
        public RescueChopperDebugCommander(EventManager eventManager, IDebugCommandHost host)
        {
            m_eventManager = eventManager;

            // With a null host nothing is registered, so the handler is never called.
            if (host != null)
            {
                host.RegisterCommand("testbonus", "Test Bonus", CommandExecute);
                host.RegisterCommand("np", "Set Next Palette", CommandExecute);
                host.RegisterCommand("sp", "Set Palette - sp <palettename>", CommandExecute);
                host.RegisterCommand("bloom", "Toggle Bloom", CommandExecute);
            }
        }

        void CommandExecute(PerformanceMeasuring.GameDebugTools.IDebugCommandHost host, string command, IList<string> arguments)
        {
            if(command == "testbonus")
            {
                // testbonus sends a checkpoint-reached event positioned at the origin.
                m_eventManager.Send<CheckPointMissionCheckPointReached>(new CheckPointMissionCheckPointReached() { Position = Microsoft.Xna.Framework.Vector3.Zero });
            }
            if (command == "np")
            {
                m_eventManager.Send<SetNextPaletteEvent>(new SetNextPaletteEvent());
            }
            // sp needs a palette name as its first argument, and without one nothing is sent; the
            // lerp speed is fixed at 0.1.
            if (command == "sp" && arguments != null && arguments.Count > 0)
            {
                m_eventManager.Send<SetPaletteEvent>(new SetPaletteEvent() { PaletteName = arguments[0], LerpSpeed = 0.1f });
            }
            if (command == "bloom")
            {
                m_eventManager.Send<BloomToggle>(new BloomToggle());
            }
        }


    }
}
