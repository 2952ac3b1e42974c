/*
 * Shows the game mode menu with three entries (arcade, three minute, ten minute), reads one
 * gamepad each frame to move the highlight and pick a mode, and draws a heading and the entries
 * sliding and fading with the screen transition. HandleInput keeps selectedEntry and
 * m_currentGameMode in step and hands the mode to the background city screen through
 * LaunchMainGame, while B goes back to the title menu instead. In trial mode the highlight stays
 * on the three minute entry and the other two entries are drawn with their "Sad" textures.
 * LoadContent must run before Draw, since it creates the sprite batch, textures and positions that
 * Draw uses.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CyreDex.Events;
using CyreDex.Helper;
using RescueChopper.Rendering;
using Microsoft.Xna.Framework.GamerServices;

namespace RescueChopper.Screens
{
    internal class GameModeSelectScreen : BaseGameScreen
    {
        /// <summary>
        /// Pad state from this frame and the previous one for the detected player; a button counts
        /// as pressed only on a Released to Pressed change between the two, so holding it fires
        /// once.
        /// </summary>
        private GamePadState currentState;
        private GamePadState oldState;

        private EventManager eventManager;
        private SpriteBatch spriteBatch;

        /// <summary>
        /// Each entry and the heading are drawn as three stacked layers: a shared background, a
        /// shared foreground and a label texture.
        /// </summary>
        private Texture2D entryBackTex;
        private Texture2D entryForeTex;
        private Texture2D headBackTex;
        private Texture2D headForeTex;
        private Texture2D headingGameTex;
        private Texture2D entryArcadeTex;
        private Texture2D entryArcadeSadTex;
        private Texture2D entry3MinTex;
        private Texture2D entry10MinTex;
        private Texture2D entry10MinSadTex;

        private Vector2 gamePos;
        private Vector2 arcadePos;
        private Vector2 min3Pos;
        private Vector2 min10Pos;

        /// <summary>
        /// Index of the highlighted entry: 0 arcade, 1 three minute, 2 ten minute; stick navigation
        /// keeps it within 0 to noOfEntries - 1.
        /// </summary>
        private int selectedEntry;
        
        private int noOfEntries = 3;

        /// <summary>
        /// Mode matching selectedEntry, refreshed at the start of every HandleInput call and passed
        /// to LaunchMainGame.
        /// </summary>
        GameState.GameMode m_currentGameMode;
        public GameModeSelectScreen(ScreenManager screenManager) : base(screenManager)
        {
            eventManager = ((RescueChopperMain)this.ScreenManager.Game).EventManager;

            // Seeding oldState with the current state makes a button still held from the previous
            // screen read as Pressed in both, so it cannot launch a game on the first frame.
            currentState = GamePad.GetState(((RescueChopperMain)this.ScreenManager.Game).DetectedPlayerIndex);
            oldState = currentState;


            TransitionOnTime = TimeSpan.FromSeconds(1.0f);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // Trial mode starts on entry 1, and HandleInput skips stick navigation in trial mode,
            // so the three minute mode is the only one that can be launched.
            if (Guide.IsTrialMode)
            {
                selectedEntry = 1;
            }
        }

        public override void LoadContent()
        {
            Microsoft.Xna.Framework.Content.ContentManager content = this.ScreenManager.Game.Content;
            // Created here rather than in the constructor, so UnloadContent's Dispose is only
            // valid after LoadContent has run.
            spriteBatch = new SpriteBatch(ScreenManager.Game.GraphicsDevice);

            //load graphics
            //menu entries
            headBackTex = content.Load<Texture2D>("Textures/Menus/headBackground");
            headForeTex = content.Load<Texture2D>("Textures/Menus/headForeground");

            headingGameTex = content.Load<Texture2D>("Textures/Menus/headGame");

            //background for the menu entries
            entryBackTex = content.Load<Texture2D>("Textures/Menus/entryBackground");
            entryForeTex = content.Load<Texture2D>("Textures/Menus/entryForeground");


            entryArcadeTex = content.Load<Texture2D>("Textures/Menus/entryArcade");
            entryArcadeSadTex = content.Load<Texture2D>("Textures/Menus/entryArcadeSad");
            entry3MinTex = content.Load<Texture2D>("Textures/Menus/entry3Mins");
            entry10MinTex = content.Load<Texture2D>("Textures/Menus/entry10Mins");
            entry10MinSadTex = content.Load<Texture2D>("Textures/Menus/entry10MinsSad");

            gamePos = new Vector2(180.0f, 100.0f);

            // The arcade entry sits 30 pixels below the bottom of the heading texture; each later
            // entry is one entry background height plus 10 lower, so a 48 pixel tall background
            // gives a 58 pixel step, putting min3Pos 58 and min10Pos 116 below arcadePos.
            arcadePos = new Vector2(gamePos.X, gamePos.Y + headingGameTex.Height + 30.0f);

            // Just after loading everything set up their positions here
            float height = entryBackTex.Height + 10.0f;
            min3Pos = new Vector2(gamePos.X, arcadePos.Y + height);
            min10Pos = new Vector2(gamePos.X, arcadePos.Y + (height * 2.0f));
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
            currentState = GamePad.GetState(((RescueChopperMain)this.ScreenManager.Game).DetectedPlayerIndex);
            // The mode is chosen from the highlight before this call's stick movement, so a button
            // pressed in the same frame as a stick push launches the entry that was highlighted
            // before the push.
            switch (selectedEntry)
            {
                case 0:
                    {
                        m_currentGameMode = GameState.GameMode.Arcade;
                    }
                    break;
                case 1:
                    {
                        m_currentGameMode = GameState.GameMode.ThreeMin;
                    }
                    break;
                case 2:
                    {
                        m_currentGameMode = GameState.GameMode.TenMin;
                    }
                    break;
            }

            // Start and A on their press edge both send the activate event and launch the
            // highlighted mode.
            if (currentState.Buttons.Start == ButtonState.Pressed && oldState.Buttons.Start == ButtonState.Released)
            {
                eventManager.SendImmediate<MenuSelectionActivateEvent>(new MenuSelectionActivateEvent());
                LaunchMainGame(m_currentGameMode);
            }
            if (currentState.Buttons.A == ButtonState.Pressed && oldState.Buttons.A == ButtonState.Released)
            {
                eventManager.SendImmediate<MenuSelectionActivateEvent>(new MenuSelectionActivateEvent());
                LaunchMainGame(m_currentGameMode);
            }

            // B on its press edge sends the activate event, adds a new TitleMenuScreen and exits
            // this one.
            if (currentState.Buttons.B == ButtonState.Pressed)
            {
                if (oldState.Buttons.B == ButtonState.Released)
                {
                    eventManager.SendImmediate<MenuSelectionActivateEvent>(new MenuSelectionActivateEvent());
                    this.ScreenManager.AddScreen(new TitleMenuScreen(this.ScreenManager, 1.0f));
                    ExitScreen();
                }
            }

            if (!Guide.IsTrialMode)
            {
                // A stick push moves one entry only when the previous frame's Y was within 0.08 of
                // zero, so holding the stick steps once per push. At entry 2, pushing down raises
                // the index to 3, which equals noOfEntries and is set back to 2, yet the change
                // event is still sent.
                if (currentState.ThumbSticks.Left.Y < -0.1f)
                {
                    if (NickMathHelper.AlmostEquals(oldState.ThumbSticks.Left.Y, 0.0f, 0.08f))
                    {
                        eventManager.SendImmediate<MenuSelectChangeEvent>(new MenuSelectChangeEvent());
                        selectedEntry++;
                        if (selectedEntry == noOfEntries) { selectedEntry--; }
                    }
                }

                // Pushing up mirrors pushing down: decrement, then clamp at 0.
                if (currentState.ThumbSticks.Left.Y > 0.1f)
                {
                    if (NickMathHelper.AlmostEquals(oldState.ThumbSticks.Left.Y, 0.0f, 0.08f))
                    {
                        eventManager.SendImmediate<MenuSelectChangeEvent>(new MenuSelectChangeEvent());
                        selectedEntry--;
                        if (selectedEntry < 0) { selectedEntry = 0; }
                    }
                }
            }

            // Stored last so the next call compares against this frame's buttons and stick.
            oldState = currentState;
        }

        /// <summary>
        /// Each item gets its own transition value from Step, with the heading as item 4 down to
        /// the ten minute entry as item 1, so they move at staggered times. Squaring eases the
        /// motion: a step of 0.5 becomes 0.25, which is 75 pixels of the 300 pixel offset.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            float interval = 0.5f;

            float numberOfItemsVisible = 4.0f;

            float headingStep = Step(interval, numberOfItemsVisible, 4.0f);
            float arcadeStep = Step(interval, numberOfItemsVisible, 3.0f);
            float min3Step = Step(interval, numberOfItemsVisible, 2.0f);
            float min10Step = Step(interval, numberOfItemsVisible, 1.0f);

            headingStep = (float)Math.Pow(headingStep, 2.0);
            arcadeStep = (float)Math.Pow(arcadeStep, 2.0);
            min3Step = (float)Math.Pow(min3Step, 2.0);
            min10Step = (float)Math.Pow(min10Step, 2.0);

            Vector2 headingOffset = new Vector2();
            Vector2 arcadeOffset = new Vector2();
            Vector2 min3Offset = new Vector2();
            Vector2 min10Offset = new Vector2();

            // Coming on, the heading slides down from above and the entries rise from below. In
            // any other state everything slides left, with the steps swapped end for end (the
            // heading uses the ten minute entry's step and so on), so the stagger order is
            // reversed.
            if (ScreenState == ScreenState.TransitionOn)
            {
                headingOffset.Y -= headingStep * 300.0f;
                arcadeOffset.Y += arcadeStep * 300.0f;
                min3Offset.Y += min3Step * 300.0f;
                min10Offset.Y += min10Step * 300.0f;
            }
            else
            {
                headingOffset.X -= min10Step * 300.0f;
                arcadeOffset.X -= min3Step * 300.0f;
                min3Offset.X -= arcadeStep * 300.0f;
                min10Offset.X -= headingStep * 300.0f;
            }

            spriteBatch.Begin();

                // While coming on or active, each item fades by its own step.
                if(ScreenState == ScreenState.TransitionOn || ScreenState == ScreenState.Active)
                {
                    DrawScreenHeading(spriteBatch, headingGameTex, gamePos, headingOffset, headingStep);
                
                    if (Guide.IsTrialMode)
                    {
                        DrawMenuEntry(0, spriteBatch, entryArcadeSadTex, arcadePos, arcadeOffset, arcadeStep);
                        DrawMenuEntry(1, spriteBatch, entry3MinTex, min3Pos, min3Offset, min3Step);
                        DrawMenuEntry(2, spriteBatch, entry10MinSadTex, min10Pos, min10Offset, min10Step);
                    }
                    else
                    {
                        DrawMenuEntry(0, spriteBatch, entryArcadeTex, arcadePos, arcadeOffset, arcadeStep);
                        DrawMenuEntry(1, spriteBatch, entry3MinTex, min3Pos, min3Offset, min3Step);
                        DrawMenuEntry(2, spriteBatch, entry10MinTex, min10Pos, min10Offset, min10Step);
                    }
                }
                else
                {
                    // The fade values are swapped the same way as the leftward offsets, so each
                    // item fades in step with its own slide.
                    DrawScreenHeading(spriteBatch, headingGameTex, gamePos, headingOffset, min10Step);
                   
                    if (Guide.IsTrialMode)
                    {
                        DrawMenuEntry(0, spriteBatch, entryArcadeSadTex, arcadePos, arcadeOffset, min3Step);
                        DrawMenuEntry(1, spriteBatch, entry3MinTex, min3Pos, min3Offset, arcadeStep);
                        DrawMenuEntry(2, spriteBatch, entry10MinSadTex, min10Pos, min10Offset, headingStep);
                    }
                    else
                    {
                        DrawMenuEntry(0, spriteBatch, entryArcadeTex, arcadePos, arcadeOffset, min3Step);
                        DrawMenuEntry(1, spriteBatch, entry3MinTex, min3Pos, min3Offset, arcadeStep);
                        DrawMenuEntry(2, spriteBatch, entry10MinTex, min10Pos, min10Offset, headingStep);
                    }
                }


            spriteBatch.End();
        }

        /// <summary>
        /// Draws background, foreground and label at the same spot in that order, so the label ends
        /// up on top. The highlighted entry uses the selected colour set. Alpha is 1 -
        /// transitionPosition, so 0 is fully opaque and 1 invisible.
        /// </summary>
        private void DrawMenuEntry(int myEntry, SpriteBatch spriteBatch, Texture2D menuTex, Vector2 restPosition, Vector2 offsetPosition, float transitionPosition)
        {
            if(myEntry != selectedEntry)
            {
                spriteBatch.Draw(entryBackTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuBackground, 1.0f - transitionPosition));
                spriteBatch.Draw(entryForeTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuForeground, 1.0f - transitionPosition));
                spriteBatch.Draw(menuTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuText, 1.0f - transitionPosition));
            }
            else
            {
                spriteBatch.Draw(entryBackTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuSelectedBackground, 1.0f - transitionPosition));
                spriteBatch.Draw(entryForeTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuSelectedForeground, 1.0f - transitionPosition));
                spriteBatch.Draw(menuTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuSelectedText, 1 - transitionPosition));
            }
        }

        /// <summary>
        /// Same three-layer drawing as a menu entry, always in the unselected colours.
        /// </summary>
        private void DrawScreenHeading(SpriteBatch spriteBatch, Texture2D headingTex, Vector2 restPosition, Vector2 offsetPosition, float transitionPosition)
        {
            spriteBatch.Draw(headBackTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuBackground, 1.0f - transitionPosition));
            spriteBatch.Draw(headForeTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuForeground, 1.0f - transitionPosition));
            spriteBatch.Draw(headingTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuText, 1.0f - transitionPosition));
        }

        /// <summary>
        /// Exits this screen and passes the chosen mode to
        /// BackgroundCityScreen.BeginGameTransition.
        /// </summary>
        private void LaunchMainGame(GameState.GameMode mode)
        {
            ExitScreen();
            ((RescueChopperMain)ScreenManager.Game).BackgroundCityScreen.BeginGameTransition(mode);
        }
    }
}
