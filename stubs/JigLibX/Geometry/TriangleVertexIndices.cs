// Stand-in for JigLibX (JigLibX.Geometry): the three vertex indices of one mesh triangle.
namespace JigLibX.Geometry
{
    /// <summary>
    /// Indices into a vertex list; the front of the triangle is where I0, I1, I2 run counter-clockwise.
    /// </summary>
    public struct TriangleVertexIndices
    {
        public int I0;
        public int I1;
        public int I2;
    }
}
