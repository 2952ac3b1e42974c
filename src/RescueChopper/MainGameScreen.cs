/*
 * Runs one game session on top of the screen manager, with AsyncLoad required before LoadContent
 * because the HUD built there is handed the game state, physics manager and mission manager that
 * AsyncLoad creates. HandleInput turns the gamepad into settings on the chopper controller, Update
 * steps physics, game state and missions and then aims the chase camera and audio at the chopper
 * body, and Draw packs that body's pose and the mission lists into a render state for the shared
 * renderer. Crash and game-over responses reach the screen as events on the shared event manager.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using CyreDex.Camera;
using CyreDex.Events;
using CyreDex.Rendering;
using RescueChopper.Audio;
using RescueChopper.Editor;
using RescueChopper.GameStateAndEvents;
using RescueChopper.Missions;
using RescueChopper.Physics;
using RescueChopper.Rendering;
using RescueChopper.Screens;

namespace RescueChopper
{
    /// <summary>
    /// One game session. AsyncLoad builds the level, physics, chopper, game state and missions on
    /// the loader thread; LoadContent adds the HUD on the game's thread. Update flies the chopper
    /// from the pad and steps the session until game over or quit, which both tear it down.
    /// </summary>
    public class MainGameScreen : BaseGameScreen
    {
        /// <summary>
        /// Missions are topped up to this many whenever one is completed or failed.
        /// </summary>
        private const int MissionCount = 6;
        /// <summary>
        /// Taken from ChopperBoostLevel on each HandleInput call while A is held, so the drain is
        /// per call rather than per millisecond; a level of 5 goes to 3, then 1, then clamps to 0.
        /// </summary>
        private const int BoostDrainPerFrame = 2;
        /// <summary>
        /// Multiplies the right stick's X into the tail rotor's X component with the sign flipped,
        /// so a full push right gives -2.
        /// </summary>
        private const float TailRotorForce = 2.0f;
        /// <summary>
        /// Engine power in flight with both triggers released; HandleInput scales the triggers
        /// around it.
        /// </summary>
        private const float HoverPower = 0.4f;

        private PlayerIndex m_playerIndex;
        private ChopperGameRenderer m_renderer;
        private GamePhysicsManager m_physicsManager;
        private GameAudioController m_audioController;
        private EventManager m_eventManager;
        private Matrix m_cameraWorld;
        private GameState.GameMode m_mode;

        private LevelData.LevelData m_levelData;
        private GameState m_gameState;
        private ChopperController m_chopperController;
        private MissionManager m_missionManager;
        private UiManager m_uiManager;
        private ChaseCamera m_chaseCamera;

        /// <summary>
        /// Where the chopper body sat when the session loaded; TeleportToStart moves it back here.
        /// </summary>
        private Vector3 m_startPosition;
        /// <summary>
        /// Whether the previous HandleInput boosted, so the start and end events fire only when the
        /// state changes.
        /// </summary>
        private bool m_boosting;
        /// <summary>
        /// Set once by GameOver; it stops the session stepping in Update and keeps a repeated
        /// game-over event from adding a second screen.
        /// </summary>
        private bool m_gameOver;

        public MainGameScreen(PlayerIndex playerIndex, ChopperGameRenderer renderer, GamePhysicsManager physicsManager,
            ScreenManager screenManager, GameAudioController audioController, EventManager eventManager,
            Matrix cameraWorld, GameState.GameMode mode)
            : base(screenManager)
        {
            m_playerIndex = playerIndex;
            m_renderer = renderer;
            m_physicsManager = physicsManager;
            m_audioController = audioController;
            m_eventManager = eventManager;
            m_cameraWorld = cameraWorld;
            m_mode = mode;
        }

        /// <summary>
        /// Runs on the loader thread, before the screen is added; it builds nothing that touches
        /// the game's component list.
        /// </summary>
        public void AsyncLoad()
        {
            PathLoader loader = new PathLoader();
            loader.LoadPathData();
            loader.LoadOrbData();
            m_levelData = new LevelData.LevelData(loader.PathPoints, loader.EdgeList, loader.OrbPoints);

            // The menus never build a physics world, so a session normally makes its own.
            if (m_physicsManager == null)
            {
                // The new physics world is built from the renderer's model list, so the renderer
                // must be loaded first.
                m_physicsManager = new GamePhysicsManager(m_renderer.m_modelList, m_eventManager);
            }

            // Null when no gamer is signed in for this player index, and the game data then
            // records "Guest".
            SignedInGamer gamer = Gamer.SignedInGamers[m_playerIndex];
            GameStatisticsManager.CurrentGameData = new GameInstanceData(gamer != null ? gamer.Gamertag : "Guest", m_mode);

            m_gameState = new GameState(m_eventManager);
            m_gameState.SetGameMode(m_mode);

            m_chopperController = new ChopperController(m_physicsManager, m_eventManager);
            // The chopper waits on its start pad until ChopperController wakes it with engine power.
            m_startPosition = m_physicsManager.CopterPhysicsBody.Position;
            m_physicsManager.CopterPhysicsBody.SetInactive();

            m_missionManager = new MissionManager(m_physicsManager.CopterPhysicsBody, m_eventManager, m_gameState);
            // Needs both the mission manager and the level data above, so it cannot move earlier.
            FillMissions();

            m_chaseCamera = new ChaseCamera();
            m_chaseCamera.DesiredPositionOffset = new Vector3(0, 15, 50);
            m_chaseCamera.LookAtOffset = new Vector3(0, 5, 0);
            // The camera starts where the passed-in camera matrix was, and UpdateCameraTarget
            // gives it the chopper to chase before the first Update.
            m_chaseCamera.Position = m_cameraWorld.Translation;
            UpdateCameraTarget();

            // These handlers keep this screen reachable from the event manager until
            // RemoveMainGameScreen sets the flush flag.
            m_eventManager.Subscribe<GameOverEvent>(c => GameOver());
            m_eventManager.Subscribe<ChopperCrashedEvent>(c => TeleportToStart());
        }

        public override void LoadContent()
        {
            // Set here rather than in AsyncLoad because it reads the graphics device's viewport.
            m_chaseCamera.AspectRatio = ScreenManager.GraphicsDevice.Viewport.AspectRatio;
            m_uiManager = new UiManager(ScreenManager.Game, m_eventManager, ScreenManager.Game.Content, ScreenManager.GraphicsDevice,
                new TextManager(ScreenManager.GraphicsDevice, ScreenManager.Game.Content), m_gameState, m_physicsManager, m_missionManager);
            base.LoadContent();
        }

        private void FillMissions()
        {
            // The loop ends only once Missions reaches MissionCount, so it relies on
            // CreateRandomMission adding to that list; with 4 missions it must add 2.
            while (m_missionManager.Missions.Count < MissionCount)
            {
                MissionFactory.CreateRandomMission(m_gameState, m_levelData, m_missionManager, m_physicsManager, m_eventManager);
            }
        }

        private void UpdateCameraTarget()
        {
            // Forward and Up come from the body's orientation matrix, so the camera rolls and
            // pitches with the chopper.
            Matrix orientation = m_physicsManager.CopterPhysicsBody.Orientation;
            m_chaseCamera.ChasePosition = m_physicsManager.CopterPhysicsBody.Position;
            m_chaseCamera.ChaseDirection = orientation.Forward;
            m_chaseCamera.Up = orientation.Up;
        }

        /// <summary>
        /// A crash sends the chopper back to its start pad, landed, with an explosion where it hit.
        /// Several crash events can arrive for one impact; only the first one moves it.
        /// </summary>
        private void TeleportToStart()
        {
            JigLibX.Physics.Body body = m_physicsManager.CopterPhysicsBody;
            // Because the method ends by setting the state to landed, any later crash event for
            // the same impact returns here.
            if (m_chopperController.ChopperState == CopterState.landed)
                return;

            // Sent before the move so listeners get the crash site, not the start pad.
            m_eventManager.Send(new ChopperTeleport() { position = body.Position });
            body.MoveTo(m_startPosition, Matrix.Identity);
            body.Velocity = Vector3.Zero;
            body.AngularVelocity = Vector3.Zero;
            // Inactive with zero engine power matches how AsyncLoad left the chopper, so takeoff
            // needs the right trigger again.
            body.SetInactive();
            m_chopperController.CurrentEnginePower = 0;
            m_chopperController.SetState(CopterState.landed);
        }

        private void GameOver()
        {
            if (m_gameOver)
                return;

            m_gameOver = true;
            // The game-over screen is added before this one is removed and gets the live camera
            // and rotor speed.
            ScreenManager.AddScreen(new GameOverScreen(m_renderer, ScreenManager, m_chaseCamera, m_chopperController.RotorSpeed));
            RemoveMainGameScreen();
        }

        /// <summary>
        /// Tears the session down; the subscription flush makes the menus hook up their events again.
        /// </summary>
        public void RemoveMainGameScreen()
        {
            // HUD and collision hook are removed before the screen itself, and the flush flag is
            // set last.
            m_uiManager.Remove();
            m_chopperController.RemoveCollisionEvent();
            ScreenManager.RemoveScreen(this);
            m_eventManager.FlushAllSubscriptionsFlag = true;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Pause and game over freeze physics, game state and missions only; the camera, HUD
            // matrices and audio below still update every frame.
            if (!m_gameState.Paused && !m_gameOver)
            {
                m_physicsManager.Update(gameTime);
                m_gameState.Update(gameTime);
                m_missionManager.Update(gameTime);
                FillMissions();
            }

            UpdateCameraTarget();
            m_chaseCamera.Update(gameTime);
            // The HUD gets the matrices from this frame's camera update.
            m_uiManager.SetViewAndProjectionMatrices(m_chaseCamera.View, m_chaseCamera.Projection);

            m_audioController.Update(gameTime, m_chaseCamera.Position, m_chaseCamera.Up, m_chaseCamera.ChaseDirection,
                m_physicsManager.CopterPhysicsBody.Velocity);
            m_audioController.SetRealtimeChopperSounds(m_chopperController.CurrentEnginePower, false);
        }

        /// <summary>
        /// Triggers set the engine power (hover when released), the left stick tilts, the right
        /// stick turns the tail, A boosts while boost lasts, B brakes, X dives and Start pauses.
        /// </summary>
        public override void HandleInput(GameTime gameTime)
        {
            InputThing input = ScreenManager.InputThing;
            GamePadState pad = input.CurrentPadState;

            // Pausing returns at once, so on that frame no other input reaches the chopper.
            if (input.PadPress(Buttons.Start))
            {
                m_eventManager.Send(new PauseEvent());
                ScreenManager.AddScreen(new PauseScreen(ScreenManager, this, m_chaseCamera));
                return;
            }

            // On the pad the right trigger gives power from 0 to 1 directly. In flight power is
            // 0.4 + 0.6 × right − 0.4 × left: released gives 0.4, full right 1.0, full left 0.0,
            // both full 0.6.
            if (m_chopperController.ChopperState == CopterState.landed)
                m_chopperController.CurrentEnginePower = pad.Triggers.Right;
            else
                m_chopperController.CurrentEnginePower = HoverPower + (1 - HoverPower) * pad.Triggers.Right - HoverPower * pad.Triggers.Left;

            // Pushing the stick up gives a negative tilt unless InvertY is on.
            float pitch = OptionsManager.InvertY ? pad.ThumbSticks.Left.Y : -pad.ThumbSticks.Left.Y;
            m_chopperController.ForwardBackTilt = pitch;
            m_chopperController.LeftRightTilt = pad.ThumbSticks.Left.X;
            m_chopperController.TailRotor = new Vector3(-pad.ThumbSticks.Right.X * TailRotorForce, 0, 0);

            // The brake follows the button while held, but the event and count come only from a
            // press.
            m_chopperController.AirBrake = pad.IsButtonDown(Buttons.B);
            if (input.PadPress(Buttons.B))
            {
                m_eventManager.Send(new AirBrake());
                GameStatisticsManager.CurrentGameData.AirBrakesUsed++;
            }

            // The level is checked before the drain, so the frame that empties it still boosts,
            // and the next frame sends SpeedBoostEnd.
            bool boost = pad.IsButtonDown(Buttons.A) && m_gameState.ChopperBoostLevel > 0;
            if (boost)
            {
                m_gameState.ChopperBoostLevel = Math.Max(0, m_gameState.ChopperBoostLevel - BoostDrainPerFrame);
                if (!m_boosting)
                {
                    m_eventManager.Send(new SpeedBoostStart());
                    GameStatisticsManager.CurrentGameData.BoostsUsed++;
                }
            }
            else if (m_boosting)
            {
                m_eventManager.Send(new SpeedBoostEnd());
            }
            m_boosting = boost;
            m_chopperController.EngineBoost = boost;

            if (input.PadPress(Buttons.X))
            {
                m_chopperController.Dive();
                m_eventManager.Send(new DiveStart());
                GameStatisticsManager.CurrentGameData.DivesUsed++;
            }
            // A release is found by comparing the previous pad state with the current one.
            if (input.OldPadState.IsButtonDown(Buttons.X) && pad.IsButtonUp(Buttons.X))
            {
                m_eventManager.Send(new DiveEnd());
            }
        }

        public override void Draw(GameTime gameTime)
        {
            JigLibX.Physics.Body body = m_physicsManager.CopterPhysicsBody;
            GameRenderState renderState = new GameRenderState();
            renderState.ChopperController = m_chopperController;
            // Translation is written after the orientation is copied, replacing its translation
            // with the body position.
            renderState.ChopperWorldMatrix = body.Orientation;
            renderState.ChopperWorldMatrix.Translation = body.Position;
            renderState.RotorRotationSpeed = m_chopperController.RotorSpeed;
            renderState.MissionInRange = m_missionManager.ReturnListOfPotentialMissions();
            renderState.ActiveMission = m_missionManager.ActiveMission;

            m_renderer.Draw(gameTime, renderState, m_chaseCamera.World, m_chaseCamera.View, m_chaseCamera.Projection,
                m_chaseCamera.NearPlaneDistance, m_chaseCamera.FarPlaneDistance, m_chaseCamera.GetFrustum(), MathHelper.Pi);

            base.Draw(gameTime);
        }
    }
}
