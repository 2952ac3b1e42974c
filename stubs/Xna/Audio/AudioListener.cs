// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Audio): the listener of 3D sound.
namespace Microsoft.Xna.Framework.Audio
{
    /// <summary>
    /// Where 3D sound is heard from; facing -Z with +Y up until set.
    /// </summary>
    public class AudioListener
    {
        public AudioListener()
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
