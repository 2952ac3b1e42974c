/*
 * Configures a long-lived smoke plume of up to 600 "smoke" particles, each lasting ten seconds.
 * Particles rise with vertical speeds of 10 to 20, are pushed sideways by gravity, and swell from
 * a start of 5–10 to an end of 50–200 in size.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CyreDex.Particles;

namespace Particle3DSample
{
    /// <summary>
    /// Custom particle system for creating a giant plume of long lasting smoke.
    /// </summary>
    class SmokePlumeParticleSystem : ParticleSystem
    {
        public SmokePlumeParticleSystem(Game game, Microsoft.Xna.Framework.Content.ContentManager content) : base(game, content)
        {

        }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "smoke";

            settings.MaxParticles = 600;

            settings.Duration = TimeSpan.FromSeconds(10);

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 15;

            settings.MinVerticalVelocity = 10;
            settings.MaxVerticalVelocity = 20;

            // The X component pushes the plume toward -X, and the small negative Y pulls against
            // the upward launch speed.
            settings.Gravity = new Vector3(-20, -5, 0);

            settings.EndVelocity = 0.75f;

            settings.MinRotateSpeed = -1;
            settings.MaxRotateSpeed = 1;

            // The colour range spans everything from black to white.
            settings.MinColor = Color.Black;
            settings.MaxColor = Color.White;

            settings.MinStartSize = 5;
            settings.MaxStartSize = 10;

            // End sizes run up to 20 times the largest start size, so the plume widens greatly
            // over its ten-second life.
            settings.MinEndSize = 50;
            settings.MaxEndSize = 200;
        }
    }
}
