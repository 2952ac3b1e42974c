// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Audio): the XACT engine, which plays nothing.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Audio
{
    /// <summary>
    /// XACT engine that reads no settings file and plays nothing; it keeps the volume set on each category.
    /// </summary>
    public class AudioEngine
    {
        private readonly Dictionary<string, float> m_categoryVolumes = new Dictionary<string, float>();

        public AudioEngine(string settingsFile)
        {
        }

        public AudioCategory GetCategory(string name)
        {
            return new AudioCategory(this, name);
        }

        public void Update()
        {
        }

        internal float GetCategoryVolume(string name)
        {
            float volume;
            return m_categoryVolumes.TryGetValue(name, out volume) ? volume : 1f;
        }

        internal void SetCategoryVolume(string name, float volume)
        {
            m_categoryVolumes[name] = volume;
        }
    }
}
