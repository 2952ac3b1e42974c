// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.GamerServices): a signed-in gamer.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A gamer signed in on a pad; only a test creates one (there is no Live service).
    /// </summary>
    public class SignedInGamer : Gamer
    {
        internal SignedInGamer(string gamertag)
            : base(gamertag)
        {
        }

        public bool IsSignedInToLive
        {
            get { return false; }
        }
    }
}
