/*
 * Defines an explosion smoke effect by overriding InitializeSettings with fixed values. It allows
 * up to 200 particles on the "solidswirl50" texture, each lasting two seconds, spreading mostly
 * sideways and drifting slowly upward. Particle size grows from a start of 40–60 to an end of
 * 80–120.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CyreDex.Particles;

namespace Particle3DSample
{
    /// <summary>
    /// Custom particle system for creating explosion smoke clouds.
    /// </summary>
    class ExplosionSmokeParticleSystem : ParticleSystem
    {
        public ExplosionSmokeParticleSystem(Game game, Microsoft.Xna.Framework.Content.ContentManager content) : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "solidswirl50";

            settings.MaxParticles = 200;

            settings.Duration = TimeSpan.FromSeconds(2);

            // Horizontal speeds reach ±100, ten times the vertical range of ±10, so the cloud
            // spreads out far more than it rises.
            settings.MinHorizontalVelocity = -100;
            settings.MaxHorizontalVelocity = 100;

            settings.MinVerticalVelocity = -10;
            settings.MaxVerticalVelocity = 10;

            // Positive Y pulls upward here, so the smoke drifts up instead of falling.
            settings.Gravity = new Vector3(0, 4, 0);

            settings.EndVelocity = 0.0f;

            // Both colour bounds are greys: MinColor is the lighter one at 0.4 and MaxColor the
            // darker one at 0.2.
            settings.MinColor = new Color(0.4f,0.4f,0.4f);
            settings.MaxColor = new Color(0.2f,0.2f,0.2f);

            settings.MinRotateSpeed = -6f;
            settings.MaxRotateSpeed = 6f;

            settings.MinStartSize = 40;
            settings.MaxStartSize = 60;

            settings.MinEndSize = 80;
            settings.MaxEndSize = 120;
        }
    }
}
