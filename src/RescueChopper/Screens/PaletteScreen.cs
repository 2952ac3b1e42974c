/*
 * A menu screen for browsing, creating and removing colour palettes held by the screen manager.
 * The constructor picks up the shared event manager and palette collection; LoadContent loads the
 * menu art and works out a fixed layout, including a seven-column strip of swatches. Each frame
 * HandleInput compares the gamepad with the previous frame's state, moves the selection among
 * three entries (0 the palette strip and name, 1 new, 2 remove), and either changes the current
 * palette or swaps to another screen. Draw slides and fades five elements in a staggered order,
 * and the strip shows the current palette in the middle with three neighbours on each side,
 * wrapping around the list.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using CyreDex.Events;
using CyreDex.Helper;
namespace RescueChopper.Screens
{
    /// <summary>
    /// A class for handling the palettes.
    /// </summary>
    class PaletteScreen : BaseGameScreen
    {
        #region Fields

        /// <summary>
        /// Used to send menu selection events at the moment input moves the selection or leaves the
        /// screen.
        /// </summary>
        EventManager eventManager;
        /// <summary>
        /// Created in LoadContent and disposed in UnloadContent, so this screen owns it.
        /// </summary>
        SpriteBatch spriteBatch;
        /// <summary>
        /// A list of all the palettess
        /// </summary>
        RescueChopper.Rendering.CreatePalettes palettes;

        // Input handling
        GamePadState currentState;
        /// <summary>
        /// Previous frame's pad state; comparing it with currentState turns a held button or stick
        /// into a single step.
        /// </summary>
        GamePadState oldState;

        // Textures
        Texture2D entryBackTex;
        Texture2D entryForeTex;
        Texture2D headBackTex;
        Texture2D headForeTex;
        Texture2D nameBackTex;
        Texture2D nameForeTex;
        Texture2D headingPaletteTex;
        Texture2D entryNewTex;
        Texture2D entryRemoveTex;
        Texture2D paletteBackgroundSelected;
        Texture2D paletteSquare;
        Texture2D paletteSquareSelected;

        // Fonts
        SpriteFont nasa16;

        // Vectors
        Vector2 headingPos;
        /// <summary>
        /// Top-left of the swatch strip; the column offsets in palettesPos are added to it when
        /// drawing.
        /// </summary>
        Vector2 swatchesPos;
        Vector2 namePos;
        Vector2 removePos;
        Vector2 newPos;
        /// <summary>
        /// Seven column offsets: index 3 is the current palette, 0 to 2 the three before it and 4
        /// to 6 the three after. Its length drives both the layout and the drawing loops.
        /// </summary>
        Vector2[] palettesPos;

        // Variables
        int noEntries = 3;
        /// <summary>
        /// 0 is the palette strip and name, 1 is new and 2 is remove; HandleInput keeps it between
        /// 0 and noEntries - 1.
        /// </summary>
        int selectedEntry;

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="screenManager">The screen manager holding the palettes.</param>
        public PaletteScreen(ScreenManager screenManager)
            : base(screenManager)
        {
            // The palette collection is shared with ScreenManager, so changes made here are the
            // ones other screens see.
            eventManager = ScreenManager.EventManager;
            palettes = ScreenManager.CreatedPalettes;
            TransitionOnTime = TimeSpan.FromSeconds(1.0f);
            TransitionOffTime = TimeSpan.FromSeconds(0.5f);

            // Seeding both states with the same reading means the first HandleInput sees no change
            // and cannot fire a press that started before the screen opened.
            currentState = GamePad.GetState(((RescueChopperMain)ScreenManager.Game).DetectedPlayerIndex);
            oldState = currentState;
            palettesPos = new Vector2[7];
        }

        // Load graphics content
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            spriteBatch = new SpriteBatch(ScreenManager.Game.GraphicsDevice);

            headBackTex = content.Load<Texture2D>("Textures/Menus/headBackground");
            headForeTex = content.Load<Texture2D>("Textures/Menus/headForeground");
            headingPaletteTex = content.Load<Texture2D>("Textures/Menus/headPalette");
            entryBackTex = content.Load<Texture2D>("Textures/Menus/entryBackground");
            entryForeTex = content.Load<Texture2D>("Textures/Menus/entryForeground");
            entryRemoveTex = content.Load<Texture2D>("Textures/Menus/entryRemove");
            entryNewTex = content.Load<Texture2D>("Textures/Menus/entryNew");
            nameBackTex = content.Load<Texture2D>("Textures/Menus/nameBackground");
            nameForeTex = content.Load<Texture2D>("Textures/Menus/nameForeground");
            nasa16 = content.Load<SpriteFont>("Fonts/nasaliza16");
            paletteBackgroundSelected = content.Load<Texture2D>("Textures/Menus/paletteBackgroundSelect");
            paletteSquare = content.Load<Texture2D>("Textures/Menus/palettesq30");
            paletteSquareSelected = content.Load<Texture2D>("Textures/Menus/palettesq40");

            // Find screen locations to calculate menu entries positions.
            headingPos = new Vector2(180, 100);
            // The name bar sits under the heading: heading top 100 plus the header texture's
            // height plus 30.
            namePos = new Vector2(180, headBackTex.Height + 130);
            swatchesPos = new Vector2(190, namePos.Y + 60);
            // Leaves 130 pixels below the top of the swatch strip, clearing its three rows.
            newPos = new Vector2(180, swatchesPos.Y + 120 + 10);
            // Remove goes one entry height plus a 10 pixel gap below New.
            removePos = new Vector2(180, newPos.Y + entryBackTex.Height + 10);

            // Work out where to draw the palettes
            for (int i = 0; i < palettesPos.Length; i++)
            {
                // Worked offsets: columns 0 to 2 get X 0, 40, 80; column 3 gets 128; columns 4 to
                // 6 get 176, 216, 256. That leaves a 48 pixel gap on each side of the larger
                // centre column instead of 40.
                if (i == 3)
                {
                    palettesPos[i] = i * new Vector2(40, 0) + new Vector2(8, 0);
                }
                else
                {
                    palettesPos[i] = i * new Vector2(40, 0);
                    if (i > 3)
                    {
                        palettesPos[i] = palettesPos[i] + new Vector2(16, 0);
                    }
                }
            }
        }

        public override void UnloadContent()
        {
            // The batch is disposed here because LoadContent created it; the base class then
            // releases the rest.
            spriteBatch.Dispose();
            base.UnloadContent();
        }

        // Handle input
        public override void HandleInput(GameTime gameTime)
        {
            // Read fresh each frame for the player index the game detected.
            currentState = GamePad.GetState(((RescueChopperMain)ScreenManager.Game).DetectedPlayerIndex);

            // Fires only on the frame B goes from released to pressed.
            if (currentState.Buttons.B == ButtonState.Pressed && oldState.Buttons.B == ButtonState.Released)
            {
                // Exit this screen, surface the title menu screen.
                eventManager.SendImmediate<MenuSelectionActivateEvent>(new MenuSelectionActivateEvent());
                // The title menu is added before this screen exits, so a screen is always there to
                // take over.
                ScreenManager.AddScreen(new TitleMenuScreen(ScreenManager, 1));
                this.ExitScreen();
            }

            // Respond to up and down on the screen.
            if (currentState.ThumbSticks.Left.Y < -0.1f &&
                NickMathHelper.AlmostEquals(oldState.ThumbSticks.Left.Y, 0, 0.08f))
            {
                // Down is negative Y, and the previous Y must be within 0.08 of rest, so holding
                // the stick moves one step until it returns to centre.
                eventManager.SendImmediate<MenuSelectChangeEvent>(new MenuSelectChangeEvent());
                selectedEntry++;
                // Clamps at the bottom: from entry 2, the step goes to 3 and is pulled back to 2.
                // The change event is still sent in that case.
                if (selectedEntry == noEntries)
                {
                    selectedEntry--;
                }
            }

            // Same edge rule as above for pushing up, clamped at entry 0.
            if (currentState.ThumbSticks.Left.Y > 0.1f &&
                NickMathHelper.AlmostEquals(oldState.ThumbSticks.Left.Y, 0, 0.08f))
            {
                eventManager.SendImmediate<MenuSelectChangeEvent>(new MenuSelectChangeEvent());
                selectedEntry--;
                if (selectedEntry < 0)
                {
                    selectedEntry = 0;
                }
            }

            // The stick changes palettes only while the strip is selected, with a wider 0.2
            // threshold and 0.18 rest tolerance than for up and down.
            if (selectedEntry == 0)
            {
                // Respond to left and right on the screen.
                if (currentState.ThumbSticks.Left.X > 0.2f &&
                    NickMathHelper.AlmostEquals(oldState.ThumbSticks.Left.X, 0, 0.18f))
                {
                    // Change Palette > into next.
                    this.ScreenManager.CreatedPalettes.NextPalette();
                }

                if (currentState.ThumbSticks.Left.X < -0.2f &&
                    NickMathHelper.AlmostEquals(oldState.ThumbSticks.Left.X, 0, 0.18f))
                {
                    // Change palette > to previous.
                    this.ScreenManager.CreatedPalettes.PreviousPalette();
                }
            }

            // Unlike the stick, the D-pad changes the palette whatever entry is selected.
            if (ScreenManager.InputThing.PadPress(Buttons.DPadRight))
            {
                this.ScreenManager.CreatedPalettes.NextPalette();
            }

            if (ScreenManager.InputThing.PadPress(Buttons.DPadLeft))
            {
                this.ScreenManager.CreatedPalettes.PreviousPalette();
            }

            // Leaves this screen for the palette creation screen.
            if (selectedEntry == 1 && ScreenManager.InputThing.PadPress(Buttons.A))
            {
                // Create a new palette
                ExitScreen();
                ScreenManager.AddScreen(new CreatePaletteScreen(ScreenManager));
            }

            // Removes the current palette and stays on this screen, so the strip and name redraw
            // from the collection on the next frame.
            if (selectedEntry == 2 && ScreenManager.InputThing.PadPress(Buttons.A))
            {
                // Remove this
                this.ScreenManager.CreatedPalettes.RemoveCurrentPalette();
            }

            // Must come after every edge check above; storing it earlier would make each press
            // look like a held input.
            oldState = currentState;
            base.HandleInput(gameTime);
        }

        // Draw
        public override void Draw(GameTime gameTime)
        {
            // Prepare properties for transition
            float interval = 0.5f;
            float numberOfItemsVisible = 5f;
            // The argument falls from 5 to 1, giving each of the five elements its own step in the
            // stagger.
            float trans1 = Step(interval, numberOfItemsVisible, 5); // 0 is active, 1 is hidden.
            float trans2 = Step(interval, numberOfItemsVisible, 4);
            float trans3 = Step(interval, numberOfItemsVisible, 3);
            float trans4 = Step(interval, numberOfItemsVisible, 2);
            float trans5 = Step(interval, numberOfItemsVisible, 1);

            // Squaring keeps values between 0 and 1 but pulls middle values toward 0, e.g. 0.5
            // becomes 0.25, so each element eases into place.
            trans1 = (float)Math.Pow(trans1, 2);
            trans2 = (float)Math.Pow(trans2, 2);
            trans3 = (float)Math.Pow(trans3, 2);
            trans4 = (float)Math.Pow(trans4, 2);
            trans5 = (float)Math.Pow(trans5, 2);
            Vector2 offsetHead = Vector2.Zero;
            Vector2 offsetName = Vector2.Zero;
            Vector2 offsetPalettes = Vector2.Zero;
            Vector2 offsetSelectPalette = Vector2.Zero;
            Vector2 offsetRemove = Vector2.Zero;

            // Coming on, the heading drops in from above and the rest rise from below, up to 300
            // pixels away. Any other state slides everything left instead, with the order of
            // values reversed.
            if (ScreenState == ScreenState.TransitionOn)
            {
                offsetHead.Y = offsetHead.Y - trans1 * 300f;
                offsetName.Y = offsetName.Y + trans2 * 300f;
                offsetPalettes.Y = offsetPalettes.Y + trans3 * 300f;
                offsetSelectPalette.Y = offsetSelectPalette.Y + trans4 * 300f;
                offsetRemove.Y = offsetRemove.Y + trans5 * 300f;
            }
            else
            {
                offsetHead.X = offsetHead.X - trans5 * 300f;
                offsetName.X = offsetName.X - trans4 * 300f;
                offsetPalettes.X = offsetPalettes.X - trans3 * 300f;
                offsetSelectPalette.X = offsetSelectPalette.X - trans2 * 300f;
                offsetRemove.X = offsetRemove.X - trans1 * 300f;
            }

            spriteBatch.Begin();

            // Only draw the new menu things thingy if I'm going on or active
            if (ScreenState == ScreenState.TransitionOn || ScreenState == ScreenState.Active)
            {
                DrawScreenHeading(spriteBatch, headingPaletteTex, headingPos, offsetHead, trans1);
                // Draw the palette name.
                DrawPaletteName(spriteBatch, namePos, offsetName, trans2);
                // Draw the palette square things.
                DrawPaletteEntries(spriteBatch, swatchesPos, offsetPalettes, trans3);
                // Draw the new thingy
                DrawMenuEntry(1, spriteBatch, entryNewTex, newPos, offsetSelectPalette, trans4);
                // Draw the remove thing
                DrawMenuEntry(2, spriteBatch, entryRemoveTex, removePos, offsetRemove, trans5);

            }
            else
            {
                DrawScreenHeading(spriteBatch, headingPaletteTex, headingPos, offsetHead, trans5);
                // Draw the palette name.
                DrawPaletteName(spriteBatch, namePos, offsetName, trans4);
                // Draw the palette square things.
                DrawPaletteEntries(spriteBatch, swatchesPos, offsetPalettes, trans3);
                // Draw the new thingy
                DrawMenuEntry(1, spriteBatch, entryNewTex, newPos, offsetSelectPalette, trans2);
                // Draw the remove thing
                DrawMenuEntry(2, spriteBatch, entryRemoveTex, removePos, offsetRemove, trans1);

            }

            spriteBatch.End();
        }

        /// <summary>
        /// Both branches draw the same layers, a background, a foreground, a dark shadow and the
        /// name, and differ only in using the selected colours when entry 0 is selected.
        /// </summary>
        private void DrawPaletteName(SpriteBatch spriteBatch, Vector2 namePos, Vector2 offset, float transition)
        {
            // Calc the xpos for center
            Vector2 measure;
            float xPos;
                if (selectedEntry != 0)
                {
                    measure = nasa16.MeasureString(this.ScreenManager.CreatedPalettes.CurrentPalette.Name);
                    // Centres the name in a 308 pixel bar: a name measuring 100 pixels gives xPos
                    // 104.
                    xPos = (308 - measure.X) / 2;
                    spriteBatch.Draw(nameBackTex, namePos + offset,
                        new Color(Rendering.RenderParameterStore.MenuBackground, 1f - transition));
                    spriteBatch.Draw(nameForeTex, namePos + offset,
                        new Color(Rendering.RenderParameterStore.MenuForeground, 1f - transition));

                    // The shadow is drawn first, 1 pixel right and down, at 0.8 alpha, so the text
                    // drawn next sits on top of it.
                    spriteBatch.DrawString(nasa16, this.ScreenManager.CreatedPalettes.CurrentPalette.Name,
                        namePos + offset + new Vector2(xPos + 1, -3),
                        new Color(0.1f, 0.1f, 0.1f, 0.8f - transition));
                    spriteBatch.DrawString(nasa16, this.ScreenManager.CreatedPalettes.CurrentPalette.Name,
                        namePos + offset + new Vector2(xPos, -4),
                        new Color(Rendering.RenderParameterStore.MenuText, 1f - transition));
                }
                else
                {
                    measure = nasa16.MeasureString(this.ScreenManager.CreatedPalettes.CurrentPalette.Name);
                    xPos = (308 - measure.X) / 2;

                    spriteBatch.Draw(nameBackTex, namePos + offset,
                        new Color(Rendering.RenderParameterStore.MenuSelectedBackground, 1f - transition));
                    spriteBatch.Draw(nameForeTex, namePos + offset,
                        new Color(Rendering.RenderParameterStore.MenuSelectedForeground, 1f - transition));

                    // Draw in black first.
                    spriteBatch.DrawString(nasa16, this.ScreenManager.CreatedPalettes.CurrentPalette.Name,
                        namePos + offset + new Vector2(xPos + 1, -3),
                        new Color(0.1f, 0.1f, 0.1f, 0.8f - transition));
                    spriteBatch.DrawString(nasa16, this.ScreenManager.CreatedPalettes.CurrentPalette.Name,
                        namePos + offset + new Vector2(xPos, -4),
                        new Color(Rendering.RenderParameterStore.MenuSelectedText, 1f - transition));
                }
        }

        /// <summary>
        /// Side columns get three small squares at 0, 30 and 60 pixels down, coloured from
        /// neighbouring palettes; the centre column is skipped in the loop and drawn last so it
        /// lies over the others.
        /// </summary>
        private void DrawPaletteEntries(SpriteBatch spriteBatch, Vector2 restPosition, Vector2 offsetPosition, float transitionPosition)
        {
            for (int i = 0; i < palettesPos.Length; i++)
            {
                if (i != 3)
                {
                    spriteBatch.Draw(paletteSquare, restPosition + offsetPosition + palettesPos[i], new Color(BeforeAfterColor(i, 0), 1 - transitionPosition));
                    spriteBatch.Draw(paletteSquare, restPosition + offsetPosition + palettesPos[i] + new Vector2(0, 30), new Color(BeforeAfterColor(i, 1), 1 - transitionPosition));
                    spriteBatch.Draw(paletteSquare, restPosition + offsetPosition + palettesPos[i] + new Vector2(0, 60), new Color(BeforeAfterColor(i, 2), 1 - transitionPosition));
                }
            }

            // Draw the current palette last, on top of the others.
            if (selectedEntry == 0)
            {
                // A light backing marks the strip as selected; otherwise a dark one is drawn at
                // the same place.
                spriteBatch.Draw(paletteBackgroundSelected, restPosition + offsetPosition + palettesPos[3] + new Vector2(-5, -11), new Color(0.9f, 0.9f, 0.9f, 0.75f - transitionPosition));
            }
            else
            {
                spriteBatch.Draw(paletteBackgroundSelected, restPosition + offsetPosition + palettesPos[3] + new Vector2(-5, -11), new Color(0.1f, 0.1f, 0.1f, 0.75f - transitionPosition));
            }
            // The centre squares are 36 pixels apart and shifted up and left, and take the current
            // palette's first three Kulers, so every palette needs at least three.
            spriteBatch.Draw(paletteSquareSelected, restPosition + offsetPosition + palettesPos[3] + new Vector2(-3, -9), new Color(palettes.CurrentPalette.Kulers[0], 1 - transitionPosition));
            spriteBatch.Draw(paletteSquareSelected, restPosition + offsetPosition + palettesPos[3] + new Vector2(-3, 27), new Color(palettes.CurrentPalette.Kulers[1], 1 - transitionPosition));
            spriteBatch.Draw(paletteSquareSelected, restPosition + offsetPosition + palettesPos[3] + new Vector2(-3, 63), new Color(palettes.CurrentPalette.Kulers[2], 1 - transitionPosition));
        }

        /// <summary>
        /// Maps a column 0 to 6 onto a relative offset of -3 to 3 and walks from the current index,
        /// wrapping at both ends, then returns that palette's colour at index.
        /// </summary>
        private Color BeforeAfterColor(int place, int index)
        {
            // Sort out the place
            place = place - 3;

            int currentIndex = palettes.CurrentIndex;

            if (place < 0)
            {
                // Example with 5 palettes and current index 1: column 0 gives offset -3, stepping
                // 1 to 0, then wrapping to 4, then 3, so palette 3 is used.
                while (place < 0)
                {
                    if (currentIndex == 0)
                    {
                        currentIndex = palettes.Palettes.Count - 1;
                    }
                    else
                    {
                        currentIndex--;
                    }
                    place++;
                }

                return palettes.Palettes[currentIndex].Kulers[index];
            }

            // Example with 5 palettes and current index 1: column 6 gives offset 3, stepping 1 to
            // 2, 3, 4. With a single palette every column wraps back to index 0.
            while (place > 0)
            {
                if (currentIndex == palettes.Palettes.Count - 1)
                {
                    currentIndex = 0;
                }
                else
                {
                    currentIndex++;
                }
                place--;
            }

            return palettes.Palettes[currentIndex].Kulers[index];

        }

        /// <summary>
        /// myEntry is compared with selectedEntry to choose selected or normal colours for the
        /// three layers: back, fore and the entry's own label texture.
        /// </summary>
        private void DrawMenuEntry(int myEntry, SpriteBatch spriteBatch,
            Texture2D menuTex, Vector2 restPosition, Vector2 offsetPosition,
            float transitionPosition)
        {
            if (myEntry != selectedEntry)
            {
                spriteBatch.Draw(entryBackTex, restPosition + offsetPosition,
                    new Color(Rendering.RenderParameterStore.MenuBackground,
                        1 - transitionPosition));
                spriteBatch.Draw(entryForeTex, restPosition + offsetPosition,
                    new Color(Rendering.RenderParameterStore.MenuForeground, 1 - transitionPosition));
                spriteBatch.Draw(menuTex, restPosition + offsetPosition,
                    new Color(Rendering.RenderParameterStore.MenuText,
                        1 - transitionPosition));
            }
            else
            {
                spriteBatch.Draw(entryBackTex,
                    restPosition + offsetPosition,
                    new Color(Rendering.RenderParameterStore.MenuSelectedBackground, 1 - transitionPosition));
                spriteBatch.Draw(entryForeTex,
                    restPosition + offsetPosition,
                    new Color(Rendering.RenderParameterStore.MenuSelectedForeground, 1 - transitionPosition));
                spriteBatch.Draw(menuTex,
                        restPosition + offsetPosition,
                    new Color(Rendering.RenderParameterStore.MenuSelectedText, 1 - transitionPosition));
            }
        }

        /// <summary>
        /// The heading is never selectable, so it always uses the normal menu colours.
        /// </summary>
        private void DrawScreenHeading(SpriteBatch spriteBatch, Texture2D headingTex, Vector2 restPosition, Vector2 offsetPosition, float transitionPosition)
        {
            spriteBatch.Draw(headBackTex, restPosition + offsetPosition, new Color(Rendering.RenderParameterStore.MenuBackground, 1 - transitionPosition));
            spriteBatch.Draw(headForeTex, restPosition + offsetPosition, new Color(Rendering.RenderParameterStore.MenuForeground, 1 - transitionPosition));
            spriteBatch.Draw(headingTex, restPosition + offsetPosition, new Color(Rendering.RenderParameterStore.MenuText, 1 - transitionPosition));
        }
    }
}
