/*
 * Creates a JigLibX body with a unit-sphere collision skin, takes its mass and inertia from that
 * sphere, moves it to the given position and binds a PhysicsController to it. The body and skin
 * reference each other, and both links are set before mass properties are read from the skin.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using JigLibX.Collision;
using JigLibX.Geometry;
using JigLibX.Physics;
using JigLibX.Math;

namespace RescueChopper.Physics
{
    public class PhysicsEntity
    {
        Primitive m_collisionPrimitive = null;

        public JigLibX.Physics.Body Body { get; set; }
        public CollisionSkin Skin { get; set; }

        public PhysicsController Controller { get; set; }

        public PhysicsEntity(Vector3 position)
        {
            // The sphere primitive gets a solid mass distribution with a total mass of 1.
            PrimitiveProperties primitiveProperties = new PrimitiveProperties(
                PrimitiveProperties.MassDistributionEnum.Solid,
                PrimitiveProperties.MassTypeEnum.Mass, 1.0f);

            Body = new Body();
            Skin = new CollisionSkin(Body);
            Body.CollisionSkin = Skin;

            m_collisionPrimitive = new Sphere(Vector3.Zero, 1);
            // The three zero material values are elasticity, static roughness and dynamic
            // roughness, so contacts do not bounce and have no friction.
            Skin.AddPrimitive(m_collisionPrimitive, new MaterialProperties(0.0f, 0.0f, 0.0f));

            float mass;
            Vector3 centerOfMass;
            Matrix inertia, bodyInertia;
            Skin.GetMassProperties(primitiveProperties, out mass, out centerOfMass, out inertia, out bodyInertia);

            Body.BodyInertia = bodyInertia;
            // Mass is divided by 500 while the inertia from the sphere is kept unchanged; for
            // example, a computed mass of 1 becomes 0.002.
            Body.Mass = mass / 500.0f;

            Body.MoveTo(position, Matrix.Identity);

            

            // move the collision skin so its centered around the bodies CoM
            Skin.ApplyLocalTransform(new Transform(-centerOfMass, Matrix.Identity));

            // The controller is bound to the body but held only in a local variable; the
            // Controller property is not assigned here.
            PhysicsController controller = new PhysicsController();
            controller.Initialize(Body);

            // VelMax caps the body's speed at 250.
            Body.VelMax = 250;
        }


    }
}
