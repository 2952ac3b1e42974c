// Stand-in for JigLibX (JigLibX.Geometry): base of the collision shapes a skin holds.
using Microsoft.Xna.Framework;
using JigLibX.Math;

namespace JigLibX.Geometry
{
    /// <summary>
    /// A collision shape in its skin's local frame. Boxes and spheres have mass and move with their body;
    /// planes and triangle meshes are what they collide with and what segments are tested against.
    /// </summary>
    public abstract class Primitive
    {
        /// <summary>Moves the shape by a local transform (CollisionSkin.ApplyLocalTransform).</summary>
        internal abstract void ApplyTransform(Transform transform);

        /// <summary>Volume used to share a skin's mass between its shapes; zero for massless shapes.</summary>
        internal virtual float Volume
        {
            get { return 0f; }
        }

        internal virtual Vector3 Centre
        {
            get { return Vector3.Zero; }
        }

        /// <summary>Adds the inertia of this shape, given mass m, about its own centre to the rows r0..r2.</summary>
        internal virtual void AddInertia(float m, ref Vector3 r0, ref Vector3 r1, ref Vector3 r2)
        {
        }

        /// <summary>The points (in skin space) that probe other shapes for contact, and their radius.</summary>
        internal virtual Vector3[] GetProbes(out float radius)
        {
            radius = 0f;
            return new Vector3[0];
        }

        /// <summary>
        /// Nearest crossing of the segment origin..origin+delta (local space) if closer than frac; the
        /// normal faces the segment's origin.
        /// </summary>
        internal virtual bool SegmentIntersect(Vector3 origin, Vector3 delta, ref float frac, ref Vector3 normal)
        {
            return false;
        }

        /// <summary>
        /// Contact of a probe that moved from oldPos to newPos (local space) with this shape: a point probe
        /// (radius 0) touches when its path enters the shape, a sphere when it overlaps it. Gives the
        /// outward normal and how deep newPos lies inside.
        /// </summary>
        internal virtual bool ProbeContact(Vector3 oldPos, Vector3 newPos, float radius, out Vector3 normal, out float depth)
        {
            normal = Vector3.Zero;
            depth = 0f;
            return false;
        }
    }
}
