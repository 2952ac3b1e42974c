/*
 * Sets up an explosion particle effect by overriding only InitializeSettings of the shared
 * ParticleSystem base. It fills in the texture, particle count, lifetime, velocity, colour,
 * rotation, size and blend settings.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CyreDex.Particles;
#endregion

namespace Particle3DSample
{

    internal class ExplosionParticleSystem : CyreDex.Particles.ParticleSystem
    {
        public ExplosionParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {

        }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "swirl50";

            settings.MaxParticles = 100;

            settings.Duration = TimeSpan.FromSeconds(2);

            settings.DurationRandomness = 1;

            // Minimum and maximum are both 20, so horizontal speed has no range to vary over.
            settings.MinHorizontalVelocity = 20;
            settings.MaxHorizontalVelocity = 20;

            // Vertical speed spans -20 to 80, so it leans upward.
            settings.MinVerticalVelocity = -20;
            settings.MaxVerticalVelocity = 80;

            settings.EndVelocity = 0.5f;

            settings.MinColor = new Color(253, 255, 152);
            settings.MaxColor = new Color(225, 228, 76);

            settings.MinRotateSpeed = -4;
            settings.MaxRotateSpeed = 4;

            settings.MinStartSize = 60;
            settings.MaxStartSize = 80;

            // End sizes of 20 to 30 are below the start sizes of 60 to 80, so particles shrink
            // over their lifetime.
            settings.MinEndSize = 20;
            settings.MaxEndSize = 30;

            // Use blending to create a glowing effect.
            settings.SourceBlend = Blend.SourceAlpha;
            settings.DestinationBlend = Blend.One; 


        }

        
    }

  
}
