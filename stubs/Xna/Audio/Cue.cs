// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Audio): a cue, which plays nothing but keeps its state.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Audio
{
    /// <summary>
    /// Silent cue: playing from Play until Stop (it never ends by itself), stopped after Stop; keeps its variables.
    /// </summary>
    public class Cue
    {
        private readonly Dictionary<string, float> m_variables = new Dictionary<string, float>();

        internal Cue(string name)
        {
            Name = name;
        }

        /// <summary>Cue name from the sound bank; for tests.</summary>
        internal string Name { get; private set; }

        public bool IsPlaying { get; private set; }

        public bool IsStopped { get; private set; }

        public void Play()
        {
            IsPlaying = true;
        }

        public void Stop(AudioStopOptions options)
        {
            IsPlaying = false;
            IsStopped = true;
        }

        public void SetVariable(string name, float value)
        {
            m_variables[name] = value;
        }

        public void Apply3D(AudioListener listener, AudioEmitter emitter)
        {
        }
    }
}
