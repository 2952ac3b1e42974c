// Stand-in for JigLibX (JigLibX.Physics): the world that steps bodies, controllers and collisions.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using JigLibX.Collision;

namespace JigLibX.Physics
{
    /// <summary>
    /// Each Integrate(dt): the enabled controllers run, every enabled, active, movable body moves, then the
    /// collision system finds and resolves contacts, and the forces and torques are cleared. The settings
    /// the stand-in does not need (solver, freezing, collision and relaxation counts) are only kept.
    /// </summary>
    public class PhysicsSystem
    {
        /// <summary>Contact solver choice.</summary>
        public enum Solver
        {
            Fast
        }

        private readonly List<Body> m_bodies = new List<Body>();
        private readonly List<Controller> m_controllers = new List<Controller>();

        public PhysicsSystem()
        {
            Gravity = new Vector3(0f, -10f, 0f);
            NumContactIterations = 1;
            CurrentPhysicsSystem = this;
        }

        /// <summary>The system most recently created; bodies and controllers enable themselves in it.</summary>
        public static PhysicsSystem CurrentPhysicsSystem { get; set; }

        public CollisionSystem CollisionSystem { get; set; }

        public Solver SolverType { get; set; }

        public Vector3 Gravity { get; set; }

        public bool EnableFreezing { get; set; }

        public int NumCollisionIterations { get; set; }

        /// <summary>Passes of impulses over each step's contacts.</summary>
        public int NumContactIterations { get; set; }

        public int NumPenetrationRelaxtionTimesteps { get; set; }

        /// <summary>Adds the body once, and its skin to the collision system.</summary>
        public void AddBody(Body body)
        {
            if (!m_bodies.Contains(body))
            {
                m_bodies.Add(body);
                body.MarkEnabled();
            }
            if (CollisionSystem != null && body.CollisionSkin != null)
            {
                CollisionSystem.AddCollisionSkin(body.CollisionSkin);
            }
        }

        internal void AddController(Controller controller)
        {
            if (!m_controllers.Contains(controller))
            {
                m_controllers.Add(controller);
            }
        }

        public void Integrate(float dt)
        {
            foreach (Controller controller in m_controllers.ToArray())
            {
                controller.UpdateController(dt);
            }
            foreach (Body body in m_bodies)
            {
                body.OldPosition = body.Position;
                body.OldOrientation = body.Orientation;
                if (body.Moves)
                {
                    body.Integrate(dt, Gravity);
                }
            }
            if (CollisionSystem != null)
            {
                CollisionSystem.DetectAndResolve(System.Math.Max(1, NumContactIterations));
            }
            foreach (Body body in m_bodies)
            {
                body.ClearForces();
            }
        }
    }
}
