/*
 * Configures a short-lived, fast-spreading particle system with additive blending by filling
 * ParticleSettings in InitializeSettings. The constructor only passes the game and content manager
 * through to the base class.
 */
using System;
using CyreDex.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Particle3DSample
{
    public class BombFireParticleSystem : ParticleSystem 
    {
        public BombFireParticleSystem(Game game, ContentManager content)
            : base(game, content) { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "solidswirl50";

            settings.MaxParticles = 1000;

            settings.Duration = TimeSpan.FromSeconds(1);

            // The horizontal range of ±30 is three times the vertical ±10, and gravity is zero, so
            // the burst spreads wider than it rises.
            settings.MinHorizontalVelocity = -30;
            settings.MaxHorizontalVelocity = 30;

            settings.MinVerticalVelocity = -10;
            settings.MaxVerticalVelocity = 10;

            settings.Gravity = new Vector3(0, 0, 0);

            settings.EndVelocity = -0.2f;

            settings.MinRotateSpeed = -3;
            settings.MaxRotateSpeed = 3;

            settings.DurationRandomness = 0.2f;

            // MinColor is brighter than MaxColor in every channel; the names only mark the two
            // ends of the colour range.
            settings.MinColor = new Color(253, 255, 152);
            settings.MaxColor = new Color(225, 228, 76);

            settings.MinStartSize = 10;
            settings.MaxStartSize = 30;

            settings.MinEndSize = 30;
            settings.MaxEndSize = 50;

            // SourceAlpha with One is additive blending: each particle adds its colour times its
            // alpha to what is already drawn, so overlapping particles brighten instead of
            // covering each other.
            settings.SourceBlend = Blend.SourceAlpha;
            settings.DestinationBlend = Blend.One;
        }
    }
}
