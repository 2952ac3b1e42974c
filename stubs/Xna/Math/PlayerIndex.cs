// Stand-in for XNA 3.1 (Microsoft.Xna.Framework): the index of a player's controller.
namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Which controller; One is the default (0).
    /// </summary>
    public enum PlayerIndex
    {
        One,
        Two,
        Three,
        Four
    }
}
