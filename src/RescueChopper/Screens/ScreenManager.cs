/*
 * Manages a list of screens. Each update it refreshes input and palette blending, then updates
 * screens from the top of the list down and draws them from the bottom up. The last screen added
 * counts as topmost: it gets input first and marks those below as covered, unless it is a popup.
 * AddScreen loads a screen's content itself only after Initialize has run, and earlier screens get
 * theirs from LoadContent. A SetPaletteEvent subscription switches the palette and the blend
 * speed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using CyreDex.Events;
using RescueChopper.Rendering;

namespace RescueChopper.Screens
{
    public class ScreenManager : DrawableGameComponent
    {
        private InputThing inputThing;
        public InputThing InputThing { get { return inputThing; } }

        private CreatePalettes createPalettes;
        public CreatePalettes CreatedPalettes { get { return createPalettes; } }

        List<BaseGameScreen> screens = new List<BaseGameScreen>();
        /// <summary>
        /// A scratch copy is rebuilt every Update, so screens can add or remove screens during
        /// their own Update without breaking iteration over screens.
        /// </summary>
        List<BaseGameScreen> screensToUpdate = new List<BaseGameScreen>();

        /// <summary>
        /// This blend speed is passed to CreatePalettes on every update and is replaced by each
        /// SetPaletteEvent.
        /// </summary>
        private float lerpSpeed = 0.1f;

        private EventManager eventManager;
        public EventManager EventManager { get { return eventManager; } }

        private bool isInitialized;

        private bool traceEnabled;
        public bool TraceEnabled
        {
            get { return traceEnabled; } 
            set { traceEnabled = value; }
        }

        public ScreenManager(Game game, EventManager eventManager)
            : base(game)
        {
            this.eventManager = eventManager;
            // The cast requires the game to be a RescueChopperMain; any other Game throws
            // InvalidCastException here.
            RescueChopperMain mainGame = (RescueChopperMain)game;

            inputThing = new InputThing(mainGame);
            createPalettes = new CreatePalettes(eventManager,mainGame);
            eventManager.Subscribe<SetPaletteEvent>(e =>
            {
                createPalettes.SetPalette(e.PaletteName, false);
                lerpSpeed = e.LerpSpeed;
            });
        }

        public override void Initialize()
        {
            base.Initialize();

            // This is set after base.Initialize, which runs LoadContent for the screens already
            // added. From then on, AddScreen loads content itself and RemoveScreen unloads it.
            isInitialized = true;
        }

        protected override void LoadContent()
        {
            ContentManager content = Game.Content;

            foreach (BaseGameScreen screen in screens)
            {
                screen.LoadContent();
            }
        }

        protected override void UnloadContent()
        {
            foreach (BaseGameScreen screen in screens)
            {
                screen.UnloadContent();
            }
        }

        public override void Update(GameTime gameTime)
        {
            inputThing.Update(gameTime);
            createPalettes.Update(gameTime,lerpSpeed);

            screensToUpdate.Clear();

            foreach (BaseGameScreen screen in screens)
                screensToUpdate.Add(screen);

            // An inactive game window counts as focus being elsewhere, so no screen handles input
            // that frame.
            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;

            // Loop as long as there are screens waiting to be updated.
            while (screensToUpdate.Count > 0)
            {
                // Pop the topmost screen off the waiting list.
                BaseGameScreen screen = screensToUpdate[screensToUpdate.Count - 1];
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                // Update the screen.
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                // Example: with screens [Game, Pause], both active and Pause a popup, Pause
                // updates first and takes input, and it leaves covered false. Game then updates
                // uncovered but gets no input.
                if (screen.ScreenState == ScreenState.TransitionOn || screen.ScreenState == ScreenState.Active)
                {
                    // If this is the first active screen we came across,
                    // give it a chance to handle input.
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(gameTime);

                        otherScreenHasFocus = true;
                    }

                    // If this is an active non-popup, inform any subsequent
                    // screens that they are covered by it.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }
        }



        public override void Draw(GameTime gameTime)
        {

            // State is reset each frame, so every screen starts with depth testing on, blending
            // and alpha test off, and wrapped addressing on sampler 0.
            GraphicsDevice.RenderState.DepthBufferEnable = true;
            GraphicsDevice.RenderState.AlphaBlendEnable = false;
            GraphicsDevice.RenderState.AlphaTestEnable = false;

            GraphicsDevice.SamplerStates[0].AddressU = TextureAddressMode.Wrap;
            GraphicsDevice.SamplerStates[0].AddressV = TextureAddressMode.Wrap;

            foreach (BaseGameScreen screen in screens)
            {
                // Screens are drawn in list order, so later screens draw over earlier ones; hidden
                // screens are skipped.
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }
        }

        public void AddScreen(BaseGameScreen screen)
        {
            screen.ScreenManager = this;
            screen.IsExiting = false;

            // Before Initialize, content loading is left to LoadContent, which walks every screen
            // in the list.
            if (isInitialized)
            {
                screen.LoadContent();
            }

            screens.Add(screen);
        }

        public void RemoveScreen(BaseGameScreen screen)
        {
            if (isInitialized)
            {
                screen.UnloadContent();
            }

            screens.Remove(screen);
            // The screen is also removed from the pending list, so a screen removed during Update
            // is not updated later in the same pass.
            screensToUpdate.Remove(screen);
        }

        public BaseGameScreen[] GetScreens()
        {
            // Returns a copy, so callers can add or remove screens while iterating it.
            return screens.ToArray();
        }
    }
}
