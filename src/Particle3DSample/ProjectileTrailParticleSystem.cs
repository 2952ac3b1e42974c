/*
 * Sets up a particle effect for short trails. Each particle lives half a second. It moves sideways
 * at a fixed speed of 5, and its vertical speed can be anywhere from -5 to 5. Its colour ranges
 * from light yellow to white, and it can spin either way. It grows from a start size of 2–8 to an
 * end size of 10–15.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Particle3DSample;
using Microsoft.Xna.Framework.Graphics;
using CyreDex.Particles;

namespace Particle3DSample
{
    public class ProjectileTrailParticleSystem : CyreDex.Particles.ParticleSystem
    {
        public ProjectileTrailParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {

        }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "offsetDiamond50";

            settings.MaxParticles = 1000;

            settings.Duration = TimeSpan.FromSeconds(.5);

            settings.DurationRandomness = 0;

            settings.EmitterVelocitySensitivity = 0.0f;

            // Equal minimum and maximum fix the horizontal speed at 5, so only the vertical speed
            // varies from one particle to the next.
            settings.MinHorizontalVelocity = 5;
            settings.MaxHorizontalVelocity = 5;

            settings.MinVerticalVelocity = -5;
            settings.MaxVerticalVelocity = 5;

            settings.MinColor = Color.LightYellow;
            settings.MaxColor = Color.White;

            settings.MinRotateSpeed = -4;
            settings.MaxRotateSpeed = 4;

            settings.MinStartSize = 2;
            settings.MaxStartSize = 8;

            settings.MinEndSize = 10;
            settings.MaxEndSize = 15;
        }
    }
}
