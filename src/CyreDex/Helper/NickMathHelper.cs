using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CyreDex.Helper
{
    /// <summary>
    /// Vector and matrix helpers used by the game: rotation about a point, reflection, screen
    /// projection, tolerance comparisons, angles and distances.
    /// </summary>
    public static class NickMathHelper
    {
        /// <summary>
        /// Rotates point about the axis (assumed normalised) through origin.
        /// </summary>
        public static Vector3 RotateAroundPoint(Vector3 point, Vector3 origin, Vector3 axis, float radians)
        {
            return origin + Vector3.Transform(point - origin, Matrix.CreateFromAxisAngle(axis, radians));
        }

        /// <summary>
        /// Reflects velocity off a surface with the given unit normal, scaled by elasticity.
        /// </summary>
        public static Vector3 CalculateDeflectionEx(Vector3 velocity, float elasticity, Vector3 normal)
        {
            return (velocity - normal * (2 * Vector3.Dot(velocity, normal))) * elasticity;
        }

        /// <summary>
        /// Projects a world point to screen pixels; Z is the depth.
        /// </summary>
        public static Vector3 ScreenProject(Vector3 point, Viewport viewport, Matrix view, Matrix projection, Matrix world)
        {
            return viewport.Project(point, projection, view, world);
        }

        public static bool AlmostEquals(Vector3 a, Vector3 b, float maxDistance)
        {
            return (a - b).Length() <= maxDistance;
        }

        public static bool AlmostEquals(this float a, float b, float tolerance)
        {
            return Math.Abs(a - b) <= tolerance;
        }

        /// <summary>
        /// The angle in radians (0 to pi) between two unit vectors.
        /// </summary>
        public static float GetAngleBetweenVectors(Vector3 u, Vector3 v)
        {
            return (float)Math.Acos(MathHelper.Clamp(Vector3.Dot(u, v), -1f, 1f));
        }

        /// <summary>
        /// A world matrix at position whose Forward points at target, with Up kept near the world
        /// up.
        /// </summary>
        public static Matrix GenerateWorldMatrixFromPositionAndTarget(Vector3 position, Vector3 target)
        {
            return Matrix.CreateWorld(position, Vector3.Normalize(target - position), Vector3.Up);
        }

        /// <summary>
        /// The distance from point to the segment from lineStart to lineEnd.
        /// </summary>
        public static float DistanceToLine(Vector3 point, Vector3 lineStart, Vector3 lineEnd)
        {
            Vector3 line = lineEnd - lineStart;
            float lengthSquared = Vector3.Dot(line, line);
            float t = lengthSquared > 0 ? MathHelper.Clamp(Vector3.Dot(point - lineStart, line) / lengthSquared, 0f, 1f) : 0f;
            return (point - (lineStart + line * t)).Length();
        }

        /// <summary>
        /// The number of decimal digits in value, ignoring the sign (0 has one digit).
        /// </summary>
        public static int GetIntegerDigitCount(int value)
        {
            long remaining = Math.Abs((long)value);
            int digits = 1;
            while (remaining >= 10)
            {
                remaining /= 10;
                digits++;
            }
            return digits;
        }
    }
}
