/*
 * Configures a particle system for dirt thrown out by explosions: a small pool of large dark
 * debris sprites that shrink as they fly. Only InitializeSettings is overridden, so drawing and
 * blending use whatever the base class does by default.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using CyreDex.Particles;


namespace Particle3DSample
{
    /// <summary>
    /// Custom particle system for making explosions that eject dirt.
    /// </summary>
    class ExplosionDirtParticleSystem : ParticleSystem
    {
        public ExplosionDirtParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }



        /// <summary>
        /// Set up the constants that describe this particle system.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "large debris";

            // The cap is 100 particles, well below the other systems here.
            settings.MaxParticles = 100;

            settings.Duration = TimeSpan.FromSeconds(2);

            settings.DurationRandomness = 1;

            settings.MinHorizontalVelocity = -30;
            settings.MaxHorizontalVelocity = 30;

            // The vertical range of -20 to 40 leans upward, so more debris rises than falls.
            settings.MinVerticalVelocity = -20;
            settings.MaxVerticalVelocity = 40;

            settings.EndVelocity = 0.5f;

            // The colour range spans dark grey to black.
            settings.MinColor = Color.DarkGray;
            settings.MaxColor = Color.Black;

            settings.MinRotateSpeed = -4;
            settings.MaxRotateSpeed = 4;

            // Start sizes (60 to 80) are larger than end sizes (20 to 30), so each particle
            // shrinks over its life.
            settings.MinStartSize = 60;
            settings.MaxStartSize = 80;

            settings.MinEndSize = 20;
            settings.MaxEndSize = 30;
        }
    }

}
