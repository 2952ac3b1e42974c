/*
 * Plays cues from one sound bank. Cues from PlaySound are fire-and-forget. Cues from Play3DCue are
 * positioned from their emitter before they start, and remembered with it. Update must be called
 * every frame: it advances the audio engine, drops 3D cues that have stopped, and re-positions the
 * rest.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace CyreDex.Audio
{
    /// <summary>
    /// Plays XACT cues from one sound bank. 3D cues are kept with their emitter and re-positioned
    /// against the Listener every Update until they stop.
    /// </summary>
    public class AudioManager
    {
        private readonly AudioEngine m_audioEngine;
        private readonly WaveBank m_waveBank;
        private readonly SoundBank m_soundBank;
        /// <summary>
        /// One scratch XNA emitter that every 3D cue shares; Apply3D copies an IAudioEmitter's
        /// values into it just before each call to Cue.Apply3D.
        /// </summary>
        private readonly AudioEmitter m_emitter = new AudioEmitter();
        /// <summary>
        /// Parallel to m_emitters3D: index i of both lists belongs to the same playing cue, so both
        /// lists are added to and removed from together.
        /// </summary>
        private readonly List<Cue> m_cues3D = new List<Cue>();
        private readonly List<IAudioEmitter> m_emitters3D = new List<IAudioEmitter>();

        public AudioManager(AudioEngine audioEngine, WaveBank waveBank, SoundBank soundBank)
        {
            m_audioEngine = audioEngine;
            m_waveBank = waveBank;
            m_soundBank = soundBank;
            Listener = new AudioListener();
        }

        public AudioListener Listener { get; private set; }

        public Cue PlaySound(string cueName)
        {
            Cue cue = m_soundBank.GetCue(cueName);
            cue.Play();
            return cue;
        }

        public Cue Play3DCue(string cueName, IAudioEmitter emitter)
        {
            Cue cue = m_soundBank.GetCue(cueName);
            Apply3D(cue, emitter);
            cue.Play();
            m_cues3D.Add(cue);
            m_emitters3D.Add(emitter);
            return cue;
        }

        public void Update(GameTime gameTime)
        {
            m_audioEngine.Update();

            // Walks backwards so RemoveAt does not shift the entries still to be visited.
            for (int i = m_cues3D.Count - 1; i >= 0; i--)
            {
                if (m_cues3D[i].IsStopped)
                {
                    m_cues3D.RemoveAt(i);
                    m_emitters3D.RemoveAt(i);
                }
                else
                {
                    Apply3D(m_cues3D[i], m_emitters3D[i]);
                }
            }
        }

        private void Apply3D(Cue cue, IAudioEmitter emitter)
        {
            m_emitter.Position = emitter.Position;
            m_emitter.Forward = emitter.Forward;
            m_emitter.Up = emitter.Up;
            m_emitter.Velocity = emitter.Velocity;
            cue.Apply3D(Listener, m_emitter);
        }
    }
}
