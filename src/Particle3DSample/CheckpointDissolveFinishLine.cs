using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using CyreDex.Particles;
using RescueChopper.Rendering;

namespace Particle3DSample
{
    /// <summary>
    /// Custom particle system for making the checkpoint and finish line. Specifically designed to
    /// have colours as to not outshine the base palette.
    /// </summary>
    class CheckpointDissolveFinishLine : ParticleSystem
    {
        public CheckpointDissolveFinishLine(Game game, ContentManager content)
            : base(game, content)
        { }


        /// <summary>
        /// Set up the constants that describe this particle system.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "diamond50";

            settings.MaxParticles = 500;

            settings.Duration = TimeSpan.FromSeconds(1);

            settings.DurationRandomness = 1;

            settings.MinHorizontalVelocity =-5;
            settings.MaxHorizontalVelocity = 5;

            // Equal minimum and maximum give every particle the same small upward start speed,
            // which the downward gravity then pulls back.
            settings.MinVerticalVelocity = 5;
            settings.MaxVerticalVelocity = 5;

            settings.Gravity = new Vector3(0, -5, 0);

            // A sensitivity of 1 passes the emitter's full velocity on to new particles.
            settings.EmitterVelocitySensitivity = 1;

            // Particles end at 0.2 of their starting speed.
            settings.EndVelocity = 0.2f;

            // Rotate the particles around as they drift.
            settings.MinRotateSpeed = -5;
            settings.MaxRotateSpeed = 5;

            // The colour range spans two palette colours read from the render parameter store when
            // these settings are initialised.
            settings.MinColor = RenderParameterStore.ColourOne;
            settings.MaxColor = RenderParameterStore.ColourThree;

            // Particles grow from 5 to 10 at birth to 20 to 30 by the end of their one-second
            // life.
            settings.MinStartSize = 5;
            settings.MaxStartSize = 10;

            settings.MinEndSize = 20;
            settings.MaxEndSize =30;

            // Additive blending brightens overlapping particles, building the glow of the line.
            settings.SourceBlend = Blend.SourceAlpha;
            settings.DestinationBlend = Blend.One;
        }
    }
}
