/*
 * Configures a particle system that draws pale yellow swirl sprites falling fast and spreading
 * sideways, growing and rotating as they fade. The base class reads these settings through
 * InitializeSettings; nothing else is overridden.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using CyreDex.Particles;

namespace Particle3DSample
{
    class DescentFlames : ParticleSystem
    {
        public DescentFlames(Game game, ContentManager content)
            : base(game, content)
        { }

        /// <summary>
        /// Set up the constants that describe this particle system.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "swirl50";

            settings.MaxParticles = 2000;

            settings.Duration = TimeSpan.FromSeconds(2);

            settings.MinHorizontalVelocity = -20;
            settings.MaxHorizontalVelocity = 20;

            // The minimum and maximum are both -100, so every particle gets the same downward
            // vertical speed and only the horizontal speed varies, between -20 and 20.
            settings.MinVerticalVelocity = -100;
            settings.MaxVerticalVelocity = -100;

            // This gravity points opposite to the starting vertical velocity, so it works against
            // the fall.
            settings.Gravity = new Vector3(0, 4, 0);

            settings.EndVelocity = 0;

            // The colour range runs from a paler yellow to a deeper one.
            settings.MinColor = new Color(253, 255, 152);
            settings.MaxColor = new Color(225, 228, 76);

            settings.MinRotateSpeed = -4;
            settings.MaxRotateSpeed = 4;

            // The end size range (20 to 30) sits above the start size range (10 to 15), so
            // particles grow over their two-second life.
            settings.MinStartSize = 10;
            settings.MaxStartSize = 15;

            settings.MinEndSize = 20;
            settings.MaxEndSize = 30;

            // Use additive blending.
            settings.SourceBlend = Blend.SourceAlpha;
            settings.DestinationBlend = Blend.One;
        }
    }
}
