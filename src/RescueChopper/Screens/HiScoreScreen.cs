/*
 * Shows three columns of lifetime statistics (games and play time, combo use, collisions, failed
 * missions and average scores) read from GameStatisticsManager.GameStatistics, with a pair of
 * arrows drawn beneath them. Input comes through ScreenManager.InputThing: B returns to the title
 * menu, and a fresh push of the left stick right or left replaces this screen with HiScoreScreenB
 * or HiScoreScreenC. Draw turns the screen transition into six staggered offsets, a head and a
 * body for each column, and passes them to one drawing method per column. Each of those builds its
 * rows with DrawSingleTitle and DrawSingleLine. LoadContent must run before Draw because it loads
 * the fonts and textures and sets lineStep.
 */
using System;
using CyreDex.Events;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using RescueChopper.GameStateAndEvents;
using CyreDex.Helper;
using RescueChopper.Rendering;

namespace RescueChopper.Screens
{
    class HiScoreScreen : BaseGameScreen
    {
        private EventManager eventManager;
        private SpriteBatch spriteBatch;

        private RescueChopperMain main;
        private SpriteFont nasa16, nasa28, nasa28it;
        private Texture2D line24Tex, line24TopTex, line24BottomTex;
        private Texture2D arrow2BarsTex, arrow1BarsTex, arrow0BarsTex;

        /// <summary>
        /// Source of every total and average printed by the three column methods.
        /// </summary>
        private GameStatistics gs = GameStatisticsManager.GameStatistics;
        /// <summary>
        /// Start colours; Draw replaces each one every frame with a version whose alpha follows the
        /// transition.
        /// </summary>
        private Color textColour = RenderParameterStore.MenuText;
        private Color backColour = RenderParameterStore.MenuBackground;
        private Color foreColour = RenderParameterStore.MenuForeground;

        /// <summary>
        /// Top-left corners of the three columns, 324 pixels apart.
        /// </summary>
        Vector2 rightMenuPos = new Vector2(828.0f, 100.0f);
        Vector2 middleMenuPos = new Vector2(504.0f, 100.0f);
        Vector2 leftMenuPos = new Vector2(180.0f, 100.0f);

        /// <summary>
        /// Arrow anchors, 40 pixels apart near the bottom of the screen.
        /// </summary>
        Vector2 arrowLeftPos = new Vector2(620.0f, 540.0f);
        Vector2 arrowRightPos = new Vector2(660.0f, 540.0f);

        /// <summary>
        /// Only Y is ever set, so adding lineStep to a position moves down exactly one line of the
        /// 16-point font and never sideways.
        /// </summary>
        Vector2 lineStep;

        public HiScoreScreen(ScreenManager screenManager) : base(screenManager)
        {
            eventManager = this.ScreenManager.EventManager;

            TransitionOnTime = TimeSpan.FromSeconds(1.0f);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            main = (RescueChopperMain)screenManager.Game;
        }

        public override void LoadContent()
        {
            Microsoft.Xna.Framework.Content.ContentManager content = this.ScreenManager.Game.Content;
            spriteBatch = new SpriteBatch(ScreenManager.Game.GraphicsDevice);

            nasa16 = content.Load<SpriteFont>("Fonts/nasa16tex");

            line24Tex = content.Load<Texture2D>("Textures/Menus/lineEntry24space") ;
            line24TopTex = content.Load<Texture2D>("Textures/Menus/lineEntryTop");
            line24BottomTex = content.Load<Texture2D>("Textures/Menus/lineEntryBottom");

            nasa28 = content.Load<SpriteFont>("Fonts/nasa28tex");
            nasa28it = content.Load<SpriteFont>("Fonts/nasa28italictex");
            // A spacing of -1 draws the characters one pixel closer together than the font's
            // default.
            nasa28it.Spacing = -1.0f;

            // Must run after the font loads; before that lineStep is zero and every stats line would be
            // drawn on top of the previous one.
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
            // B sends the activate event, opens the title menu and exits this screen.
            if(ScreenManager.InputThing.PadPress(Buttons.B))
            {
                eventManager.SendImmediate<MenuSelectionActivateEvent>(new MenuSelectionActivateEvent());
                this.ScreenManager.AddScreen(new TitleMenuScreen(this.ScreenManager));
                ExitScreen();
            }

            GamePadState currentState = ScreenManager.InputThing.CurrentPadState;
            // Pages only when the previous frame's X was within 0.18 of zero, so holding the stick
            // pages once per push. Right goes to HiScoreScreenB, and left (below -0.2) goes to
            // HiScoreScreenC.
            if (currentState.ThumbSticks.Left.X > 0.2f)
            {
                if (NickMathHelper.AlmostEquals(ScreenManager.InputThing.OldPadState.ThumbSticks.Left.X, 0.0f, 0.18f))
                {
                    eventManager.SendImmediate<MenuSelectChangeEvent>(new MenuSelectChangeEvent());
                    ExitScreen();
                    this.ScreenManager.AddScreen(new HiScoreScreenB(this.ScreenManager));
                }
            }

            if (ScreenManager.InputThing.CurrentPadState.ThumbSticks.Left.X < -0.2f)
            {
                if (NickMathHelper.AlmostEquals(ScreenManager.InputThing.OldPadState.ThumbSticks.Left.X, 0.0f, 0.18f))
                {
                    eventManager.SendImmediate<MenuSelectChangeEvent>(new MenuSelectChangeEvent());
                    ExitScreen();
                    this.ScreenManager.AddScreen(new HiScoreScreenC(this.ScreenManager));
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // One alpha for the whole screen: 1 - TransitionPosition, so 0 is fully opaque and 1
            // invisible.
            textColour = new Color(textColour, 1.0f - TransitionPosition);
            backColour = new Color(backColour, 1.0f - TransitionPosition);
            foreColour = new Color(foreColour, 1.0f - TransitionPosition);

            float numberOfItemsVisible = 6.0f;
            float interval = 0.5f;
            float[] transitions = new float[6];
            // Index i becomes item 6 - i, so the left column's head (i = 0) is item 6 and the
            // right column's body (i = 5) is item 1. Squaring eases the value, so 0.5 becomes
            // 0.25.
            for(int i = 0; i < 6; i++)
            {
                transitions[i] = Step(interval, numberOfItemsVisible, numberOfItemsVisible - i);
                transitions[i] = (float)Math.Pow(transitions[i], 2.0);
            }

            Vector2[] offsetPositions = new Vector2[6];
            // Even indexes are heads and odd ones bodies. Coming on, heads drop from up to 150
            // above and bodies rise from up to 300 below, so a value of 0.25 puts a head 37.5
            // pixels high and a body 75 pixels low.
            if (ScreenState == ScreenState.TransitionOn)
            {
                for(int i = 0; i < 6; i++)
                {
                    if(i % 2 == 0)
                        offsetPositions[i].Y -= transitions[i] * 150.0f;
                    else
                        offsetPositions[i].Y += transitions[i] * 300.0f;
                }
            }
            else
            {
                for (int i = 0; i < 6; i++)
                {
                    // While going off, the order is reversed with transitions[5 - i], so the right
                    // column's body starts leaving first and everything slides up to 500 to the
                    // left.
                    offsetPositions[i].X -= transitions[5 - i] * 500.0f;
                }
            }
            
            spriteBatch.Begin();
            // Each column takes its head offset from an even index and its body offset from the
            // next odd one.
            DrawAllGameInfo(spriteBatch, leftMenuPos, offsetPositions[0], offsetPositions[1]);
            DrawCombosListing(spriteBatch, middleMenuPos, offsetPositions[2], offsetPositions[3]);
            DrawMiscListing(spriteBatch, rightMenuPos, offsetPositions[4], offsetPositions[5]);

            // Arrows move with the last body offset during transitions.
            DrawArrows(spriteBatch, offsetPositions[5]);
            spriteBatch.End();
        }

        /// <summary>
        /// Both arrows use the two-bar texture. The left one is mirrored with FlipHorizontally and
        /// placed using an origin 88 pixels along X, and the right one is drawn plain at its
        /// anchor.
        /// </summary>
        private void DrawArrows(SpriteBatch spriteBatch, Vector2 offset)
        {
            spriteBatch.Draw(arrow2BarsTex, arrowLeftPos + offset, null, foreColour, 0.0f, new Vector2(88.0f, 0.0f), 1.0f, SpriteEffects.FlipHorizontally, 0.0f);
            spriteBatch.Draw(arrow2BarsTex, arrowRightPos + offset, foreColour);
        }

        // ------------------------------------------------------------------------------------------------------------------
        //Drawing
        private void DrawAllGameInfo(SpriteBatch spriteBatch, Vector2 position, Vector2 headTrans, Vector2 bodyTrans)
        {
            // Head and body get separate offsets so the title and the rows can slide
            // independently.
            Vector2 headPosition = position + headTrans;
            Vector2 bodyPosition = position + bodyTrans;

            DrawSingleTitle(spriteBatch, headPosition, "_game_", backColour);

            // Rows start 58 pixels below the column top, beneath the title's two strips, which are
            // drawn 24 pixels apart.
            bodyPosition += new Vector2(0.0f, 58.0f);

            // Strip colours alternate between foreColour and backColour row by row. An extra
            // lineStep leaves a blank row between groups.
            DrawSingleLine(spriteBatch, bodyPosition, "Games Played", gs.TotalGamesPlayed.ToString(), foreColour);
            bodyPosition += lineStep;
            DrawSingleLine(spriteBatch, bodyPosition, "arcade", gs.TotalArcadeGamesPlayed.ToString(), backColour);
            bodyPosition += lineStep;
            DrawSingleLine(spriteBatch, bodyPosition, "three min", gs.TotalFiveMinGamesPlayed.ToString(), foreColour);
            bodyPosition += lineStep;
            DrawSingleLine(spriteBatch, bodyPosition, "ten min", gs.TotalTenMinGamesPlayed.ToString(), backColour);
            bodyPosition += lineStep;
            bodyPosition += lineStep;
            // Whole hours, then minutes and seconds: 25 hours shows as 25:00:00.
            DrawSingleLine(spriteBatch, bodyPosition, "Time Played", ((int)gs.TimeSpentPlayed.TotalHours).ToString("00") + ":" + gs.TimeSpentPlayed.Minutes.ToString("00") + ":" + gs.TimeSpentPlayed.Seconds.ToString("00"), foreColour);
            bodyPosition += lineStep;
        }

        private void DrawCombosListing(SpriteBatch spriteBatch, Vector2 position, Vector2 headTrans, Vector2 bodyTrans)
        {
            Vector2 headPosition = position + headTrans;
            Vector2 bodyPosition = position + bodyTrans;

            DrawSingleTitle(spriteBatch, headPosition, "Combos", foreColour);

            bodyPosition += new Vector2(0.0f, 58.0f);

            DrawSingleLine(spriteBatch, bodyPosition, "air brakes Used", gs.TotalAirBrakesUsed.ToString(), backColour);
            bodyPosition += lineStep;
            DrawSingleLine(spriteBatch, bodyPosition, "boosts Used", gs.TotalBoostsUsed.ToString(), foreColour);
            bodyPosition += lineStep;
            DrawSingleLine(spriteBatch, bodyPosition, "dives Used", gs.TotalDivesUsed.ToString(), backColour);
            bodyPosition += lineStep;
            bodyPosition += lineStep;
            DrawSingleLine(spriteBatch, bodyPosition, "average brakes", gs.AverageAirBrakesUsed.ToString(), foreColour);
            bodyPosition += lineStep;
            DrawSingleLine(spriteBatch, bodyPosition, "average boosts", gs.AverageBoostsUsed.ToString(), backColour);
            bodyPosition += lineStep;
            DrawSingleLine(spriteBatch, bodyPosition, "average dives", gs.AverageDivesUsed.ToString(), foreColour);
            bodyPosition += lineStep;
        }

        private void DrawMiscListing(SpriteBatch spriteBatch, Vector2 position, Vector2 headTrans, Vector2 bodyTrans)
        {
            Vector2 headPosition = position + headTrans;
            Vector2 bodyPosition = position + bodyTrans;

            DrawSingleTitle(spriteBatch, headPosition, "Misc", backColour);

            bodyPosition += new Vector2(0.0f, 58.0f);

            DrawSingleLine(spriteBatch, bodyPosition, "total collisions", gs.TotalCollisions.ToString(), foreColour);
            bodyPosition += lineStep;
            DrawSingleLine(spriteBatch, bodyPosition, "avg collisions", gs.AverageCollisions.ToString(), backColour);
            bodyPosition += lineStep;
            bodyPosition += lineStep;
            // Rows with an empty right string act as subheadings, with the leading spaces pushing
            // the label toward the middle of the strip.
            DrawSingleLine(spriteBatch, bodyPosition, "       Missions Failed    ", "", foreColour);
            bodyPosition += lineStep;
            DrawSingleLine(spriteBatch, bodyPosition, "accuracy", gs.AccuracyMissionsFailed.ToString(), backColour);
            bodyPosition += lineStep;
            DrawSingleLine(spriteBatch, bodyPosition, "checkpoint", gs.CheckPointMissionsFailed.ToString(), foreColour);
            bodyPosition += lineStep;
            DrawSingleLine(spriteBatch, bodyPosition, "orbs", gs.OrbMissionFailed.ToString(), backColour);
            bodyPosition += lineStep;
            bodyPosition += lineStep;
            DrawSingleLine(spriteBatch, bodyPosition, "      average Scores", "", foreColour);
            bodyPosition += lineStep;
            DrawSingleLine(spriteBatch, bodyPosition, "arcade", gs.AverageArcadeScore.ToString(), backColour);
            bodyPosition += lineStep;
            DrawSingleLine(spriteBatch, bodyPosition, "3 Min", gs.AverageFiveMinScore.ToString(), foreColour);
            bodyPosition += lineStep;
            DrawSingleLine(spriteBatch, bodyPosition, "10 Min", gs.AverageTenMinScore.ToString(), backColour);
            bodyPosition += lineStep;
        }

        /// <summary>
        /// Tints the strip with col but draws both texts in textColour. The label starts 8 pixels
        /// in, and the value is right-aligned so it ends at 300: a value 40 pixels wide starts at
        /// 260.
        /// </summary>
        private void DrawSingleLine(SpriteBatch spriteBatch, Vector2 position, string left, string right, Color col)
        {
            spriteBatch.Draw(line24Tex, position, col);

            float leftWidth = nasa16.MeasureString(left).X;
            float rightWidth = nasa16.MeasureString(right).X;
            spriteBatch.DrawString(nasa16, left, position + new Vector2(8.0f, 0.0f), textColour);
            spriteBatch.DrawString(nasa16, right, position + new Vector2(300.0f - rightWidth, 0.0f), textColour);
        }

        /// <summary>
        /// Two strips 24 pixels apart form the title bar, with the 28-point title centred on x =
        /// 154, so a 100 pixel wide title starts at 104.
        /// </summary>
        private void DrawSingleTitle(SpriteBatch spriteBatch, Vector2 position, string title, Color col)
        {
            spriteBatch.Draw(line24Tex, position, col);
            spriteBatch.Draw(line24Tex, position + new Vector2(0.0f, 24.0f), col);
            float halfTitleWidth = nasa28.MeasureString(title).X / 2.0f;
            spriteBatch.DrawString(nasa28, title, position + new Vector2(154.0f - halfTitleWidth, 0.0f), textColour);
        }
    }
}
