// Stand-in for XNA 3.1 (Microsoft.Xna.Framework): four-component vector.
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// A mutable 4D vector (colours and shader parameters).
    /// </summary>
    public struct Vector4 : IEquatable<Vector4>
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Vector4(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        public static Vector4 Lerp(Vector4 a, Vector4 b, float amount)
        {
            return new Vector4(a.X + (b.X - a.X) * amount, a.Y + (b.Y - a.Y) * amount,
                a.Z + (b.Z - a.Z) * amount, a.W + (b.W - a.W) * amount);
        }

        public bool Equals(Vector4 other)
        {
            return X == other.X && Y == other.Y && Z == other.Z && W == other.W;
        }

        public override bool Equals(object obj)
        {
            return obj is Vector4 && Equals((Vector4)obj);
        }

        public override int GetHashCode()
        {
            return MathHelper.Hash(X) + MathHelper.Hash(Y) + MathHelper.Hash(Z) + MathHelper.Hash(W);
        }

        public static bool operator ==(Vector4 a, Vector4 b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Vector4 a, Vector4 b)
        {
            return !a.Equals(b);
        }
    }
}
