/*
 * Draws the city behind the menus with a camera that circles the origin, and also serves as the
 * loading screen for the main game. When built with a camera matrix and look target, the screen
 * first glides that camera back to the orbit start point before orbiting. When built without them,
 * it orbits from the start point set in LoadContent. BeginGameTransition creates the main game
 * screen and loads it on a separate thread that raises doneLoading; Update then swaps this screen
 * for the new one, and Draw shows a spinning loading image in the meantime.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CyreDex.Events;
using RescueChopper.Audio;
using RescueChopper.Rendering;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using CyreDex.Helper;
using RescueChopper.Screens;
using System.Threading;
namespace RescueChopper
{
    public class BackgroundCityViewScreen : BaseGameScreen
    {
        ChopperGameRenderer m_renderer;

        float fov;
        float aspectRatio;
        float near;
        float far;

        bool transitionMode = false;

        Matrix cameraWorld = Matrix.Identity;
        Matrix cameraProjection = Matrix.Identity;


        Vector3 cameraLookAtForTransition;


        /// <summary>
        /// Orbit start point, 2000 up and 4000 along -Z. Once orbiting, the camera always looks at
        /// the origin from here.
        /// </summary>
        Vector3 rotationStartVector = new Vector3(0, 2000, -4000);
        /// <summary>
        /// Interpolation fraction for the glide back, which grows by 0.0002 on each Draw. After n
        /// frames it is 0.0001 + 0.0002(n-1), so it is near 1 by about frame 5000.
        /// </summary>
        float lerpAmount = 0.0001f;


        MainGameScreen newGameScreen;

        /// <summary>
        /// Written by the loader thread and read by Update on the game thread; volatile so that
        /// Update sees the write.
        /// </summary>
        volatile bool doneLoading;
        bool isLoading;

        SpriteBatch loadingBatch;
        Texture2D checkeredGates;

        float rotateAngle;
        Vector2 origin;
        Vector2 screenpos;

        public BackgroundCityViewScreen(ChopperGameRenderer renderer, ScreenManager screenManager,
            GameAudioController gameAudioController, EventManager eventManager)
            : base(screenManager)
        {
            m_renderer = renderer;
            ScreenState = ScreenState.TransitionOn;
            transitionMode = false;

        }

        public BackgroundCityViewScreen(ChopperGameRenderer renderer, ScreenManager screenManager,
            GameAudioController gameAudioController, EventManager eventManager, Matrix cameraWorld, Vector3 cameraLookAtForTransition)
            : base(screenManager)
        {
            m_renderer = renderer;
            ScreenState = ScreenState.TransitionOn;
            transitionMode = true;

            this.cameraWorld = cameraWorld;
            this.cameraLookAtForTransition = cameraLookAtForTransition;

        }

        public override void LoadContent()
        {
            // setup the camera projection matrix.
            fov = MathHelper.ToRadians(45.0f);
            aspectRatio = ScreenManager.GraphicsDevice.Viewport.AspectRatio;
            near = 1.0f;
            far = 20000.0f;

            // A transition camera keeps the matrix handed to the constructor; otherwise the orbit
            // starts at rotationStartVector facing the origin.
            if (!transitionMode)
                cameraWorld = NickMathHelper.GenerateWorldMatrixFromPositionAndTarget(rotationStartVector, Vector3.Zero);

            cameraProjection = Matrix.CreatePerspectiveFieldOfView(fov, aspectRatio, near, far);

            loadingBatch = new SpriteBatch(ScreenManager.GraphicsDevice);
            checkeredGates = this.ScreenManager.Game.Content.Load<Texture2D>("Textures\\ui\\loading");

            origin.X = checkeredGates.Width / 2;
            origin.Y = checkeredGates.Height / 2;
            screenpos.X = ScreenManager.GraphicsDevice.Viewport.Width / 2;
            screenpos.Y = ScreenManager.GraphicsDevice.Viewport.Height / 2;

            base.LoadContent();
        }

        public void BeginGameTransition(GameState.GameMode mode)
        {
            RescueChopperMain game = (RescueChopperMain)ScreenManager.Game;

            // The new screen receives the current camera matrix, so it starts from wherever the
            // orbit is at this moment.
            newGameScreen = new MainGameScreen(game.DetectedPlayerIndex, this.m_renderer, game.PhysicsManager, this.ScreenManager, game.AudioController, game.EventManager, cameraWorld, mode);

            Thread loaderThread = new Thread(new ThreadStart(LoadMainGameStuff));
            loaderThread.Start();

            isLoading = true;

           
        }

        public void LoadMainGameStuff()
        {
            Thread.CurrentThread.SetProcessorAffinity(3);
            newGameScreen.AsyncLoad();
            doneLoading = true;
            isLoading = false;
         
        }

        
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // This flag is set only after AsyncLoad returns, so the screen added here has finished
            // loading.
            if (doneLoading)
            {
                ScreenManager.AddScreen(newGameScreen);
                ScreenManager.RemoveScreen(this);
            }

            base.Update(gameTime, otherScreenHasFocus, false);

        }

        public override void UnloadContent()
        {
            loadingBatch.Dispose();
            base.UnloadContent();
        }

        public override void Draw(GameTime gameTime)
        {
            GameRenderState renderState = new GameRenderState();
            // A zero scale collapses the chopper to a single point, so none of it shows in the
            // background view.
            renderState.ChopperWorldMatrix = Matrix.CreateScale(0f);

            if (transitionMode)
            {

                // Each frame re-aims the camera at the moving look target. It then moves the
                // camera and the target a fraction of their remaining distance toward the orbit
                // start and the origin.
                cameraWorld = NickMathHelper.GenerateWorldMatrixFromPositionAndTarget(cameraWorld.Translation, cameraLookAtForTransition);
                cameraWorld.Translation = Vector3.Lerp(cameraWorld.Translation, rotationStartVector, lerpAmount);
                cameraLookAtForTransition = Vector3.Lerp(cameraLookAtForTransition, Vector3.Zero, lerpAmount);
                lerpAmount += 0.0002f;

                // The glide ends once the camera is within 1 unit of the start point, and the
                // orbit branch runs from then on.
                if (NickMathHelper.AlmostEquals(cameraWorld.Translation, rotationStartVector, 1))
                {
                    transitionMode = false;
                  
                }
            }
            else
            {
                cameraWorld = NickMathHelper.GenerateWorldMatrixFromPositionAndTarget(cameraWorld.Translation, Vector3.Zero);

                // Rotates the position about the vertical axis through (0, y, 0), which keeps both
                // the height and the horizontal radius unchanged.
                cameraWorld.Translation = NickMathHelper.RotateAroundPoint(cameraWorld.Translation, new Vector3(0, cameraWorld.Translation.Y, 0), Vector3.Up, 0.002f);
            }
            
            // The view matrix is the inverse of the camera world matrix, and the culling frustum
            // is built from view times projection.
            m_renderer.Draw(gameTime, renderState, cameraWorld, Matrix.Invert(cameraWorld), cameraProjection, near, far, new BoundingFrustum(Matrix.Invert(cameraWorld) * cameraProjection), MathHelper.Pi);
            
            if (isLoading)
            {
                loadingBatch.Begin();

                // The spinner is drawn 250 pixels above the screen centre and turns about its own
                // centre by 0.04 more each frame.
                loadingBatch.Draw(checkeredGates, screenpos + new Vector2(0, -250), null,
                    RenderParameterStore.ColourOne, rotateAngle,
                    origin, 1, SpriteEffects.None, 0); loadingBatch.End(); rotateAngle += 0.04f;
            }

            base.Draw(gameTime);

        }
    }
}
