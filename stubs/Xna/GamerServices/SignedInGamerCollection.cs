// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.GamerServices): the gamers signed in, by pad.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The gamer signed in on each pad; every entry is null unless a test signs someone in.
    /// </summary>
    public class SignedInGamerCollection
    {
        private readonly SignedInGamer[] m_gamers = new SignedInGamer[4];

        internal SignedInGamerCollection()
        {
        }

        public SignedInGamer this[PlayerIndex index]
        {
            get { return m_gamers[(int)index]; }
            internal set { m_gamers[(int)index] = value; }
        }
    }
}
