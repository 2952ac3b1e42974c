/*
 * Sets up the dust plume that goes with bullet impacts, using the same InitializeSettings override
 * as the debris system but with a two-second lifetime, faster spin and grey-to-white colours.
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
    public class BulletImpactDustPlume : ParticleSystem
    {

        public BulletImpactDustPlume(Game game, ContentManager content)
            : base(game, content)
        { }


        /// <summary>
        /// Sets the particle system properties destroyed building.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "dustswirl";
          
            settings.MaxParticles = 1000;

            // Two seconds, four times the debris lifetime, so the dust lingers after the debris
            // has gone.
            settings.Duration = TimeSpan.FromSeconds(2);

            settings.MinHorizontalVelocity = -3;
            settings.MaxHorizontalVelocity = 3;

            settings.MinVerticalVelocity = 5;
            settings.MaxVerticalVelocity = 10;

            settings.Gravity = new Vector3(0, 0, 0);

            settings.EndVelocity = 1;

            // A spin range of -2 to 2 is four times the debris range, so the dust swirls visibly.
            settings.MinRotateSpeed = -2;
            settings.MaxRotateSpeed = 2;

            settings.DurationRandomness = .5f;

            // The colour range runs from grey to white, so the dust never gets darker than grey.
            settings.MinColor = Color.Gray;
            settings.MaxColor = Color.White;

            // These are the same size ranges as the debris, and the end sizes of 60 to 80 always
            // exceed the start sizes of 20 to 40.
            settings.MinStartSize = 20;
            settings.MaxStartSize = 40;

            settings.MinEndSize = 60;
            settings.MaxEndSize = 80;
        }
    }
}
