using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CyreDex.Helper;

namespace CyreDex.Particles
{
    /// <summary>
    /// A pool of particles configured by a subclass's InitializeSettings. Particles fly with
    /// their start velocity (eased toward EndVelocity over their life) under Gravity, grow or
    /// shrink between their start and end sizes, spin, and are retired when their lifetime ends.
    /// The owner calls Initialize, LoadContent, SetCamera, Update and Draw itself.
    /// </summary>
    public abstract class ParticleSystem : DrawableGameComponent
    {
        private readonly ContentManager m_content;
        private readonly ParticleSettings m_settings = new ParticleSettings();
        private List<Particle> m_particles;
        private Texture2D m_texture;
        private Matrix m_view;
        private Matrix m_projection;

        protected ParticleSystem(Game game, ContentManager content)
            : base(game)
        {
            m_content = content;
        }

        /// <summary>
        /// Fills in the settings for this kind of particle.
        /// </summary>
        protected abstract void InitializeSettings(ParticleSettings settings);

        public override void Initialize()
        {
            InitializeSettings(m_settings);
            m_particles = new List<Particle>(m_settings.MaxParticles);
        }

        /// <summary>
        /// Loads the particle texture.
        /// </summary>
        public new void LoadContent()
        {
            m_texture = m_content.Load<Texture2D>("Particles/" + m_settings.TextureName);
        }

        public void SetCamera(Matrix view, Matrix projection)
        {
            m_view = view;
            m_projection = projection;
        }

        /// <summary>
        /// Emits one particle at position. It takes the emitter's velocity scaled by
        /// EmitterVelocitySensitivity plus a random horizontal and vertical push.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            if (m_particles.Count >= m_settings.MaxParticles)
                return;

            ParticleSettings s = m_settings;
            float horizontal = RandomBetween(s.MinHorizontalVelocity, s.MaxHorizontalVelocity);
            float angle = RandomBetween(0, MathHelper.TwoPi);
            velocity = velocity * s.EmitterVelocitySensitivity
                       + new Vector3(horizontal * (float)Math.Cos(angle), RandomBetween(s.MinVerticalVelocity, s.MaxVerticalVelocity), horizontal * (float)Math.Sin(angle));

            Particle particle = new Particle();
            particle.Position = position;
            particle.StartVelocity = velocity;
            particle.Lifetime = (float)s.Duration.TotalSeconds * (1 + s.DurationRandomness * RandomBetween(0, 1));
            particle.Color = Color.Lerp(s.MinColor, s.MaxColor, RandomBetween(0, 1));
            particle.StartSize = RandomBetween(s.MinStartSize, s.MaxStartSize);
            particle.EndSize = RandomBetween(s.MinEndSize, s.MaxEndSize);
            particle.RotateSpeed = RandomBetween(s.MinRotateSpeed, s.MaxRotateSpeed);
            particle.Size = particle.StartSize;
            m_particles.Add(particle);
        }

        /// <summary>
        /// Emits count particles at position, as AddParticle does for one.
        /// </summary>
        public void AddMultipleParticles(Vector3 position, Vector3 velocity, int count)
        {
            for (int i = 0; i < count; i++)
            {
                AddParticle(position, velocity);
            }
        }

        public override void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            for (int i = m_particles.Count - 1; i >= 0; i--)
            {
                Particle p = m_particles[i];
                p.Age += elapsed;
                if (p.Age >= p.Lifetime)
                {
                    m_particles.RemoveAt(i);
                    continue;
                }

                float life = p.Age / p.Lifetime;
                p.Position += p.StartVelocity * (MathHelper.Lerp(1, m_settings.EndVelocity, life) * elapsed)
                              + m_settings.Gravity * (p.Age * elapsed);
                p.Size = MathHelper.Lerp(p.StartSize, p.EndSize, life);
                p.Rotation += p.RotateSpeed * elapsed;
                m_particles[i] = p;
            }
        }

        /// <summary>
        /// Would draw the live particles as camera-facing sprites; the stand-in renderer draws no
        /// 3D, so this does nothing.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
        }

        private static float RandomBetween(float min, float max)
        {
            return RandomHelper.GetRandomFloat(min, max);
        }

        /// <summary>
        /// One live particle.
        /// </summary>
        private struct Particle
        {
            public Vector3 Position;
            public Vector3 StartVelocity;
            public Color Color;
            public float StartSize;
            public float EndSize;
            public float Size;
            public float RotateSpeed;
            public float Rotation;
            public float Age;
            public float Lifetime;
        }
    }
}
