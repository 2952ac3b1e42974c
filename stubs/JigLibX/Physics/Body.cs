// Stand-in for JigLibX (JigLibX.Physics): a rigid body moved by gravity, forces, torques and impulses.
using Microsoft.Xna.Framework;
using JigLibX.Collision;
using JigLibX.Math;

namespace JigLibX.Physics
{
    /// <summary>
    /// A rigid body whose Position is its centre of mass and whose Orientation (a pure rotation) maps body
    /// directions to world ones. Forces and torques add up until the end of the physics step; impulses
    /// change the velocities at once. Bodies start active; inactive or immovable bodies do not move.
    /// </summary>
    public class Body
    {
        private Vector3 m_position;
        private Matrix m_orientation = Matrix.Identity;
        private Vector3 m_velocity;
        private Vector3 m_angularVelocity;
        private Vector3 m_force;
        private Vector3 m_torque;
        private float m_mass = 1f;
        private float m_inverseMass = 1f;
        private Matrix m_bodyInertia = Matrix.Identity;
        private Matrix m_inverseBodyInertia = Matrix.Identity;
        private bool m_active = true;
        private bool m_enabled;

        public Body()
        {
            VelMax = 100f;
        }

        public CollisionSkin CollisionSkin { get; set; }

        public bool Immovable { get; set; }

        /// <summary>The linear speed is capped at this after each step's velocity update.</summary>
        public float VelMax { get; set; }

        public Vector3 Position
        {
            get { return m_position; }
            set { m_position = value; }
        }

        public Matrix Orientation
        {
            get { return m_orientation; }
            set { m_orientation = value; }
        }

        public Vector3 Velocity
        {
            get { return m_velocity; }
            set { m_velocity = value; }
        }

        public Vector3 AngularVelocity
        {
            get { return m_angularVelocity; }
            set { m_angularVelocity = value; }
        }

        /// <summary>The world torque added so far this step.</summary>
        public Vector3 Torque
        {
            get { return m_torque; }
            set { m_torque = value; }
        }

        public float Mass
        {
            get { return m_mass; }
            set
            {
                m_mass = value;
                m_inverseMass = value > 0f ? 1f / value : 0f;
            }
        }

        /// <summary>The inertia tensor about the centre of mass, in body axes.</summary>
        public Matrix BodyInertia
        {
            get { return m_bodyInertia; }
            set
            {
                m_bodyInertia = value;
                m_inverseBodyInertia = Matrix.Invert(Rotation.Strip(value));
            }
        }

        /// <summary>The pose at the start of the current step (box corners are swept from it).</summary>
        internal Vector3 OldPosition;
        internal Matrix OldOrientation = Matrix.Identity;

        /// <summary>True if the body is enabled, active and movable: it integrates and collides as a mover.</summary>
        internal bool Moves
        {
            get { return m_enabled && m_active && !Immovable; }
        }

        /// <summary>Adds the body (and its skin) to the current physics system.</summary>
        public virtual void EnableBody()
        {
            PhysicsSystem.CurrentPhysicsSystem.AddBody(this);
        }

        internal void MarkEnabled()
        {
            m_enabled = true;
        }

        public void SetActive()
        {
            m_active = true;
        }

        public void SetInactive()
        {
            m_active = false;
        }

        public void MoveTo(Vector3 pos, Matrix orientation)
        {
            m_position = pos;
            m_orientation = orientation;
        }

        public void AddWorldForce(Vector3 force)
        {
            m_force += force;
        }

        public void AddWorldTorque(Vector3 torque)
        {
            m_torque += torque;
        }

        /// <summary>A force and its point of application, both in body axes relative to the centre of mass.</summary>
        public void AddBodyForce(Vector3 force, Vector3 pos)
        {
            m_force += Vector3.TransformNormal(force, m_orientation);
            m_torque += Vector3.TransformNormal(Vector3.Cross(pos, force), m_orientation);
        }

        public void AddBodyTorque(Vector3 torque)
        {
            m_torque += Vector3.TransformNormal(torque, m_orientation);
        }

        public void ApplyWorldImpulse(Vector3 impulse)
        {
            if (!Immovable)
            {
                m_velocity += impulse * m_inverseMass;
            }
        }

        public void ApplyBodyAngImpulse(Vector3 angImpulse)
        {
            if (!Immovable)
            {
                m_angularVelocity += InverseWorldInertia(Vector3.TransformNormal(angImpulse, m_orientation));
            }
        }

        /// <summary>World inverse inertia times v: R^T I^-1 R in row-vector form.</summary>
        private Vector3 InverseWorldInertia(Vector3 v)
        {
            Vector3 local = Vector3.TransformNormal(Rotation.ToLocal(v, m_orientation), m_inverseBodyInertia);
            return Vector3.TransformNormal(local, m_orientation);
        }

        /// <summary>Velocity of the point at offset r from the centre of mass.</summary>
        internal Vector3 VelocityAt(Vector3 r)
        {
            return m_velocity + Vector3.Cross(m_angularVelocity, r);
        }

        /// <summary>Change of point velocity along n, at offset r, per unit impulse along n.</summary>
        internal float ImpulseResponse(Vector3 r, Vector3 n)
        {
            return m_inverseMass + Vector3.Dot(n, Vector3.Cross(InverseWorldInertia(Vector3.Cross(r, n)), r));
        }

        internal void ApplyImpulseAt(Vector3 impulse, Vector3 r)
        {
            m_velocity += impulse * m_inverseMass;
            m_angularVelocity += InverseWorldInertia(Vector3.Cross(r, impulse));
        }

        /// <summary>
        /// Semi-implicit Euler: velocities from gravity and this step's forces and torques, the speed cap,
        /// then position and orientation from the new velocities.
        /// </summary>
        internal void Integrate(float dt, Vector3 gravity)
        {
            m_velocity += (gravity + m_force * m_inverseMass) * dt;
            m_angularVelocity += InverseWorldInertia(m_torque) * dt;
            float speed = m_velocity.Length();
            if (speed > VelMax)
            {
                m_velocity *= VelMax / speed;
            }
            m_position += m_velocity * dt;
            float angle = m_angularVelocity.Length() * dt;
            if (angle > 0f)
            {
                Matrix turn = Matrix.CreateFromAxisAngle(m_angularVelocity / m_angularVelocity.Length(), angle);
                m_orientation = Rotation.Orthonormalise(m_orientation * turn);
            }
        }

        internal void ClearForces()
        {
            m_force = Vector3.Zero;
            m_torque = Vector3.Zero;
        }
    }
}
