// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Audio): the source of a 3D sound.
namespace Microsoft.Xna.Framework.Audio
{
    /// <summary>
    /// Where a 3D cue comes from; facing -Z with +Y up until set.
    /// </summary>
    public class AudioEmitter
    {
        public AudioEmitter()
        {
            Forward = Vector3.Forward;
            Up = Vector3.Up;
        }

        public Vector3 Position { get; set; }

        public Vector3 Forward { get; set; }

        public Vector3 Up { get; set; }

        public Vector3 Velocity { get; set; }
    }
}
