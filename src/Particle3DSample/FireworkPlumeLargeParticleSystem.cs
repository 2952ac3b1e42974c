/*
 * Configures a large firework plume particle system by writing fixed values into the
 * ParticleSettings object passed to InitializeSettings. Emitting, moving and drawing the particles
 * are left to CyreDex.Particles.ParticleSystem. The numbers give a wide, fast burst: horizontal
 * speeds between -40 and 40, upward speeds between 10 and 100, and a light gravity of -2 on Y.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
#endregion

namespace Particle3DSample
{
    /// <summary>
    /// Custom particle system for creating the fireworks effect.
    /// </summary>
    class FireworkPlumeLargeParticleSystem : CyreDex.Particles.ParticleSystem
    {
        public FireworkPlumeLargeParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }


        /// <summary>
        /// Sets the particle system properties.
        /// </summary>
        protected override void InitializeSettings(CyreDex.Particles.ParticleSettings settings)
        {
            settings.TextureName = "diamond50";

            settings.MaxParticles = 500;
            settings.Duration = System.TimeSpan.FromSeconds(1);
            settings.DurationRandomness = 1;
            settings.MinHorizontalVelocity = -40;
            settings.MaxHorizontalVelocity = 40;

            settings.MinVerticalVelocity = 10;
            settings.MaxVerticalVelocity = 100;

            settings.Gravity = new Vector3(0, -2, 0);

            settings.EmitterVelocitySensitivity = 1.0f;
            settings.EndVelocity = 0.2f;

            settings.MinRotateSpeed = -5;
            settings.MaxRotateSpeed = 5;

            // The colour range is bounded by white and yellow rather than by a single shared
            // value.
            settings.MinColor = Color.White;
            settings.MaxColor = Color.Yellow;

            settings.MinStartSize = 5;
            settings.MaxStartSize = 10;

            settings.MinEndSize = 20;
            settings.MaxEndSize = 30;


            // Alpha blend additive.
            settings.SourceBlend = Blend.SourceAlpha;
            // Destination factor One makes overlapping particles add their light, as in the
            // checkpoint dissolve.
            settings.DestinationBlend = Blend.One;
        }
    }
}
