using System;
using Microsoft.Xna.Framework;

namespace CyreDex.Helper
{
    /// <summary>
    /// A timer driven by game time. While enabled, it raises XNATimerEventHandler on its first
    /// Update and then every Interval milliseconds of accumulated ElapsedGameTime. Reset restarts
    /// the wait for a full interval. The callback given to the constructor is the event's first
    /// handler, so it can be removed with -=.
    /// </summary>
    public class XNATimer
    {
        private TimeSpan m_sinceLastTick;

        public event Action XNATimerEventHandler;

        public XNATimer(int intervalMs, Action callback)
        {
            Interval = intervalMs;
            Enabled = true;
            // A new timer is due at once.
            m_sinceLastTick = TimeSpan.FromMilliseconds(intervalMs);
            XNATimerEventHandler += callback;
        }

        public bool Enabled { get; set; }

        /// <summary>
        /// Milliseconds between ticks.
        /// </summary>
        public int Interval { get; set; }

        public void Update(GameTime gameTime)
        {
            if (!Enabled)
                return;

            m_sinceLastTick += gameTime.ElapsedGameTime;
            TimeSpan interval = TimeSpan.FromMilliseconds(Interval);
            // One tick per Update at most, so a long frame cannot fire a burst of ticks.
            if (m_sinceLastTick >= interval)
            {
                m_sinceLastTick -= interval;
                if (m_sinceLastTick >= interval)
                    m_sinceLastTick = TimeSpan.Zero;
                Tick();
            }
        }

        public void Reset()
        {
            m_sinceLastTick = TimeSpan.Zero;
        }

        private void Tick()
        {
            Action handler = XNATimerEventHandler;
            if (handler != null)
                handler();
        }
    }
}
