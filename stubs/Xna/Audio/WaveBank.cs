// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Audio): a wave bank, which loads nothing.
namespace Microsoft.Xna.Framework.Audio
{
    /// <summary>
    /// Wave bank that reads no file; the sound bank's cues play nothing anyway.
    /// </summary>
    public class WaveBank
    {
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename)
        {
        }
    }
}
