/*
 * Builds one particle system for each effect kind, keeps them in a map keyed by effect type, and
 * drives their per-frame update and drawing. Gameplay events registered in SubscribeToEvents spawn
 * bursts of particles at world positions. The same handlers track the chopper body and boost flag,
 * which UpdateEmitters reads to lay a continuous trail behind the chopper. Update stores the
 * camera matrix that the ring effects use as their rotation axis, so it should run at least once
 * before those events arrive. A typical sequence is to construct, call SubscribeToEvents once,
 * then call Update, UpdateEmitters and Draw each frame.
 */
using System;
using System.Collections.Generic;
using CyreDex.Events;
using CyreDex.Particles;
using RescueChopper.Screens;
using JigLibX.Physics;
using Microsoft.Xna.Framework;
using CyreDex.Helper;

using Particle3DSample;



namespace RescueChopper
{
    class ParticleManager
    {
        EventManager m_eventManager;
        ScreenManager m_screenManager;
        Body m_chopperBody;
        /// <summary>
        /// Inverse of the view matrix from the latest Update, which is the camera's world
        /// transform. Its Forward vector is the rotation axis for the rings, so they lie facing the
        /// camera. Before the first Update it holds the default Matrix with all fields zero.
        /// </summary>
        Matrix m_lastKnownCameraWorldMatrix;
        /// <summary>
        /// The constructor registers a system for every value here, so each key resolves. The
        /// registered class need not share the key's name: CheckpointDissolveBlue maps to
        /// CheckpointDissolveFinishLine.
        /// </summary>
        public enum ParticleType
        {
            BulletImpact,
            BulletImpactDebris,
            Explosion,
            ExplosionSmoke,
            ProjectileTrail,
            Spark,
            DescentFlames,
            BombClouds,
            BombFire,
            DescentPlume,
            CheckpointDissolveOrange,
            CheckpointDissolveBlue,
            FireworkPlumeSmall,
            FireworkPlumeLarge,
            OrbOne,
            OrbTwo
        }

        /// <summary>
        /// Filled once in the constructor and never changed afterwards. Update and Draw walk all of
        /// its values.
        /// </summary>
        Dictionary<ParticleType, ParticleSystem> m_particleSystems;

        /// <summary>
        /// Indexes the dictionary directly, so an unregistered type would throw
        /// KeyNotFoundException. Every enum value is registered, so any ParticleType returns a
        /// system.
        /// </summary>
        public ParticleSystem GetParticleSystem(ParticleType type)
        {
            return m_particleSystems[type];
        }
        /// <summary>
        /// Set by SpeedBoostStart and cleared by SpeedBoostEnd, GameQuitEvent and GameOverEvent.
        /// UpdateEmitters emits the boost trail only while this is true.
        /// </summary>
        bool m_chopperBoosting = false;
        /// <summary>
        /// Cycles through 0..4 and is shared by all orbs. OrbTwo particles are emitted on the calls
        /// where it is 0.
        /// </summary>
        int orbTwoCycle;
        Random random = new Random();

        /// <summary>
        /// Each system is created with the screen manager's Game and its ContentManager. Each is
        /// then initialized and loaded here, so it is ready before the first Update or Draw.
        /// </summary>
        public ParticleManager(EventManager eventManager, ScreenManager screenManager)
        {
            m_screenManager = screenManager;
            m_eventManager = eventManager;

            m_particleSystems = new Dictionary<ParticleType, ParticleSystem>();

            m_particleSystems.Add(ParticleType.DescentFlames, new DescentFlames(screenManager.Game, screenManager.Game.Content));
            m_particleSystems.Add(ParticleType.CheckpointDissolveOrange, new CheckpointDissolve(m_screenManager.Game, m_screenManager.Game.Content));
            m_particleSystems.Add(ParticleType.BombClouds, new BombCloudsParticleSystem(m_screenManager.Game, m_screenManager.Game.Content));
            m_particleSystems.Add(ParticleType.BombFire, new BombFireParticleSystem(m_screenManager.Game, m_screenManager.Game.Content));
            m_particleSystems.Add(ParticleType.DescentPlume, new DescentPlume(m_screenManager.Game, m_screenManager.Game.Content));
            m_particleSystems.Add(ParticleType.Spark, new SparkParticleSystem(m_screenManager.Game, m_screenManager.Game.Content));
            m_particleSystems.Add(ParticleType.BulletImpact, new BulletImpactDustPlume(m_screenManager.Game, m_screenManager.Game.Content));
            m_particleSystems.Add(ParticleType.BulletImpactDebris, new BulletImpactDebris(m_screenManager.Game, m_screenManager.Game.Content));
            m_particleSystems.Add(ParticleType.Explosion, new ExplosionParticleSystem(m_screenManager.Game, m_screenManager.Game.Content));
            m_particleSystems.Add(ParticleType.ExplosionSmoke, new ExplosionSmokeParticleSystem(m_screenManager.Game, m_screenManager.Game.Content));
            m_particleSystems.Add(ParticleType.ProjectileTrail, new ProjectileTrailParticleSystem(m_screenManager.Game, m_screenManager.Game.Content));
            m_particleSystems.Add(ParticleType.FireworkPlumeSmall, new FireworkPlumeSmallParticleSystem(m_screenManager.Game, m_screenManager.Game.Content));
            m_particleSystems.Add(ParticleType.FireworkPlumeLarge, new FireworkPlumeLargeParticleSystem(m_screenManager.Game, m_screenManager.Game.Content));
            m_particleSystems.Add(ParticleType.CheckpointDissolveBlue, new CheckpointDissolveFinishLine(m_screenManager.Game, m_screenManager.Game.Content));
            m_particleSystems.Add(ParticleType.OrbOne, new OrbOneParticleSystem(m_screenManager.Game, m_screenManager.Game.Content));
            m_particleSystems.Add(ParticleType.OrbTwo, new OrbTwoParticleSystem(m_screenManager.Game, m_screenManager.Game.Content));  

            // Initialize runs before LoadContent for each system, in the same pass.
            foreach (ParticleSystem system in m_particleSystems.Values)
            {
                system.Initialize();
                system.LoadContent();
             }
        }


        /// <summary>
        /// Called once per orb on every Update. It emits one OrbOne particle on a sphere of radius
        /// 30 around the orb, moving inward at speed 4. For example, offset (0,0,30) gives
        /// direction (0,0,1), a particle at orbPos+(0,0,30) and velocity (0,0,-4). When the shared
        /// counter allows, it also emits one OrbTwo particle at the centre, moving outward at speed
        /// 20 along the same direction.
        /// </summary>
        private void UpdateOrb(GameTime gameTime, Vector3 orbPos)
        {
            Vector3 randomOffset = RandomPointOnSphere(30f);
            Vector3 direction = randomOffset;
            // The offset always has length 30 (see RandomPointOnSphere), so it is never zero and
            // normalizing cannot produce NaN components.
            direction.Normalize();

            m_particleSystems[ParticleType.OrbOne].AddParticle(randomOffset + orbPos, 4f * -direction);
            // OrbTwo is emitted only when orbTwoCycle is 0. Because the counter is shared, with
            // several orbs the OrbTwo bursts rotate among them rather than each orb getting one
            // every fifth frame.
            if (orbTwoCycle == 0)
            {
                m_particleSystems[ParticleType.OrbTwo].AddParticle(orbPos, 20f * direction);
            }
            // The counter runs 0,1,2,3,4 and then wraps to 0. That is one OrbTwo emission per five
            // UpdateOrb calls across all orbs combined.
            orbTwoCycle+=1;
            if (orbTwoCycle > 4)
            {
                orbTwoCycle = 0;
            }
        }

        /// <summary>
        /// Builds a point from two angles, u and v, each drawn from [0, 2π). The length always
        /// equals radius, because sin²u·(cos²v+sin²v)+cos²u = 1. For example, with u = 0 the result
        /// is (0, 0, radius) whatever v is.
        /// </summary>
        private Vector3 RandomPointOnSphere(float radius)
        {
            double u = random.NextDouble() * Math.PI * 2;
            double v = random.NextDouble() * Math.PI * 2;
            double x = radius * Math.Sin(u) * Math.Cos(v);
            double y = radius * Math.Sin(u) * Math.Sin(v);
            double z = radius * Math.Cos(u);

            return new Vector3(
                (float)x,
                (float)y,
                (float)z);
        }

        /// <summary>
        /// Registers lambdas with the event manager. Each one runs whenever a matching event is
        /// sent, and reads or writes this manager's fields.
        /// </summary>
        public void SubscribeToEvents()
        {
            // Draws a ring of radius 25 around the checkpoint, in the plane facing the camera. It
            // starts 25 units above c.Position and steps the point around c.Position about the
            // camera's forward axis by 2π/50, which is 7.2°, per step. With 5 particles per step
            // this emits 250 particles.
            m_eventManager.Subscribe<CheckPointMissionCheckPointReached>(c =>
            {
                Vector3 cameraForward = m_lastKnownCameraWorldMatrix.Forward;
                Vector3 particlePosition = c.Position + new Vector3(0, 25, 0);
                int numSteps = 50;
                for (int i = 0; i < numSteps; i++)
                {
                    m_particleSystems[ParticleType.CheckpointDissolveOrange].AddMultipleParticles(particlePosition, Vector3.Zero, 5);
                    particlePosition = NickMathHelper.RotateAroundPoint(particlePosition, c.Position, cameraForward, MathHelper.TwoPi / numSteps);
                }
            });

            m_eventManager.Subscribe<CheckPointMissionSuccessful>(c => FireCelebrationFireworks(c.Position));
            m_eventManager.Subscribe<RaceMissionSuccessful>(c => FireCelebrationFireworks(c.Position));
            // These three chopper state events all refresh the body reference. The trail therefore
            // follows whichever body the most recent event carried.
            m_eventManager.Subscribe<ChopperStartupEvent>(c => m_chopperBody = c.ChopperBody);
            m_eventManager.Subscribe<ChopperInFlightEvent>(c => m_chopperBody = c.ChopperBody);
            m_eventManager.Subscribe<ChopperLandedEvent>(c => m_chopperBody = c.ChopperBody);
            m_eventManager.Subscribe<BladeSparks>(c =>
            {
                // This is the vector from the start to the end of the impact line. The particles
                // are placed at 0/5 to 4/5 along it, so the end point itself gets none.
                Vector3 impactLine = c.ImpactLineEnd - c.ImpactLineStart;
                // With start (0,0,0) and end (10,0,0), each segment is (2,0,0), so particles land
                // at x = 0, 2, 4, 6 and 8. Each position gets one trail and one spark particle,
                // both moving along the impact normal.
                int steps = 5;

                for (int i = 0; i < steps; i++)
                {
                    m_particleSystems[ParticleType.ProjectileTrail].AddParticle(c.ImpactLineStart + impactLine / steps * i, c.ImpactNormal);
                    m_particleSystems[ParticleType.Spark].AddParticle(c.ImpactLineStart + impactLine / steps * i, c.ImpactNormal);
                }
            });
            m_eventManager.Subscribe<SpeedBoostStart>(c => m_chopperBoosting = true);
            m_eventManager.Subscribe<SpeedBoostEnd>(c => m_chopperBoosting = false);
            // Quitting drops the body reference and the boost flag, so UpdateEmitters emits
            // nothing until a chopper event supplies a body again.
            m_eventManager.Subscribe<GameQuitEvent>(c => 
            {
                m_chopperBody = null;
                m_chopperBoosting = false;
            });
            m_eventManager.Subscribe<GameOverEvent>(c => m_chopperBoosting = false);
            // Emits 50 explosion and 50 smoke particles, all at the teleport position with zero
            // velocity. Any spread comes from the systems' own settings.
            m_eventManager.Subscribe<ChopperTeleport>(c =>
            {
                int particleCount = 50;
                for (int i = 0; i < particleCount; i++)
                {
                    m_particleSystems[ParticleType.Explosion].AddParticle(c.position, Vector3.Zero);
                    m_particleSystems[ParticleType.ExplosionSmoke].AddParticle(c.position, Vector3.Zero);
                }
            });
            // This is a second GameOverEvent handler; the one above clears the boost flag.
            // Together they leave both guards in UpdateEmitters false after game over.
            m_eventManager.Subscribe<GameOverEvent>(c => m_chopperBody = null);

        }

        /// <summary>
        /// Shared by both mission success events. It first draws the same camera-facing ring of
        /// radius 25 as a reached checkpoint, using the blue system. Next it places 10 firework
        /// spots that start at pos+(25,-25,0) and are rotated about the vertical axis through pos
        /// by 36° each. This forms a horizontal circle of radius 25 lying 25 units below pos. Each
        /// spot emits 5 large and 5 small plume particles moving up.
        /// </summary>
        private void FireCelebrationFireworks(Vector3 pos)
        {
            // circle of magic
            Vector3 cameraForward = m_lastKnownCameraWorldMatrix.Forward;
            Vector3 particlePosition = pos + new Vector3(0, 25, 0);
            int numSteps = 50;
            for (int i = 0; i < numSteps; i++)
            {
                m_particleSystems[ParticleType.CheckpointDissolveBlue].AddMultipleParticles(particlePosition, Vector3.Zero, 5);
                particlePosition = NickMathHelper.RotateAroundPoint(particlePosition, pos, cameraForward, MathHelper.TwoPi / numSteps);
            }

            // fireworks
            Vector3 fireworkPosition = pos + new Vector3(25, -25, 0);

            int numPlumeSteps = 10;
            for (int i = 0; i < numPlumeSteps; i++)
            {
                m_particleSystems[ParticleType.FireworkPlumeLarge].AddMultipleParticles(fireworkPosition, Vector3.Up, 5);
                m_particleSystems[ParticleType.FireworkPlumeSmall].AddMultipleParticles(fireworkPosition, Vector3.Up, 5);
                fireworkPosition = NickMathHelper.RotateAroundPoint(fireworkPosition, pos, Vector3.Up, MathHelper.TwoPi / numPlumeSteps);
            }

            // Sent only after all particles are queued, with the same centre position that the
            // effect used.
            m_eventManager.Send(new FireworkEvent { Position = pos });
        }

        /// <summary>
        /// Emits the boost trail only while boosting and with a known chopper body. The emit point
        /// is the body position shifted along the body's down vector. Each call adds 22 trail
        /// particles, alternating 2 units to the left and right (11 per side). Each particle sits a
        /// random 5 to 15 units behind, along the direction of travel.
        /// </summary>
        public void UpdateEmitters(GameTime gameTime)
        {
            if (m_chopperBoosting && m_chopperBody != null)
            {
                Vector3 chopperPosition = m_chopperBody.Position + m_chopperBody.Orientation.Down;

                float distanceMax = 15;

                // Normalizing zero velocity would give NaN components, so a boost while hovering
                // trails behind the nose instead.
                Vector3 bodyAxis = m_chopperBody.Velocity == Vector3.Zero ? m_chopperBody.Orientation.Forward : Vector3.Normalize(m_chopperBody.Velocity);

                // For example, velocity (0,0,-20) gives bodyAxis (0,0,-1), so subtracting
                // bodyAxis·d places the particle at +d on z, behind the chopper.
                m_particleSystems[ParticleType.ProjectileTrail].AddParticle(chopperPosition + m_chopperBody.Orientation.Left * 2 - bodyAxis * RandomHelper.GetRandomFloat(5f, distanceMax), Vector3.Zero);
                m_particleSystems[ParticleType.ProjectileTrail].AddParticle(chopperPosition - m_chopperBody.Orientation.Left * 2 - bodyAxis * RandomHelper.GetRandomFloat(5f, distanceMax), Vector3.Zero);
                m_particleSystems[ParticleType.ProjectileTrail].AddParticle(chopperPosition + m_chopperBody.Orientation.Left * 2 - bodyAxis * RandomHelper.GetRandomFloat(5f, distanceMax), Vector3.Zero);
                m_particleSystems[ParticleType.ProjectileTrail].AddParticle(chopperPosition - m_chopperBody.Orientation.Left * 2 - bodyAxis * RandomHelper.GetRandomFloat(5f, distanceMax), Vector3.Zero);
                m_particleSystems[ParticleType.ProjectileTrail].AddParticle(chopperPosition + m_chopperBody.Orientation.Left * 2 - bodyAxis * RandomHelper.GetRandomFloat(5f, distanceMax), Vector3.Zero);
                m_particleSystems[ParticleType.ProjectileTrail].AddParticle(chopperPosition - m_chopperBody.Orientation.Left * 2 - bodyAxis * RandomHelper.GetRandomFloat(5f, distanceMax), Vector3.Zero);
                m_particleSystems[ParticleType.ProjectileTrail].AddParticle(chopperPosition + m_chopperBody.Orientation.Left * 2 - bodyAxis * RandomHelper.GetRandomFloat(5f, distanceMax), Vector3.Zero);
                m_particleSystems[ParticleType.ProjectileTrail].AddParticle(chopperPosition - m_chopperBody.Orientation.Left * 2 - bodyAxis * RandomHelper.GetRandomFloat(5f, distanceMax), Vector3.Zero);
                m_particleSystems[ParticleType.ProjectileTrail].AddParticle(chopperPosition + m_chopperBody.Orientation.Left * 2 - bodyAxis * RandomHelper.GetRandomFloat(5f, distanceMax), Vector3.Zero);
                m_particleSystems[ParticleType.ProjectileTrail].AddParticle(chopperPosition - m_chopperBody.Orientation.Left * 2 - bodyAxis * RandomHelper.GetRandomFloat(5f, distanceMax), Vector3.Zero);
                m_particleSystems[ParticleType.ProjectileTrail].AddParticle(chopperPosition + m_chopperBody.Orientation.Left * 2 - bodyAxis * RandomHelper.GetRandomFloat(5f, distanceMax), Vector3.Zero);
                m_particleSystems[ParticleType.ProjectileTrail].AddParticle(chopperPosition - m_chopperBody.Orientation.Left * 2 - bodyAxis * RandomHelper.GetRandomFloat(5f, distanceMax), Vector3.Zero);
                m_particleSystems[ParticleType.ProjectileTrail].AddParticle(chopperPosition + m_chopperBody.Orientation.Left * 2 - bodyAxis * RandomHelper.GetRandomFloat(5f, distanceMax), Vector3.Zero);
                m_particleSystems[ParticleType.ProjectileTrail].AddParticle(chopperPosition - m_chopperBody.Orientation.Left * 2 - bodyAxis * RandomHelper.GetRandomFloat(5f, distanceMax), Vector3.Zero);
                m_particleSystems[ParticleType.ProjectileTrail].AddParticle(chopperPosition + m_chopperBody.Orientation.Left * 2 - bodyAxis * RandomHelper.GetRandomFloat(5f, distanceMax), Vector3.Zero);
                m_particleSystems[ParticleType.ProjectileTrail].AddParticle(chopperPosition - m_chopperBody.Orientation.Left * 2 - bodyAxis * RandomHelper.GetRandomFloat(5f, distanceMax), Vector3.Zero);
                m_particleSystems[ParticleType.ProjectileTrail].AddParticle(chopperPosition + m_chopperBody.Orientation.Left * 2 - bodyAxis * RandomHelper.GetRandomFloat(5f, distanceMax), Vector3.Zero);
                m_particleSystems[ParticleType.ProjectileTrail].AddParticle(chopperPosition - m_chopperBody.Orientation.Left * 2 - bodyAxis * RandomHelper.GetRandomFloat(5f, distanceMax), Vector3.Zero);
                m_particleSystems[ParticleType.ProjectileTrail].AddParticle(chopperPosition + m_chopperBody.Orientation.Left * 2 - bodyAxis * RandomHelper.GetRandomFloat(5f, distanceMax), Vector3.Zero);
                m_particleSystems[ParticleType.ProjectileTrail].AddParticle(chopperPosition - m_chopperBody.Orientation.Left * 2 - bodyAxis * RandomHelper.GetRandomFloat(5f, distanceMax), Vector3.Zero);
                m_particleSystems[ParticleType.ProjectileTrail].AddParticle(chopperPosition + m_chopperBody.Orientation.Left * 2 - bodyAxis * RandomHelper.GetRandomFloat(5f, distanceMax), Vector3.Zero);
                m_particleSystems[ParticleType.ProjectileTrail].AddParticle(chopperPosition - m_chopperBody.Orientation.Left * 2 - bodyAxis * RandomHelper.GetRandomFloat(5f, distanceMax), Vector3.Zero);
            }
        }

        /// <summary>
        /// The inverted view is stored first, so the ring effects use this frame's camera. Every
        /// system then gets the camera matrices before its own update. Each orb position then emits
        /// through UpdateOrb: an empty list emits nothing, and a null list throws when iterated.
        /// </summary>
        public void Update(GameTime gameTime, Matrix view, Matrix projection, List<Vector3> orbs)
        {
            m_lastKnownCameraWorldMatrix = Matrix.Invert(view);
            foreach (ParticleSystem system in m_particleSystems.Values)
            {
                system.SetCamera(view, projection);
                system.Update(gameTime);
            }

            foreach (Vector3 orbPos in orbs)
            {
                UpdateOrb(gameTime, orbPos);
            }
        }

        /// <summary>
        /// Draws every system with the view and projection passed to it during the most recent
        /// Update.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            foreach (ParticleSystem system in m_particleSystems.Values)
            {
                system.Draw(gameTime);
            }
        
        }
     }
}
