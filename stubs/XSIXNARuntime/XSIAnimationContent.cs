// Stand-in for the XSI runtime (XSIXNARuntime): an animation clip.
using System;
using Microsoft.Xna.Framework.Graphics;

namespace XSIXNARuntime
{
    /// <summary>
    /// An animation clip: keeps its play time, which PlayBack advances (wrapping at Duration) and Reset rewinds.
    /// </summary>
    public class XSIAnimationContent
    {
        private TimeSpan m_time;

        public TimeSpan Duration { get; set; }

        /// <summary>
        /// Binds the clip to the model's bones; the clip has no channels, so there is nothing to bind.
        /// </summary>
        public void BindModelBones(Model model)
        {
        }

        public void Reset()
        {
            m_time = TimeSpan.Zero;
        }

        /// <summary>
        /// Advances the play time by elapsed; the blend weight has no effect on a clip without channels.
        /// </summary>
        public void PlayBack(TimeSpan elapsed, float blend)
        {
            m_time += elapsed;
            if (Duration > TimeSpan.Zero)
            {
                m_time = TimeSpan.FromTicks(m_time.Ticks % Duration.Ticks);
            }
        }
    }
}
