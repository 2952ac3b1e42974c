/*
 * Shows a menu of three settings (music volume, sound-effect volume and Y inversion), where the
 * left thumbstick moves the highlight and changes the highlighted value. LoadContent loads the
 * textures and font, lays out the heading and entry positions, and seeds the two volume steps from
 * OptionsManager.CurrentOptions. HandleInput then edits those steps and writes them back as
 * fractions of 0..1. Draw renders the heading and entries with per-row slide and fade offsets.
 * Pressing X serializes the options, adds the title menu and exits this screen.
 */
#region Using Statements
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using CyreDex.Audio;
using RescueChopper.GameStateAndEvents;
using RescueChopper.Rendering;
using CyreDex.Helper;
using CyreDex.Events;
#endregion

namespace RescueChopper.Screens
{
    class OptionsScreen : BaseGameScreen
    {
        /// <summary>
        /// Cached from the screen manager so input handling can send menu sound events without
        /// looking it up each frame.
        /// </summary>
        EventManager eventManager;

        #region Fields

        /// <summary>
        /// Static, so every instance shares these; the starting value of 8 is overwritten from the
        /// saved options in LoadContent.
        /// </summary>
        static int musicVolume = 8;
        static int sfxVolume = 8;

        /// <summary>
        /// Static, so reopening the screen keeps the last highlighted row instead of starting at
        /// the top.
        /// </summary>
        static int selectedEntry = 0;
        /// <summary>
        /// Matches the three rows drawn in Draw and the three input branches for selectedEntry 0, 1
        /// and 2.
        /// </summary>
        int noOfEntries = 3;

        SpriteBatch spriteBatch;

        Texture2D entryBackTex, entryForeTex, headBackTex, headForeTex;
        Texture2D headingNameTex, entryOption1Tex, entryOption2Tex, entryOption3Tex, entryOption4Tex;

        SpriteFont nasa28;        

        Vector2 headingPos,option1Pos, option2Pos, option3Pos, option4Pos;

        RescueChopperMain main;
        #endregion

        /// <summary>
        /// Sets the screen to take 1 second to come in and half a second to leave.
        /// </summary>
        public OptionsScreen(ScreenManager screenManager)
            : base(screenManager)
        {
            eventManager = ScreenManager.EventManager;

            TransitionOnTime = TimeSpan.FromSeconds(1.0f);
            TransitionOffTime = TimeSpan.FromSeconds(0.5f);

            // The `as` cast yields null if the game is not a RescueChopperMain, and Update and
            // HandleInput dereference main without checking.
            main = screenManager.Game as RescueChopperMain;
        }

        #region Load Content
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            // Created here and disposed in UnloadContent, so Draw and UnloadContent depend on
            // LoadContent having run first.
            spriteBatch = new SpriteBatch(ScreenManager.Game.GraphicsDevice);

            headBackTex = content.Load<Texture2D>("Textures/Menus/headBackground");
            headForeTex = content.Load<Texture2D>("Textures/Menus/headForeground");
            headingNameTex = content.Load<Texture2D>("Textures/Menus/headOptions");

            entryBackTex = content.Load<Texture2D>("Textures/Menus/entryBackground");
            entryForeTex = content.Load<Texture2D>("Textures/Menus/entryForeground");

            entryOption1Tex = content.Load<Texture2D>("Textures/Menus/entryBuy");
            entryOption2Tex = content.Load<Texture2D>("Textures/Menus/entryBuy");
            entryOption3Tex = content.Load<Texture2D>("Textures/Menus/entryBuy");
            entryOption4Tex = content.Load<Texture2D>("Textures/Menus/entryBuy");

            nasa28 = content.Load<SpriteFont>("Fonts/nasa28tex");

            // The first entry sits 30 pixels below the bottom of the heading texture. For example,
            // a 60-pixel heading puts option1 at y = 100 + 60 + 30 = 190.
            headingPos = new Vector2(180f, 100f);
            option1Pos = new Vector2(headingPos.X, headingPos.Y + headingNameTex.Height + 30f);

            //we just need the height from the background to give us the vertical setting
            float verticalSetting = entryBackTex.Height + 10;

            // Rows are spaced by the entry background height plus 10. A 50-pixel background gives
            // a spacing of 60, so option2 lands at 250 and option3 at 310.
            option2Pos = new Vector2(option1Pos.X, option1Pos.Y + verticalSetting);
            option3Pos = new Vector2(option1Pos.X, option1Pos.Y + 2*verticalSetting);
            option4Pos = new Vector2(option1Pos.X, option1Pos.Y + 3 * verticalSetting);

            // Both volumes start from the saved options, scaled from 0..1 to the nearest of 0..10
            // steps, so float error cannot turn 0.7 into 6.
            sfxVolume = (int)Math.Round(OptionsManager.CurrentOptions.Sfx*10.0f);
            musicVolume = (int)Math.Round(OptionsManager.CurrentOptions.Music * 10.0f);
        }

        public override void UnloadContent()
        {
            // Only the sprite batch is disposed here; the textures and font came from the game's
            // shared ContentManager.
            spriteBatch.Dispose();
            base.UnloadContent();
        }
        #endregion

        #region Update
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The audio controller is updated every frame with a zero position, up and forward
            // vectors and a zero vector, so sounds keep playing while this screen is open.
            main.AudioController.Update(gameTime, Vector3.Zero, Vector3.Up, Vector3.Forward, Vector3.Zero);
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
        #endregion

        #region Handle Input

        public override void HandleInput(GameTime gameTime)
        {
            // The steps run in this order: play the activate sound, save the options to
            // main.Container, push the title menu, then exit. The rest of HandleInput still runs
            // in the same call after ExitScreen.
            if (ScreenManager.InputThing.PadPress(Buttons.X))
            {
                eventManager.SendImmediate(new MenuSelectionActivateEvent());
                OptionsManager.Serialize(main.Container);
                ScreenManager.AddScreen(new TitleMenuScreen(ScreenManager));
                ExitScreen();
            }

            #region Press Down or Up
            // A vertical deflection beyond 0.1 either way counts as a push.
            if (ScreenManager.InputThing.CurrentPadState.ThumbSticks.Left.Y < -0.1f ||
                ScreenManager.InputThing.CurrentPadState.ThumbSticks.Left.Y > 0.1f)
            {
                // The push only counts when the stick was within 0.08 of rest on the previous
                // frame, so holding it moves one row per push, not one row per frame. The change
                // sound is sent even when the selection is already at an end and does not move.
                if (NickMathHelper.AlmostEquals(ScreenManager.InputThing.OldPadState.ThumbSticks.Left.Y, 0f, 0.08f))
                {
                    // Play sound on selection
                    eventManager.SendImmediate(new MenuSelectChangeEvent());

                    // Pushing the stick down gives a negative Y and moves to the next row. At row
                    // 2 the increment reaches noOfEntries and is undone, so the selection stays in
                    // 0..2.
                    if (ScreenManager.InputThing.CurrentPadState.ThumbSticks.Left.Y < -0.1f)
                    {
                        // Change selection
                        selectedEntry++;

                        // verify the range
                        if (selectedEntry == noOfEntries)
                        {
                            selectedEntry--;
                        }
                    }
                    // Pushing up moves to the previous row, and the selection is held at 0.
                    if (ScreenManager.InputThing.CurrentPadState.ThumbSticks.Left.Y > 0.1f)
                    {
                        // Change selection
                        selectedEntry--;

                        // verify the range
                        if (selectedEntry < 0)
                        {
                            selectedEntry = 0;
                        }
                    }
                }
            }
            #endregion

            #region Press Left or Right
            //Music was selected
            if (selectedEntry == 0)
            {
                // Works like vertical movement but with a 0.2 threshold and a 0.18 rest band. One
                // right push raises music one step; for example, 8 becomes 9 and Music is stored
                // as 0.9.
                if (ScreenManager.InputThing.CurrentPadState.ThumbSticks.Left.X > 0.2f)
                {
                    if (NickMathHelper.AlmostEquals(ScreenManager.InputThing.OldPadState.ThumbSticks.Left.X, 0f, 0.18f))
                    {
                        musicVolume++;
                        musicVolume = (int)MathHelper.Clamp(musicVolume, 0, 10);

                        OptionsManager.CurrentOptions.Music = musicVolume*0.1f;
                    }
                }
                // A left push lowers music one step, clamped at 0. The saved value then becomes 0
                // times 0.1, which is 0.
                if (ScreenManager.InputThing.CurrentPadState.ThumbSticks.Left.X < -0.2f)
                {
                    if (NickMathHelper.AlmostEquals(ScreenManager.InputThing.OldPadState.ThumbSticks.Left.X, 0f, 0.18f))
                    {
                        musicVolume--;
                        musicVolume = (int)MathHelper.Clamp(musicVolume, 0, 10);

                        OptionsManager.CurrentOptions.Music = musicVolume*0.1f;
                    }
                }
            }
            //Sfx was selected
            if (selectedEntry == 1)
            {
                // Sound effects use the same one-step-per-push rule, with the step kept in 0..10
                // and stored as step times 0.1.
                if (ScreenManager.InputThing.CurrentPadState.ThumbSticks.Left.X > 0.2f)
                {
                    if (NickMathHelper.AlmostEquals(ScreenManager.InputThing.OldPadState.ThumbSticks.Left.X, 0f, 0.18f))
                    {
                        sfxVolume++;
                        sfxVolume = (int)MathHelper.Clamp(sfxVolume, 0, 10);

                        OptionsManager.CurrentOptions.Sfx = sfxVolume*0.1f;
                    }
                }
                if (ScreenManager.InputThing.CurrentPadState.ThumbSticks.Left.X < -0.2f)
                {
                    if (NickMathHelper.AlmostEquals(ScreenManager.InputThing.OldPadState.ThumbSticks.Left.X, 0f, 0.18f))
                    {
                        sfxVolume--;
                        sfxVolume = (int)MathHelper.Clamp(sfxVolume, 0, 10);

                        OptionsManager.CurrentOptions.Sfx = sfxVolume*0.1f;
                    }
                }
            }
            // These clamps run on every call regardless of the selected row. They also pull a
            // loaded value outside 0..10 back into range for display, but they do not rewrite
            // CurrentOptions.
            musicVolume = (int)MathHelper.Clamp(musicVolume, 0, 10);
            sfxVolume = (int)MathHelper.Clamp(sfxVolume, 0, 10);

            //InvertY option is selected
            if (selectedEntry == 2)
            {
                // Either direction flips the flag, since there are only two states.
                if (ScreenManager.InputThing.CurrentPadState.ThumbSticks.Left.X > 0.2f)
                {
                    if (NickMathHelper.AlmostEquals(ScreenManager.InputThing.OldPadState.ThumbSticks.Left.X, 0f, 0.18f))
                    {
                        OptionsManager.InvertY = !OptionsManager.InvertY;
                    }
                }
                if (ScreenManager.InputThing.CurrentPadState.ThumbSticks.Left.X < -0.2f)
                {
                    if (NickMathHelper.AlmostEquals(ScreenManager.InputThing.OldPadState.ThumbSticks.Left.X, 0f, 0.18f))
                    {
                        OptionsManager.InvertY = !OptionsManager.InvertY;
                    }
                }
            }
            #endregion
        }
        #endregion

        #region Draw

        public override void Draw(GameTime gameTime)
        {
            // Each slot holds Step's result for row 6 - i, squared. Slot 0 drives the heading and
            // slots 1 to 3 the three entries, and the same value sets each row's alpha to 1 minus
            // it.
            float transitionThicknessSetting = 0.5f;
            float[] transitionPosition = new float[6];
            for (int i = 0; i < 6; i++)
            {
                transitionPosition[i] = Step(transitionThicknessSetting, 6, 6 - i);
                // Squaring shrinks smaller values more than larger ones; for example, 0.5 becomes
                // 0.25.
                transitionPosition[i] = (float)Math.Pow(transitionPosition[i], 2);
            }

            Vector2[] offSetPositions = new Vector2[6];

            //TransitionOn
            if (ScreenState == ScreenState.TransitionOn)
            {
                // On the way in, the heading is pushed up and the entries down, each by 300 times
                // its value, so they slide into place as the values fall.
                for (int i = 0; i < 6; i++)
                {
                    if (i == 0)
                    {
                        offSetPositions[i].Y -= transitionPosition[i] * 300;
                    }
                    else
                    {
                        offSetPositions[i].Y += transitionPosition[i] * 300;
                    }

                }
            }
            else //TransitionOff
            {
                // In every other state, rows shift left by 500 times the value at index 5 - i,
                // which reverses the order of the stagger compared with the way in.
                for (int i = 0; i < 6; i++)
                {
                    offSetPositions[i].X -= transitionPosition[5 - i] * 500;
                }
            }

            //begin drawing operations
            spriteBatch.Begin();

            // The heading uses slot 0, and the three entries use slots 1 to 3 in order down the
            // screen.
            DrawScreenHeading(spriteBatch, headingNameTex, headingPos, offSetPositions[0], transitionPosition[0]);

            // Volumes show as their 0..10 step, not as the stored fraction.
            DrawMenuEntry(0, spriteBatch, "music", musicVolume.ToString(), option1Pos, offSetPositions[1], transitionPosition[1]);

            DrawMenuEntry(1, spriteBatch, "sfx", sfxVolume.ToString(), option2Pos, offSetPositions[2], transitionPosition[2]);

            DrawMenuEntry(2, spriteBatch, "invert y", OptionsManager.InvertY ? "on" : "off", option3Pos, offSetPositions[3], transitionPosition[3]);            

            spriteBatch.End();
        }

        /// <summary>
        /// Draws one settings row as two background layers, a left-aligned label and a
        /// right-aligned value. Every layer takes the same offset and the same alpha of 1 minus
        /// transitionPosition.
        /// </summary>
        private void DrawMenuEntry(int myEntry, SpriteBatch spriteBatch, string label, string setting, Vector2 restPosition, Vector2 offsetPosition, float transitionPosition)
        {
            // The label starts 15 pixels in from the row's left edge.
            Vector2 labelOffset = new Vector2(15, 0);

            //place the setting on the right side labelOffset gets a little bit of margin
            Vector2 settingOffset = nasa28.MeasureString(setting);
            // Right-aligns the value so that it ends 15 pixels before x = 308 relative to the row.
            // For example, a value 40 pixels wide starts at 308 - 40 - 15 = 253.
            settingOffset.X = 308 - settingOffset.X - 15;
            settingOffset.Y = 0;

            // The highlighted row uses the selected colour set, and every other row uses the
            // normal menu colours.
            if (myEntry == selectedEntry)
            {
                spriteBatch.Draw(entryBackTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuSelectedBackground, 1f - transitionPosition));
                spriteBatch.Draw(entryForeTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuSelectedForeground, 1f - transitionPosition));
                spriteBatch.DrawString(nasa28, label, restPosition + offsetPosition + labelOffset, new Color(RenderParameterStore.MenuSelectedText, 1f - transitionPosition));
                spriteBatch.DrawString(nasa28, setting, restPosition + offsetPosition + settingOffset,  new Color(RenderParameterStore.MenuSelectedText, 1f - transitionPosition));
            }
            else
            {
                spriteBatch.Draw(entryBackTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuBackground, 1f - transitionPosition));
                spriteBatch.Draw(entryForeTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuForeground, 1f - transitionPosition));
                spriteBatch.DrawString(nasa28, label, restPosition + offsetPosition + labelOffset, new Color(RenderParameterStore.MenuText, 1f - transitionPosition));
                spriteBatch.DrawString(nasa28, setting, restPosition + offsetPosition + settingOffset, new Color(RenderParameterStore.MenuText, 1f - transitionPosition));
            }
        }

        /// <summary>
        /// Same layout and colours as the text overload, but a whole texture is drawn on top of the
        /// two background layers in place of the label and value.
        /// </summary>
        private void DrawMenuEntry(int myEntry, SpriteBatch spriteBatch, Texture2D menuTex, Vector2 restPosition, Vector2 offsetPosition, float transitionPosition)
        {
            if (myEntry == selectedEntry)
            {
                spriteBatch.Draw(entryBackTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuSelectedBackground, 1f - transitionPosition));
                spriteBatch.Draw(entryForeTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuSelectedForeground, 1f - transitionPosition));
                spriteBatch.Draw(menuTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuSelectedText, 1f - transitionPosition));
            }
            else
            {
                spriteBatch.Draw(entryBackTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuBackground, 1f - transitionPosition));
                spriteBatch.Draw(entryForeTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuForeground, 1f - transitionPosition));
                spriteBatch.Draw(menuTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuText, 1f - transitionPosition));
            }
        }

        /// <summary>
        /// The heading is not selectable, so it always uses the normal menu colours, fading with
        /// its own slot's value.
        /// </summary>
        private void DrawScreenHeading(SpriteBatch spriteBatch, Texture2D headingTex, Vector2 restPosition, Vector2 offsetPosition, float transitionPosition)
        {
            spriteBatch.Draw(headBackTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuBackground, 1f - transitionPosition));
            spriteBatch.Draw(headForeTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuForeground, 1f - transitionPosition));
            spriteBatch.Draw(headingTex, restPosition + offsetPosition, new Color(RenderParameterStore.MenuText, 1f - transitionPosition));
        }

        #endregion
    }
}
