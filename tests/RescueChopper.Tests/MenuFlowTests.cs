using Microsoft.Xna.Framework.Input;
using Xunit;

namespace RescueChopper.Tests
{
    /// <summary>
    /// The screen flow from the intro to the title menu and its screens.
    /// </summary>
    public class MenuFlowTests
    {
        [Fact]
        public void SpaceSkipsTheIntroWithoutAPad()
        {
            using (GameHarness h = new GameHarness())
            {
                h.Press(Keys.Space);
                h.TickUntil(() => h.Top is TitleMenuScreen);
            }
        }
    }
}
