/*
 * Runs the in-game pause menu: a heading and six entries for resume, colour palette, music volume,
 * effects volume, help and quit. HandleInput reads the detected player's pad each frame and moves
 * the selection one step per thumbstick push. Left and right pushes change palettes or volumes,
 * and A or B presses are found by comparing this frame's buttons with the last. Volumes are kept
 * as whole steps 0 to 10 and written to OptionsManager as tenths. Draw slides and fades the seven
 * rows in a staggered order whose direction depends on whether the screen is leaving.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RescueChopper.Screens;
using CyreDex.Events;
using RescueChopper.GameStateAndEvents;
using JigLibX.Physics;
using CyreDex.Camera;
using CyreDex.Audio;
using CyreDex.Particles;
using CyreDex.Rendering;
using Microsoft.Xna.Framework.GamerServices;
using CyreDex.Input;
using CyreDex.Helper;
using JigLibX.Collision;
using RescueChopper.Rendering;

namespace RescueChopper.Screens
{
    internal class PauseScreen : BaseGameScreen
    {
        private TextManager m_textManager;
        private EventManager m_eventManager;

        /// <summary>
        /// Button snapshots for IsPressed: currentState is read at the start of HandleInput and
        /// copied into oldState at its end, so a press counts once.
        /// </summary>
        private GamePadState currentState;
        private GamePadState oldState;
        private RescueChopperMain main;

        SpriteBatch spriteBatch;
        Texture2D entryBackTex;
        Texture2D entryForeTex;
        Texture2D headBackTex;
        Texture2D headForeTex;
        Texture2D headingNameTex;
        Texture2D entryPaletteTex;
        Texture2D entryPaletteSelectedTex;
        Texture2D entryResumeTex;
        Texture2D entryQuitTex;

        SpriteFont nasa16;
        SpriteFont nasa28;

        Vector2 headingPos;
        Vector2 option1Pos;
        Vector2 option2Pos;
        Vector2 option3Pos;
        Vector2 option4Pos;
        Vector2 option5Pos;
        Vector2 option6Pos;

        /// <summary>
        /// Six selectable entries, indices 0 to 5; the stick handling keeps selectedEntry in that
        /// range.
        /// </summary>
        int noOfEntries = 6;
        /// <summary>
        /// Read once when the screen is created and truncated to a step: an Sfx of 0.5 gives 5.
        /// These counters, not OptionsManager, are what the left and right pushes change and what
        /// Draw shows.
        /// </summary>
        int sfxVolume = (int)(OptionsManager.CurrentOptions.Sfx * 10);
        int musicVolume = (int)(OptionsManager.CurrentOptions.Music * 10);
        MainGameScreen gameScreen;
        int selectedEntry = 0;
        /// <summary>
        /// Used only to seed the background city view from the camera's world and chase position
        /// when quitting to the title menu.
        /// </summary>
        ChaseCamera chaseCamera;


        public PauseScreen(ScreenManager screenManager, MainGameScreen mainGame, ChaseCamera camera)
            : base(screenManager)
        {
            gameScreen = mainGame;
            // The game is cast directly, so the constructor throws if it is not a
            // RescueChopperMain; main supplies the pad index and the storage container.
            m_eventManager = ((RescueChopperMain)screenManager.Game).EventManager;
            main = (RescueChopperMain)screenManager.Game;
            TransitionOnTime = TimeSpan.FromSeconds(1.0f);
            TransitionOffTime = TimeSpan.FromSeconds(0.5f);
            chaseCamera = camera;
        }

        public override void LoadContent()
        {
            m_textManager = new TextManager(ScreenManager.GraphicsDevice,
                    ScreenManager.Game.Content);
            ContentManager content = ScreenManager.Game.Content;

            spriteBatch = new SpriteBatch(ScreenManager.Game.GraphicsDevice);
            headBackTex = content.Load<Texture2D>("Textures/Menus/headBackground");
            headForeTex = content.Load<Texture2D>("Textures/Menus/headForeground");
            headingNameTex = content.Load<Texture2D>("Textures/Menus/headPaused");
            entryBackTex = content.Load<Texture2D>("Textures/Menus/entryBackground");
            entryForeTex = content.Load<Texture2D>("Textures/Menus/entryForeground");
            entryPaletteTex = content.Load<Texture2D>("Textures/Menus/entryPalette");
            entryPaletteSelectedTex = content.Load<Texture2D>("Textures/Menus/entryPaletteArrows");
            entryResumeTex = content.Load<Texture2D>("Textures/Menus/entryResume");
            entryQuitTex = content.Load<Texture2D>("Textures/Menus/entryQuit");

            nasa16 = content.Load<SpriteFont>("Fonts/nasaliza16");
            nasa28 = content.Load<SpriteFont>("Fonts/nasa28tex");

            headingPos = new Vector2(180, 100);
            // Rows stack below the heading: the first is 30 pixels under it and each next one an
            // entry height plus 10 further. With a 60 pixel heading and 50 pixel entries, rows
            // start at Y 190, 250, 310, 370, 430 and 490.
            option1Pos = new Vector2(headingPos.X, headingPos.Y + headingNameTex.Height + 30.0f);
            float height = entryBackTex.Height+10;
            option2Pos = new Vector2(option1Pos.X, option1Pos.Y + height);
            option3Pos = new Vector2(option1Pos.X, option1Pos.Y + 2 * height);
            option4Pos = new Vector2(option1Pos.X, option1Pos.Y + 3*height);
            option5Pos = new Vector2(option1Pos.X, option1Pos.Y + 4 * height);
            option6Pos = new Vector2(option1Pos.X, option1Pos.Y + 5 * height);

            // currentState has not been read from the pad yet here, so oldState starts from the
            // same unread snapshot.
            oldState = currentState;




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

            // Buttons come from the pad that pressed Start on the intro screen, while stick
            // movement below is read from ScreenManager.InputThing.
            currentState = GamePad.GetState(main.DetectedPlayerIndex);

            // B resumes from any entry and also saves the options to the storage container before
            // the screen exits.
            if (IsPressed(Buttons.B))
            {
                m_eventManager.Send(new UnPauseEvent());
                OptionsManager.Serialize(main.Container);
                ExitScreen();
            }

            // A push counts only when the previous stick Y was within 0.08 of centre, so holding
            // the stick down moves the selection one row rather than one row per frame.
            if (ScreenManager.InputThing.CurrentPadState.ThumbSticks.Left.Y < -0.1f)
            {

                if (NickMathHelper.AlmostEquals(ScreenManager.InputThing.OldPadState.ThumbSticks.Left.Y, 0.0f, 0.08f))
                {
                    // The change event is sent before the bound check, so it still goes out when
                    // the selection is already on the last row.
                    m_eventManager.SendImmediate(new MenuSelectChangeEvent());
                    selectedEntry++;
                    if (selectedEntry == noOfEntries)
                    {
                        selectedEntry--;
                    }
                }
            }
            if (ScreenManager.InputThing.CurrentPadState.ThumbSticks.Left.Y > 0.1f)
            {

                if (NickMathHelper.AlmostEquals(ScreenManager.InputThing.OldPadState.ThumbSticks.Left.Y, 0.0f, 0.08f))
                {
                    m_eventManager.SendImmediate(new MenuSelectChangeEvent());
                    selectedEntry--;
                    if (selectedEntry < 0)
                    {
                        selectedEntry = 0;
                    }
                }
            }
            if(selectedEntry==0 && IsPressed(Buttons.A))
            {
                m_eventManager.Send(new UnPauseEvent());
                ExitScreen();
            }
            // Quit, on the last row: sound reset, menu activation event, removal of the game
            // screen, unpause for quit, saving options, then the quit event, in that order.
            if (selectedEntry == noOfEntries - 1 && IsPressed(Buttons.A))
            {
                m_eventManager.Send(new ResetSoundEvent());
                m_eventManager.Send(new MenuSelectionActivateEvent());
                gameScreen.RemoveMainGameScreen();
                m_eventManager.Send(new UnPauseForQuitEvent());
                OptionsManager.Serialize(main.Container);
                m_eventManager.Send(new GameQuitEvent());
                RescueChopperMain game = ScreenManager.Game as RescueChopperMain;
                // Builds the background city view from the camera's world and chase position,
                // stores it on the game object and adds it ahead of the title menu.
                game.BackgroundCityScreen = new BackgroundCityViewScreen(game.Renderer, ScreenManager, game.AudioController, game.EventManager, chaseCamera.World, chaseCamera.ChasePosition);
                ScreenManager.AddScreen(game.BackgroundCityScreen);
                ScreenManager.AddScreen(new TitleMenuScreen(ScreenManager,2f));
                ExitScreen();

            }
            // Palette row: a right or left push past 0.2, counted once by requiring the previous X
            // within 0.18 of centre, cycles the screen manager's palettes.
            if (selectedEntry == 1)
            {
                if (ScreenManager.InputThing.CurrentPadState.ThumbSticks.Left.X > 0.2f)
                {
                    if (NickMathHelper.AlmostEquals(ScreenManager.InputThing.OldPadState.ThumbSticks.Left.X, 0, 0.18f))
                    {
                        ScreenManager.CreatedPalettes.NextPalette();
                    }
                }
                if (ScreenManager.InputThing.CurrentPadState.ThumbSticks.Left.X < -0.2f)
                {
                    if (NickMathHelper.AlmostEquals(ScreenManager.InputThing.OldPadState.ThumbSticks.Left.X, 0, 0.18f))
                    {
                        ScreenManager.CreatedPalettes.PreviousPalette();
                    }
                }
            }
            // Music row: each push moves the step by one and clamps to 0..10 before writing
            // tenths, so 7 becomes 8 and Music 0.8; at 10 a right push leaves 10 and writes 1.0
            // again.
            if (selectedEntry == 2)
            {
                if (ScreenManager.InputThing.CurrentPadState.ThumbSticks.Left.X > 0.2f)
                {
                    if (NickMathHelper.AlmostEquals(ScreenManager.InputThing.OldPadState.ThumbSticks.Left.X, 0, 0.18f))
                    {
                        musicVolume++;
                        musicVolume = (int)MathHelper.Clamp(musicVolume, 0, 10);
                        OptionsManager.CurrentOptions.Music = musicVolume * 0.1f;
                    }
                }
                if (ScreenManager.InputThing.CurrentPadState.ThumbSticks.Left.X < -0.2f)
                {
                    if (NickMathHelper.AlmostEquals(ScreenManager.InputThing.OldPadState.ThumbSticks.Left.X, 0, 0.18f))
                    {
                        musicVolume--;
                        musicVolume = (int)MathHelper.Clamp(musicVolume, 0, 10);
                        OptionsManager.CurrentOptions.Music = musicVolume * 0.1f;
                    }
                }
            }
            // The effects row works the same way on sfxVolume and OptionsManager Sfx.
            if (selectedEntry == 3)
            {
                if (ScreenManager.InputThing.CurrentPadState.ThumbSticks.Left.X > 0.2f)
                {
                    if (NickMathHelper.AlmostEquals(ScreenManager.InputThing.OldPadState.ThumbSticks.Left.X, 0, 0.18f))
                    {
                        sfxVolume++;
                        sfxVolume = (int)MathHelper.Clamp(sfxVolume, 0, 10);
                        OptionsManager.CurrentOptions.Sfx = sfxVolume * 0.1f;
                    }
                }
                if (ScreenManager.InputThing.CurrentPadState.ThumbSticks.Left.X < -0.2f)
                {
                    if (NickMathHelper.AlmostEquals(ScreenManager.InputThing.OldPadState.ThumbSticks.Left.X, 0, 0.18f))
                    {
                        sfxVolume--;
                        sfxVolume = (int)MathHelper.Clamp(sfxVolume, 0, 10);
                        OptionsManager.CurrentOptions.Sfx = sfxVolume * 0.1f;
                    }
                }
            }
            if (selectedEntry == 4)
            {
                // Help is opened with the input helper's PadPress rather than IsPressed, and the
                // pause screen does not exit.
                if (ScreenManager.InputThing.PadPress(Buttons.A))
                {
                    ScreenManager.AddScreen(new HelpScreen(ScreenManager));
                }
            }
            
            // Re-clamps both counters each frame; the old-state copy must stay last so IsPressed
            // compares against this frame on the next call.
            musicVolume = (int)MathHelper.Clamp(musicVolume, 0, 10);
            sfxVolume = (int)MathHelper.Clamp(sfxVolume, 0, 10);
            oldState = currentState;


        }
        /// <summary>
        /// True only on the frame a button goes from up to down, so holding A or B does not repeat
        /// the action.
        /// </summary>
        private bool IsPressed(Buttons button)
        {
            if (currentState.IsButtonDown(button) && oldState.IsButtonUp(button))
            {
                return true;
            }
            return false;
        }

        public override void Draw(GameTime gameTime)
        {
            // Seven rows are animated: index 0 is the heading and 1 to 6 are the entries. Each
            // gets a progress from the Step helper with its index reversed, which staggers the
            // rows, then squared, so 0.5 becomes 0.25 and movement starts slowly.
            float offsetLag = 0.5f;
            float[] entryOffsetProgress = new float[7];


            for (int i = 0; i < 7; i++)
            {
                entryOffsetProgress[i] = Step(offsetLag, 7, 7 - i);
                entryOffsetProgress[i] = (float)Math.Pow(entryOffsetProgress[i], 2);
            }

            Vector2[] entryOffset = new Vector2[7];
            // While leaving, the heading rises and the entries drop by up to 300 pixels; otherwise
            // each row slides left by up to 500 pixels using the mirrored progress 6 - i, which
            // reverses the stagger order.
            if (ScreenState == ScreenState.TransitionOff)
            {

                for (int i = 0; i < 7; i++)
                {
                    if (i == 0)
                    {
                        entryOffset[i].Y -= entryOffsetProgress[i] * 300;
                    }
                    else
                    {
                        entryOffset[i].Y += entryOffsetProgress[i] * 300;
                    }
                }
            }
            else
            {

                for (int i = 0; i < 7; i++)
                {
                    entryOffset[i].X -= entryOffsetProgress[6 - i] * 500;
                }
            }
            spriteBatch.Begin();
            DrawScreenHeading(spriteBatch, headingNameTex, headingPos, entryOffset[0], entryOffsetProgress[0]);
            DrawMenuEntry(0, spriteBatch, entryResumeTex, option1Pos, entryOffset[1], entryOffsetProgress[1]);
            // The palette row swaps to its arrowed texture while selected.
            if (selectedEntry == 1)
            {
                DrawMenuEntry(1, spriteBatch, entryPaletteSelectedTex, option2Pos, entryOffset[2], entryOffsetProgress[2]);
            }
            else
            {
                DrawMenuEntry(1, spriteBatch, entryPaletteTex, option2Pos, entryOffset[2], entryOffsetProgress[2]);
            }
            // The music and effects rows show their 0 to 10 step as text; help is a centred label;
            // resume, palette and quit use textures.
            DrawMenuEntry(2, spriteBatch, "music", musicVolume.ToString(), option3Pos, entryOffset[3], entryOffsetProgress[3]);
            DrawMenuEntry(3, spriteBatch, "sfx", sfxVolume.ToString(), option4Pos, entryOffset[4], entryOffsetProgress[4]);
            DrawMenuEntry(4, spriteBatch, "help", option5Pos, entryOffset[5], entryOffsetProgress[5]);
            DrawMenuEntry(5, spriteBatch, entryQuitTex, option6Pos, entryOffset[6], entryOffsetProgress[6]);

            spriteBatch.End();
        }

        /// <summary>
        /// Label with a value on the right. The label sits 15 pixels in; the value is right-aligned
        /// 15 pixels inside X 308, so text 30 pixels wide lands at X 263. Every layer fades as 1 -
        /// transitionPosition and switches to the MenuSelected colours on the chosen row.
        /// </summary>
        private void DrawMenuEntry(int myEntry, SpriteBatch spriteBatch, string label, string setting, Vector2 restPosition, Vector2 offsetPosition, float transitionPosition)
        {
            Vector2 labelPos = new Vector2(15, 0);
            Vector2 settingPos = nasa28.MeasureString(setting);
            settingPos.X = 308.0f - settingPos.X-15;
            settingPos.Y = 0;

            if (myEntry != selectedEntry)
            {
                spriteBatch.Draw(entryBackTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuBackground, 1 - transitionPosition));
                spriteBatch.Draw(entryForeTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuForeground, 1 - transitionPosition));
                spriteBatch.DrawString(nasa28, label, restPosition + offsetPosition + labelPos, new Color(RenderParameterStore.MenuText, 1 - transitionPosition));
                spriteBatch.DrawString(nasa28, setting, restPosition + offsetPosition + settingPos, new Color(RenderParameterStore.MenuText, 1 - transitionPosition));

            }
            else
            {
                spriteBatch.Draw(entryBackTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuSelectedBackground, 1 - transitionPosition));
                spriteBatch.Draw(entryForeTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuSelectedForeground, 1 - transitionPosition));
                spriteBatch.DrawString(nasa28, label, restPosition + offsetPosition + labelPos, new Color(RenderParameterStore.MenuSelectedText, 1 - transitionPosition));
                spriteBatch.DrawString(nasa28, setting, restPosition + offsetPosition + settingPos, new Color(RenderParameterStore.MenuSelectedText, 1 - transitionPosition));
            }
        }
        /// <summary>
        /// Label only, centred on X 154: text 60 pixels wide starts at 124. Colours and fading
        /// follow the label-and-value overload.
        /// </summary>
        private void DrawMenuEntry(int myEntry, SpriteBatch spriteBatch, string label, Vector2 restPosition, Vector2 offsetPosition, float transitionPosition)
        {
            Vector2 labelPos = new Vector2(0, 0);
            Vector2 sizeText = nasa28.MeasureString(label);
            labelPos.X = 154.0f - sizeText.X / 2.0f;
            if (myEntry != selectedEntry)
            {
                spriteBatch.Draw(entryBackTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuBackground, 1 - transitionPosition));
                spriteBatch.Draw(entryForeTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuForeground, 1 - transitionPosition));
                spriteBatch.DrawString(nasa28, label, restPosition + offsetPosition + labelPos, new Color(RenderParameterStore.MenuText, 1 - transitionPosition));

            }
            else
            {
                spriteBatch.Draw(entryBackTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuSelectedBackground, 1 - transitionPosition));
                spriteBatch.Draw(entryForeTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuSelectedForeground, 1 - transitionPosition));
                spriteBatch.DrawString(nasa28, label, restPosition + offsetPosition + labelPos, new Color(RenderParameterStore.MenuSelectedText, 1 - transitionPosition));

            }
        }
        /// <summary>
        /// Texture entry: the caption texture is drawn at the row origin over the background and
        /// foreground, tinted with the text colour.
        /// </summary>
        private void DrawMenuEntry(int myEntry, SpriteBatch spriteBatch, Texture2D menuTex, Vector2 restPosition, Vector2 offsetPosition, float transitionPosition)
        {
            if (myEntry != selectedEntry)
            {
                spriteBatch.Draw(entryBackTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuBackground, 1 - transitionPosition));
                spriteBatch.Draw(entryForeTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuForeground, 1 - transitionPosition));
                spriteBatch.Draw(menuTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuText, 1 - transitionPosition));

            }
            else
            {
                spriteBatch.Draw(entryBackTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuSelectedBackground, 1 - transitionPosition));
                spriteBatch.Draw(entryForeTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuSelectedForeground, 1 - transitionPosition));
                spriteBatch.Draw(menuTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuSelectedText, 1 - transitionPosition));

            }
        }

        /// <summary>
        /// The heading has no selected state, so it uses the plain menu colours, faded as 1 -
        /// transitionPosition.
        /// </summary>
        private void DrawScreenHeading(SpriteBatch spriteBatch, Texture2D headingTex, Vector2 restPosition, Vector2 offsetPosition, float transitionPosition)
        {
            spriteBatch.Draw(headBackTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuBackground, 1 - transitionPosition));
            spriteBatch.Draw(headForeTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuForeground, 1 - transitionPosition));
            spriteBatch.Draw(headingTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuText, 1 - transitionPosition));
        }

    }

}
