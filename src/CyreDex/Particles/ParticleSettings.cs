using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CyreDex.Particles
{
    /// <summary>
    /// How a particle system looks and moves. Each system fills one in InitializeSettings.
    /// </summary>
    public class ParticleSettings
    {
        /// <summary>
        /// Texture asset under Particles/.
        /// </summary>
        public string TextureName;

        /// <summary>
        /// Pool size: new particles are dropped while this many are alive.
        /// </summary>
        public int MaxParticles;

        public TimeSpan Duration;

        /// <summary>
        /// Each particle lives Duration stretched by a random part of this fraction.
        /// </summary>
        public float DurationRandomness;

        /// <summary>
        /// How much of the emitter's velocity a new particle takes.
        /// </summary>
        public float EmitterVelocitySensitivity = 1;

        public float MinHorizontalVelocity;
        public float MaxHorizontalVelocity;
        public float MinVerticalVelocity;
        public float MaxVerticalVelocity;

        /// <summary>
        /// Acceleration applied to every particle.
        /// </summary>
        public Vector3 Gravity = Vector3.Zero;

        /// <summary>
        /// Speed at the end of a particle's life, as a fraction of its starting speed.
        /// </summary>
        public float EndVelocity = 1;

        public Color MinColor;
        public Color MaxColor;

        public float MinRotateSpeed;
        public float MaxRotateSpeed;

        public float MinStartSize;
        public float MaxStartSize;
        public float MinEndSize;
        public float MaxEndSize;

        public Blend SourceBlend = Blend.SourceAlpha;
        public Blend DestinationBlend = Blend.InverseSourceAlpha;
    }
}
