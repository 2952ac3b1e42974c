/*
 * Shows the end-of-game results over the still-rendered 3D chopper scene: the player's tag, the
 * score counting up, and, when the score sits in the current mode's best-ten table, a pulsing
 * message plus three neighbouring table rows. The constructor reads the last high-score entry from
 * the main game object, and LoadContent must run before Draw because it loads the fonts and sets
 * the row spacing. Update advances a counter that drives the pulse, and Draw renders the scene,
 * then the text, each frame while the rotor slows. Pressing A exits this screen, sends a
 * menu-activate event and rebuilds the background city view and title menu from the camera's
 * current state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CyreDex.Camera;
using CyreDex.Events;
using RescueChopper.GameStateAndEvents;
using RescueChopper.Rendering;
using RescueChopper.Screens;
using System;
using System.Linq;

namespace RescueChopper
{
    class GameOverScoreScreen : BaseGameScreen
    {
        /// <summary>
        /// Created in LoadContent and disposed in UnloadContent.
        /// </summary>
        SpriteBatch spriteBatch;

        /// <summary>
        /// Draws the 3D scene behind the text, and is handed on to the background screen built in
        /// GoToMainMenu.
        /// </summary>
        ChopperGameRenderer renderer;

        EventManager eventManager;
        ChaseCamera camera;

        /// <summary>
        /// Placeholder text, replaced in the constructor by the last high-score entry's tag.
        /// </summary>
        String gamerTag = "gamer tag";

        /// <summary>
        /// Placeholder value, replaced in the constructor by the last high-score entry's score.
        /// </summary>
        int score = 1234567;

        /// <summary>
        /// Read once when the screen is constructed, so later changes to the manager's statistics
        /// objects are not seen here.
        /// </summary>
        GameStatistics stats = GameStatisticsManager.GameStatistics;
        GameInstanceData gameData = GameStatisticsManager.CurrentGameData;


        Color textColour = RenderParameterStore.MenuText;
        Color backgroundColour = RenderParameterStore.MenuBackground;
        Color foregroundColour = RenderParameterStore.MenuForeground;

        /// <summary>
        /// Near-black colour for the one-pixel drop shadow behind the gamer tag.
        /// </summary>
        Color shadowCol = new Color(20, 20, 20);

        /// <summary>
        /// Starts at the value passed in and is multiplied by 0.97 on every Draw, so the rotor
        /// spins down over time.
        /// </summary>
        float rotorSpeed;
        
        RescueChopperMain main;

        /// <summary>
        /// Grows by 5 per Draw until it reaches 250, which takes 50 frames from zero.
        /// </summary>
        float alpha = 0;
        /// <summary>
        /// Advanced by 0.1 per Update and fed to Math.Sin for the pulse, so one full pulse takes
        /// about 63 updates (2π / 0.1).
        /// </summary>
        float counter = 0;

        SpriteFont nasa16, nasa28, nasa48, nasa64num;

        Texture2D line24Tex;

        /// <summary>
        /// Only Y is set, to the small font's line spacing, so adding it moves a table row straight
        /// down by one text line.
        /// </summary>
        Vector2 lineStep;

        public GameOverScoreScreen(ChopperGameRenderer chopperRender,
                                   ScreenManager screenManager,
                                   ChaseCamera camera,
                                   float rotorSpeed)
            : base(screenManager)
        {
            this.rotorSpeed = rotorSpeed;

            // The screen takes two seconds to come on and one to go off, and the score count-up in
            // DrawCurrentScore follows this transition.
            TransitionOnTime = TimeSpan.FromSeconds(2.0);
            TransitionOffTime = TimeSpan.FromSeconds(1.0);

            renderer = chopperRender;

            eventManager = ScreenManager.EventManager;
            // The `as` cast gives null if the game is not a RescueChopperMain, and the next lines
            // would then throw.
            main = ScreenManager.Game as RescueChopperMain;

            gamerTag = main.LastHighScoreEntry.GamerTag;
            score = main.LastHighScoreEntry.Score;

            this.camera = camera;
        }


        public override void LoadContent()
        {
            spriteBatch = new SpriteBatch(ScreenManager.GraphicsDevice);

            ContentManager content = ScreenManager.Game.Content;

            nasa16 = content.Load<SpriteFont>("Fonts/nasa16tex");
            nasa28 = content.Load<SpriteFont>("Fonts/nasa28tex");
            nasa48 = content.Load<SpriteFont>("Fonts/nasaliza48");
            nasa64num = content.Load<SpriteFont>("Fonts/nasa64num");
            
            // Must be set before the first Draw, or every table row lands on the same spot.
            lineStep.Y = nasa16.LineSpacing;

            line24Tex = content.Load<Texture2D>("Textures/Menus/lineEntry24space");
        }

        public override void UnloadContent()
        {
            // Disposed before the base unload runs.
            spriteBatch.Dispose();
            base.UnloadContent();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Advances once per update whether or not this screen has focus.
            counter += .1f;
        }

        public override void HandleInput(GameTime gameTime)
        {
            // Nothing happens unless A was pressed.
            if (!ScreenManager.InputThing.PadPress(Buttons.A)) return;

            // ExitScreen is called first, so the screen starts leaving before the event goes out
            // and the next screens are built.
            ExitScreen();

            eventManager.Send<MenuSelectionActivateEvent>(new MenuSelectionActivateEvent());


            GoToMainMenu();
        }


        void GoToMainMenu()
        {
            RescueChopperMain mgame = ScreenManager.Game as RescueChopperMain;
            // The new background view starts from the camera's current world and chase position,
            // so the scene picks up where the game over screen left it.
            mgame.BackgroundCityScreen = new BackgroundCityViewScreen(renderer,
                                                                      ScreenManager,
                                                                      mgame.AudioController,
                                                                      mgame.EventManager,
                                                                      camera.World,
                                                                      camera.ChasePosition);
            // The background screen is added before the title menu.
            ScreenManager.AddScreen(mgame.BackgroundCityScreen);

            ScreenManager.AddScreen(new TitleMenuScreen(ScreenManager, 2.0f));

            // Called only once the new background screen is stored on the game object.
            mgame.HookUpSubs();

            // Removes this screen at once.
            ScreenManager.RemoveScreen(this);
        }
        
        public override void Draw(GameTime gameTime)
        {

            // Stops once alpha reaches 250, because each step adds exactly 5 from zero.
            if (alpha < 250) alpha += 5;

            GameRenderState renderState = new GameRenderState();
            renderState.RotorRotationSpeed = rotorSpeed;
            
            // Applied after the speed is copied into the render state, so this frame uses the old
            // value. After about 23 frames the speed is near half (0.97^23 ≈ 0.50).
            rotorSpeed *= .97f;	//decelerate rotor
            
            // The 3D scene is drawn before the sprite batch begins, so all of the text is laid
            // over it.
            renderer.Draw(gameTime,
                renderState,
                camera.World,
                camera.View,
                camera.Projection,
                camera.NearPlaneDistance,
                camera.FarPlaneDistance,
                camera.GetFrustum(),
                (float)Math.PI);

            float localTransition = .5f;

            float[] lineTrans = new float[6];

            int c;
            // Index c passes 6, 5, … 1 as Step's third argument, so each text line gets its own
            // value. Each value is then squared, which keeps results between 0 and 1 inside that
            // range but makes small ones smaller, e.g. 0.5 becomes 0.25.
            for (c = 0; c < 6; c++)
            {
                lineTrans[c] = Step(localTransition, 6, (6 - c));
                lineTrans[c] = (float)Math.Pow(lineTrans[c], 2); ;
            }
            
            Vector2[] lineOffsets = new Vector2[6];

            // While transitioning on, even-indexed lines are offset up and odd-indexed lines down
            // by up to 300 pixels. At other times each line is offset left by up to 500, using the
            // value of the mirrored index (5 − c).
            if (ScreenState == ScreenState.TransitionOn)
            {
                for (c = 0; c < 6; c++)
                {
                    if (c % 2 == 0)
                        lineOffsets[c].Y -= lineTrans[c] * 300;
                    else
                        lineOffsets[c].Y += lineTrans[c] * 300;

                }
            }
            else
            {
                for (c = 0; c < 6; c++)
                {
                    lineOffsets[c].X -= lineTrans[5-c] * 500;
                }
            }
            
            spriteBatch.Begin();

            // Only the first four transition values are passed on, and each method applies its own
            // direction and distance.
            DrawGamerTag(spriteBatch, lineTrans[0]);

            DrawScoreMessage(spriteBatch, lineTrans[1]);

            DrawCurrentScore(spriteBatch, lineTrans[2]);

            DrawAchieveMessage(spriteBatch, lineTrans[3]);

            spriteBatch.End();

            // Called after the batch ends, so base drawing is not inside this batch.
            base.Draw(gameTime);
        }


        void DrawGamerTag(SpriteBatch spriteBatch, float trans)
        {
            char[] tagChars = new char[gamerTag.Length];

            for (int c = 0; c < gamerTag.Length; c++)
            {
                // Any character the 48-point font lacks is shown as '*', so measuring and drawing
                // never ask the font for a glyph it doesn't have.
                if (nasa48.Characters.Contains(gamerTag[c])) tagChars[c] = gamerTag[c];
                else tagChars[c] = '*';

            }
            string shownTag = new string(tagChars);
            Vector2 position;

            Vector2 measurement = nasa48.MeasureString(shownTag);
            float midPoint = measurement.X / 2;

            // Centred by taking half the measured width off the screen centre. At trans 1 the tag
            // sits 500 pixels higher, off the top of the screen.
            position = new Vector2(RescueChopperMain.ScreenWidth / 2 - midPoint, 100);
            position.Y -= trans * 500;

            // Shadow drawn first, one pixel up and left, so the main text covers it.
            spriteBatch.DrawString(nasa48, shownTag, position-Vector2.One, shadowCol);
            spriteBatch.DrawString(nasa48, shownTag, position, RenderParameterStore.MenuText);


        }

        void DrawScoreMessage(SpriteBatch spriteBatch, float trans)
        {

            Vector2 position;

            string message = "you scored";
            Vector2 measurement = nasa28.MeasureString(message);
            float midPoint = measurement.X / 2;

            position = new Vector2(RescueChopperMain.ScreenWidth / 2 - midPoint, 200);
            // Moves down as trans grows, so a value of 1 pushes the message 1000 pixels below its
            // resting place.
            position.Y += trans * 1000;

            spriteBatch.DrawString(nasa28, message, position, RenderParameterStore.MenuText);
        }


        void DrawCurrentScore(SpriteBatch spriteBatch, float trans)
        {
            Vector2 position;
                            

            // With TransitionPosition at 1 this shows 0, and at 0 it shows the full score. For a
            // score of 1000 at 0.25 it shows 750, so the number counts up as the screen comes on.
            // The cast drops any fraction.
            int shownScore = (int)MathHelper.Lerp(score, 0, TransitionPosition);
            // Measured each frame because the width changes as the count-up adds digits.
            string scoreStr = shownScore.ToString();
            Vector2 measurement = nasa64num.MeasureString(scoreStr);
            float midPoint = measurement.X / 2;

            position = new Vector2(RescueChopperMain.ScreenWidth / 2 - midPoint, 280);
            position.Y += trans * 1000;


            spriteBatch.DrawString(nasa64num, scoreStr, position, RenderParameterStore.MenuText);
        }

        void DrawAchieveMessage(SpriteBatch spriteBatch, float trans)
        {
            // Default text, used when the score is not in the mode's table or the mode matches no
            // case. In that case shake stays false and no table rows are drawn.
            string achMessage = "_ new top score _";

            float smallShake;

            bool shake = false;

            //work out if needs message
            switch (gameData.GameMode)
            {
                case GameState.GameMode.Arcade:
                    // Each table is read at index 0 and later up to index 9, so every best-ten
                    // list must hold at least ten entries. A score equal to the top entry counts
                    // as top score even if it also appears lower down.
                    if (score == stats.BestTenOverallArcadeScores[0])
                    {
                        achMessage = "_ woohoo top score _";
                        shake = true;
                    }
                    else if (stats.BestTenOverallArcadeScores.Contains(score))
                    {
                        achMessage = "@ new top ten @";
                        shake = true;
                    }
                    break;

                // This mode reads the table named for five minutes, and the same table is used
                // again when the rows are drawn below.
                case GameState.GameMode.ThreeMin:
                    if (score == stats.BestTenOverallFiveMinScores[0])
                    {
                        achMessage = "_ woohoo top score _";
                        shake = true;
                    }
                    else if (stats.BestTenOverallFiveMinScores.Contains(score))
                    {
                        achMessage = "@ new top ten @";
                        shake = true;
                    }
                    else shake = false;
                   
                    break;

                case GameState.GameMode.TenMin:
                    if (score == stats.BestTenOverallTenMinScores[0])
                    {
                        achMessage = "_ woohoo top score _";
                        shake = true;
                    }
                    else if (stats.BestTenOverallTenMinScores.Contains(score))
                    {
                        achMessage = "@ new top ten @";
                        shake = true;
                    }
                    else shake = false;
                   
                    break;

            }




            Vector2 position;

            position = new Vector2(RescueChopperMain.ScreenWidth / 2, 430);
            Vector2 measurement = nasa28.MeasureString(achMessage);
            float midPoint = measurement.X / 2;

            // Runs from 0 to 2, so localScale swings between 1.0 and 1.05.
            smallShake = (float)Math.Sin(counter) + 1;

            float localScale = 1.0f + (smallShake * .025f);

            position.Y += trans * 500;

            // The origin is the text's centre, so the message is centred on screen and pulses
            // around its middle rather than its corner.
            spriteBatch.DrawString(nasa28, achMessage, position, RenderParameterStore.MenuText, 0, new Vector2(measurement.X / 2, measurement.Y / 2), localScale, SpriteEffects.None, 0);

            // 154 to the left of the screen centre, roughly half the 300-pixel row width, so the
            // rows sit about centred.
            Vector2 scorePos = new Vector2(RescueChopperMain.ScreenWidth / 2, 480) - new Vector2(154, 0);
            scorePos.Y += trans*500;

            // Draws three rows around the player's place. For the top score these are ranks 1–3,
            // for the tenth entry ranks 8–10, and otherwise the entry above, the score itself and
            // the entry below. Only the player's row gets the pulsing scale and a leading marker.
            if (shake)
            {
                switch (gameData.GameMode)
                {
                    case GameState.GameMode.Arcade:
                        if (score == stats.BestTenOverallArcadeScores[0])
                        {
                            DrawSingleLine(spriteBatch, scorePos, "1", "_ " + stats.BestTenOverallArcadeScores[0].ToString(), backgroundColour, 1 + (smallShake * .025f));
                            scorePos += lineStep;

                            DrawSingleLine(spriteBatch, scorePos, "2", stats.BestTenOverallArcadeScores[1].ToString(), foregroundColour, 1);
                            scorePos += lineStep;

                            DrawSingleLine(spriteBatch, scorePos, "3", stats.BestTenOverallArcadeScores[2].ToString(), backgroundColour, 1);
                            scorePos += lineStep;
                        }
                        else if (score == stats.BestTenOverallArcadeScores[9])
                        {
                            DrawSingleLine(spriteBatch, scorePos, "8", stats.BestTenOverallArcadeScores[7].ToString(), foregroundColour, 1);
                            scorePos += lineStep;
                            DrawSingleLine(spriteBatch, scorePos, "9", stats.BestTenOverallArcadeScores[8].ToString(), backgroundColour, 1);
                            scorePos += lineStep;
                            DrawSingleLine(spriteBatch, scorePos, "10", "@ " + stats.BestTenOverallArcadeScores[9].ToString(), foregroundColour, 1 + (smallShake * .025f));
                            scorePos += lineStep;
                        }
                        else
                        {
                            // Covers indices 1 to 8, so c + 1 is at most 9. The first match wins
                            // when scores repeat, and a score found nowhere draws no rows. For a
                            // match at c = 4 the rows read "4", "5" and "6", showing entries 3, 4
                            // and 5.
                            for (int c = 1; c <= 8; c++)
                            {
                                if (score == stats.BestTenOverallArcadeScores[c])
                                {
                                    DrawSingleLine(spriteBatch, scorePos, c.ToString(), stats.BestTenOverallArcadeScores[c - 1].ToString(), foregroundColour, 1);
                                    scorePos += lineStep;
                                    DrawSingleLine(spriteBatch, scorePos, (c + 1).ToString(), "@ " + stats.BestTenOverallArcadeScores[c].ToString(), backgroundColour, 1 + (smallShake * .025f));
                                    scorePos += lineStep;
                                    DrawSingleLine(spriteBatch, scorePos, (c + 2).ToString(), stats.BestTenOverallArcadeScores[c + 1].ToString(), foregroundColour, 1);
                                    scorePos += lineStep;
                                    break;
                                }
                            }
                        }
                        break;

                    case GameState.GameMode.ThreeMin:

                        if (score == stats.BestTenOverallFiveMinScores[0])
                        {
                            DrawSingleLine(spriteBatch, scorePos, "1", "_ " + stats.BestTenOverallFiveMinScores[0].ToString(), backgroundColour, 1 + (smallShake * .025f));
                            scorePos += lineStep;

                            DrawSingleLine(spriteBatch, scorePos, "2", stats.BestTenOverallFiveMinScores[1].ToString(), foregroundColour, 1);
                            scorePos += lineStep;

                            DrawSingleLine(spriteBatch, scorePos, "3", stats.BestTenOverallFiveMinScores[2].ToString(), backgroundColour, 1);
                            scorePos += lineStep;
                        }
                        else if (score == stats.BestTenOverallFiveMinScores[9])
                        {
                            DrawSingleLine(spriteBatch, scorePos, "8", stats.BestTenOverallFiveMinScores[7].ToString(), foregroundColour, 1);
                            scorePos += lineStep;
                            DrawSingleLine(spriteBatch, scorePos, "9", stats.BestTenOverallFiveMinScores[8].ToString(), backgroundColour, 1);
                            scorePos += lineStep;
                            DrawSingleLine(spriteBatch, scorePos, "10", "@ " + stats.BestTenOverallFiveMinScores[9].ToString(), foregroundColour, 1 + (smallShake * .025f));
                            scorePos += lineStep;
                        }
                        else
                        {
                            for (int c = 1; c <= 8; c++)
                            {
                                if (score == stats.BestTenOverallFiveMinScores[c])
                                {
                                    DrawSingleLine(spriteBatch, scorePos, c.ToString(), stats.BestTenOverallFiveMinScores[c - 1].ToString(), foregroundColour, 1);
                                    scorePos += lineStep;
                                    DrawSingleLine(spriteBatch, scorePos, (c + 1).ToString(), "@ " + stats.BestTenOverallFiveMinScores[c].ToString(), backgroundColour, 1 + (smallShake * .025f));
                                    scorePos += lineStep;
                                    DrawSingleLine(spriteBatch, scorePos, (c + 2).ToString(), stats.BestTenOverallFiveMinScores[c + 1].ToString(), foregroundColour, 1);
                                    scorePos += lineStep;
                                    break;
                                }
                            }
                        }
                        break;

                    case GameState.GameMode.TenMin:

                        if (score == stats.BestTenOverallTenMinScores[0])
                        {
                            DrawSingleLine(spriteBatch, scorePos, "1", "_ " + stats.BestTenOverallTenMinScores[0].ToString(), backgroundColour, 1 + (smallShake * .025f));
                            scorePos += lineStep;

                            DrawSingleLine(spriteBatch, scorePos, "2", stats.BestTenOverallTenMinScores[1].ToString(), foregroundColour, 1);
                            scorePos += lineStep;

                            DrawSingleLine(spriteBatch, scorePos, "3", stats.BestTenOverallTenMinScores[2].ToString(), backgroundColour, 1);
                            scorePos += lineStep;
                        }
                        else if (score == stats.BestTenOverallTenMinScores[9])
                        {
                            DrawSingleLine(spriteBatch, scorePos, "8", stats.BestTenOverallTenMinScores[7].ToString(), foregroundColour, 1);
                            scorePos += lineStep;
                            DrawSingleLine(spriteBatch, scorePos, "9", stats.BestTenOverallTenMinScores[8].ToString(), backgroundColour, 1);
                            scorePos += lineStep;
                            DrawSingleLine(spriteBatch, scorePos, "10", "@ " + stats.BestTenOverallTenMinScores[9].ToString(), foregroundColour, 1 + (smallShake * .025f));
                            scorePos += lineStep;
                        }
                        else
                        {
                            for (int c = 1; c <= 8; c++)
                            {
                                if (score == stats.BestTenOverallTenMinScores[c])
                                {
                                    DrawSingleLine(spriteBatch, scorePos, c.ToString(), stats.BestTenOverallTenMinScores[c - 1].ToString(), backgroundColour, 1);
                                    scorePos += lineStep;
                                    DrawSingleLine(spriteBatch, scorePos, (c + 1).ToString(), "@ " + stats.BestTenOverallTenMinScores[c].ToString(), foregroundColour, 1 + (smallShake * .025f));
                                    scorePos += lineStep;
                                    DrawSingleLine(spriteBatch, scorePos, (c + 2).ToString(), stats.BestTenOverallTenMinScores[c + 1].ToString(), backgroundColour, 1);
                                    scorePos += lineStep;
                                    break;
                                }
                            }
                        }
                        break;
                        
                }
            }


        }


        void DrawSingleLine(SpriteBatch spriteBatch,
            Vector2 position,
            string left,
            string right,
            Color col,
            float scale)
        {
            // The row texture is drawn first, with its top-left corner at position, so the two
            // labels sit on top of it.
            spriteBatch.Draw(line24Tex, position, col);

            Vector2 leftSize = nasa16.MeasureString(left);
            float leftWidth = leftSize.X;

            Vector2 rightSize = nasa16.MeasureString(right);
            float rightWidth = rightSize.X;

            // Left label is inset 8 pixels, and scaling around a zero origin makes a pulsing label
            // grow right and down.
            spriteBatch.DrawString(nasa16, left, position + new Vector2(8, 0), textColour,
                        0f, Vector2.Zero, scale, SpriteEffects.None, 0f);

            // Right label ends 300 pixels from the row start. A label 80 wide starts at position.X
            // + 220, so numbers of any length line up on the right.
            spriteBatch.DrawString(nasa16, right, position + new Vector2(300 - rightWidth, 0), textColour,
                        0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
        }



    }
}
