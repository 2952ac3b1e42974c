/*
 * Configures a spark plume in InitializeSettings: many small particles thrown mostly upward, with
 * weak gravity, a colour range from white to cornflower blue and additive blending. The
 * constructor only forwards its arguments to the base class.
 */
using System;
using CyreDex.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Particle3DSample
{
    class FireworkPlumeSmallParticleSystem : ParticleSystem 
    {
        public FireworkPlumeSmallParticleSystem(Game game, ContentManager content)
            : base(game, content) { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "singlespark";

            // This allows up to 2000 particles, the largest cap of the three systems, each with a
            // one-second base life.
            settings.MaxParticles = 2000;

            settings.Duration = TimeSpan.FromSeconds(1);
            settings.DurationRandomness = 1;

            settings.MinHorizontalVelocity = -30;
            settings.MaxHorizontalVelocity = 30;

            // Vertical speed of 20–200 far exceeds the horizontal ±30, and gravity is only -1 in
            // Y, so the plume is tall and narrow.
            settings.MinVerticalVelocity = 20;
            settings.MaxVerticalVelocity = 200;

            settings.EmitterVelocitySensitivity = 1;

            settings.Gravity = new Vector3(0, -1f, 0);

            settings.EndVelocity = 0.1f;

            settings.MinRotateSpeed = -1;
            settings.MaxRotateSpeed = 1;

            settings.MinColor = Color.White;
            settings.MaxColor = Color.CornflowerBlue;

            settings.MinStartSize = 5;
            settings.MaxStartSize = 10;

            settings.MinEndSize = 20;
            settings.MaxEndSize = 30;

            // Additive blending, as in the fire system: overlapping sparks add up toward white
            // instead of hiding each other.
            settings.SourceBlend = Blend.SourceAlpha;
            settings.DestinationBlend = Blend.One;
        }
    }
}
