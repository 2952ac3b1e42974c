/*
 * Shows the end-of-game lettering while the city keeps rendering behind it and the chopper rotor
 * winds down. The eight letters of GAME OVER bob on sine waves, and the height of the waves
 * follows the screen transition. LoadContent loads one texture per distinct letter and fixes each
 * letter's rest position. Update advances a shared phase counter, and Draw turns that counter into
 * per-letter offsets. Pressing A exits the screen, sends a menu selection event and adds a score
 * screen that receives the renderer, the camera and the current, decayed rotor speed.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RescueChopper.Rendering;
using CyreDex.Events;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Particle3DSample;
using CyreDex.Particles;
using CyreDex.Camera;
#endregion

namespace RescueChopper
{
    /// <summary>
    /// The game over screen shows animated "game over" lettering over the
    /// city view and moves on to the score screen when the player presses A.
    /// </summary>
    class GameOverScreen : Screens.BaseGameScreen
    {

        SpriteBatch spriteBatch;
        ChopperGameRenderer renderer;
        EventManager eventManager;
        Texture2D gTex, aTex, mTex, eTex, oTex, vTex, rTex;
        Vector2 gPos, aPos, mPos, e1Pos, oPos, vPos, e2Pos, rPos;
        SpriteFont nasa16, nasa28, nasa48;
        /// <summary>
        /// Phase in radians for the letter waves and the record pulse. It grows by 0.1 on every
        /// Update call and is never wrapped.
        /// </summary>
        float counter = 0.0f;
        CyreDex.Camera.ChaseCamera camera;
        /// <summary>
        /// Starts at the speed passed in and is multiplied by 0.97 on each frame in which the city
        /// is rendered, so the value handed on is already slowed.
        /// </summary>
        float rotorSpeed;
        RescueChopperMain main;
        float alpha = 0.0f;
        int myState;
        /// <summary>
        /// Constructor.
        /// </summary>
        public GameOverScreen(ChopperGameRenderer chopperRender, Screens.ScreenManager screenManager, CyreDex.Camera.ChaseCamera camera, float rotorSpeed): base(screenManager)
        {
            this.rotorSpeed = rotorSpeed;
            this.TransitionOnTime = System.TimeSpan.FromSeconds(3.0);
            this.TransitionOffTime = System.TimeSpan.FromSeconds(2.0);
            this.renderer = chopperRender;
            this.eventManager = this.ScreenManager.EventManager;
            main = this.ScreenManager.Game as RescueChopperMain;
            this.camera = camera;

        }

        public override void LoadContent()
        {
            // Created here and disposed in UnloadContent, so the sprite batch exists only between
            // those two calls.
            spriteBatch = new SpriteBatch(this.ScreenManager.GraphicsDevice);
            ContentManager content = this.ScreenManager.Game.Content;
            gTex = content.Load<Texture2D>("Textures/Menus/g");
            aTex = content.Load<Texture2D>("Textures/Menus/a");
            mTex = content.Load<Texture2D>("Textures/Menus/m");
            eTex = content.Load<Texture2D>("Textures/Menus/e");
            oTex = content.Load<Texture2D>("Textures/Menus/o");
            vTex = content.Load<Texture2D>("Textures/Menus/v");
            rTex = content.Load<Texture2D>("Textures/Menus/r");

            // GAME runs leftwards from x 620 in 120-pixel steps, and OVER runs rightwards from x
            // 640 in 90-pixel steps, all at y 200. For example, gPos is 620 - 480 + 30 = 170,
            // e1Pos is 620 - 120 - 10 = 490, and rPos is 640 + 270 = 910.
            Vector2 letterSize = new Vector2(120, 0);
            Vector2 letterSize2 = new Vector2(90, 0);
            gPos = new Vector2(620, 200) - 4.0f * letterSize + new Vector2(30,0);
            aPos = new Vector2(620, 200) - 3.0f * letterSize;
            mPos = new Vector2(620, 200) - 2.0f * letterSize;
            e1Pos = new Vector2(620, 200) - 1.0f * letterSize - new Vector2(10, 0);
            oPos = new Vector2(640, 200) + 0.0f * letterSize;
            vPos = new Vector2(640, 200) + 1.0f * letterSize2;
            e2Pos = new Vector2(640, 200) + 2.0f * letterSize2;
            rPos = new Vector2(640, 200) + 3.0f * letterSize2;

            nasa48 = content.Load<SpriteFont>("Fonts/nasaliza48");
            nasa16 = content.Load<SpriteFont>("Fonts/nasa16tex");
            nasa28 = content.Load<SpriteFont>("Fonts/nasa28tex");
        }

        public override void UnloadContent()
        {
            spriteBatch.Dispose();
            base.UnloadContent();
        }

        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // The step is per call and is not scaled by elapsed time. The game runs with a fixed
            // time step, so the wave speed stays steady.
            counter += 0.1f;

        }
        public override void HandleInput(GameTime gameTime)
        {
                // A single A press does three things in order: it starts this screen's exit
                // transition, announces the menu selection, then stacks the score screen on top.
                if (this.ScreenManager.InputThing.PadPress(Buttons.A))
                {
                    ExitScreen();
                    eventManager.Send<MenuSelectionActivateEvent>(new MenuSelectionActivateEvent());
                    GoToScoreMenu();
                }
        }

        /// <summary>
        /// Rebuilds the background city screen from the camera's current world matrix and chase
        /// position, and adds it before the title menu so the menu sits above it. HookUpSubs runs
        /// after the new screens exist and re-subscribes the game, renderer and audio handlers.
        /// That step matters once Update has flushed every subscription. This screen removes itself
        /// last.
        /// </summary>
        void GoToMainMenu()
        {
            RescueChopperMain game = this.ScreenManager.Game as RescueChopperMain;
            game.BackgroundCityScreen = new BackgroundCityViewScreen(renderer, this.ScreenManager, game.AudioController, game.EventManager, camera.World, camera.ChasePosition);
            this.ScreenManager.AddScreen(game.BackgroundCityScreen);
            this.ScreenManager.AddScreen(new TitleMenuScreen(this.ScreenManager, 2.0f));
            game.HookUpSubs();
            this.ScreenManager.RemoveScreen(this);
        }

        void GoToScoreMenu()
        {
            Game game = this.ScreenManager.Game;
            // Passing the current rotorSpeed lets the score screen start from the already slowed
            // rotor rather than the speed this screen began with.
            this.ScreenManager.AddScreen(new GameOverScoreScreen(this.renderer, this.ScreenManager, camera, this.rotorSpeed));
        
        }

        /// <summary>
        /// Draws the city view with the slowing rotor while the screen is
        /// showing, then the animated "game over" lettering.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            if (alpha < 250.0f)
                alpha += 5.0f;

            {
                // This block is skipped during the exit transition, so there the city is not
                // rendered and the rotor stops decaying.
                if (this.ScreenState == Screens.ScreenState.TransitionOn || this.ScreenState == Screens.ScreenState.Active)
                {

                    GameRenderState renderState = new GameRenderState();
                    renderState.RotorRotationSpeed = rotorSpeed;
                    // Decay happens per drawn frame. After 23 frames the speed is 0.97^23, about
                    // 0.496 of its start, so roughly half.
                    rotorSpeed *= 0.97f;
                    renderer.Draw(gameTime,
                                  renderState,
                                  camera.World,
                                  camera.View,
                                  camera.Projection,
                                  camera.NearPlaneDistance,
                                  camera.FarPlaneDistance,
                                  camera.GetFrustum(), (float)Math.PI);
                }
            }

            Vector2 textOffset = Vector2.Zero;
            float easedTransition = (float)Math.Pow(TransitionPosition, 2.0);
            if (ScreenState == Screens.ScreenState.TransitionOn)
            {
                textOffset.Y -= easedTransition * 720.0f;
            }
            else
            {
                textOffset.Y += easedTransition * 1440.0f;
            }

            float phaseStep = 0.5f;
            // Each letter's phase lags the previous one by 0.5 radians, so the eight offsets form
            // a wave that travels across GAME OVER instead of moving every letter in step.
            float sine1 = (float)Math.Sin(counter);
            float sine2 = (float)Math.Sin(counter + phaseStep);
            float sine3 = (float)Math.Sin(counter + 2.0f * phaseStep);
            float sine4 = (float)Math.Sin(counter + 3.0f * phaseStep);
            float sine5 = (float)Math.Sin(counter + 4.0f * phaseStep);
            float sine6 = (float)Math.Sin(counter + 5.0f * phaseStep);
            float sine7 = (float)Math.Sin(counter + 6.0f * phaseStep);
            float sine8 = (float)Math.Sin(counter + 7.0f * phaseStep);
            // The amplitude is 0 when TransitionPosition is 0, which leaves every letter at rest,
            // and 300 pixels when it is 1. At 0.5, SmoothStep gives 0.5, so amp is 150 and a
            // letter whose sine is 1 sits 150 pixels from its rest point.
            float smoothTransition = MathHelper.SmoothStep(0, 1, TransitionPosition);
            float amp = 300.0f * smoothTransition;
            Vector2 off1 = new Vector2(0, sine1 * amp);
            Vector2 off2 = new Vector2(0, sine2 * amp);
            Vector2 off3 = new Vector2(0, sine3 * amp);
            Vector2 off4 = new Vector2(0, sine4 * amp);
            Vector2 off5 = new Vector2(0, sine5 * amp);
            Vector2 off6 = new Vector2(0, sine6 * amp);
            Vector2 off7 = new Vector2(0, sine7 * amp);
            Vector2 off8 = new Vector2(0, sine8 * amp);

            Color textColour = RenderParameterStore.MenuText;
            Color backgroundColour = RenderParameterStore.MenuBackground;


            // Each letter is drawn twice: a background-coloured copy moved by minus its offset and
            // a text-coloured copy moved by plus it. The two copies spread symmetrically about the
            // rest position and overlap exactly when amp is 0. Within each word the background
            // copies are drawn first, so the text copies land on top.
            this.spriteBatch.Begin();
            this.spriteBatch.Draw(gTex, gPos - off1, backgroundColour);
            this.spriteBatch.Draw(aTex, aPos - off2, backgroundColour);
            this.spriteBatch.Draw(mTex, mPos - off3, backgroundColour);
            this.spriteBatch.Draw(eTex, e1Pos - off4, backgroundColour);

            this.spriteBatch.Draw(gTex, gPos + off1, textColour);
            this.spriteBatch.Draw(aTex, aPos + off2, textColour);
            this.spriteBatch.Draw(mTex, mPos + off3, textColour);
            this.spriteBatch.Draw(eTex, e1Pos + off4, textColour);

            this.spriteBatch.Draw(oTex, oPos - off5, backgroundColour);
            this.spriteBatch.Draw(vTex, vPos - off6, backgroundColour);
            this.spriteBatch.Draw(eTex, e2Pos - off7, backgroundColour);
            this.spriteBatch.Draw(rTex, rPos - off8, backgroundColour);

            this.spriteBatch.Draw(oTex, oPos + off5, textColour);
            this.spriteBatch.Draw(vTex, vPos + off6, textColour);
            this.spriteBatch.Draw(eTex, e2Pos + off7, textColour);
            this.spriteBatch.Draw(rTex, rPos + off8, textColour);
            this.spriteBatch.End();
        }

        void DrawNewRecord(SpriteBatch spriteBatch, string message)
        {
            Vector2 newRecordPosition = new Vector2(640, 360);
            Vector2 textSize = nasa28.MeasureString(message);

            // Pulse the text around the center.
            float pulse = (float)Math.Sin(counter)+1.0f;
            // pulse spans 0 to 2, so the scale pulses between 1.0 and 1.05.
            float scale = 1.0f + pulse * 0.025f;
            // The origin is half the measured text size, so the scale pulses about the message's
            // centre and that centre stays at 640, 360.
            spriteBatch.DrawString(nasa28, message, newRecordPosition, RescueChopper.Rendering.RenderParameterStore.MenuText, 0, new Vector2(textSize.X / 2, textSize.Y / 2), scale, SpriteEffects.None, 0);
        }
    }
}
