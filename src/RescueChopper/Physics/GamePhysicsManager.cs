/*
 * Builds and steps a JigLibX physics world for the helicopter and the city. The constructor
 * creates the system with a gravity of -10 on Y and one immovable environment body whose skin
 * holds a triangle mesh for each collidable city model. It also adds a box body of mass 1 for the
 * copter and a ground plane at height zero that no body owns. Update advances the simulation by
 * the frame's elapsed seconds, LineOfSightBetweenPoints tests a segment against the environment
 * skin, and GetChopperEmitter copies the copter body's current pose and velocity into an audio
 * emitter.
 */
using System;
using System.Collections.Generic;
using JigLibX.Collision;
using JigLibX.Geometry;
using JigLibX.Math;
using JigLibX.Physics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using CyreDex.Audio;
using CyreDex.Events;
using CyreDex.Helper;

namespace RescueChopper.Physics
{
    public class GamePhysicsManager
    {
        private PhysicsSystem m_physicsSystem;
        private Body m_copterPhysicsBody;
        private CollisionSkin m_copterCollisionSkin;

        public Body CopterPhysicsBody
        {
            get { return m_copterPhysicsBody; }
            set { m_copterPhysicsBody = value; }
        }

        public CollisionSkin CopterCollisionSkin
        {
            get { return m_copterCollisionSkin; }
            set { m_copterCollisionSkin = value; }
        }

        private TriangleMesh m_environmentMeshPrimitive;
        private Body m_environmentBody;
        private CollisionSkin m_environmentSkin;

        public CollisionSkin EnvironmentSkin
        {
            get { return m_environmentSkin; }
            set { m_environmentSkin = value; }
        }

        public Body EnvironmentBody
        {
            get { return m_environmentBody; }
            set { m_environmentBody = value; }
        }

        private List<ModelInstance> m_cityModel;
        private float m_gravity = -10f;
        private ChopperEmitter m_chopperEmitter;
        private EventManager m_eventManager;

        public GamePhysicsManager(List<ModelInstance> cityModel, EventManager eventManager)
        {
            m_eventManager = eventManager;
            m_cityModel = cityModel;
            // A single emitter instance is created here and reused, and every GetChopperEmitter
            // call overwrites it.
            m_chopperEmitter = new ChopperEmitter();
            InitialisePhysicsSystems();
        }

        public ChopperEmitter GetChopperEmitter()
        {
            // Callers that keep the returned reference see it change on the next call, since the
            // same object comes back each time.
            m_chopperEmitter.Forward = m_copterPhysicsBody.Orientation.Forward;
            m_chopperEmitter.Position = m_copterPhysicsBody.Position;
            m_chopperEmitter.Up = m_copterPhysicsBody.Orientation.Up;
            m_chopperEmitter.Velocity = m_copterPhysicsBody.Velocity;
            return m_chopperEmitter;            
        }

        private void InitialisePhysicsSystems()
        {
            m_physicsSystem = new PhysicsSystem();
            m_physicsSystem.CollisionSystem = new CollisionSystemBrute();
            m_physicsSystem.Gravity = new Vector3(0, m_gravity, 0);
            // With freezing enabled, bodies that come to rest can be deactivated until something
            // disturbs them.
            m_physicsSystem.EnableFreezing = true;
            m_physicsSystem.SolverType = PhysicsSystem.Solver.Fast;
            // Use sweeped integration test.
            m_physicsSystem.CollisionSystem.UseSweepTests = true;

            // Increase the number of iterations.
            m_physicsSystem.NumCollisionIterations = 3;
            m_physicsSystem.NumContactIterations = 3;
            m_physicsSystem.NumPenetrationRelaxtionTimesteps = 1;

            m_environmentBody = new Body();
            // The environment skin must exist before LoadCollisionData, which adds mesh primitives
            // to it.
            EnvironmentSkin = new CollisionSkin(m_environmentBody);
            m_environmentBody.CollisionSkin = EnvironmentSkin;
            LoadCollisionData();

            CopterPhysicsBody = new Body();
            CopterCollisionSkin = new CollisionSkin(CopterPhysicsBody);
            CopterPhysicsBody.CollisionSkin = CopterCollisionSkin;
            Box boxPrimitive = new Box(new Vector3(0, 0, 0), Matrix.Identity, new Vector3(4f, 3f, 4f));
            // Zero elasticity and zero static and dynamic roughness: contacts neither bounce nor
            // create friction.
            CopterCollisionSkin.AddPrimitive(boxPrimitive, new MaterialProperties(0.0f, 0.0f, 0.0f));
            // MassTypeEnum.Mass with 1.0 makes 1.0 the total mass, spread as a solid;
            // GetMassProperties returns that mass together with the centre of mass and the inertia
            // tensor used below, and junk3 is ignored.
            PrimitiveProperties primitiveProperties = new PrimitiveProperties(PrimitiveProperties.MassDistributionEnum.Solid,
                                                                              PrimitiveProperties.MassTypeEnum.Mass,
                                                                              1.0f);
            float mass;
            Vector3 com;
            Matrix junk3, inertia;
            CopterCollisionSkin.GetMassProperties(primitiveProperties, out mass, out com, out junk3, out inertia);
            CopterPhysicsBody.BodyInertia = inertia;
            CopterPhysicsBody.Mass = mass;

            // Starting position of the copter: 1422 units up and 880 along Z.
            CopterPhysicsBody.MoveTo(new Vector3(0, 1422.0f, 880.0f), Matrix.Identity);

            // Shifting the skin by -com puts the centre of mass at the body's origin, so the body
            // rotates about the box's centre of mass.
            CopterCollisionSkin.ApplyLocalTransform(new Transform(-com, Matrix.Identity));

            CopterPhysicsBody.EnableBody();

            // This skin has no owning body and is added straight to the collision system, giving a
            // fixed upward-facing ground plane at y = 0.
            CollisionSkin skin = new CollisionSkin();
            skin.AddPrimitive(new Plane(Vector3.Up, 0), new MaterialProperties(0.0f, 0.0f, 0.0f));
            PhysicsSystem.CurrentPhysicsSystem.CollisionSystem.AddCollisionSkin(skin);
        }

        private void LoadCollisionData()
        {
            // Each collidable model becomes its own TriangleMesh primitive on the one shared
            // environment skin, and non-collidable models are left out; m_environmentMeshPrimitive
            // ends up referring to the last mesh built.
            foreach (var modelInstance in m_cityModel)
            {
                if (modelInstance.Collidable)
                {
                    var transformedVertices = new List<Vector3>();
                    var transformedIndices = new List<TriangleVertexIndices>();

                    // Vertices are transformed by each model's WorldMatrix, so the mesh is in
                    // world space and the environment body can stay at the origin.
                    ModelDataExtractor.ExtractData(transformedVertices, transformedIndices, 
                        modelInstance.Model, modelInstance.WorldMatrix);

                    m_environmentMeshPrimitive = new TriangleMesh();
                    // 4 is the maximum number of triangles per octree cell and 1.0 the minimum
                    // cell size for the mesh's spatial lookup.
                    m_environmentMeshPrimitive.CreateMesh(transformedVertices, transformedIndices, 4, 1.0f);
                    EnvironmentSkin.AddPrimitive(m_environmentMeshPrimitive, new MaterialProperties(0.0f, 0.0f, 0.0f));

                    m_physicsSystem.AddBody(m_environmentBody);
                }
            }

            // Enabling the body, then making it inactive and immovable, lets the solver treat the
            // city as static geometry.
            m_environmentBody.EnableBody();
            m_environmentBody.SetInactive();
            m_environmentBody.Immovable = true;
        }


        public void Update(GameTime gameTime)
        {
            // Dividing ticks by TicksPerSecond gives fractional seconds at full precision; for
            // example, 166,667 ticks is about 0.0167 s at 60 fps.
            float dt = (float)gameTime.ElapsedGameTime.Ticks / TimeSpan.TicksPerSecond;
            m_physicsSystem.Integrate(dt);
        }

        /// <summary>
        /// Returns SegmentIntersect's result, which is true when the segment from position to
        /// destination hits the environment skin, so true means something lies between the two
        /// points; the ground plane is not part of this skin.
        /// </summary>
        public bool LineOfSightBetweenPoints(Vector3 position, Vector3 destination)
        {
            var distanceVector = destination - position;
            float distance = distanceVector.Length();
            // Normalizing and then scaling by the length rebuilds the same vector. For example,
            // from (0,0,0) to (3,4,0) the length is 5, the unit vector is (0.6,0.8,0), and times 5
            // it becomes (3,4,0) again.
            distanceVector.Normalize();

            var segment = new Segment(position, distanceVector * distance);
            float fragmentFrac;
            Vector3 collPosition, collNormal;

            return EnvironmentSkin.SegmentIntersect(out fragmentFrac, out collPosition, out collNormal, segment);
        }

        /// <summary>
        /// Holds position, orientation vectors and velocity for the audio system; GetChopperEmitter
        /// fills it from the copter body.
        /// </summary>
        public class ChopperEmitter : IAudioEmitter
        {
            public Vector3 Position { get; set; }
            public Vector3 Forward { get; set; }
            public Vector3 Up { get; set; }
            public Vector3 Velocity { get; set; }
        }
    }
}
