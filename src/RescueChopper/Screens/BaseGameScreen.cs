using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;

using RescueChopper.GameStateAndEvents;
namespace RescueChopper.Screens
{
    /// <summary>
    /// TransitionPosition runs from 0 (fully shown) to 1 (fully hidden). A new screen starts at 1
    /// in TransitionOn, so it fades in.
    /// </summary>
    public abstract class BaseGameScreen
    {
        bool isPopup = false;

        TimeSpan transitionOnTime = TimeSpan.Zero;
        TimeSpan transitionOffTime = TimeSpan.Zero;
        float transitionPosition = 1;
        ScreenState screenState = ScreenState.TransitionOn;
        bool isExiting = false;
        bool otherScreenHasFocus = false;
        ScreenManager screenManager;

        #region Properties
        public bool IsPopup { get { return isPopup; } protected set { isPopup = value; } }
        public TimeSpan TransitionOnTime { get { return transitionOnTime; } protected set { transitionOnTime = value; } }
        public TimeSpan TransitionOffTime { get { return transitionOffTime; } protected set { transitionOffTime = value; } }
        public float TransitionPosition { get { return transitionPosition; } protected set { transitionPosition = value; } }
        /// <summary>
        /// A position of 0.25 gives 255 - 63.75 = 191.25, which truncates to an alpha of 191.
        /// </summary>
        public byte TransitionAlpha { get { return (byte)(255 - TransitionPosition * 255); } }
        public ScreenState ScreenState { get { return screenState; } protected set { screenState = value; } }
        public bool IsExiting { get { return isExiting; } protected internal set { isExiting = value; } }
        /// <summary>
        /// A screen fading on already counts as active. A screen fading off, or hidden, does not.
        /// </summary>
        public bool IsActive { get { return !otherScreenHasFocus && (screenState == ScreenState.TransitionOn || screenState == ScreenState.Active); } }
        public ScreenManager ScreenManager { get { return screenManager; } internal set { screenManager = value; } }
        #endregion

        #region Constructors

        public BaseGameScreen() { }
        public BaseGameScreen(ScreenManager _screenManager)
        {
            screenManager = _screenManager;
        }

        #endregion

        #region Loading (Only)
        public virtual void LoadContent() { }
        public virtual void UnloadContent() { }
        #endregion

        #region Update, Transition Calculation, and Input
        /// <summary>Determines the incremental increase or decrease in transition time/position of the given animator based on elapsedgametime/total time</summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            #region Screen Status
            this.otherScreenHasFocus = otherScreenHasFocus;
            #endregion
            #region Exiting
            if (isExiting) //if we got our exit transition message, ie are dismissing the given screen
            {
                screenState = ScreenState.TransitionOff; //set the state to transitioning off

                // UpdateTransition returns false once the position reaches 1, so the screen is
                // removed only after its fade-off completes.
                if (!UpdateTransition(gameTime, transitionOffTime, 1))//if update transition finished, and the screen can be removed
                    ScreenManager.RemoveScreen(this);//in the end, remove the screen.

            }
            #endregion
            #region Covered and Coming
            else if (coveredByOtherScreen) //if the given screen was not directly in front of us in the screen manager, ie if our screen was somehow covered, usually in the stack we would remove it, but now we first update transition to transitioning off, ie dim it
            {
                // A covered screen fades toward 1 and ends up Hidden, but it stays in the
                // ScreenManager.
                if (UpdateTransition(gameTime, transitionOffTime, 1))//and when transitioning off is finished, just cover and hide it from sight, but do not remove it
                    screenState = ScreenState.TransitionOff;
                else
                    screenState = ScreenState.Hidden;
            }
            else //otherwise if our given screen is to the front and by itself, so nothing is covering it,
            {
                if (UpdateTransition(gameTime, transitionOnTime, -1)) //perform the transition and dim into viewport
                    screenState = ScreenState.TransitionOn;
                else //when transitioning on is finished, the screen is fully visible and stable, ie.. fully in focus with nothing blocking it
                    screenState = ScreenState.Active; //set screen state to active
            }
            #endregion

        }
        
        /// <summary>Basic Animation System, using transition/position/off/on</summary>
        private bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            // A zero duration gives a step of 1, which finishes the transition in one frame. For
            // example, 16 ms frames with a 500 ms transition give 0.032 per frame, so the
            // transition finishes in about 32 frames.
            float transitionDelta;
            //calculate the amount by which our transition progressed in this frame
            if (time == TimeSpan.Zero)
                transitionDelta = 1;
            else
                transitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);

            //update the position of the transition (animation)
            transitionPosition += transitionDelta * direction;



            //the transition is finished once it reaches the end in the direction it is moving
            if (direction < 0 && transitionPosition <= 0 || direction > 0 && transitionPosition >= 1)
            {
                // Clamps any overshoot from the last step so the position stays within 0 to 1.
                transitionPosition = MathHelper.Clamp(transitionPosition, 0, 1);
                return false;
            }

            return true;
        }

        public virtual void HandleInput(GameTime gameTime) { }
        #endregion

        #region Draw
        public virtual void Draw(GameTime gameTime) { }
        #endregion

        #region Exit Screen
        public void ExitScreen()
        {
            // With no fade-off time the screen is removed at once. Otherwise Update fades it off
            // and then removes it.
            if (TransitionOffTime == TimeSpan.Zero)
                ScreenManager.RemoveScreen(this);//exit screen
            else//if its not zero, then go through a phase of update so it can dismiss itself prettily
                isExiting = true;
        }
        #endregion

        /// <summary>
        /// Gives a staggered 0 to 1 progress for each entry, and overlap must not be 0. For
        /// example, with overlap 0.5, 4 entries and index 2, the result is (position - 0.25) / 0.5:
        /// it starts rising at 0.25 and reaches 1 at 0.75.
        /// </summary>
        public float Step(float overlap, float numEntries, float entryIndex)
        {
            return MathHelper.Clamp((TransitionPosition - (1.0f - overlap) * entryIndex / numEntries) / overlap, 0.0f, 1.0f);
        }
    }
}
