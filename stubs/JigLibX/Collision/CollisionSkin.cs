// Stand-in for JigLibX (JigLibX.Collision): the collision shapes of one body (or of the static world).
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using JigLibX.Geometry;
using JigLibX.Math;
using JigLibX.Physics;

namespace JigLibX.Collision
{
    /// <summary>
    /// Shapes in the owner body's frame (world frame when there is no owner), each with its material;
    /// collects the contacts of the current step and raises callbackFn for each new one.
    /// </summary>
    public class CollisionSkin
    {
        private readonly List<Primitive> m_primitives = new List<Primitive>();
        private readonly List<MaterialProperties> m_materials = new List<MaterialProperties>();
        private readonly List<CollisionInfo> m_collisions = new List<CollisionInfo>();
        private readonly Body m_owner;

        public event CollisionCallbackFn callbackFn;

        public CollisionSkin()
        {
        }

        public CollisionSkin(Body owner)
        {
            m_owner = owner;
        }

        /// <summary>The contacts found this step; cleared when the step's collision detection starts.</summary>
        public List<CollisionInfo> Collisions
        {
            get { return m_collisions; }
        }

        internal Body Owner
        {
            get { return m_owner; }
        }

        internal List<Primitive> Primitives
        {
            get { return m_primitives; }
        }

        internal List<MaterialProperties> Materials
        {
            get { return m_materials; }
        }

        /// <summary>True if the skin belongs to an enabled, active, movable body.</summary>
        internal bool Moves
        {
            get { return m_owner != null && m_owner.Moves; }
        }

        public int AddPrimitive(Primitive prim, MaterialProperties matProps)
        {
            m_primitives.Add(prim);
            m_materials.Add(matProps);
            return m_primitives.Count - 1;
        }

        /// <summary>Moves every shape added so far by the transform, within the skin's frame.</summary>
        public void ApplyLocalTransform(Transform transform)
        {
            foreach (Primitive prim in m_primitives)
            {
                prim.ApplyTransform(transform);
            }
        }

        /// <summary>
        /// Mass shared between the solid shapes by volume, their centre of mass, and the inertia tensor
        /// about the skin origin and about the centre of mass.
        /// </summary>
        public void GetMassProperties(PrimitiveProperties primitiveProperties, out float mass, out Vector3 centerOfMass,
                                      out Matrix inertiaTensor, out Matrix inertiaTensorCoM)
        {
            mass = primitiveProperties.MassOrDensity;
            float volume = 0f;
            centerOfMass = Vector3.Zero;
            foreach (Primitive prim in m_primitives)
            {
                volume += prim.Volume;
                centerOfMass += prim.Centre * prim.Volume;
            }
            if (volume <= 0f)
            {
                inertiaTensor = Matrix.Identity;
                inertiaTensorCoM = Matrix.Identity;
                return;
            }
            centerOfMass /= volume;
            Vector3 o0 = Vector3.Zero, o1 = Vector3.Zero, o2 = Vector3.Zero;
            Vector3 c0 = Vector3.Zero, c1 = Vector3.Zero, c2 = Vector3.Zero;
            foreach (Primitive prim in m_primitives)
            {
                float m = mass * prim.Volume / volume;
                prim.AddInertia(m, ref o0, ref o1, ref o2);
                prim.AddInertia(m, ref c0, ref c1, ref c2);
                AddParallelAxis(m, prim.Centre, ref o0, ref o1, ref o2);
                AddParallelAxis(m, prim.Centre - centerOfMass, ref c0, ref c1, ref c2);
            }
            inertiaTensor = Rotation.FromRows(o0, o1, o2);
            inertiaTensorCoM = Rotation.FromRows(c0, c1, c2);
        }

        /// <summary>Adds m (|r|^2 E - r r^T): a point mass m at offset r.</summary>
        private static void AddParallelAxis(float m, Vector3 r, ref Vector3 r0, ref Vector3 r1, ref Vector3 r2)
        {
            float r2Length = r.LengthSquared() * m;
            r0.X += r2Length;
            r1.Y += r2Length;
            r2.Z += r2Length;
            Rotation.AddOuter(ref r0, ref r1, ref r2, r, r, -m);
        }

        /// <summary>
        /// The nearest point where the segment (in world space) crosses one of the skin's planes or mesh
        /// triangles: frac in [0, 1] along it, the point, and the surface normal facing the segment's origin.
        /// </summary>
        public bool SegmentIntersect(out float frac, out Vector3 pos, out Vector3 normal, Segment seg)
        {
            Vector3 origin = ToLocal(seg.Origin);
            Vector3 delta = ToLocalDirection(seg.Delta);
            float best = float.MaxValue;
            Vector3 localNormal = Vector3.Zero;
            bool hit = false;
            foreach (Primitive prim in m_primitives)
            {
                hit |= prim.SegmentIntersect(origin, delta, ref best, ref localNormal);
            }
            frac = hit ? best : 1f;
            pos = hit ? seg.Origin + seg.Delta * best : Vector3.Zero;
            normal = hit ? ToWorldDirection(localNormal) : Vector3.Zero;
            return hit;
        }

        /// <summary>Calls every handler with (this, other); false from any of them drops the contact.</summary>
        internal bool RaiseCallback(CollisionSkin other)
        {
            bool keep = true;
            CollisionCallbackFn handlers = callbackFn;
            if (handlers != null)
            {
                foreach (CollisionCallbackFn handler in handlers.GetInvocationList())
                {
                    keep &= handler(this, other);
                }
            }
            return keep;
        }

        internal Vector3 ToLocal(Vector3 world)
        {
            return m_owner == null ? world : Rotation.ToLocal(world - m_owner.Position, m_owner.Orientation);
        }

        internal Vector3 ToLocalDirection(Vector3 world)
        {
            return m_owner == null ? world : Rotation.ToLocal(world, m_owner.Orientation);
        }

        internal Vector3 ToWorldDirection(Vector3 local)
        {
            return m_owner == null ? local : Vector3.TransformNormal(local, m_owner.Orientation);
        }
    }
}
