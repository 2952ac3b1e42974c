/*
 * Shows three side-by-side top-ten tables read from the GameStatistics object, for checkpoint,
 * accuracy and orb missions, each with a played count beneath. HandleInput swaps this screen for
 * the title menu on B, or for a sibling high-score screen on a fresh left-stick flick, sending a
 * menu event first. Draw derives six staggered, squared transition factors and turns them into
 * offsets and alphas; each column pairs one offset for its title with one for its rows, and the
 * arrows follow the last. DrawSingleLine and DrawSingleTitle place all text relative to a column's
 * top-left.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using CyreDex.Events;
using RescueChopper;
using RescueChopper.Rendering;
using RescueChopper.GameStateAndEvents;
using CyreDex.Helper;
#endregion

namespace RescueChopper.Screens
{
    class HiScoreScreenC : BaseGameScreen
    {
        #region Fields
        EventManager eventManager;
        /// <summary>
        /// Captures the statistics object when the screen is constructed; the listings read its
        /// arrays and totals on every Draw.
        /// </summary>
        private GameStatistics gs = GameStatisticsManager.GameStatistics;
        // Graphics/sound
        private SpriteBatch spriteBatch;


        RescueChopperMain main;
        SpriteFont nasa16;
        SpriteFont nasa28;
        SpriteFont nasa28it;
        Texture2D line24Tex;

        Texture2D arrow2BarsTex;
        Texture2D arrow1BarsTex;
        Texture2D arrow0BarsTex;

        /// <summary>
        /// These three colours are overwritten each Draw with a new alpha, so the fields hold the
        /// current faded tint rather than constants.
        /// </summary>
        private Microsoft.Xna.Framework.Graphics.Color textColour = RenderParameterStore.MenuText;
        private Microsoft.Xna.Framework.Graphics.Color backColour = RenderParameterStore.MenuBackground;
        private Microsoft.Xna.Framework.Graphics.Color foreColour = RenderParameterStore.MenuForeground;
        Vector2 lineStep;

        /// <summary>
        /// Column anchors sit 324 pixels apart on one row at y 100; DrawSingleLine right-aligns
        /// each score to 300 pixels past its column's x.
        /// </summary>
        Vector2 rightMenuPos = new Vector2(828, 100);
        Vector2 middleMenuPos = new Vector2(504, 100);
        Vector2 leftMenuPos = new Vector2(180, 100);
        Vector2 arrowLeftPos = new Vector2(620, 540);
        Vector2 arrowRightPos = new Vector2(660, 540);

        #endregion
        #region Initialization

        public HiScoreScreenC(ScreenManager screenManager)
            : base(screenManager)
        {
            eventManager = this.ScreenManager.EventManager;
            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            // The cast throws InvalidCastException if the game object is not RescueChopperMain.
            main = (RescueChopperMain)ScreenManager.Game;
        }
        #endregion
        #region Load Content

        /// <summary>
        /// Load graphics content for the game
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            spriteBatch = new SpriteBatch(ScreenManager.Game.GraphicsDevice);
            nasa16 = content.Load<SpriteFont>("Fonts/nasa16tex");
            line24Tex = content.Load<Texture2D>("Textures/Menus/lineEntry24space");
            nasa28 = content.Load<SpriteFont>("Fonts/nasa28tex");
            nasa28it = content.Load<SpriteFont>("Fonts/nasa28italictex");
            // ContentManager hands back the same cached SpriteFont for repeated loads of an asset,
            // so this spacing change also applies wherever this font is loaded through the same
            // manager.
            nasa28it.Spacing = -1;
            // Only Y is set, so adding lineStep moves a row straight down by one nasa16 line.
            lineStep.Y = nasa16.LineSpacing;

            arrow0BarsTex = content.Load<Texture2D>("Textures/ui/arrowSide0bars");
            arrow1BarsTex = content.Load<Texture2D>("Textures/ui/arrowSide1bars");
            arrow2BarsTex = content.Load<Texture2D>("Textures/ui/arrowSide2bars");
        }

        public override void UnloadContent()
        {
            // Releases the batch created in LoadContent; Draw must not run after this.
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
                eventManager.SendImmediate<MenuSelectionActivateEvent>(
                    new MenuSelectionActivateEvent());
                ScreenManager.AddScreen(new TitleMenuScreen(ScreenManager));
                ExitScreen();
            }

            var gamePadState = ScreenManager.InputThing.CurrentPadState;
            // Stick navigation is edge-triggered: it fires only when X passes 0.2 this frame and
            // was within 0.18 of zero the frame before, so holding the stick does not cycle
            // screens. For example, old X 0.05 and new X 0.6 switches; old 0.4 and new 0.6 does
            // nothing.
            if (gamePadState.ThumbSticks.Left.X > 0.2f)
            {
                var oldPadState = ScreenManager.InputThing.OldPadState;
                if (NickMathHelper.AlmostEquals(oldPadState.ThumbSticks.Left.X, 0, 0.18f))
                {
                    eventManager.SendImmediate<MenuSelectChangeEvent>(
                        new MenuSelectChangeEvent());
                    ExitScreen();
                    ScreenManager.AddScreen(new HiScoreScreen(ScreenManager));
                }
            }
            gamePadState = ScreenManager.InputThing.CurrentPadState;
            // A leftward flick goes to HiScoreScreenB and a rightward one to HiScoreScreen, with
            // the same edge test.
            if (gamePadState.ThumbSticks.Left.X < -0.2f)
            {
                if (NickMathHelper.AlmostEquals(ScreenManager.InputThing.OldPadState.ThumbSticks.Left.X, 0, 0.18f))
                {
                    eventManager.SendImmediate<MenuSelectChangeEvent>(
                        new MenuSelectChangeEvent());
                    ExitScreen();
                    ScreenManager.AddScreen(new HiScoreScreenB(ScreenManager));
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // new Color(colour, alpha) keeps the RGB and replaces alpha, so a TransitionPosition
            // of 0 gives full opacity and 1 gives none.
            textColour = new Color(textColour, 1f - TransitionPosition);
            backColour = new Color(backColour, 1f - TransitionPosition);
            foreColour = new Color(foreColour, 1f - TransitionPosition);

            float interval = 0.5f;
            float[] transPos = new float[6];
            // Each element gets its own factor from the base Step with a staggered index 6 - i,
            // then squared to ease it; a factor of 0.5 becomes 0.25.
            for (int i = 0; i < 6; i++)
            {
                transPos[i] = Step(interval, 6, 6 - i);
                transPos[i] = (float)Math.Pow(transPos[i], 2);
            }

            Vector2[] offsets = new Vector2[6];

            // Sliding on, even slots (titles) come from above and odd slots (rows) from below,
            // each displaced by 300 times its factor; a factor of 0.25 puts a title 75 pixels up.
            if (ScreenState == RescueChopper.Screens.ScreenState.TransitionOn)
            {
                for (int i = 0; i < 6; i++)
                {
                    if (i % 2 == 0)
                        offsets[i] -= transPos[i] * 300 * Vector2.UnitY;
                    else
                        offsets[i] += transPos[i] * 300 * Vector2.UnitY;
                }
            }
            else
            {
                // Otherwise every slot moves left by 500 times its factor, with the index reversed
                // so slot 5 uses transPos[0] and the stagger runs the other way.
                for (int i = 0; i < 6; i++)
                {
                    offsets[i] -= transPos[5 - i] * 500 * Vector2.UnitX;
                }
            }

            // Draw the sprite effect manager.
            spriteBatch.Begin();
            // Slots pair up per column: 0 and 1 for checkpoints, 2 and 3 for accuracy, 4 and 5 for
            // orbs; the arrows reuse slot 5 and move with the orb rows.
            DrawCheckpointListing(spriteBatch, leftMenuPos, offsets[0], offsets[1]);
            DrawAccuracyListing(spriteBatch, middleMenuPos, offsets[2], offsets[3]);
            DrawOrbListing(spriteBatch, rightMenuPos, offsets[4], offsets[5]);
            DrawArrows(spriteBatch, offsets[5]);

            spriteBatch.End();
        }

        private void DrawArrows(SpriteBatch spriteBatch, Vector2 offset)
        {
            // The left arrow is the same texture mirrored, drawn with origin (88, 0) so its
            // top-left sits 88 pixels left of arrowLeftPos instead of on it.
            spriteBatch.Draw(arrow2BarsTex, arrowLeftPos + offset, null, foreColour,
                0, new Vector2(88, 0), 1f, SpriteEffects.FlipHorizontally, 0);

            spriteBatch.Draw(arrow2BarsTex, arrowRightPos + offset, foreColour);
        }

        void DrawCheckpointListing(SpriteBatch spriteBatch, Vector2 position, Vector2 headTrans, Vector2 bodyTrans)
        {
            Vector2 pos = position + headTrans;

            DrawSingleTitle(spriteBatch, pos, "Checkpoint", foreColour);

            pos = position + bodyTrans;

            // Rows start 58 pixels below the column anchor, clearing the title's two stacked
            // 24-pixel bars.
            pos += new Vector2(0, 58);

            // Row shading alternates by index. This column starts on foreColour, and the middle column
            // starts on backColour so neighbouring columns contrast.
            for (int i = 0; i < 10; i++)
            {
                // With fewer than ten stored scores, the remaining ranks still show with a
                // placeholder value; rank labels are 1-based.
                if (gs.BestTenCheckpointScores.Length <= i)
                {
                    DrawSingleLine(spriteBatch, pos, (i + 1).ToString(), "000", (i % 2 == 0) ? foreColour : backColour);
                }
                else
                {
                    DrawSingleLine(spriteBatch, pos, (i + 1).ToString(),
                        gs.BestTenCheckpointScores[i].ToString(), (i % 2 == 0) ? foreColour : backColour);
                }
                pos += lineStep;
            }

            // A blank line separates the ranks from the played total, which lands eleven line
            // steps below the first rank.
            pos += lineStep;

            DrawSingleLine(spriteBatch, pos, "played", gs.TotalCheckPointScoresPlayed.ToString(), foreColour);
            pos += lineStep;
        }

        void DrawAccuracyListing(SpriteBatch spriteBatch, Vector2 position, Vector2 headTrans, Vector2 bodyTrans)
        {
            Vector2 pos = position + headTrans;

            DrawSingleTitle(spriteBatch, pos, "accuracy", backColour);

            pos = position + bodyTrans;


            pos += new Vector2(0, 58);

            for (int i = 0; i < 10; i++)
            {
                if (gs.BestTenAccuracyScores.Length <= i)
                {
                    DrawSingleLine(spriteBatch, pos, (i + 1).ToString(), "000", (i % 2 == 1) ? foreColour : backColour);
                }
                else
                {
                    DrawSingleLine(spriteBatch, pos, (i + 1).ToString(),
                        gs.BestTenAccuracyScores[i].ToString(), (i % 2 == 1) ? foreColour : backColour);
                }
                pos += lineStep;
            }

            pos += lineStep;

            DrawSingleLine(spriteBatch, pos, "played", gs.TotalAccuracyMissionsPlayed.ToString(), backColour);
            pos += lineStep;
        }

        void DrawOrbListing(SpriteBatch spriteBatch, Vector2 position, Vector2 headTrans, Vector2 bodyTrans)
        {
            Vector2 pos = position + headTrans;

            DrawSingleTitle(spriteBatch, pos, "Orbs", foreColour);

            pos = position + bodyTrans;
            pos += new Vector2(0, 58);
            for (int i = 0; i < 10; i++)
            {
                if (gs.BestTenOrbScores.Length <= i)
                {
                    DrawSingleLine(spriteBatch, pos, (i + 1).ToString(), "000", (i % 2 == 0) ? foreColour : backColour);
                }
                else
                {
                    DrawSingleLine(spriteBatch, pos, (i + 1).ToString(),
                        gs.BestTenOrbScores[i].ToString(), (i % 2 == 0) ? foreColour : backColour);
                }
                pos += lineStep;
            }

            pos += lineStep;

            DrawSingleLine(spriteBatch, pos, "played", gs.TotalOrbMissionPlayed.ToString(), foreColour);
            pos += lineStep;

        }

        /// <summary>
        /// Left text starts 8 pixels in; right text is right-aligned to end 300 pixels from
        /// position, so a string 48 pixels wide starts at x + 252. Both use the faded textColour
        /// over a bar tinted col.
        /// </summary>
        void DrawSingleLine(SpriteBatch spriteBatch, Vector2 position, string left, string right, Color col)
        {
            spriteBatch.Draw(line24Tex, position, col);

            float leftWidth = nasa16.MeasureString(left).X;
            float rightWidth = nasa16.MeasureString(right).X;
            float rightX = 300 - rightWidth;

            spriteBatch.DrawString(nasa16, left, position + new Vector2(8, 0), textColour);
            spriteBatch.DrawString(nasa16, right, position + new Vector2(rightX, 0), textColour);
        }

        void DrawSingleTitle(SpriteBatch spriteBatch, Vector2 position, string title, Color col)
        {
            spriteBatch.Draw(line24Tex, position, col);
            spriteBatch.Draw(line24Tex, position + new Vector2(0, 24), col);
            // Centres the title on x + 154 by its nasa28 width, so a 100-pixel title starts at x +
            // 104, over two bars stacked 24 pixels apart.
            float halfTitleWidth = nasa28.MeasureString(title).X / 2;
            spriteBatch.DrawString(nasa28, title, position + new Vector2(154 - halfTitleWidth, 0), textColour);
        }
        #endregion
    }
}
