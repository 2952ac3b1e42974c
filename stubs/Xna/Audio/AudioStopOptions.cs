// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Audio): how a cue stops.
namespace Microsoft.Xna.Framework.Audio
{
    /// <summary>
    /// How Cue.Stop ends a cue.
    /// </summary>
    public enum AudioStopOptions
    {
        Immediate
    }
}
