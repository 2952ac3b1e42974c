/*
 * A pass-through screen that fades in and out over two seconds each way. On the first update where
 * base.Update reports the screen as Active, it exits itself and adds a TitleMenuScreen, created
 * with 2.0f.
 */
using System;
using Microsoft.Xna.Framework.Input;
using RescueChopper.Screens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace RescueChopper
{
    class PreTitleScreen : BaseGameScreen
    {
        #region Fields

        float ambientIntensity = 0.35f;
        float keyLightIntensity = 0.4f;
        float fillLightIntensity = 0.3f;
        float backLightIntensity = 0.3f;
        float specularIntensity = 0.7f;

        #endregion

        public PreTitleScreen(ScreenManager screenManager)
            : base(screenManager)
        {
            TransitionOnTime = TimeSpan.FromSeconds(2);
            TransitionOffTime = TimeSpan.FromSeconds(2);
        }

        public override void LoadContent()
        {
            base.LoadContent();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // State is checked after base.Update so this frame's transition progress is already
            // taken into account.
            if (ScreenState == ScreenState.Active)
            {
                ExitScreen();
                ScreenManager.AddScreen(new TitleMenuScreen(ScreenManager, 2.0f));
            }
        }
    }
}
