/*
 * Shows the second high-score page as three columns: arcade, "3 Mins" and "10 Mins". Each column
 * has a two-strip title, ten ranked rows and summary statistics read from the shared
 * GameStatistics. HandleInput lets B return to TitleMenuScreen, and a flick of the left stick
 * right or left swaps this screen for HiScoreScreenC or HiScoreScreen. Each Draw fades the three
 * menu colours by the transition position and slides titles and bodies by per-element offsets,
 * then draws every listing in one SpriteBatch pass. LoadContent must run before Draw, because the
 * fonts, textures and lineStep are set up there.
 */
using System;
using Microsoft.Xna.Framework.Input;
using CyreDex.Events;
using RescueChopper.Rendering;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RescueChopper.GameStateAndEvents;

namespace RescueChopper.Screens
{
    internal class HiScoreScreenB : BaseGameScreen
    {
        /// <summary>
        /// Taken once when the screen is built; every Draw reads its scores, averages and counts
        /// from this object.
        /// </summary>
        private readonly GameStatistics gs = GameStatisticsManager.GameStatistics;
        private SpriteFont nasa16;
        private SpriteFont nasa28;
        private SpriteFont nasa28it;
        private Vector2 lineStep;
        private Texture2D line24Tex;
        private Texture2D arrow2BarsTex;
        private Texture2D arrow1BarsTex;
        private Texture2D arrow0BarsTex;

        /// <summary>
        /// These three colours start from the store's menu colours and are rebuilt with a new alpha
        /// on each Draw.
        /// </summary>
        private Color textColour = RenderParameterStore.MenuText;
        private Color backColour = RenderParameterStore.MenuBackground;
        private Color foreColour = RenderParameterStore.MenuForeground;

        private EventManager eventManager;

        public HiScoreScreenB(ScreenManager screenManager)
            : base(screenManager)
        {
            eventManager = ScreenManager.EventManager;
            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            // The cast throws InvalidCastException if the game is not a RescueChopperMain.
            main = (RescueChopperMain)screenManager.Game;
        }

        private SpriteBatch spriteBatch;
        private RescueChopperMain main;

        public override void LoadContent()
        {
            var content = ScreenManager.Game.Content;
            // This SpriteBatch is the one UnloadContent disposes.
            spriteBatch = new SpriteBatch(ScreenManager.Game.GraphicsDevice);
            nasa16 = content.Load<SpriteFont>("Fonts/nasa16tex");
            line24Tex = content.Load<Texture2D>("Textures/Menus/lineEntry24space");

            nasa28 = content.Load<SpriteFont>("Fonts/nasa28tex");
            nasa28it = content.Load<SpriteFont>("Fonts/nasa28italictex");
            // A spacing of -1 draws nasa28it glyphs one pixel closer together than the font's
            // default.
            nasa28it.Spacing = -1;
            // Row step for every listing: only Y is set, so adding lineStep moves a line straight down
            // by one nasa16 line height.
            lineStep.Y = nasa16.LineSpacing;

            arrow0BarsTex = content.Load<Texture2D>("Textures/ui/arrowSide0bars");
            arrow1BarsTex = content.Load<Texture2D>("Textures/ui/arrowSide1bars");
            arrow2BarsTex = content.Load<Texture2D>("Textures/ui/arrowSide2bars");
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
            if (ScreenManager.InputThing.PadPress(Buttons.B))
            {
                eventManager.SendImmediate(new MenuSelectionActivateEvent());
                ScreenManager.AddScreen(new TitleMenuScreen(ScreenManager));
                ExitScreen();
            }

            GamePadThumbSticks sticks = ScreenManager.InputThing.CurrentPadState.ThumbSticks;
            // Switching happens only on the update where the stick passes 0.2 while its previous X
            // was within 0.18 of zero, so holding the stick over does not keep changing pages.
            if (sticks.Left.X > 0.2f)
            {
                GamePadThumbSticks oldSticks = ScreenManager.InputThing.OldPadState.ThumbSticks;
                if (CyreDex.Helper.NickMathHelper.AlmostEquals(oldSticks.Left.X, 0f, 0.18f))
                {
                    //change to C
                    eventManager.SendImmediate(new MenuSelectChangeEvent());
                    ExitScreen();
                    ScreenManager.AddScreen(new HiScoreScreenC(ScreenManager));
                }
            }

            sticks = ScreenManager.InputThing.CurrentPadState.ThumbSticks;
            // Mirrors the rightward check with a -0.2 threshold, leading to HiScoreScreen instead.
            if (sticks.Left.X < -0.2f)
            {
                GamePadThumbSticks oldSticks = ScreenManager.InputThing.OldPadState.ThumbSticks;
                if (CyreDex.Helper.NickMathHelper.AlmostEquals(oldSticks.Left.X, 0f, 0.18f))
                {
                    //change to A
                    eventManager.SendImmediate(new MenuSelectChangeEvent());
                    ExitScreen();
                    ScreenManager.AddScreen(new HiScoreScreen(ScreenManager));
                }
            }
        }

        /// <summary>
        /// Columns sit 324 pixels apart starting at x 180: left at 180, middle at 504, right at
        /// 828, all at y 100.
        /// </summary>
        private Vector2 rightMenuPos = new Vector2(180 + 324 + 324, 100);
        private Vector2 middleMenuPos = new Vector2(180 + 324, 100);
        private Vector2 leftMenuPos = new Vector2(180, 100);
        private Vector2 arrowLeftPos = new Vector2(620, 540);
        private Vector2 arrowRightPos = new Vector2(660, 540);

        public override void Draw(GameTime gameTime)
        {
            //do colour transitions
            textColour = new Color(textColour, 1 - TransitionPosition);
            // Alpha is 1 - TransitionPosition, so at a position of 0.25 each colour is drawn at
            // 75% opacity. Rebuilding each field from itself keeps its RGB and replaces only the
            // alpha.
            backColour = new Color(backColour, 1 - TransitionPosition);
            foreColour = new Color(foreColour, 1 - TransitionPosition);

            //do position transitions
            float interval = 0.5f;
            float[] transitions = new float[6];
            for (int i = 0; i < 6; i++)
            {
                // Index i passes 6 - i as the last argument, so each of the six elements gets its
                // own progress value before squaring.
                transitions[i] = Step(interval, 6, 6 - i);
                transitions[i] = (float)Math.Pow(transitions[i], 2);  //make ease in and come off a bit faster.
            }
            // Slots pair up per column: 0 and 1 are the arcade title and body, 2 and 3 belong to 3
            // Mins, and 4 and 5 belong to 10 Mins.
            Vector2[] offsets = new Vector2[6];
            //calculate offetcs for titles and bodys
            if (ScreenState == ScreenState.TransitionOn)
            {
                for (int i = 0; i < 6; i++)
                {
                    // Titles (even slots) move up and bodies (odd slots) move down, by up to 300
                    // pixels each; for example, transitions[1] = 0.5 pushes the arcade body 150
                    // pixels lower.
                    if (i % 2 == 0) offsets[i].Y -= transitions[i] * 300;
                    else offsets[i].Y += transitions[i] * 300;
                }
            }
            else
            {
                for (int i = 0; i < 6; i++)
                {
                    // Outside TransitionOn every slot slides left by up to 500 pixels, reading the
                    // progress array in reverse, so slot 0 uses transitions[5].
                    offsets[i].X -= transitions[5 - i] * 500;
                }
            }

            spriteBatch.Begin();
            DrawArcadeListing(spriteBatch, leftMenuPos, offsets[0], offsets[1]);
            DrawThreeMinListing(spriteBatch, middleMenuPos, offsets[2], offsets[3]);
            DrawTenMinListing(spriteBatch, rightMenuPos, offsets[4], offsets[5]);
            // The arrows move with the last column's body during transitions.
            DrawArrows(spriteBatch, offsets[5]);
            spriteBatch.End();
        }

        private void DrawArrows(SpriteBatch spriteBatch, Vector2 offset)
        {
            // The left arrow reuses the same texture mirrored horizontally and anchored at origin
            // (88, 0) instead of at its top-left corner.
            spriteBatch.Draw(arrow2BarsTex, arrowLeftPos + offset, null, foreColour, 0f, new Vector2(88, 0), 1, SpriteEffects.FlipHorizontally, 0);
            spriteBatch.Draw(arrow2BarsTex, arrowRightPos + offset, foreColour);
        }

        private void DrawArcadeListing(SpriteBatch spriteBatch, Vector2 position, Vector2 headTrans, Vector2 bodyTrans)
        {
            Vector2 posHead = position + headTrans;
            Vector2 posBody = position + bodyTrans;
            DrawSingleTitle(spriteBatch, posHead, "arcade", foreColour);
            // Body rows begin 58 pixels below the column position, under the two 24-pixel title
            // strips.
            posBody += new Vector2(0, 58);
            for (int i = 0; i < 10; i++)
            {
                // Ranks beyond the stored scores show a "000" placeholder, so all ten rows are
                // drawn even when the score array is empty. Filled rows read, for example, "3 -
                // 02:07" on the left and the score on the right.
                if (gs.ArcadeScores.Length <= i)
                    DrawSingleLine(spriteBatch, posBody, (i + 1).ToString(), "000", i % 2 == 0 ? foreColour : backColour);
                else
                    DrawSingleLine(spriteBatch, posBody, (i + 1).ToString() + " - " + gs.ArcadeScores[i].Time.Minutes.ToString("00") + ":" + gs.ArcadeScores[i].Time.Seconds.ToString("00"), gs.ArcadeScores[i].Score.ToString(), i % 2 == 0 ? foreColour : backColour);
                posBody += lineStep;
            }


            //stats arcade
            int sec = gs.AverageArcadePlayLengthInSeconds % 60;
            int min = gs.AverageArcadePlayLengthInSeconds / 60;

            // One extra lineStep leaves a blank row between the top ten and the statistics.
            posBody += lineStep;
            DrawSingleLine(spriteBatch, posBody, "average score", gs.AverageArcadeScore.ToString(), foreColour);
            posBody += lineStep;
            DrawSingleLine(spriteBatch, posBody, "average time", min.ToString() + "m " + sec.ToString() + "s", backColour);
            posBody += lineStep;
            DrawSingleLine(spriteBatch, posBody, "played", gs.TotalArcadeGamesPlayed.ToString(), foreColour);
            posBody += lineStep;
        }

        private void DrawThreeMinListing(SpriteBatch spriteBatch, Vector2 position, Vector2 headTrans, Vector2 bodyTrans)
        {
            Vector2 posHead = position + headTrans;
            Vector2 posBody = position + bodyTrans;

            // The title uses backColour and odd rows get foreColour, the reverse of the arcade
            // column, so the colours form a checkered pattern across the columns.
            DrawSingleTitle(spriteBatch, posHead, "3 Mins", backColour);
            posBody += new Vector2(0, 58);
            for (int i = 0; i < 10; i++)
            {
                // This column is filled from BestTenOverallFiveMinScores and from the FiveMin
                // averages and counts.
                if (gs.BestTenOverallFiveMinScores.Length <= i)
                    DrawSingleLine(spriteBatch, posBody, (i + 1).ToString(), "000", i % 2 == 1 ? foreColour : backColour);
                else
                    DrawSingleLine(spriteBatch, posBody, (i + 1).ToString(), gs.BestTenOverallFiveMinScores[i].ToString(), i % 2 == 1 ? foreColour : backColour);
                posBody += lineStep;
            }
            //stats fivemins
            posBody += lineStep;
            DrawSingleLine(spriteBatch, posBody, "average", gs.AverageFiveMinScore.ToString(), backColour);
            posBody += lineStep;
            DrawSingleLine(spriteBatch, posBody, "played", gs.TotalFiveMinGamesPlayed.ToString(), foreColour);
            posBody += lineStep;
        }

        private void DrawTenMinListing(SpriteBatch spriteBatch, Vector2 position, Vector2 headTrans, Vector2 bodyTrans)
        {
            Vector2 posHead = position + headTrans;
            Vector2 posBody = position + bodyTrans;

            DrawSingleTitle(spriteBatch, posHead, "10 Mins", foreColour);
            posBody += new Vector2(0, 58);
            for (int i = 0; i < 10; i++)
            {
                // Even rows get foreColour here, matching the arcade column's pattern.
                if (gs.BestTenOverallTenMinScores.Length <= i)
                    DrawSingleLine(spriteBatch, posBody, (i + 1).ToString(), "000", i % 2 == 1 ? backColour : foreColour);
                else
                    DrawSingleLine(spriteBatch, posBody, (i + 1).ToString(), gs.BestTenOverallTenMinScores[i].ToString(), i % 2 == 1 ? backColour : foreColour);
                posBody += lineStep;
            }
            //stats tenmins
            posBody += lineStep;
            DrawSingleLine(spriteBatch, posBody, "average", gs.AverageTenMinScore.ToString(), foreColour);
            posBody += lineStep;
            DrawSingleLine(spriteBatch, posBody, "played", gs.TotalTenMinGamesPlayed.ToString(), backColour);
            posBody += lineStep;
        }

        private void DrawSingleLine(SpriteBatch spriteBatch, Vector2 position, string left, string right, Color col)
        {
            spriteBatch.Draw(line24Tex, position, col);
            // Only the right-hand width is used: the right string is right-aligned to end 300
            // pixels past position, so a 60-pixel-wide score starts at x + 240. The left string
            // starts 8 pixels in.
            float leftWidth = nasa16.MeasureString(left).X;
            float rightWidth = nasa16.MeasureString(right).X;

            spriteBatch.DrawString(nasa16, left, position + new Vector2(8, 0), textColour);
            spriteBatch.DrawString(nasa16, right, position + new Vector2(300 - rightWidth, 0), textColour);
        }

        private void DrawSingleTitle(SpriteBatch spriteBatch, Vector2 position, string title, Color col)
        {
            spriteBatch.Draw(line24Tex, position, col);
            // A title is two stacked 24-pixel strips, 48 pixels tall in total.
            spriteBatch.Draw(line24Tex, position + new Vector2(0, 24), col);
            float halfTitleWidth = nasa28.MeasureString(title).X / 2;
            // Centres the title on x + 154; for example, a 100-pixel-wide title starts at x + 104.
            spriteBatch.DrawString(nasa28, title, position + new Vector2(154 - halfTitleWidth, 0), textColour);
        }
    }
}
