/*
 * Hosts the game. The constructor sets a 1280 by 720 back buffer, a fixed time step and vertical
 * sync. Initialize builds the debug tools, bloom, event manager, audio, screen manager and
 * renderer, then starts with the background city and intro screens. Scores, options and the
 * storage container are kept here, where screens reach them through Game. Update pumps events,
 * acts on a request to drop all subscriptions, and finishes the storage selector once it
 * completes. HookUpSubs wires the event handlers and must run again after a flush.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using PerformanceMeasuring.GameDebugTools;
using JigLibX.Collision;
using JigLibX.Geometry;
using JigLibX.Physics;
using JigLibX.Math;
using Microsoft.Xna.Framework.Storage;
using CyreDex.Events;
using RescueChopper.Physics;
using RescueChopper.Audio;
using RescueChopper.Rendering;
using RescueChopper.Screens;
using RescueChopper.GameStateAndEvents;
using CyreDex.Particles;
using Particle3DSample;

namespace RescueChopper
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class RescueChopperMain : Microsoft.Xna.Framework.Game
    {

        private GraphicsDeviceManager m_graphics;

        private ScreenManager m_screenManager;

        /// <summary>
        /// Public statics that set the back buffer size and that other code can read as the screen
        /// size.
        /// </summary>
        public static int ScreenWidth = 1280;
        public static int ScreenHeight = 720;
        /// <summary>
        /// Set after the first prompt attempt, even one that fails, so the selector is offered at
        /// most once.
        /// </summary>
        private bool hasPromptedForStorageDevice = false;
        // The storage selector's pending result, finished on the game thread by Update.
        private IAsyncResult storageResult;
        private BloomPostprocess.BloomComponent bloom;

        /// <summary>
        /// True after HookUpSubs, and cleared by Update when the event manager asks for every
        /// subscription to be dropped.
        /// </summary>
        public bool EventsHookedUp;

        public ChopperGameRenderer Renderer { get; set; }

        public BackgroundCityViewScreen BackgroundCityScreen { get; set; }

        public GraphicsDeviceManager GraphicsDeviceManager
        {
            get { return m_graphics; }
            set { m_graphics = value; }
        }

        public GamePhysicsManager PhysicsManager { get; set; }

        public GameAudioController AudioController { get; set; }

        public EventManager EventManager { get; set; }

        public StorageDevice SelectedStorageDevice { get; set; }
        public StorageContainer Container { get; set; }
        public PlayerIndex DetectedPlayerIndex { get; set; }
        
        public LocalScoreInfo LocalHighScores { get; set; }
        public GameInstanceData LastGameData { get; set; }
        public HighScoreEntry LastHighScoreEntry { get; set; }

        int updateCount;


        public RescueChopperMain()
            : base()
        {
            m_graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            IsMouseVisible = true;
            this.GraphicsDeviceManager.PreferredBackBufferHeight = ScreenHeight;
            this.GraphicsDeviceManager.PreferredBackBufferWidth = ScreenWidth;
            this.GraphicsDeviceManager.PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8;

            this.IsFixedTimeStep = true;
            m_graphics.SynchronizeWithVerticalRetrace = true;

        }
        protected override void Initialize()
        {
            DebugSystem.Initialize(this, "SilkscreenDebug");
            // A draw order of 500 puts the debug tools after components with lower orders, such as
            // the bloom component at 5.
            DebugSystem.Instance.DebugManager.DrawOrder = 500;
            DebugSystem.Instance.FpsCounter.DrawOrder = 500;
            DebugSystem.Instance.TimeRuler.DrawOrder = 500;

            DebugSystem.Instance.TimeRuler.ShowLog = true;

            DebugSystem.Instance.FpsCounter.Visible = false;
            DebugSystem.Instance.TimeRuler.Visible = false;

            bloom = new BloomPostprocess.BloomComponent(this);
            this.Components.Add(bloom);
            bloom.DrawOrder = 5;

            // The event manager has to exist before the debug commander, audio controller, screen
            // manager and renderer, because each of them is given it.
            this.EventManager = new EventManager();
            new RescueChopperDebugCommander(this.EventManager, DebugSystem.Instance.DebugCommandUI);
            this.AudioController = new GameAudioController(EventManager);

            m_screenManager = new ScreenManager(this, this.EventManager);
            this.Components.Add(m_screenManager);

            LocalHighScores = new LocalScoreInfo();

            // The renderer needs the screen manager and has its content loaded before the
            // background city screen is built around it. HookUpSubs comes after, because it
            // subscribes the renderer's particle handlers.
            Renderer = new ChopperGameRenderer(this.GraphicsDevice, this.m_screenManager, EventManager);
            Renderer.LoadContent(this.Content);
            BackgroundCityScreen = new BackgroundCityViewScreen(Renderer, m_screenManager, this.AudioController, this.EventManager);
            this.m_screenManager.AddScreen(BackgroundCityScreen);
            this.m_screenManager.AddScreen(new IntroScreen(m_screenManager, EventManager));
            HookUpSubs();
            // Default options, statistics and scores stay in place until a storage device is
            // chosen and its saved data replaces them.
            OptionsManager.CurrentOptions = new Options();
            GameStatisticsManager.GameStatistics = new GameStatistics();
            LocalHighScores = new LocalScoreInfo();



            // Called last, so the components added above, bloom and the screen manager, are
            // initialised by the framework.
            base.Initialize();
        }

        public void SubscribeToEvents()
        {
            // If looking up the signed-in gamer or persisting the score throws, the catch only
            // records LastHighScoreEntry under Guest and saves nothing.
            this.EventManager.Subscribe<NewScore>((newScore) =>
                {
                    try
                    {
                        if (Gamer.SignedInGamers[DetectedPlayerIndex] != null)
                        {
                            PersistScoreData(Gamer.SignedInGamers[DetectedPlayerIndex].Gamertag, newScore.HighScore, newScore.GameMode);
                        }
                        else
                        {
                            PersistScoreData("Guest", newScore.HighScore, newScore.GameMode);
                        }
                    }
                    catch (Exception)
                    {
                        LastHighScoreEntry = new HighScoreEntry("Guest", newScore.HighScore, newScore.GameMode);
                        
                    }
                });

                   
        }

        void PersistScoreData(string name, int highScore, GameState.GameMode mode)
        {
            // LastGameData is captured before the commit, so it holds the finished game's data.
            // Statistics and the new score then go through the same Container, which is null when
            // no device was chosen or the device was disconnected.
            LastGameData = GameStatisticsManager.CurrentGameData;
            GameStatisticsManager.CommitDataToRepository();
            GameStatisticsManager.SerializeData(Container);
            LocalHighScores.AddNewHighScore(name, highScore, mode, Container);
            LastHighScoreEntry = new HighScoreEntry(name, highScore,mode);

        }

        protected override void LoadContent()
        {
            
        }

        protected override void UnloadContent()
        {
            // Container is null when storage was never opened or the device was unplugged, so it
            // is disposed only when present.
            if (Container != null)
            {
                Container.Dispose();
            }

        }


        public void HookUpSubs()
        {
            this.SubscribeToEvents();
            Renderer.SubscribeToParticleEvents();
            this.AudioController.SetUpEventSubscriptions();
            // Each BloomToggle event flips the bloom component on or off.
            EventManager.Subscribe<BloomToggle>(x => { bloom.Enabled = !bloom.Enabled; });
            EventsHookedUp = true;
            
        }

        protected override void Update(GameTime gameTime)
        {
            this.EventManager.Update(gameTime.ElapsedGameTime);
            // The flag is checked right after the event pump. Clearing it and EventsHookedUp
            // leaves every handler off until HookUpSubs runs again.
            if (this.EventManager.FlushAllSubscriptionsFlag)
            {
                this.EventManager.UnsubscribeFromAllEvents();
                this.EventManager.FlushAllSubscriptionsFlag = false;
                EventsHookedUp = false;
            }

            if (storageResult != null && storageResult.IsCompleted)
            {
                // The field is cleared before the callback, so a completed selector result is
                // finished exactly once.
                IAsyncResult result = storageResult;
                storageResult = null;
                StorageContainerCallback(result);
            }

            if (SelectedStorageDevice != null)
            {
                // On disconnect only the container is dropped and the device is kept, so this
                // check runs again on every frame.
                if (!SelectedStorageDevice.IsConnected)
                {
                    Container = null;
                }
            }

            base.Update(gameTime);
            updateCount++;
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);

            base.Draw(gameTime);
        }


        internal void CloseDataSyncThenQuit()
        {
            // Only calls Exit; no data is written here.
            this.Exit();
        }

        internal void PromptForStorage()
        {
            if (hasPromptedForStorageDevice)
                return;

            try
            {
                // No callback or state is passed. Update polls the returned IAsyncResult and
                // completes it.
                storageResult = Guide.BeginShowStorageDeviceSelector(DetectedPlayerIndex, null, null);
            }
            catch(Exception)
            {
                // If the selector cannot be shown, play continues on default data.
                OptionsManager.CurrentOptions = new Options();   
                GameStatisticsManager.GameStatistics = new GameStatistics();
                LocalHighScores = new LocalScoreInfo();
            }
            hasPromptedForStorageDevice = true;
        }

        /// <summary>
        /// Finishes the storage selector. Update runs it once the selector has completed, so the
        /// palettes, scores and options are loaded on the game thread.
        /// </summary>
        void StorageContainerCallback(IAsyncResult result)
        {
            try
            {

                // A null device leads to the defaults branch below.
                SelectedStorageDevice = Guide.EndShowStorageDeviceSelector(result);

                if (SelectedStorageDevice != null)
                {
                    // Scores, statistics and options are read from the container named Rotor.
                    // Options must be loaded before their palettes and last selection are read.
                    Container = SelectedStorageDevice.OpenContainer("Rotor");
                    LocalHighScores.Deserialize(Container);
                    GameStatisticsManager.DeserializeData(Container);
                    OptionsManager.Deserialize(Container);

                    for (int i = 0; i < OptionsManager.CurrentOptions.Palettes.Count; i++)
                    {
                        // Saved palettes are appended to the screen manager's list rather than
                        // replacing it. The last selected palette is then restored by name, with
                        // false as SetPalette's second argument.
                        this.m_screenManager.CreatedPalettes.Palettes.Add(OptionsManager.CurrentOptions.Palettes[i]);
                    }

                    if (OptionsManager.CurrentOptions.LastSelected != null)
                    {
                        this.m_screenManager.CreatedPalettes.SetPalette(OptionsManager.CurrentOptions.LastSelected.Name, false);
                    }

                }
                else
                {
                    OptionsManager.CurrentOptions = new Options();
                    GameStatisticsManager.GameStatistics = new GameStatistics();
                    LocalHighScores = new LocalScoreInfo();
                }
            }
            catch (Exception)
            {
                // Any failure while opening or reading resets options, statistics and scores to
                // defaults together.
                OptionsManager.CurrentOptions = new Options();
                GameStatisticsManager.GameStatistics = new GameStatistics();
                LocalHighScores = new LocalScoreInfo();
            }
        }


    }
}
