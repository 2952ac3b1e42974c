/*
 * Sets up a particle system for light debris thrown off by bullet impacts; its only code is an
 * override of InitializeSettings that fills the ParticleSettings object given by the
 * ParticleSystem base class with fixed values and ranges.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using CyreDex.Particles;

namespace Particle3DSample
{
    public class BulletImpactDebris : ParticleSystem
    {
       

        public BulletImpactDebris(Game game, ContentManager content)
            : base(game, content)
        { }


        /// <summary>
        /// Sets the particle system properties destroyed building.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "lightdebris";

            settings.MaxParticles = 1000;

            // Half-second lifetime, a quarter of the dust plume's two seconds, so the debris is
            // gone well before the dust.
            settings.Duration = TimeSpan.FromSeconds(.5);

            // Horizontal speed spans both signs while vertical speed is only positive, so pieces
            // spread sideways and rise.
            settings.MinHorizontalVelocity = -3;
            settings.MaxHorizontalVelocity = 3;

            settings.MinVerticalVelocity = 5;
            settings.MaxVerticalVelocity = 10;

            // With zero gravity, any rise comes only from the start velocity.
            settings.Gravity = new Vector3(0, 0, 0);

            settings.EndVelocity = .75f;

            settings.MinRotateSpeed = -.5f;
            settings.MaxRotateSpeed = .5f;

            settings.DurationRandomness = .5f;

            settings.MinColor = Color.Black;
            settings.MaxColor = Color.White;

            // Every end size (60 to 80) exceeds every start size (20 to 40), so particles grow
            // during their life.
            settings.MinStartSize = 20;
            settings.MaxStartSize = 40;

            settings.MinEndSize = 60;
            settings.MaxEndSize = 80;
        }
    }
}
