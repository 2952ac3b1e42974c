/*
 * A JigLibX controller that, on each physics step, applies three things to one body: a small
 * horizontal drag against its velocity, a constant downward force, and a torque that opposes its
 * spin. Initialize must be called with a body first; until then UpdateController returns at once.
 */
using System;
using JigLibX.Collision;
using JigLibX.Geometry;
using JigLibX.Math;
using JigLibX.Physics;
using JigLibX.Vehicles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace RescueChopper.Physics
{
    public class PhysicsController : Controller
    {
        public PhysicsController()
        {
            
        }

        public Vector3 force0 = new Vector3();
        public Vector3 torque0 = new Vector3();

        Body m_body;

        public void Initialize(Body body)
        {
            this.EnableController();
            m_body = body;
        }

        public override void UpdateController(float dt)
        {
            if (m_body == null)
                return;

            // Normalizing a zero vector yields NaN, so drag is applied only while the body moves.
            // Its size is a fixed 0.01 whatever the speed, and its Y part is cleared so it never
            // affects vertical motion.
            if (m_body.Velocity != Vector3.Zero)
            {
                Vector3 drag = -Vector3.Normalize(m_body.Velocity) * 0.01f;
                drag.Y = 0;
                m_body.AddWorldForce(drag);
            }

            // A constant downward force of 0.8 is added every step, on top of whatever gravity the
            // physics system applies.
            m_body.AddWorldForce(Vector3.Down * 0.8f);

            // Like the drag, the counter-torque has a fixed size of 0.5 and is skipped when the
            // body is not spinning.
            if (m_body.AngularVelocity != Vector3.Zero)
                m_body.AddWorldTorque(-Vector3.Normalize(m_body.AngularVelocity) * 0.5f);
        }
    }

}
