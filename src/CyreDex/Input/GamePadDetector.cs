using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace CyreDex.Input
{
    /// <summary>
    /// Finds which game pad the player is using.
    /// </summary>
    public static class GamePadDetector
    {
        /// <summary>
        /// True when a pad's Start button is pressed; playerIndex is then the first such pad
        /// (PlayerIndex.One to Four), otherwise PlayerIndex.One.
        /// </summary>
        public static bool DetermineActiveGamePadViaStartButtonPress(out PlayerIndex playerIndex)
        {
            for (int i = 0; i < 4; i++)
            {
                playerIndex = (PlayerIndex)i;
                if (GamePad.GetState(playerIndex).Buttons.Start == ButtonState.Pressed)
                    return true;
            }

            playerIndex = PlayerIndex.One;
            return false;
        }
    }
}
