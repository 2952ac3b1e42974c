// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.GamerServices): a gamer profile.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A gamer profile; nobody signs in, so SignedInGamers holds no one.
    /// </summary>
    public abstract class Gamer
    {
        private static readonly SignedInGamerCollection s_signedInGamers = new SignedInGamerCollection();

        internal Gamer(string gamertag)
        {
            Gamertag = gamertag;
        }

        public static SignedInGamerCollection SignedInGamers
        {
            get { return s_signedInGamers; }
        }

        public string Gamertag { get; private set; }
    }
}
