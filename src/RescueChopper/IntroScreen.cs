/*
 * Shows the opening screen: credits, title and press-start images over a full-screen backdrop,
 * until Start on a pad or Space is pressed. LoadContent loads the textures and fixes their
 * positions once. Draw fades the images in two staggered stages driven by the base screen's
 * TransitionPosition. HandleInput records the pad on the main game object, opens sign-in or the
 * storage prompt, then exits this screen and adds a PreTitleScreen.
 */
using System;
using RescueChopper.Screens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CyreDex.Events;
using JigLibX.Collision;
using RescueChopper.GameStateAndEvents;
using CyreDex.Input;
using RescueChopper.Audio;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using JigLibX.Geometry;
using RescueChopper.Rendering;
using Microsoft.Xna.Framework.GamerServices;

namespace RescueChopper
{
    class IntroScreen : BaseGameScreen
    {
        Texture2D creditsTex;
        Texture2D titleTex;
        Texture2D pressStartTex;
        Texture2D blankScreenTex;

        Vector2 creditsPos;
        Vector2 titlePos;
        Vector2 pressStartPos;

        
        
        

        /// <summary>
        /// Filled by the out argument in HandleInput and copied to main, where the pause screen
        /// later reads it.
        /// </summary>
        PlayerIndex detectedPlayerIndex;
        EventManager eventManager;
        RescueChopperMain main;
        
        SpriteBatch spriteBatch;




        public IntroScreen(ScreenManager screenManager, EventManager eventManager)
            : base(screenManager)
        {

            TransitionOnTime = TimeSpan.FromSeconds(2.0);
            TransitionOffTime = TimeSpan.FromSeconds(1.5f);
            this.eventManager = eventManager;
             // Cast with as, so main is null if the game is a different type; HandleInput uses it
             // for the pad index and the storage prompt.
             main = ScreenManager.Game as RescueChopperMain;



        }
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
          
            spriteBatch = new SpriteBatch(ScreenManager.Game.GraphicsDevice);
            creditsTex = content.Load<Texture2D>("Textures/Menus/a Bririvio LorvaRa brew");
            titleTex = content.Load<Texture2D>("Textures/Menus/rotor huge");
            pressStartTex = content.Load<Texture2D>("Textures/Menus/press start");
            blankScreenTex = content.Load<Texture2D>("Textures/Menus/fullscreenWhite");



            // Centres the title on the point 640,360: a 400 by 200 texture gives (440, 260). Width
            // / 2 is integer division, so an odd size drops half a pixel.
            titlePos = new Vector2(640.0f, 360.0f);
            titlePos.X -= titleTex.Width / 2;
            titlePos.Y -= titleTex.Height / 2;
            // Credits share the title's left edge and end 10 pixels above its top: a 50 pixel
            // image over a title top of 260 gets Y 200.
            creditsPos = titlePos;
            creditsPos.Y -= (creditsTex.Height + 10.0f);

            // The prompt is centred on X 640 with its top 40 pixels below the title's bottom: 360
            // + 100 + 40 = 500 for a 200 pixel title.
            pressStartPos = new Vector2(640.0f, 360.0f);
            pressStartPos.X -= pressStartTex.Width / 2;
            pressStartPos.Y += (titleTex.Height/2+ 40.0f);

            
        }


     



        
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
                     
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

           
        }



        
        public override void HandleInput(GameTime gameTime)
        {

            // When detection returns true, its index is stored on main first; with no profile
            // signed in on that pad the sign-in guide opens for one pane, otherwise main prompts
            // for storage.
            if (GamePadDetector.DetermineActiveGamePadViaStartButtonPress(out detectedPlayerIndex))
            {
               
               main.DetectedPlayerIndex = detectedPlayerIndex;
               SignedInGamer gamer = SignedInGamer.SignedInGamers[detectedPlayerIndex];
                if (gamer == null)
                {
                    Guide.ShowSignIn(1, false);
                }
                
                else
                {
                    main.PromptForStorage();
                }

                eventManager.SendImmediate(new MenuSelectionActivateEvent());

                ExitScreen();
               
                ScreenManager.AddScreen(new PreTitleScreen(ScreenManager));
            }
            // Space goes straight to the PreTitleScreen without a pad index, sign-in or the menu
            // event.
            if (ScreenManager.InputThing.KeyPress(Keys.Space))
            {
                ExitScreen();
                ScreenManager.AddScreen(new PreTitleScreen(ScreenManager));
            }
           
        }
        public override void Draw(GameTime gameTime)
        {




            // Each fade spans offsetLag, half the transition: the prompt fades while
            // TransitionPosition goes 0.25 to 0.75, credits and title from 0.5 to 1.0. At 0.5,
            // transitionPosition1 = (0.5 - 0.25) / 0.5 = 0.5 and transitionPosition2 = 0;
            // SmoothStep then eases both ends of each fade.
            float offsetLag = 0.50f;


            float transitionPosition1 = MathHelper.Clamp((TransitionPosition - (1 - offsetLag) * 1.0f / 2) / offsetLag, 0, 1);
            float transitionPosition2 = MathHelper.Clamp((TransitionPosition - (1 - offsetLag) * 2.0f / 2) / offsetLag, 0, 1);


            transitionPosition1 = MathHelper.SmoothStep(0, 1, transitionPosition1);
            transitionPosition2 = MathHelper.SmoothStep(0, 1, transitionPosition2);

            Color creditsColour = new Color(RenderParameterStore.ColourOne, 1 - transitionPosition2);
            Color titleColor = new Color(RenderParameterStore.ColourOne, 1 - transitionPosition2);
            Color pressColor = new Color(RenderParameterStore.ColourOne, 1 - transitionPosition1);

            spriteBatch.Begin();
            // While active or leaving, the backdrop is full ColourThree; otherwise its alpha
            // follows 1 - TransitionPosition.
            if (ScreenState == ScreenState.TransitionOff || ScreenState == ScreenState.Active)
            {
                spriteBatch.Draw(blankScreenTex, Vector2.Zero, RenderParameterStore.ColourThree);
            }
            else
            {
                Vector4 colorDraw = RenderParameterStore.ColourThree.ToVector4();
                colorDraw.W = (1.0f - TransitionPosition);

                spriteBatch.Draw(blankScreenTex, Vector2.Zero, new Color(colorDraw));
            }
            
            spriteBatch.Draw(creditsTex, creditsPos, creditsColour);
            spriteBatch.Draw(titleTex, titlePos, titleColor);
            spriteBatch.Draw(pressStartTex, pressStartPos, pressColor);

            spriteBatch.End();
        }

    }
   
}
