/*
 * Shows a pop-up of three tutorial pages, one at a time; the player flips pages with the left
 * thumbstick and closes the screen with B. theScreen holds the page index, which wraps in both
 * directions. Draw picks the matching texture and fades it with the screen's transition alpha.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using CyreDex.Helper;


namespace RescueChopper.Screens
{
    class HelpScreen : BaseGameScreen
    {
        SpriteBatch spriteBatch;
        Texture2D tutorial1Tex;
        Texture2D tutorial2Tex;
        Texture2D tutorial3Tex;

        Vector2 pos;

        /// <summary>
        /// Page index 0, 1 or 2; HandleInput keeps it in that range.
        /// </summary>
        int theScreen = 0;

        public HelpScreen(ScreenManager screenManager)
            : base(screenManager)
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            IsPopup = true;
        }

        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;

            spriteBatch = new SpriteBatch(ScreenManager.Game.GraphicsDevice);

            tutorial1Tex = content.Load<Texture2D>("Textures/ui/tutorial1");
            tutorial2Tex = content.Load<Texture2D>("Textures/ui/tutorial2");
            tutorial3Tex = content.Load<Texture2D>("Textures/ui/tutorial3");

            // Centres the image on a 1280x720 screen using the first page's size, and the other
            // pages use the same position. For example, an 800x600 image lands at (240, 60).
            pos = new Vector2(640 - tutorial1Tex.Width / 2, 360 - tutorial1Tex.Height / 2);

            base.LoadContent();
        }

        public override void UnloadContent()
        {
            spriteBatch.Dispose();
            base.UnloadContent();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);


        }

        public override void HandleInput(GameTime gameTime)
        {
            GamePadThumbSticks thumbSticks = ScreenManager.InputThing.CurrentPadState.ThumbSticks;

            // A page turn needs the stick past 0.2 now and within 0.18 of centre on the previous
            // frame. Holding the stick over therefore turns only one page until it returns near
            // centre.
            if (thumbSticks.Left.X > 0.2f)
            {
                if (NickMathHelper.AlmostEquals(ScreenManager.InputThing.OldPadState.ThumbSticks.Left.X, 0, 0.18f ))
                {
                    theScreen++;

                    // Wraps forward, so one push right from page 2 goes to page 0.
                    if (theScreen > 2)
                        theScreen = 0;
                }
            }

            if (thumbSticks.Left.X < -0.2f)
            {
                if (NickMathHelper.AlmostEquals(ScreenManager.InputThing.OldPadState.ThumbSticks.Left.X, 0, 0.18f))
                {
                    theScreen--;
                    // Wraps backward, so one push left from page 0 goes to page 2.
                    if (theScreen < 0)
                        theScreen = 2;
                }
            }

            if (ScreenManager.InputThing.PadPress(Buttons.B))
            {
                ExitScreen();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();

            // Each page is tinted white with TransitionAlpha as its alpha, so it fades in and out
            // with the screen transition.
            if (theScreen == 0)
                spriteBatch.Draw(tutorial1Tex, pos, new Color(255, 255, 255, TransitionAlpha));

            if (theScreen == 1)
                spriteBatch.Draw(tutorial2Tex, pos, new Color(255, 255, 255, TransitionAlpha));

            if (theScreen == 2)
                spriteBatch.Draw(tutorial3Tex, pos, new Color(255, 255, 255, TransitionAlpha));

            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
