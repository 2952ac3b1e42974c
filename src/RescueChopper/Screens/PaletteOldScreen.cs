/*
 * Shows every palette in the screen manager's CreatedPalettes as three stacked colour squares; the
 * left and right arrow keys move a selection, and a fresh B press returns to the title menu. Slot
 * 0 of the transitions and offsets arrays is the heading and slots 1 to N are palettes 0 to N-1,
 * so both are sized from the palette count at construction. Draw turns staggered, squared factors
 * into fades and slide offsets, lays palettes in a seven-column grid while arriving or active and
 * in a single list otherwise, then redraws the selected palette on top.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using CyreDex.Events;
using RescueChopper.Rendering;

#endregion

namespace RescueChopper.Screens
{
    class PaletteOldScreen : BaseGameScreen
    {
        #region Fields
        EventManager eventManager;

        // Graphics/sound
        private SpriteBatch spriteBatch;
        /// <summary>
        /// The B button is edge-detected against oldState, which HandleInput copies from
        /// currentState at the end of each call.
        /// </summary>
        private GamePadState currentState;
        private GamePadState oldState;

        Texture2D entryBackTex;
        Texture2D entryForeTex;
        Texture2D headBackTex;
        Texture2D headForeTex;
        Texture2D headingPaletteTex;
        Texture2D paletteBackground;
        Texture2D paletteBackgroundSelected;
        Texture2D paletteSquare;
        Texture2D paletteSquareSelected;

        Texture2D instructButtons;
        Texture2D instructText;

        Vector2 headingPos;
        Vector2 entryStartPos;

        private int selectedEntry;
        private int numEntries;

        float[] transitions;
        Vector2[] offsets;

        #endregion

        #region Initialization

        public PaletteOldScreen(ScreenManager screenManager)
            : base(screenManager)
        {
            eventManager = this.ScreenManager.EventManager;
     
            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            // Draw loops over these lengths and indexes Palettes with them, so it relies on the
            // palette count still matching the count read here.
            transitions = new float[screenManager.CreatedPalettes.Palettes.Count + 1];
            offsets = new Vector2[screenManager.CreatedPalettes.Palettes.Count + 1];
        }

        #endregion

        #region Load Content

        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            spriteBatch = new SpriteBatch(ScreenManager.Game.GraphicsDevice);
            headBackTex = content.Load<Texture2D>("Textures/Menus/headBackground");
            headForeTex = content.Load<Texture2D>("Textures/Menus/headForeground");
            headingPaletteTex = content.Load<Texture2D>("Textures/Menus/headPalette");
            entryBackTex = content.Load<Texture2D>("Textures/Menus/entryBackground");
            entryForeTex = content.Load<Texture2D>("Textures/Menus/entryForeground");
            paletteBackground = content.Load<Texture2D>("Textures/Menus/paletteBackground");
            paletteBackgroundSelected = content.Load<Texture2D>("Textures/Menus/paletteBackgroundSelect");
            paletteSquare = content.Load<Texture2D>("Textures/Menus/palettesq30");
            paletteSquareSelected = content.Load<Texture2D>("Textures/Menus/palettesq40");
            instructButtons = content.Load<Texture2D>("Textures/Menus/paletteButtonInstructions");
            instructText = content.Load<Texture2D>("Textures/Menus/palettesq40");

            headingPos = new Vector2(180, 100);
            // Palette entries begin 30 pixels below the bottom of the heading texture.
            entryStartPos = new Vector2(headingPos.X, headingPos.Y + headBackTex.Height + 30);
        }

        #endregion

        #region Update and Draw


        public override void HandleInput(GameTime gameTime)
        {
            // Reads the detected player's pad directly rather than through InputThing, which still
            // supplies the arrow keys below.
            currentState = GamePad.GetState(((RescueChopperMain)ScreenManager.Game).DetectedPlayerIndex);

            if (currentState.Buttons.B == ButtonState.Pressed)
                if (oldState.Buttons.B == ButtonState.Released)
                {
                    eventManager.SendImmediate<MenuSelectionActivateEvent>(
                        new MenuSelectionActivateEvent());
                    ScreenManager.AddScreen(new TitleMenuScreen(
                        ScreenManager, 1f));
                    ExitScreen();
                }
            // Selection stays within 0 to Count - 1; with no palettes, Right never advances and
            // the index stays 0.
            if (this.ScreenManager.InputThing.KeyPress(Keys.Right)
                && selectedEntry < ScreenManager.CreatedPalettes.Palettes.Count - 1)
            {
                selectedEntry++;
            }
            if (this.ScreenManager.InputThing.KeyPress(Keys.Left)
                && selectedEntry > 0)
            {
                selectedEntry--;
            }
            oldState = currentState;
            base.HandleInput(gameTime);
        }

        /// <summary>
        /// Draws the palette screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            float interval = 0.5f;

            // Each slot gets a factor from the base Step with a staggered index, squared to ease
            // it; the heading, slot 0, uses the highest index.
            for (int i = 0; i < transitions.Length; i++)
            {
                transitions[i] = Step(interval, transitions.Length, transitions.Length - i);
                transitions[i] = (float)Math.Pow(transitions[i], 2);
                
            }
            
            // Sliding on, the heading comes from above and every palette from below, each by 300
            // times its factor; otherwise all slide left by 300 times the factor of the mirrored
            // slot.
            if (ScreenState == ScreenState.TransitionOn)
            {
                for(int i = 0; i < transitions.Length; i++)
                {
                    
                    if (i == 0)
                        offsets[i] = Vector2.Zero - (transitions[i] * 300 * Vector2.UnitY);
                    else
                        offsets[i] = Vector2.Zero + (transitions[i] * 300 * Vector2.UnitY);
                }
            }
            else
            {
                for(int i = 0; i < transitions.Length; i++)
                {
                    offsets[i] = Vector2.Zero - (transitions[(transitions.Length - 1) - i] * 300 * Vector2.UnitX);
                }
            }

            // Draw the sprite effect manager.
            spriteBatch.Begin();
            if (ScreenState == ScreenState.TransitionOn || ScreenState == ScreenState.Active)
            {
                DrawScreenHeading(spriteBatch, headingPaletteTex, 
                headingPos, offsets[0], transitions[0]);
                // Seven columns 44 pixels apart; palette k goes into column k % 7 and each
                // placement pushes that column down 120 pixels, so palette 9 lands in column 2,
                // second row, at entryStartPos plus (88, 120).
                Vector2[] columnPos =new Vector2[7];
                 Vector2 selectedPos = Vector2.Zero;
                for (int i = 0; i < columnPos.Length; i++ )
                {
                    columnPos[i] = entryStartPos + (i * new Vector2(44, 0));
                }

                for (int i = 1; i < transitions.Length;i++ )
                {
                    int column = (i-1) % columnPos.Length;
                    DrawPaletteEntry(i - 1, spriteBatch, columnPos[column], offsets[i], transitions[i]);
                    // selectedPos keeps the rest position without offset; the redraw below adds
                    // offsets[selectedEntry + 1] itself.
                    if (selectedEntry == i - 1)
                        selectedPos = columnPos[column];
                    columnPos[column] += new Vector2(0, 120);
                }

                // The selected palette is drawn a second time after the loop so its larger squares
                // and backing sit on top of neighbours, since SpriteBatch's default deferred mode
                // draws in call order.
                DrawPaletteEntry(selectedEntry, spriteBatch, selectedPos, offsets[selectedEntry + 1], transitions[selectedEntry+1]);
            }
            else
            {
                // While leaving, the grid gives way to a single column with entries 58 pixels
                // apart, and every fade uses the last slot's factor while offsets still vary per
                // slot.
                DrawScreenHeading(spriteBatch, headingPaletteTex, 
                headingPos, offsets[0], transitions[transitions.Length - 1]);

                Vector2 entryPos = entryStartPos;
                for (int i = 1; i < transitions.Length; i++)
                {
                    DrawPaletteEntry(i-1, spriteBatch,
                        entryPos, offsets[i], transitions[transitions.Length - 1]);
                    entryPos += new Vector2(0, 58);
                }
            }

            // The instructions image is neither offset nor faded.
            spriteBatch.Draw(instructButtons, new Vector2(180, 370), Color.White);

            spriteBatch.End();
        }

        /// <summary>
        /// Each palette needs at least three Kulers, shown top to bottom 30 pixels apart with alpha
        /// 1 - transitionPosition.
        /// </summary>
        void DrawPaletteEntry(int myEntry, SpriteBatch spriteBatch, Vector2 restPosition, Vector2 offsetPosition, float transitionPosition)
        {

            if (myEntry != selectedEntry)
            {
                spriteBatch.Draw(paletteSquare, restPosition + offsetPosition, 
                    new Color(
                    ScreenManager.CreatedPalettes.Palettes[myEntry].Kulers[0],
                    1 - transitionPosition));

                spriteBatch.Draw(paletteSquare, restPosition + offsetPosition + new Vector2(0, 30),
                    new Color(
                    ScreenManager.CreatedPalettes.Palettes[myEntry].Kulers[1],
                    1 - transitionPosition));

                spriteBatch.Draw(paletteSquare, restPosition + offsetPosition + new Vector2(0, 60),
                    new Color(
                    ScreenManager.CreatedPalettes.Palettes[myEntry].Kulers[2],
                    1 - transitionPosition));
            }
            else
            {
                // Selected entries use larger squares spaced 36 pixels apart, shifted up-left by
                // (3, 9), over a dark backing shifted by (5, 11).
                spriteBatch.Draw(paletteBackgroundSelected, restPosition + offsetPosition + new Vector2(-5, -11),
                    new Color(0.1f,0.1f,0.1f,1- transitionPosition));
                spriteBatch.Draw(paletteSquareSelected, restPosition + offsetPosition + new Vector2(-3, -9),
                    new Color(
                    ScreenManager.CreatedPalettes.Palettes[myEntry].Kulers[0],
                    1 - transitionPosition));

                spriteBatch.Draw(paletteSquareSelected, restPosition + offsetPosition + new Vector2(-3, 27),
                    new Color(
                    ScreenManager.CreatedPalettes.Palettes[myEntry].Kulers[1],
                    1 - transitionPosition));

                spriteBatch.Draw(paletteSquareSelected, restPosition + offsetPosition + new Vector2(-3, 63),
                    new Color(
                    ScreenManager.CreatedPalettes.Palettes[myEntry].Kulers[2],
                    1 - transitionPosition));
            }
        }

        void DrawScreenHeading(SpriteBatch spriteBatch, Texture2D headingTex, 
            Vector2 restPosition, Vector2 offsetPosition, float transitionPosition)
        {

            // Layers background, foreground and heading texture at one spot, tinted with the menu
            // colours from RenderParameterStore and faded together.
            spriteBatch.Draw(headBackTex, restPosition + offsetPosition,
                new Color(RenderParameterStore.MenuBackground, 1 - transitionPosition));
            spriteBatch.Draw(headForeTex, restPosition + offsetPosition,
                new Color(RenderParameterStore.MenuForeground, 1 - transitionPosition));
            spriteBatch.Draw(headingTex, restPosition + offsetPosition,
                new Color(RenderParameterStore.MenuText, 1 - transitionPosition));
        }

        #endregion
    }
}
