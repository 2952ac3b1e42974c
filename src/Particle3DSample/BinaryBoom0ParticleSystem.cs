/*
 * Configures a particle system by overriding InitializeSettings to fill the ParticleSettings
 * object with the "zero" texture, a 200-particle cap, a four-second lifetime, and ranges for
 * velocity, colour, rotation and size. The base ParticleSystem, built from the game and the
 * content manager, takes these settings from there.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CyreDex.Particles;

namespace Particle3DSample
{
    class BinaryBoom0ParticleSystem : ParticleSystem
    {
        public BinaryBoom0ParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
        }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "zero";

            settings.MaxParticles = 200;

            settings.Duration = TimeSpan.FromSeconds(4);

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 15;

            settings.MinVerticalVelocity = 10;
            settings.MaxVerticalVelocity = 20;

            // Gravity has a negative X and a small positive Y component, and the end-size range of
            // 20 to 30 lies at or above the start-size range of 10 to 20.
            settings.Gravity = new Vector3(-20, 5, 0);
            settings.EndVelocity = 0.5f;

            settings.MinColor = new Color(0, 0, 0);
            settings.MaxColor = new Color(218, 140, 107);

            settings.MinRotateSpeed = -6;
            settings.MaxRotateSpeed = 6;

            settings.MinStartSize = 10;
            settings.MaxStartSize = 20;
            settings.MinEndSize = 20;
            settings.MaxEndSize = 30;
        }
    }
}
