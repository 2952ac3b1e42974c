// Stand-in for JigLibX (JigLibX.Collision): the set of skins that collide.
namespace JigLibX.Collision
{
    /// <summary>
    /// Holds the skins that take part in collision detection, run once per physics step.
    /// </summary>
    public abstract class CollisionSystem
    {
        /// <summary>Kept for the caller; the stand-in always sweeps box corners along their path.</summary>
        public bool UseSweepTests { get; set; }

        public abstract void AddCollisionSkin(CollisionSkin collisionSkin);

        /// <summary>Finds this step's contacts, calls back, records and resolves them.</summary>
        internal abstract void DetectAndResolve(int contactIterations);
    }
}
