/*
 * Configures a checkpoint dissolve particle system by writing fixed values into the
 * ParticleSettings object passed to InitializeSettings. Emitting, moving and drawing the particles
 * are left to CyreDex.Particles.ParticleSystem. The values give a small, slow spread of particles
 * whose colour comes from the shared render parameter store.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
#endregion

namespace Particle3DSample
{
    /// <summary>
    /// Custom particle system for creating the checkpoint dissolve effect.
    /// </summary>
    class CheckpointDissolve : CyreDex.Particles.ParticleSystem
    {
        public CheckpointDissolve(Game game, ContentManager content)
            : base(game, content)
        { }


        /// <summary>
        /// Sets the particle system properties.
        /// </summary>
        protected override void InitializeSettings(CyreDex.Particles.ParticleSettings settings)
        {
            settings.TextureName = "diamond50";

            settings.MaxParticles = 500;
            settings.Duration = System.TimeSpan.FromSeconds(1);
            settings.DurationRandomness = 1;
            settings.MinHorizontalVelocity = -5;
            settings.MaxHorizontalVelocity = 5;

            // Minimum and maximum vertical velocity are equal, so this range has no spread, unlike
            // the horizontal range of -5 to 5.
            settings.MinVerticalVelocity = 5;
            settings.MaxVerticalVelocity = 5;

            settings.Gravity = new Vector3(0, -5.0f, 0);

            settings.EmitterVelocitySensitivity = 1.0f;
            settings.EndVelocity = 0.2f;

            settings.MinRotateSpeed = -5;
            settings.MaxRotateSpeed = 5;

            // Both colour bounds read the same static ColourOne, so the colour range has no spread
            // and takes whatever the store holds when these settings are initialised.
            settings.MinColor = RescueChopper.Rendering.RenderParameterStore.ColourOne;
            settings.MaxColor = RescueChopper.Rendering.RenderParameterStore.ColourOne;

            settings.MinStartSize = 5;
            settings.MaxStartSize = 10;

            settings.MinEndSize = 20;
            settings.MaxEndSize = 30;


            // Alpha blend additive.
            settings.SourceBlend = Blend.SourceAlpha;
            // With a destination factor of One, overlapping particles add to what is already drawn
            // and can only brighten it.
            settings.DestinationBlend = Blend.One;
        }
    }
}
