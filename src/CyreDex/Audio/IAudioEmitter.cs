using Microsoft.Xna.Framework;

namespace CyreDex.Audio
{
    /// <summary>
    /// Something that plays 3D sound: where it is, which way it faces and how it moves.
    /// </summary>
    public interface IAudioEmitter
    {
        Vector3 Position { get; }
        Vector3 Forward { get; }
        Vector3 Up { get; }
        Vector3 Velocity { get; }
    }
}
