/*
 * Shows the title menu of up to six entries, driving a GameMenuManager from gamepad presses and
 * keyboard keys, and drawing each entry as three tinted textures that slide and fade with the
 * screen transition. The constructors build the menu items. Each item's handler swaps this screen
 * for the chosen one, quits the game or opens the marketplace. LoadContent loads textures, lays
 * out positions, starts music and subscribes a storage prompt to menu activation events, and
 * UnloadContent removes that subscription. Each frame, Update refreshes trial-mode state and
 * audio, HandleInput compares the current pad state with the last frame's so it acts once per
 * press, and Draw reads the selection index to colour the selected entry.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RescueChopper.Screens;
using RescueChopper.Rendering;
using CyreDex.Events;
using CyreDex.Helper;

namespace RescueChopper
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    class TitleMenuScreen : BaseGameScreen
    {
        #region Constructors and Initialisers
        /// <summary>
        /// Constructor.
        /// </summary>
        public TitleMenuScreen(ScreenManager screenManager)
        {
            // The one-parameter constructor does not chain to the screenManager base constructor.
            // Like the other, it seeds oldState, so a button still held does not activate an entry.
            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            // Both main and eventManager come from the owning game, which must be a
            // RescueChopperMain or these casts throw.
            eventManager = ((RescueChopperMain)screenManager.Game).EventManager;
            main = (RescueChopperMain)screenManager.Game;
            InitialiseMenuActivator();
            currentState = GamePad.GetState(main.DetectedPlayerIndex);
            oldState = currentState;

            // Trial mode adds the Buy entry, giving six entries instead of five.
            if (Guide.IsTrialMode)
            {
                noOfEntries = 5 + 1;
            }
            else
            {
                noOfEntries = 5;
            }
        }

        /// <summary>
        /// Same setup as the other constructor, but it chains to the base constructor and takes the
        /// fade-in duration in seconds from the caller.
        /// </summary>
        public TitleMenuScreen(ScreenManager screenManager, float onTime)
            : base(screenManager)
        {
            TransitionOnTime = TimeSpan.FromSeconds(onTime);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            eventManager = ((RescueChopperMain)screenManager.Game).EventManager;
            InitialiseMenuActivator();
            // main is assigned only after this line, so the player index is read through
            // ScreenManager.Game here.
            currentState = GamePad.GetState(((RescueChopperMain)ScreenManager.Game).DetectedPlayerIndex);
            oldState = currentState;
            main = (RescueChopperMain)screenManager.Game;

            if (Guide.IsTrialMode)
            {
                noOfEntries = 5 + 1;
            }
            else
            {
                noOfEntries = 5;
            }
        }

        /// <summary>
        /// The order in which items are added fixes the selection indices used elsewhere: 0 Start,
        /// 1 Hi Score, 2 Palette, 3 Options, 4 Exit and, in trial mode only, 5 Buy. Each navigation
        /// handler exits this screen before adding its target screen.
        /// </summary>
        private void InitialiseMenuActivator()
        {
            menuActivator = new GameMenuManager();
            menuActivator.AddMenuItem("Start").Selected += delegate()
            {
                ExitScreen();
                ScreenManager.AddScreen(new GameModeSelectScreen(ScreenManager));
            };
            menuActivator.AddMenuItem("Hi Score").Selected += delegate()
            {
                ExitScreen();
                ScreenManager.AddScreen(new HiScoreScreenB(ScreenManager));
            };
            menuActivator.AddMenuItem("Palette").Selected += delegate()
            {
                ExitScreen();
                ScreenManager.AddScreen(new PaletteScreen(ScreenManager));

            };
            menuActivator.AddMenuItem("Options").Selected += delegate()
            {
                ExitScreen();
                ScreenManager.AddScreen(new OptionsScreen(ScreenManager));

            };
            menuActivator.AddMenuItem("Exit").Selected += delegate()
            {
                QuitGame();
            };

            // Buy is added only if the game is in trial mode when the menu is built; if trial mode
            // later ends, Update moves a selection on index 5 back to Start.
            if (Guide.IsTrialMode)
            {
                menuActivator.AddMenuItem("Buy").Selected += delegate()
                {
                    BuyGame();
                };
            }
            
            // Entries added... set selection to first
            menuActivator.CurrentSelectionIndex = 0;
        }
        #endregion

        #region Actions

        /// <summary>
        /// Shutdown goes through the game object's CloseDataSyncThenQuit rather than exiting
        /// directly.
        /// </summary>
        void QuitGame()
        {
            main.CloseDataSyncThenQuit();
        }

        void BuyGame()
        {
            // The marketplace opens only for a gamer who is signed in on the detected pad and
            // signed in to Live. With no gamer at that index the lookup yields null and nothing
            // happens, and any exception thrown along the way is swallowed so the menu keeps
            // running.
            try
            {
                SignedInGamer gamer = Gamer.SignedInGamers[main.DetectedPlayerIndex];
                if (gamer != null)
                {
                    if (Gamer.SignedInGamers[main.DetectedPlayerIndex].IsSignedInToLive)
                    {
                        Guide.ShowMarketplace(main.DetectedPlayerIndex);
                    }
                }
            }
            catch (Exception) { }
        }
        #endregion



        #region Update and Draw

        /// <summary>
        /// Loads graphics content for this screen.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            spriteBatch = new SpriteBatch(ScreenManager.Game.GraphicsDevice);

            headBackTex = content.Load<Texture2D>("Textures/Menus/headBackground");
            headForeTex = content.Load<Texture2D>("Textures/Menus/headForeground");
            headingRotorTex = content.Load<Texture2D>("Textures/Menus/headRotor");

            entryBackTex = content.Load<Texture2D>("Textures/Menus/entryBackground");
            entryForeTex = content.Load<Texture2D>("Textures/Menus/entryForeground");
            entryStartTex = content.Load<Texture2D>("Textures/Menus/entryStart");
            entryHiScoreTex = content.Load<Texture2D>("Textures/Menus/entryRecords");
            entryPaletteTex = content.Load<Texture2D>("Textures/Menus/entryPalette");
            entryPaletteSelectedTex = content.Load<Texture2D>("Textures/Menus/entryPaletteArrows");
            entryOptionsTex = content.Load<Texture2D>("Textures/Menus/entryOptions");
            entryExitTex = content.Load<Texture2D>("Textures/Menus/entryExit");
            entryBuyTex = content.Load<Texture2D>("Textures/Menus/entryBuy");

            // Layout hangs off the heading position. For a heading texture 100 pixels tall, Start
            // sits at Y 100 + 100 + 30 = 230. Each later entry steps down by the Start texture's
            // height plus 10, and Buy gets an extra 10 pixels of gap.
            rotorPos = new Vector2(180, 100);
            startPos = new Vector2(rotorPos.X, rotorPos.Y + headingRotorTex.Height+30);
            float entryOffset = entryStartTex.Height + 10;
            hiscorePos = new Vector2(rotorPos.X, startPos.Y + entryOffset);
            palettePos = new Vector2(rotorPos.X, startPos.Y + 2 * entryOffset);
            optionsPos = new Vector2(rotorPos.X, startPos.Y + 3 * entryOffset);
            exitPos = new Vector2(rotorPos.X, startPos.Y + 4 * entryOffset);
            buyPos = new Vector2(rotorPos.X, startPos.Y + 5 * entryOffset + 10);

            // Music starts each time this screen's content loads.
            eventManager.Send(new MusicStart());
            // Every menu activation asks for a storage device while this screen is loaded.
            storagePrompt = c => main.PromptForStorage();
            // The lambda is kept in a field so that UnloadContent can unsubscribe the same
            // delegate instance.
            eventManager.Subscribe<MenuSelectionActivateEvent>(storagePrompt);           
        }

        public override void UnloadContent()
        {
            // Removes the storage prompt so that activations made after this screen unloads no
            // longer trigger it.
            eventManager.Unsubscribe(storagePrompt);
            spriteBatch.Dispose();
            base.UnloadContent();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Trial status is read again every frame. Once trial mode ends, a selection left on
            // the Buy slot (index 5) is moved back to Start so it cannot rest on an entry that is
            // no longer drawn.
            if (Guide.IsTrialMode)
            {
                noOfEntries = 5 + 1;
            }
            else
            {
                noOfEntries = 5;
                if (menuActivator.CurrentSelectionIndex == 5)
                {
                    menuActivator.CurrentSelectionIndex = 0;
                }
            }

            // The game's event subscriptions are hooked up on the first frame this screen updates
            // while they are not yet connected.
            if (!main.EventsHookedUp)
                main.HookUpSubs();

            // The audio controller gets its per-frame update here, with fixed vector arguments.
            main.AudioController.Update(gameTime, Vector3.Zero, Vector3.Up, Vector3.Forward, Vector3.Zero);
            
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// the menu.
        /// </summary>
        public override void HandleInput(GameTime gameTime)
        {
            // Space replaces this screen with a fresh title menu.
            if (ScreenManager.InputThing.KeyPress(Keys.Space))
            {
                ExitScreen();
                ScreenManager.AddScreen(new TitleMenuScreen(ScreenManager));
            }

            // The pad is polled once per call; the comparisons below against oldState turn held
            // buttons into single presses.
            currentState = GamePad.GetState(((RescueChopperMain)ScreenManager.Game).DetectedPlayerIndex);

            if (ScreenManager.InputThing.KeyPress(Keys.P))
            {
                ScreenManager.CreatedPalettes.NextPalette();
            }

            // Start and A act only on the frame they go from released to pressed. The activation
            // event is sent before ActivateSelection, so it goes out before the entry's handler
            // exits this screen.
            if (currentState.Buttons.Start == ButtonState.Pressed && oldState.Buttons.Start == ButtonState.Released)
            {
                eventManager.SendImmediate(new MenuSelectionActivateEvent());
                menuActivator.ActivateSelection();
            }

            if (currentState.Buttons.A == ButtonState.Pressed)
            {
                if (oldState.Buttons.A == ButtonState.Released)
                {
                    eventManager.SendImmediate(new MenuSelectionActivateEvent());
                    menuActivator.ActivateSelection();
                }
            }

            // A stick move counts only if last frame's Y was within 0.08 of rest, so holding the
            // stick moves one entry per push. For example, Y going from 0.0 to -0.5 moves the
            // selection down once, and staying at -0.5 does nothing more. Negative Y is the stick
            // pushed down.
            if (currentState.ThumbSticks.Left.Y < -0.1f)
            {
                if (NickMathHelper.AlmostEquals(oldState.ThumbSticks.Left.Y,0,0.08f))
                {
                    eventManager.SendImmediate(new MenuSelectChangeEvent());
                    menuActivator.MoveSelectionDown();
                }
            }

            if (currentState.ThumbSticks.Left.Y > 0.1f)
            {
                if (NickMathHelper.AlmostEquals(oldState.ThumbSticks.Left.Y, 0, 0.08f))
                {
                    eventManager.SendImmediate(new MenuSelectChangeEvent());
                    menuActivator.MoveSelectionUp();
                }
            }

            // Left and right cycle the palettes only while the Palette entry (index 2) is
            // selected. They use a wider 0.2 threshold and a 0.18 rest band.
            if (menuActivator.CurrentSelectionIndex == 2)
            {
                if (currentState.ThumbSticks.Left.X > 0.2f)
                {
                    if (NickMathHelper.AlmostEquals(oldState.ThumbSticks.Left.X, 0, 0.18f))
                    {
                        ScreenManager.CreatedPalettes.NextPalette();
                    }
                }

                if (currentState.ThumbSticks.Left.X < -0.2f)
                {
                    if (NickMathHelper.AlmostEquals(oldState.ThumbSticks.Left.X, 0, 0.18f))
                    {
                        ScreenManager.CreatedPalettes.PreviousPalette();
                    }
                }
            }

            // Must run last so the next call compares against this frame's state.
            oldState = currentState;
        }

        /// <summary>
        /// Draws the heading and the menu entries, sliding them in and out
        /// during transitions.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // overlap sets how much the entries' slides overlap; Step reads the screen's transition
            // progress, so at rest every offset is zero.
            float overlap = 0.5f;
            // Example: a slot whose raw progress is 0.5 squares to 0.25. While leaving, that gives
            // 75 pixels of vertical slide and an alpha of 0.75.
            float[] slotTransitions = new float[7];
            for (int i = 0; i < 7; i++)
            {
                //one slot for the heading plus one for each possible entry
                slotTransitions[i] = Step(overlap, 7, 7 - i);
                slotTransitions[i] = (float)Math.Pow(slotTransitions[i], 2);
            }

            Vector2[] slotOffsets = new Vector2[7];
            // While leaving, the heading slides up and the entries slide down. In any other state
            // the slots slide in from the left in reversed order, so slot i uses slotTransitions[6
            // - i].
            if (base.ScreenState == ScreenState.TransitionOff)
            {
                for (int i = 0; i < 7; i++)
                {
                    if (i == 0)
                    {
                        slotOffsets[i].Y -= slotTransitions[i] * 300;
                    }
                    else
                    {
                        slotOffsets[i].Y += slotTransitions[i] * 300;
                    }
                }
            }
            else
            {
                for (int i = 0; i < 7; i++)
                {
                    slotOffsets[i].X -= slotTransitions[7 - i - 1] * 500;
                }
            }

            spriteBatch.Begin();

            // Only in these two states does the Palette entry switch to its arrow texture when
            // selected; in the other states it always uses the plain texture.
            if (ScreenState == ScreenState.TransitionOff || ScreenState == ScreenState.Active)
            {
                DrawScreenHeading(spriteBatch, headingRotorTex, rotorPos, slotOffsets[0], slotTransitions[0]);

                DrawMenuEntry(0, spriteBatch, entryStartTex, startPos, slotOffsets[1], slotTransitions[1]);

                DrawMenuEntry(1, spriteBatch, entryHiScoreTex, hiscorePos, slotOffsets[2], slotTransitions[2]);

                if (menuActivator.CurrentSelectionIndex == 2)
                {
                    DrawMenuEntry(2, spriteBatch, entryPaletteSelectedTex, palettePos, slotOffsets[3], slotTransitions[3]);
                }
                else
                {

                    DrawMenuEntry(2, spriteBatch, entryPaletteTex, palettePos, slotOffsets[3], slotTransitions[3]);
                }

                DrawMenuEntry(3, spriteBatch, entryOptionsTex, optionsPos, slotOffsets[4], slotTransitions[4]);

                DrawMenuEntry(4, spriteBatch, entryExitTex, exitPos, slotOffsets[5], slotTransitions[5]);

                // The Buy entry is drawn only in trial mode, matching the menu item added then.
                if (Guide.IsTrialMode) 
                {
                    DrawMenuEntry(5, spriteBatch, entryBuyTex, buyPos, slotOffsets[6], slotTransitions[6]);
                }
            }
            else
            {

                int entry = 0;
                DrawScreenHeading(spriteBatch, headingRotorTex, rotorPos, slotOffsets[entry + 0], slotTransitions[entry + 0]);
                DrawMenuEntry(0, spriteBatch, entryStartTex, startPos, slotOffsets[entry + 1], slotTransitions[entry + 1]);

                DrawMenuEntry(1, spriteBatch, entryHiScoreTex, hiscorePos, slotOffsets[entry + 2], slotTransitions[entry + 2]);

                DrawMenuEntry(2, spriteBatch, entryPaletteTex, palettePos, slotOffsets[entry + 3], slotTransitions[entry + 3]);
                DrawMenuEntry(3, spriteBatch, entryOptionsTex, optionsPos, slotOffsets[entry + 4], slotTransitions[entry + 4]);
                DrawMenuEntry(4, spriteBatch, entryExitTex, exitPos, slotOffsets[entry + 5], slotTransitions[entry + 5]);

                if (Guide.IsTrialMode) 
                {
                    DrawMenuEntry(5, spriteBatch, entryBuyTex, buyPos, slotOffsets[entry + 6], slotTransitions[entry + 6]);
                }
            }


            spriteBatch.End();
        }

        /// <summary>
        /// Helper draws a menu entry.
        /// </summary>
        void DrawMenuEntry(int myEntry, SpriteBatch spriteBatch, Texture2D menuTex,
                                Vector2 restPosition, Vector2 offsetPosition, float transitionPosition)
        {

            // Draw entry with the unselected colours
            if (myEntry != menuActivator.CurrentSelectionIndex)
            {
                // Each entry is three layers drawn at the same point: background, foreground and
                // label. All three share an alpha of 1 minus the transition value, so the entry is
                // opaque at rest and fades as it slides.
                spriteBatch.Draw(entryBackTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuBackground, 1 - transitionPosition));
                spriteBatch.Draw(entryForeTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuForeground, 1 - transitionPosition));
                spriteBatch.Draw(menuTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuText, 1 - transitionPosition));
            }
            else
            {
                // Draw entry with the selected colours
                spriteBatch.Draw(entryBackTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuSelectedBackground, 1 - transitionPosition));
                spriteBatch.Draw(entryForeTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuSelectedForeground, 1 - transitionPosition));
                spriteBatch.Draw(menuTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuSelectedText, 1 - transitionPosition));
            }
        }

        /// <summary>
        /// Helper draws a heading.
        /// </summary>
        void DrawScreenHeading(SpriteBatch spriteBatch, Texture2D headingTex,
                                Vector2 restPosition, Vector2 offsetPosition, float transitionPosition)
        {
            // The heading uses the same three-layer scheme, always with the unselected colours.
            spriteBatch.Draw(headBackTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuBackground, 1 - transitionPosition));
            spriteBatch.Draw(headForeTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuForeground, 1 - transitionPosition));
            spriteBatch.Draw(headingTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuText, 1 - transitionPosition));
        }

        #endregion

        #region Variables

        SpriteBatch spriteBatch;

        Texture2D entryBackTex;
        Texture2D entryForeTex;
        Texture2D headBackTex;
        Texture2D headForeTex;

        Texture2D headingRotorTex;
        Texture2D entryStartTex;
        Texture2D entryHiScoreTex;
        Texture2D entryPaletteTex;
        Texture2D entryPaletteSelectedTex;
        Texture2D entryOptionsTex;
        Texture2D entryExitTex;
        Texture2D entryBuyTex;

        Vector2 rotorPos;
        Vector2 startPos;
        Vector2 hiscorePos;
        Vector2 palettePos;
        Vector2 optionsPos;
        Vector2 exitPos;
        Vector2 buyPos;

        /// <summary>
        /// Kept between frames so HandleInput can detect the edge of each press.
        /// </summary>
        GamePadState currentState;
        GamePadState oldState;

        EventManager eventManager;
        /// <summary>
        /// Holds the subscribed delegate so that the identical instance can be unsubscribed.
        /// </summary>
        Action<MenuSelectionActivateEvent> storagePrompt;
        /// <summary>
        /// Owns the menu items and the current selection index, which Update, HandleInput and Draw
        /// all read.
        /// </summary>
        GameMenuManager menuActivator;

        /// <summary>
        /// Set to 5, or to 6 in trial mode, by the constructors and by Update.
        /// </summary>
        int noOfEntries;
        RescueChopperMain main;
        #endregion
    }
}
