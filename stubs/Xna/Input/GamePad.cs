// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Input): the game pad, driven by the keyboard.
using System;

namespace Microsoft.Xna.Framework.Input
{
    /// <summary>Whether a button is down.</summary>
    public enum ButtonState
    {
        Released = 0,
        Pressed = 1,
    }

    /// <summary>Pad buttons.</summary>
    [Flags]
    public enum Buttons
    {
        DPadLeft = 4,
        DPadRight = 8,
        Start = 16,
        A = 4096,
        B = 8192,
        X = 16384,
        Y = 32768,
    }

    /// <summary>
    /// The state of the named buttons.
    /// </summary>
    public struct GamePadButtons
    {
        private readonly Buttons m_pressed;

        internal GamePadButtons(Buttons pressed)
        {
            m_pressed = pressed;
        }

        public ButtonState A
        {
            get { return State(Buttons.A); }
        }

        public ButtonState B
        {
            get { return State(Buttons.B); }
        }

        public ButtonState Start
        {
            get { return State(Buttons.Start); }
        }

        internal ButtonState State(Buttons button)
        {
            return (m_pressed & button) == button ? ButtonState.Pressed : ButtonState.Released;
        }
    }

    /// <summary>
    /// Stick deflections, -1..1 on each axis (Y up).
    /// </summary>
    public struct GamePadThumbSticks
    {
        private readonly Vector2 m_left;
        private readonly Vector2 m_right;

        internal GamePadThumbSticks(Vector2 left, Vector2 right)
        {
            m_left = left;
            m_right = right;
        }

        public Vector2 Left
        {
            get { return m_left; }
        }

        public Vector2 Right
        {
            get { return m_right; }
        }
    }

    /// <summary>
    /// Trigger pressures, 0..1.
    /// </summary>
    public struct GamePadTriggers
    {
        private readonly float m_left;
        private readonly float m_right;

        internal GamePadTriggers(float left, float right)
        {
            m_left = left;
            m_right = right;
        }

        public float Left
        {
            get { return m_left; }
        }

        public float Right
        {
            get { return m_right; }
        }
    }

    /// <summary>
    /// A pad at one moment; the default state has every button released, sticks and triggers at rest.
    /// </summary>
    public struct GamePadState
    {
        private readonly GamePadButtons m_buttons;
        private readonly GamePadThumbSticks m_thumbSticks;
        private readonly GamePadTriggers m_triggers;

        internal GamePadState(Buttons pressed, GamePadThumbSticks thumbSticks, GamePadTriggers triggers)
        {
            m_buttons = new GamePadButtons(pressed);
            m_thumbSticks = thumbSticks;
            m_triggers = triggers;
        }

        public GamePadButtons Buttons
        {
            get { return m_buttons; }
        }

        public GamePadThumbSticks ThumbSticks
        {
            get { return m_thumbSticks; }
        }

        public GamePadTriggers Triggers
        {
            get { return m_triggers; }
        }

        public bool IsButtonDown(Buttons button)
        {
            return m_buttons.State(button) == ButtonState.Pressed;
        }

        public bool IsButtonUp(Buttons button)
        {
            return !IsButtonDown(button);
        }
    }

    /// <summary>
    /// The pads: PlayerIndex.One is connected and read from the keyboard (arrows = left stick, I/K/J/L = right
    /// stick, A/B/X/Y keys = A/B/X/Y, Enter = Start, F/H = DPad left/right,
    /// W = right trigger, S = left trigger); the others are disconnected.
    /// </summary>
    public static class GamePad
    {
        private static readonly Keys[] s_buttonKeys =
        {
            Keys.A, Keys.B, Keys.X, Keys.Y, Keys.Enter, Keys.F, Keys.H,
        };

        private static readonly Buttons[] s_keyButtons =
        {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Start, Buttons.DPadLeft, Buttons.DPadRight,
        };

        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            if (playerIndex != PlayerIndex.One)
            {
                return new GamePadState();
            }
            KeyboardState keys = Keyboard.GetState();
            Buttons pressed = 0;
            for (int i = 0; i < s_buttonKeys.Length; i++)
            {
                if (keys.IsKeyDown(s_buttonKeys[i]))
                {
                    pressed |= s_keyButtons[i];
                }
            }
            // Each stick axis here is only -1, 0 or 1, and holding both opposite keys gives 0,
            // whereas XNA reads analogue deflections anywhere in the range.
            GamePadThumbSticks sticks = new GamePadThumbSticks(
                new Vector2(Axis(keys, Keys.Right, Keys.Left), Axis(keys, Keys.Up, Keys.Down)),
                new Vector2(Axis(keys, Keys.L, Keys.J), Axis(keys, Keys.I, Keys.K)));
            // Trigger pressure here is either 0 or 1, because a key is only up or down; XNA
            // reports the analogue pressure of a real trigger anywhere from 0 to 1.
            GamePadTriggers triggers = new GamePadTriggers(keys.IsKeyDown(Keys.S) ? 1f : 0f, keys.IsKeyDown(Keys.W) ? 1f : 0f);
            return new GamePadState(pressed, sticks, triggers);
        }

        private static float Axis(KeyboardState keys, Keys positive, Keys negative)
        {
            return (keys.IsKeyDown(positive) ? 1f : 0f) - (keys.IsKeyDown(negative) ? 1f : 0f);
        }
    }
}
