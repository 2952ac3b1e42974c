// Stand-in for JigLibX (JigLibX.Geometry): how a skin's mass is given when its mass properties are worked out.
namespace JigLibX.Geometry
{
    /// <summary>
    /// Mass distribution and the total mass handed to CollisionSkin.GetMassProperties.
    /// </summary>
    public struct PrimitiveProperties
    {
        /// <summary>How mass is spread through a primitive.</summary>
        public enum MassDistributionEnum
        {
            Solid
        }

        /// <summary>What the number passed with the properties means.</summary>
        public enum MassTypeEnum
        {
            Mass
        }

        internal MassDistributionEnum MassDistribution;
        internal MassTypeEnum MassType;
        internal float MassOrDensity;

        public PrimitiveProperties(MassDistributionEnum massDistribution, MassTypeEnum massType, float massOrDensity)
        {
            MassDistribution = massDistribution;
            MassType = massType;
            MassOrDensity = massOrDensity;
        }
    }
}
