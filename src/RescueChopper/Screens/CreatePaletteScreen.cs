/*
 * Runs a menu screen for building a custom three-colour palette. On construction it adds a new
 * custom palette and makes it current, remembering which palette was current before. LoadContent
 * copies the colour-picker texture's pixels into an array. Each HandleInput call moves the
 * selected swatch's cursor over that array, reads the colour under it, and writes all three
 * colours into the new palette. A (accept) keeps the palette and saves the options. B (cancel)
 * removes the palette and restores the earlier one. Draw slides the heading, swatches, picker and
 * text entry in and out, each on its own step of the screen transition.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RescueChopper.Rendering;
using RescueChopper.GameStateAndEvents;
using CyreDex.Helper;
using CyreDex.Events;
namespace RescueChopper.Screens
{
    /// <summary>
    /// Dialog which enables the user to create a new palette
    /// </summary>
    class CreatePaletteScreen : BaseGameScreen
    {
        #region Member variables

        //Our reference to our event manager
        EventManager eventManager;

        //Render
        SpriteBatch spriteBatch;
        Texture2D colorPickerTex, instructBackTex, instructForeTex, instructTex;
        Texture2D singleColorTex, singleColorSelectTex;
        Texture2D cursorTex;
        Rectangle colorPicRect;
        /// <summary>
        /// One colour per swatch, indexed by swatchSelect (0, 1 or 2). These are copied into the
        /// palette's Kulers at the end of every HandleInput call.
        /// </summary>
        Color[] tempColors = new Color[3];
        Vector2 instructPos, swatchesPos, colorpickerPos, cursorPos;
        /// <summary>
        /// One cursor per swatch, in pixel coordinates local to the colour-picker texture, so each
        /// swatch keeps its own picking position.
        /// </summary>
        Vector2[] cursors = new Vector2[3];

        //Index of the palette that was active before
        int previousPaletteIndex;
        /// <summary>
        /// The palette being edited. It is added to CreatedPalettes in the constructor and removed
        /// again only when the user cancels.
        /// </summary>
        Palette tempPalette;

        //The palettes we work on
        CreatePalettes CreatedPalettes;

        //Palette number
        int customNo;

        Texture2D entryBackTex;
        Texture2D entryForeTex;
        Vector2 savePos;
        SpriteFont nasa16;

        //Swatch
        Random rand;
        /// <summary>
        /// Selects which swatch and cursor the right stick edits. It wraps within 0 to 2.
        /// </summary>
        int swatchSelect;
        int selectedEntry;

        /// <summary>
        /// Row-major copy of the colour-picker texture: the pixel at (x, y) is at index Width * y +
        /// x.
        /// </summary>
        Color[] pixels;
        //Reference to the main game
        RescueChopperMain main;

        #endregion
        /// <summary>
        /// Default Constructor
        /// </summary>
        public CreatePaletteScreen(ScreenManager screenManager)
            : base(screenManager)
        {
            eventManager = ScreenManager.EventManager;
            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // The random generator is seeded from the clock, so start colours differ between
            // visits.
            rand= new Random((int)DateTime.Now.Ticks);
            CreatedPalettes = ScreenManager.CreatedPalettes;
            previousPaletteIndex = CreatedPalettes.CurrentIndex;
            // The new palette's number is one past the highest existing custom number, which keeps
            // its name distinct from earlier custom palettes.
            customNo = CreatedPalettes.FindHighestCustomPalette() + 1;

            //Create our palette, then set it
            tempPalette = new Palette("custom" + customNo);
            // The previous index is captured before the add, so cancelling can return to the
            // palette that was active before.
            CreatedPalettes.Palettes.Add(tempPalette);
            CreatedPalettes.SetPalette(tempPalette.Name, true);

            //Cast our game
            main = ScreenManager.Game as RescueChopperMain;
        }

        /// <summary>
        /// Load graphics content for the game
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;

            spriteBatch = new SpriteBatch(ScreenManager.Game.GraphicsDevice);

            instructBackTex = content.Load<Texture2D>("Textures/Menus/headBackground");
            instructForeTex = content.Load<Texture2D>("Textures/Menus/headForeground");
            instructTex = content.Load<Texture2D>("Textures/Menus/instructTex");
            cursorTex = content.Load<Texture2D>("Textures/Menus/colorCursor");

            colorPickerTex = content.Load<Texture2D>("Textures/Menus/colorPicker300");
            singleColorTex = content.Load<Texture2D>("Textures/Menus/singleColorTex");
            singleColorSelectTex = content.Load<Texture2D>("Textures/Menus/singleColorSelectTex");

            entryBackTex = content.Load<Texture2D>("Textures/Menus/nameBackground");
            entryForeTex = content.Load<Texture2D>("Textures/Menus/nameForeground");

            nasa16 = content.Load<SpriteFont>("Fonts/nasaliza16");

            //Positions
            pixels = new Color[colorPickerTex.Width * colorPickerTex.Height];
            // The pixels must be read here, before GetRandomStartColours, because both it and
            // HandleInput sample colours from this array.
            colorPickerTex.GetData<Color>(pixels);

            instructPos = new Vector2(180, 100);
            // The layout is stacked vertically: each block's Y is derived from the block above it
            // plus fixed gaps.
            swatchesPos = new Vector2(180, instructPos.Y + instructTex.Height + 20);
            colorpickerPos = new Vector2(180, swatchesPos.Y + 40 + 20);
            savePos = new Vector2(180, colorpickerPos.Y + colorPickerTex.Height + 10);

            colorPicRect = new Rectangle(0, 0, colorPickerTex.Width, colorPickerTex.Height);
            // This rectangle starts at the origin because cursors are texture-local, so Contains
            // checks a cursor directly against the picker's bounds.
            cursorPos = new Vector2(colorPickerTex.Width / 2, colorPickerTex.Height / 2);

            //GetRandom colours
            GetRandomStartColours();
        }

        /// <summary>
        /// The SpriteBatch was created in LoadContent, so it is disposed here before the base
        /// unload.
        /// </summary>
        public override void UnloadContent()
        {
            spriteBatch.Dispose();
            base.UnloadContent();
        }

        /// <summary>
        /// All three cursors share one random X. Only the Y differs, each drawn from its own range
        /// (30 to 99, 50 to 149, 50 to 199; Next excludes the upper bound). The colour under each
        /// cursor becomes that swatch's start colour.
        /// </summary>
        private void GetRandomStartColours()
        {
            int randX = rand.Next(0, 300);
            int randY = rand.Next(30, 100);

            //Red
            cursors[0] = new Vector2(randX, randY);
            // Row-major lookup. For a texture 300 pixels wide, randX 10 and randY 40 give 300 * 40
            // + 10 = 12010.
            int index = colorPickerTex.Width*randY+randX;
            tempColors[0] = pixels[index];

            //Green
            randY = rand.Next(50, 150);
            cursors[1] = new Vector2(randX, randY);
            index = colorPickerTex.Width * randY + randX;
            tempColors[1] = pixels[index];

            //Blue
            randY = rand.Next(50, 200);
            cursors[2] = new Vector2(randX, randY);
            index = colorPickerTex.Width * randY + randX;
            tempColors[2] = pixels[index];
        }

        /// <summary>
        /// Handles user input. We override as we don't want to pop up entirely
        /// </summary>
        /// <param name="gameTime">Game time</param>
        public override void HandleInput(GameTime gameTime)
        {
            // Cancel: leave for the palette list, remove the unsaved palette, and reactivate the
            // palette recorded in the constructor by its index.
            if (ScreenManager.InputThing.PadPress(Buttons.B))
            {
                eventManager.SendImmediate(new MenuSelectionActivateEvent());
                ExitScreen();
                ScreenManager.AddScreen(new PaletteScreen(ScreenManager));
                CreatedPalettes.Palettes.Remove(tempPalette);
                CreatedPalettes.SetPalette(CreatedPalettes.Palettes[previousPaletteIndex].Name, true);
            }

            // Rerolls all three start colours and cursor positions.
            if (ScreenManager.InputThing.PadPress(Buttons.Y))
            {
                eventManager.SendImmediate(new MenuSelectionActivateEvent());
                GetRandomStartColours();
            }

            // Accept: the palette stays in CreatedPalettes, is added to the saved options and is
            // written out through the game's container.
            if (ScreenManager.InputThing.PadPress(Buttons.A))
            {
                CreatedPalettes.SetPalette(tempPalette.Name, false);
                eventManager.SendImmediate(new MenuSelectionActivateEvent());
                ExitScreen();
                ScreenManager.AddScreen(new PaletteScreen(ScreenManager));

                customNo++;

                //Serialize
                OptionsManager.CurrentOptions.Palettes.Add(tempPalette);
                OptionsManager.Serialize(main.Container);
            }

            // X moves to the next swatch, wrapping from 2 back to 0.
            if (ScreenManager.InputThing.PadPress(Buttons.X))
            {
               eventManager.SendImmediate(new MenuSelectChangeEvent());
                swatchSelect++;
                if (swatchSelect > 2)
                    swatchSelect = 0;
            }
         
            //Add to the position of our cursor
            Vector2 oldPoint;
            Point cursorPoint;
            // For going right
            if (ScreenManager.InputThing.CurrentPadState.ThumbSticks.Left.X > 0.2f &&
                ScreenManager.InputThing.OldPadState.ThumbSticks.Left.X.AlmostEquals(0.0f, 0.18f))
            {
                // A stick push counts only when the stick was near rest on the previous frame, so
                // holding it moves one swatch rather than one per frame.
                eventManager.SendImmediate(new MenuSelectChangeEvent());
                swatchSelect++;
                if (swatchSelect > 2)
                    swatchSelect = 0;
            }

            // For going left
            if (ScreenManager.InputThing.CurrentPadState.ThumbSticks.Left.X < -0.2f &&
                ScreenManager.InputThing.OldPadState.ThumbSticks.Left.X.AlmostEquals(0.0f, 0.18f))
            {
                eventManager.SendImmediate(new MenuSelectChangeEvent());
                swatchSelect--;
                if (swatchSelect < 0)
                    swatchSelect = 2;
            }

            // The cursor moves only while the screen is fully active, not during transitions.
            if (ScreenState == ScreenState.Active)
            {
                oldPoint = cursors[swatchSelect];
                // The stick's Y is negated because stick up is positive while screen Y grows
                // downward.
                cursors[swatchSelect] += ScreenManager.InputThing.CurrentPadState.ThumbSticks.Right * new Vector2(1, -1);
                cursorPoint = new Point((int)(cursors[swatchSelect].X), (int)(cursors[swatchSelect].Y));

                // A move that would leave the picker is undone, so the cursor stays on the texture
                // and the pixel index stays in range.
                if (!colorPicRect.Contains(cursorPoint))
                {
                    cursors[swatchSelect] = oldPoint;
                }
                else
                {
                    //Get the color out from this position
                    int index = colorPickerTex.Width * cursorPoint.Y + cursorPoint.X;
                    // The cursor keeps fractional positions, but sampling uses the truncated
                    // integer point.
                    tempColors[swatchSelect] = pixels[index];
                }
            }

            // The palette is refreshed from tempColors on every call, whether or not a colour
            // changed.
            tempPalette.Kulers[0] = tempColors[0];
            tempPalette.Kulers[1] = tempColors[1];
            tempPalette.Kulers[2] = tempColors[2];
            CreatedPalettes.SetTempPalette(tempPalette.Name, false);
        }

        /// <summary>
        /// Draw our screen
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Each of the five items gets its own transition value from Step, at a different
            // position in the sequence, so the items animate one after another rather than
            // together.
            float interval = 0.5f;
            float numberOfItemsVisible = 5.0f;

            //Transition of camera
            float transition5 = Step(interval, numberOfItemsVisible, 5.0f);
            float transition4 = Step(interval, numberOfItemsVisible, 4.0f);
            float transition3 = Step(interval, numberOfItemsVisible, 3.0f);
            float transition2 = Step(interval, numberOfItemsVisible, 2.0f);
            float transition1 = Step(interval, numberOfItemsVisible, 1.0f);

            // Squaring each value makes small transition values smaller still, which changes the
            // speed of the slide.
            transition5 = (float)Math.Pow(transition5, 2);
            transition4 = (float)Math.Pow(transition4, 2);
            transition3 = (float)Math.Pow(transition3, 2);
            transition2 = (float)Math.Pow(transition2, 2);
            transition1 = (float)Math.Pow(transition1, 2);

            Vector2 offsetT5 = Vector2.Zero;
            Vector2 offsetT4 = Vector2.Zero;
            Vector2 offsetT3 = Vector2.Zero;
            Vector2 offsetT2 = Vector2.Zero;
            Vector2 offsetT1 = Vector2.Zero;

            // While transitioning on, the heading comes in from above (negative Y) and the other
            // items from below. In every other state the items slide left instead, with the order
            // of transition values reversed.
            if (ScreenState == ScreenState.TransitionOn)
            {
                offsetT5.Y -= transition5 * 300;
                offsetT4.Y += transition4 * 300;
                offsetT3.Y += transition3 * 300;
                offsetT2.Y += transition2 * 300;
                offsetT1.Y += transition1 * 300;
            }
            else
            {
                offsetT5.X -= transition1 * 300;
                offsetT4.X -= transition2 * 300;
                offsetT3.X -= transition3 * 300;
                offsetT2.X -= transition4 * 300;
                offsetT1.X -= transition5 * 300;
            }

            spriteBatch.Begin();

            // The else branch covers states other than TransitionOn and Active. There the heading
            // uses transition1 and the later items higher-numbered values, reversing the order
            // used on the way in.
            if (ScreenState == ScreenState.TransitionOn || ScreenState == ScreenState.Active)
            {
                DrawScreenHeading(spriteBatch, instructTex, instructPos, offsetT5, transition5);
                DrawThreeColors(spriteBatch, swatchesPos, offsetT4, transition4);
                DrawColorPicker(spriteBatch, colorpickerPos, offsetT3, transition3);
                DrawMenuEntry(spriteBatch, savePos, offsetT2, transition2);
            }
            else
            {
                DrawScreenHeading(spriteBatch, instructTex, instructPos, offsetT5, transition1);
                DrawThreeColors(spriteBatch, swatchesPos, offsetT4, transition2);
                DrawColorPicker(spriteBatch, colorpickerPos, offsetT3, transition3);
                DrawMenuEntry(spriteBatch, savePos, offsetT2, transition4);
            }

            spriteBatch.End();
        }

        private void DrawColorPicker(SpriteBatch spriteBatch, Vector2 restPos, Vector2 offsetPos, float transition)
        {
            // Alpha is 1 minus the transition, so each item fades in as its transition value falls
            // toward 0.
            spriteBatch.Draw(colorPickerTex, restPos + offsetPos+new Vector2(4,0),
                new Color(1.0f, 1.0f, 1.0f, 1.0f - transition));

            if(ScreenState == ScreenState.Active)
            {
                // The cursor is tinted grey while it is in the top 100 pixels of the picker, and
                // white below that.
                if(cursors[swatchSelect].Y<100)
                    spriteBatch.Draw(cursorTex, restPos + offsetPos +new Vector2(4,0)+ cursors[swatchSelect]-new Vector2(16,16),
                       Color.Gray);

                else
                    spriteBatch.Draw(cursorTex, restPos + offsetPos + new Vector2(4, 0) + cursors[swatchSelect] - new Vector2(16, 16),
                        Color.White);
            }
        }

        /// <summary>
        /// The swatches sit 100 pixels apart. The selected one is drawn with the select texture,
        /// raised 10 pixels.
        /// </summary>
        private void DrawThreeColors(SpriteBatch spriteBatch, Vector2 restPos, Vector2 offsetPos, float transition)
        {
            //Red
            if (swatchSelect == 0)
            {
                spriteBatch.Draw(singleColorSelectTex, restPos + offsetPos + new Vector2(4, -10),
                  new Color(tempColors[0], 1.0f - transition));
            }
            else
            {
                spriteBatch.Draw(singleColorTex, restPos + offsetPos+new Vector2(4,0),
                 new Color(tempColors[0], 1.0f - transition));
            }

            //Green
            if (swatchSelect == 1)
            {
                spriteBatch.Draw(singleColorSelectTex, restPos + offsetPos + new Vector2(104, -10),
                  new Color(tempColors[1], 1.0f - transition));
            }
            else
            {
                spriteBatch.Draw(singleColorTex, restPos + offsetPos + new Vector2(104, 0),
                 new Color(tempColors[1], 1.0f - transition));
            }

            //Blue
            if (swatchSelect == 2)
            {
                spriteBatch.Draw(singleColorSelectTex, restPos + offsetPos + new Vector2(204, -10),
                 new Color(tempColors[2], 1.0f - transition));
            }
            else
            {
                spriteBatch.Draw(singleColorTex, restPos + offsetPos + new Vector2(204, 0),
                 new Color(tempColors[2], 1.0f - transition));
            }
        }

        private void DrawMenuEntry(SpriteBatch spriteBatch, Vector2 restPosition, Vector2 offsetPosition, float transitionPosition)
        {
            spriteBatch.Draw(entryBackTex, restPosition + offsetPosition,
                new Color(RenderParameterStore.MenuBackground, 1.0f - transitionPosition));
            spriteBatch.Draw(entryForeTex, restPosition + offsetPosition,
                new Color(RenderParameterStore.MenuForeground, 1.0f - transitionPosition));

            // A dim copy of the text is drawn first, one pixel right and down of the main text,
            // giving a drop shadow at half the main text's alpha.
            spriteBatch.DrawString(nasa16, "ensure you can read this", restPosition + offsetPosition + new Vector2(7, -3),
                 new Color(0.1f, 0.1f, 0.1f, 0.5f - transitionPosition));
            spriteBatch.DrawString(nasa16, "ensure you can read this", restPosition + offsetPosition + new Vector2(6, -4),
                new Color(RenderParameterStore.MenuText, 1.0f - transitionPosition));
        }

        private void DrawScreenHeading(SpriteBatch spriteBatch, Texture2D headingTex, Vector2 restPosition, Vector2 offsetPosition, float transitionPosition)
        {
            // The heading is tinted white, so only its alpha changes with the transition.
            spriteBatch.Draw(headingTex, restPosition + offsetPosition,
                new Color(1, 1, 1, 1.0f - transitionPosition));
        }
    }
}
