// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Audio): a sound category of the engine.
namespace Microsoft.Xna.Framework.Audio
{
    /// <summary>
    /// Handle to a named category of an AudioEngine; copies share the volume, which the engine keeps.
    /// </summary>
    public struct AudioCategory
    {
        private readonly AudioEngine m_engine;
        private readonly string m_name;

        internal AudioCategory(AudioEngine engine, string name)
        {
            m_engine = engine;
            m_name = name;
        }

        /// <summary>Volume last set (1 until set); for tests.</summary>
        internal float Volume
        {
            get { return m_engine.GetCategoryVolume(m_name); }
        }

        public void SetVolume(float volume)
        {
            m_engine.SetCategoryVolume(m_name, volume);
        }
    }
}
