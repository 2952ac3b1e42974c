// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Graphics): 32-bit RGBA colour.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// A colour of four bytes, packed as A8R8G8B8; byte arguments mean 0..255, float arguments 0..1 (clamped).
    /// R, G, B, A and PackedValue are read/write properties, so XmlSerializer round-trips it.
    /// </summary>
    public struct Color : IEquatable<Color>
    {
        private uint m_packedValue;

        public Color(byte r, byte g, byte b)
            : this(r, g, b, (byte)255)
        {
        }

        public Color(byte r, byte g, byte b, byte a)
        {
            m_packedValue = ((uint)a << 24) | ((uint)r << 16) | ((uint)g << 8) | b;
        }

        public Color(float r, float g, float b)
            : this(r, g, b, 1f)
        {
        }

        public Color(float r, float g, float b, float a)
            : this(ToByte(r), ToByte(g), ToByte(b), ToByte(a))
        {
        }

        public Color(Vector3 vector)
            : this(vector.X, vector.Y, vector.Z, 1f)
        {
        }

        public Color(Vector4 vector)
            : this(vector.X, vector.Y, vector.Z, vector.W)
        {
        }

        /// <summary>The colour rgb with its alpha replaced.</summary>
        public Color(Color rgb, byte a)
            : this(rgb.R, rgb.G, rgb.B, a)
        {
        }

        /// <summary>The colour rgb with its alpha replaced (a in 0..1, clamped).</summary>
        public Color(Color rgb, float a)
            : this(rgb.R, rgb.G, rgb.B, ToByte(a))
        {
        }

        public byte R
        {
            get { return (byte)(m_packedValue >> 16); }
            set { m_packedValue = (m_packedValue & 0xFF00FFFFu) | ((uint)value << 16); }
        }

        public byte G
        {
            get { return (byte)(m_packedValue >> 8); }
            set { m_packedValue = (m_packedValue & 0xFFFF00FFu) | ((uint)value << 8); }
        }

        public byte B
        {
            get { return (byte)m_packedValue; }
            set { m_packedValue = (m_packedValue & 0xFFFFFF00u) | value; }
        }

        public byte A
        {
            get { return (byte)(m_packedValue >> 24); }
            set { m_packedValue = (m_packedValue & 0x00FFFFFFu) | ((uint)value << 24); }
        }

        public uint PackedValue
        {
            get { return m_packedValue; }
            set { m_packedValue = value; }
        }

        public static Color Black { get { return new Color(0, 0, 0); } }
        public static Color Blue { get { return new Color(0, 0, 255); } }
        public static Color CornflowerBlue { get { return new Color(100, 149, 237); } }
        public static Color DarkGray { get { return new Color(169, 169, 169); } }
        public static Color Gray { get { return new Color(128, 128, 128); } }
        public static Color Green { get { return new Color(0, 128, 0); } }
        public static Color LightSkyBlue { get { return new Color(135, 206, 250); } }
        public static Color LightSlateGray { get { return new Color(119, 136, 153); } }
        public static Color LightYellow { get { return new Color(255, 255, 224); } }
        public static Color Red { get { return new Color(255, 0, 0); } }
        public static Color White { get { return new Color(255, 255, 255); } }
        public static Color Yellow { get { return new Color(255, 255, 0); } }

        public Vector3 ToVector3()
        {
            return new Vector3(R / 255f, G / 255f, B / 255f);
        }

        public Vector4 ToVector4()
        {
            return new Vector4(R / 255f, G / 255f, B / 255f, A / 255f);
        }

        /// <summary>Per-channel blend from value1 (amount 0) to value2 (amount 1); amount is clamped.</summary>
        public static Color Lerp(Color value1, Color value2, float amount)
        {
            Vector4 v = Vector4.Lerp(value1.ToVector4(), value2.ToVector4(), MathHelper.Clamp(amount, 0f, 1f));
            return new Color(v);
        }

        private static byte ToByte(float value)
        {
            return (byte)(MathHelper.Clamp(value, 0f, 1f) * 255f + 0.5f);
        }

        public bool Equals(Color other)
        {
            return m_packedValue == other.m_packedValue;
        }

        public override bool Equals(object obj)
        {
            return obj is Color && Equals((Color)obj);
        }

        public override int GetHashCode()
        {
            return m_packedValue.GetHashCode();
        }

        public static bool operator ==(Color a, Color b)
        {
            return a.m_packedValue == b.m_packedValue;
        }

        public static bool operator !=(Color a, Color b)
        {
            return a.m_packedValue != b.m_packedValue;
        }
    }
}
