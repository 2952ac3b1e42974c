// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Audio): a sound bank handing out silent cues.
namespace Microsoft.Xna.Framework.Audio
{
    /// <summary>
    /// Sound bank that reads no file and gives a new silent cue for any name.
    /// </summary>
    public class SoundBank
    {
        public SoundBank(AudioEngine audioEngine, string filename)
        {
        }

        public Cue GetCue(string name)
        {
            return new Cue(name);
        }
    }
}
