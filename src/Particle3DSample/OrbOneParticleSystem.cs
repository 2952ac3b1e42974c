/*
 * Configures a stationary glowing-dot effect using the "dotHalo" texture. Velocity and gravity are
 * zero, so particles stay where they are emitted for their two-second life while spinning and
 * doubling in size from 8 to 16.
 */
using System;
using Microsoft.Xna.Framework;
using CyreDex.Particles;
using RescueChopper.Rendering;

namespace Particle3DSample
{
    /// <summary>
    /// Custom particle system for creating the flickering orb effect.
    /// </summary>
    class OrbOneParticleSystem : ParticleSystem
    {
        public OrbOneParticleSystem(Game game, Microsoft.Xna.Framework.Content.ContentManager content) : base(game, content) { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "dotHalo";

            // Allows 100 times the explosion smoke's 200 particles, leaving room for many orbs
            // alive at once.
            settings.MaxParticles = 20000;

            settings.Duration = TimeSpan.FromSeconds(2);

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 0;

            settings.MinVerticalVelocity = 0;
            settings.MaxVerticalVelocity = 0;

            settings.Gravity = new Vector3(0, 0, 0);

            settings.EndVelocity = 0.00f;

            // Min and max share RenderParameterStore.ColourOne, so every particle gets that one
            // colour and changes to it in the store affect this effect.
            settings.MinColor = RenderParameterStore.ColourOne;
            settings.MaxColor = RenderParameterStore.ColourOne;

            settings.MinRotateSpeed = -6f;
            settings.MaxRotateSpeed = 6f;

            // Start and end sizes have equal min and max, so every particle grows from exactly 8
            // to exactly 16.
            settings.MinStartSize = 8;
            settings.MaxStartSize = 8;

            settings.MinEndSize = 16;
            settings.MaxEndSize = 16;
        }
    }
}
