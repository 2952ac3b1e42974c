// Stand-in for JigLibX (JigLibX.Math): rotation helpers shared by the stand-in's bodies and shapes.
using Microsoft.Xna.Framework;

namespace JigLibX.Math
{
    /// <summary>
    /// Helpers for 3x3 rotations and tensors kept in the rows Right, Up and Backward of an XNA matrix.
    /// </summary>
    internal static class Rotation
    {
        /// <summary>A matrix with the given three rows, no translation and M44 = 1.</summary>
        internal static Matrix FromRows(Vector3 r0, Vector3 r1, Vector3 r2)
        {
            Matrix m = Matrix.Identity;
            m.Right = r0;
            m.Up = r1;
            m.Backward = r2;
            return m;
        }

        /// <summary>Only the rotation part of m (rows 1-3), so it can be inverted and composed safely.</summary>
        internal static Matrix Strip(Matrix m)
        {
            return FromRows(m.Right, m.Up, m.Backward);
        }

        /// <summary>Maps a world direction into the frame whose rows are the given rotation.</summary>
        internal static Vector3 ToLocal(Vector3 v, Matrix orientation)
        {
            return new Vector3(Vector3.Dot(v, orientation.Right), Vector3.Dot(v, orientation.Up),
                               Vector3.Dot(v, orientation.Backward));
        }

        /// <summary>Keeps a rotation orthonormal: Right normalised, Up made square to it, Backward = Right x Up.</summary>
        internal static Matrix Orthonormalise(Matrix m)
        {
            Vector3 right = Vector3.Normalize(m.Right);
            Vector3 up = m.Up - right * Vector3.Dot(m.Up, right);
            up.Normalize();
            Matrix result = FromRows(right, up, Vector3.Cross(right, up));
            result.Translation = m.Translation;
            return result;
        }

        /// <summary>Adds s * (a outer b) to the tensor held in the rows r0, r1, r2.</summary>
        internal static void AddOuter(ref Vector3 r0, ref Vector3 r1, ref Vector3 r2, Vector3 a, Vector3 b, float s)
        {
            r0 += b * (a.X * s);
            r1 += b * (a.Y * s);
            r2 += b * (a.Z * s);
        }
    }
}
