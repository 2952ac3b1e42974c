using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CyreDex.Particles;
using RescueChopper.Rendering;

namespace Particle3DSample
{
    /// <summary>
    /// Custom particle system for creating smoke thing.
    /// </summary>
    class OrbTwoParticleSystem : ParticleSystem
    {
        /// <summary>
        /// Dust emitter whose particles get no random velocity; any motion comes from the emitter.
        /// </summary>
        public OrbTwoParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }


        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "dust";

            settings.MaxParticles = 2000;

            // Two second lifetime with up to 2000 particles alive at once.
            settings.Duration = TimeSpan.FromSeconds(2);

		    // Zero random velocity keeps each puff where it was spawned.
		    settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 0;

            settings.MinVerticalVelocity = 0;
            settings.MaxVerticalVelocity = 0;

            //smoke floats and drifts around, also holds position.
            settings.Gravity = new Vector3(0, 0, 0);
            settings.EndVelocity = .2f; //smoke slows down to a stop


            settings.MinColor = RenderParameterStore.ColourOne;
            settings.MaxColor = RenderParameterStore.ColourOne;

            settings.MinRotateSpeed = -6;
            settings.MaxRotateSpeed = 6;

            // End size of 25 to 30 is larger than the start size of 15 to 20, so puffs swell as
            // they age.
            settings.MinStartSize = 15;
            settings.MaxStartSize = 20;

            settings.MinEndSize = 25;
            settings.MaxEndSize = 30;

            settings.SourceBlend = Blend.SourceAlpha;     //sourceblend uses source alpha


            // Additive blending means dense dust builds toward bright rather than dark.
            settings.DestinationBlend = Blend.One; //additive blending
            //the more particles draw into pixel, the brightest the pixel becomes

        }

    }
}
