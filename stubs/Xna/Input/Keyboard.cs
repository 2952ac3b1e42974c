// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Input): the keyboard, fed by the game window's key events.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Input
{
    /// <summary>
    /// Keys, by virtual-key code (the same codes as the window's key events).
    /// </summary>
    public enum Keys
    {
        Enter = 13,
        Space = 32,
        Left = 37,
        Up = 38,
        Right = 39,
        Down = 40,
        A = 65,
        B = 66,
        F = 70,
        H = 72,
        I = 73,
        J = 74,
        K = 75,
        L = 76,
        P = 80,
        S = 83,
        W = 87,
        X = 88,
        Y = 89,
    }

    /// <summary>
    /// The keys held down at one moment; the default state has every key up.
    /// </summary>
    public struct KeyboardState
    {
        private readonly Keys[] m_down;

        internal KeyboardState(Keys[] down)
        {
            m_down = down;
        }

        public bool IsKeyDown(Keys key)
        {
            return m_down != null && System.Array.IndexOf(m_down, key) >= 0;
        }

        public bool IsKeyUp(Keys key)
        {
            return !IsKeyDown(key);
        }
    }

    /// <summary>
    /// The keyboard: the window (or a test) sets keys through SetKey; GetState gives a snapshot.
    /// </summary>
    public static class Keyboard
    {
        private static readonly List<Keys> s_down = new List<Keys>();

        public static KeyboardState GetState()
        {
            lock (s_down)
            {
                return new KeyboardState(s_down.ToArray());
            }
        }

        internal static void SetKey(Keys key, bool down)
        {
            lock (s_down)
            {
                s_down.Remove(key);
                if (down)
                {
                    s_down.Add(key);
                }
            }
        }
    }
}
