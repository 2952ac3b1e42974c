/*
 * Turns raw keyboard and gamepad polling into "pressed this frame" checks by keeping the previous
 * and current state of each device. Update shifts the current states into the old slots and then
 * polls again. KeyPress and PadPress compare the two snapshots. Update must therefore run once per
 * frame, before any press checks. Update polls the pad of rcm.DetectedPlayerIndex on each call;
 * the index field is read only by the constructor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using CyreDex;
using RescueChopper.Rendering;
using RescueChopper.Physics;

namespace RescueChopper
{
    public class InputThing
    {
        private KeyboardState oldKeyState;
        private KeyboardState currentKeyState;

        private GamePadState oldPadState;
        private GamePadState currentPadState;

        private PlayerIndex index;

        private RescueChopperMain rcm;

        public KeyboardState CurrentKeyState
        {
            get { return currentKeyState; }
        }

        public KeyboardState OldKeyState
        {
            get { return oldKeyState; }
        }

        public GamePadState CurrentPadState
        {
            get { return currentPadState; }
        }

        public GamePadState OldPadState
        {
            get { return oldPadState; }
        }

        public PlayerIndex ControllingPlayerIndex
        {
            get { return index; }
            set { index = value; }
        }

        public InputThing(RescueChopperMain rcm)
        {
            index = rcm.DetectedPlayerIndex;
            this.rcm = rcm;

            currentKeyState = Keyboard.GetState();
            // Old and current start equal, so a key already held when this object is built is not
            // reported as a new press on the first frame.
            oldKeyState = currentKeyState;

            currentPadState = GamePad.GetState(index);
            oldPadState = currentPadState;
        }

        public void Update(GameTime gameTime)
        {
            // The current states must be copied into the old slots before polling; if the order
            // were reversed, both snapshots would match and no press could ever be seen.
            oldPadState = currentPadState;
            oldKeyState = currentKeyState;

            currentKeyState = Keyboard.GetState();
            currentPadState = GamePad.GetState(rcm.DetectedPlayerIndex);
        }

        public bool KeyPress(Keys key)
        {
            // This is true only on the up-to-down edge. A key held across frames returns false
            // after its first frame.
            if (oldKeyState.IsKeyUp(key) && currentKeyState.IsKeyDown(key))
            {
                return true;
            }
            return false;
        }

        public bool PadPress(Buttons button)
        {
            if (oldPadState.IsButtonUp(button) && currentPadState.IsButtonDown(button))
            {
                return true;
            }
            return false;
        }

    }
}
