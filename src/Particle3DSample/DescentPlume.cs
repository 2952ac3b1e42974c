/*
 * Configures a particle system through the InitializeSettings override. It gives the base
 * ParticleSystem the "solidswirl50" texture, room for 2000 particles, a two-second lifetime, grey
 * colours, and sizes that grow from 40–60 to 80–120.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CyreDex.Particles;

namespace Particle3DSample
{
    class DescentPlume : ParticleSystem
    {
        public DescentPlume(Game game, ContentManager content)
            : base(game, content)
        {
        }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "solidswirl50";

            settings.MaxParticles = 2000;
         
            settings.Duration = TimeSpan.FromSeconds(2);

            settings.MinHorizontalVelocity = -20;
            settings.MaxHorizontalVelocity = 20;
            // Minimum and maximum vertical velocity are both -100, so the vertical range has zero
            // width and every particle starts with the same downward speed; the horizontal spread
            // of -20 to 20 is centred on zero.
            settings.MinVerticalVelocity = -100;
            settings.MaxVerticalVelocity = -100;

            // Gravity is +4 on Y, pointing up against the downward starting velocity.
            settings.Gravity = new Vector3(0, 4, 0);
            settings.EndVelocity = 0;

            settings.MinColor = new Color(0.4f, 0.4f, 0.4f);
            settings.MaxColor = new Color(0.2f, 0.2f, 0.2f);

            settings.MinRotateSpeed = -6;
            settings.MaxRotateSpeed = 6;

            settings.MinStartSize = 40;
            settings.MaxStartSize = 60;
            settings.MinEndSize = 80;
            settings.MaxEndSize = 120;
        }
    }
}
