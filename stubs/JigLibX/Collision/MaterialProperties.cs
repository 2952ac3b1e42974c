// Stand-in for JigLibX (JigLibX.Collision): the surface of a collision shape.
namespace JigLibX.Collision
{
    /// <summary>
    /// Elasticity (restitution, 0 = no bounce), static and dynamic roughness (friction coefficients).
    /// </summary>
    public struct MaterialProperties
    {
        internal float Elasticity;
        internal float StaticRoughness;
        internal float DynamicRoughness;

        public MaterialProperties(float e, float sr, float dr)
        {
            Elasticity = e;
            StaticRoughness = sr;
            DynamicRoughness = dr;
        }
    }
}
