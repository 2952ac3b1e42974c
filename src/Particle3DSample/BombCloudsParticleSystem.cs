using System;
using CyreDex.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Particle3DSample
{
    /// <summary>
    /// Grey swirling puffs that spread sideways fast, rise under upward gravity and grow as they
    /// fade.
    /// </summary>
    public class BombCloudsParticleSystem : ParticleSystem
    {
        public BombCloudsParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }


        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "swirl50";

            // Caps the particles alive at once; additions beyond this are handled by the base
            // ParticleSystem.
            settings.MaxParticles = 1000;

            settings.Duration = TimeSpan.FromSeconds(1);


            // Equal minimum and maximum give every particle the same horizontal speed of 100.
            settings.MinHorizontalVelocity = 100;
            settings.MaxHorizontalVelocity = 100;

            settings.MinVerticalVelocity = 0;
            settings.MaxVerticalVelocity = 1;

            // Set gravity which will cause the particles to fly upwards as
            // if they were rising into the air from a fire.
            settings.Gravity = new Vector3(0, 10, 0);

            // An end velocity of 0 slows each particle to a stop by the end of its life.
            settings.EndVelocity = 0;

            settings.MinRotateSpeed = -3;
            settings.MaxRotateSpeed = 3;

            // Randomize the particle lifetimes by up to 25%, so they will not
            // all expire at the same time.
            settings.DurationRandomness = 0.25f;

            settings.MinColor = Color.Gray;
            settings.MaxColor = Color.DarkGray;

            // The size roughly doubles over the life: a start of 20–30 grows to 40–60.
            settings.MinStartSize = 20;
            settings.MaxStartSize = 30;

            settings.MinEndSize = 40;
            settings.MaxEndSize = 60;
        }

    }
}
