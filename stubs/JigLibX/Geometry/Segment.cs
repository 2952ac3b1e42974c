// Stand-in for JigLibX (JigLibX.Geometry): a line segment for ray tests.
using Microsoft.Xna.Framework;

namespace JigLibX.Geometry
{
    /// <summary>
    /// The segment from Origin to Origin + Delta.
    /// </summary>
    public struct Segment
    {
        internal Vector3 Origin;
        internal Vector3 Delta;

        public Segment(Vector3 origin, Vector3 delta)
        {
            Origin = origin;
            Delta = delta;
        }
    }
}
