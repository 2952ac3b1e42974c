using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CyreDex.Particles;
using RescueChopper.Rendering;

namespace Particle3DSample
{
    /// <summary>
    /// Custom particle system for creating spark effect
    /// </summary>
    class SparkParticleSystem : ParticleSystem
    {
        /// <summary>
        /// Spark emitter with additive blending, so overlapping sparks brighten each other; all
        /// tuning happens in InitializeSettings.
        /// </summary>
        public SparkParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "singlespark";

            settings.MaxParticles = 500;

            // Each spark lives about one second, and DurationRandomness below varies that per
            // particle.
            settings.Duration = TimeSpan.FromSeconds(1);

            settings.MinHorizontalVelocity = -10;
            settings.MaxHorizontalVelocity = 10;

            settings.MinVerticalVelocity = -10;
            settings.MaxVerticalVelocity = 10;

            // Downward gravity pulls sparks into arcs after the random burst of up to 10 units
            // each way.
            settings.Gravity = new Vector3(0, -10, 0);

            //have some of the velocity of the emitter added to the sparks
            settings.EmitterVelocitySensitivity = 10;

            settings.MinRotateSpeed = -5;
            settings.MaxRotateSpeed = 5;

            settings.DurationRandomness = .5f;

            settings.MinColor = RenderParameterStore.ColourOne;
            // Min and max colour are the same, so every spark gets one fixed tint.
            settings.MaxColor = RenderParameterStore.ColourOne;

            //want to see lots of overlapping sparks, so add, which fades out

            settings.SourceBlend = Blend.SourceAlpha;     //sourceblend uses source alpha

            settings.DestinationBlend = Blend.One; //additive blending
            //the more particles draw into pixel, the brightest the pixel becomes
            //very bright intense sparks

            //allow to shrink during lifetime, as sparks die out
            settings.MinStartSize = 5;
            settings.MaxStartSize = 5;

            // Sizes start at 5 and end between 1 and 5, so a spark shrinks or keeps its size but
            // never grows.
            settings.MinEndSize = 1;
            settings.MaxEndSize = 5;

        }

    }
}
