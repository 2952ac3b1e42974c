/*
 * Configures a particle system by overriding InitializeSettings to fill one ParticleSettings
 * object with texture, capacity, lifetime, velocity, gravity, colour, rotation and size ranges.
 * The constructor only forwards the game and content manager to the base class.
 */
using System;
using CyreDex.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Particle3DSample
{
    class BinaryBoom1ParticleSystem : ParticleSystem
    {
        public BinaryBoom1ParticleSystem(Game game, ContentManager content)
            : base(game, content) { }
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "one";

            // With a four-second life and a cap of 200, more than 50 new particles per second on
            // average would go over the cap.
            settings.MaxParticles = 200;

            settings.Duration = TimeSpan.FromSeconds(4);

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 15;

            settings.MinVerticalVelocity = 10;
            settings.MaxVerticalVelocity = 20;

            // Gravity points along negative X with a small upward Y part, so it pushes particles
            // sideways and slightly up rather than down.
            settings.Gravity = new Vector3(-20, 5, 0);

            settings.EndVelocity = 0.5f;

            settings.MinColor = new Color(0f, 0f, 0f);
            settings.MaxColor = new Color(107, 7, 59);

            settings.MinRotateSpeed = -6;
            settings.MaxRotateSpeed = 6;

            settings.MinStartSize = 10;
            settings.MaxStartSize = 20;

            // End sizes of 20–30 begin where start sizes of 10–20 stop, so no particle ends
            // smaller than it started.
            settings.MinEndSize = 20;
            settings.MaxEndSize = 30;
        }
    }
}
