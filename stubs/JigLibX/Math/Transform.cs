// Stand-in for JigLibX (JigLibX.Math): a position and an orientation.
using Microsoft.Xna.Framework;

namespace JigLibX.Math
{
    /// <summary>
    /// A rigid placement: a point maps to point * Orientation + Position (XNA row vectors).
    /// </summary>
    public struct Transform
    {
        internal Vector3 Position;
        internal Matrix Orientation;

        public Transform(Vector3 position, Matrix orientation)
        {
            Position = position;
            Orientation = orientation;
        }

        internal Vector3 Apply(Vector3 point)
        {
            return Vector3.TransformNormal(point, Orientation) + Position;
        }
    }
}
