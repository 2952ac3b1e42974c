/*
 * Draws a boost gauge made of three stacked stages, each with a backdrop, a column of notches and
 * an outline. SetBoostMeter splits one overall fraction into three per-stage amounts, and Draw
 * turns each amount into a notch column. LoadContent must run after construction and before the
 * first Draw, because it creates the sprite batch, loads every texture and computes every stage
 * position from the anchor passed to the constructor. Every sprite is drawn with the caller's
 * masterAlpha, so one value fades the whole meter.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using CyreDex.Extension;
using RescueChopper.Rendering;
using Microsoft.Xna.Framework.Content;

namespace RescueChopper
{
    public class BoostMeterComponent
    {
        /// <summary>
        /// Screen position of the bottom stage, passed to the constructor. The upper stages are
        /// placed relative to it in LoadContent.
        /// </summary>
        private Vector2 boostAnchorPos;

        private SpriteBatch spriteBatch;

        private Vector2 boost1Pos;
        private Vector2 boost1NotchPos;
        private Texture2D boost1OutlineTex;
        private Texture2D boost1NotchTex;
        private Texture2D boost1BackdropTex;
        #region boostvars
        private Vector2 boost2Pos;
        private Vector2 boost2NotchPos;
        private Texture2D boost2OutlineTex;
        private Texture2D boost2NotchTex;
        private Texture2D boost2BackdropTex;
        #endregion
        #region boostvars
        private Vector2 boost3Pos;
        private Vector2 boost3NotchPos;
        private Texture2D boost3OutlineTex;
        private Texture2D boost3NotchTex;
        private Texture2D boost3BackdropTex;
        #endregion
        GraphicsDevice device;
        ContentManager content;

        /// <summary>
        /// Fill of the bottom stage. SetBoostMeter keeps it in 0–1, but the public setter accepts
        /// any value.
        /// </summary>
        private float boost1Amount;
        public float BoostStage1Amount
        {
            get { return boost1Amount; }
            set { boost1Amount = value; }
        }
        private float boost2Amount;
        public float BoostStage2Amount
        {
            get { return boost2Amount; }
            set { boost2Amount = value; }
        }
        private float boost3Amount;
        public float BoostStage3Amount
        {
            get { return boost3Amount; }
            set { boost3Amount = value; }
        }

        public BoostMeterComponent(Vector2 meterPosition, GraphicsDevice device, ContentManager content)
        {
            this.device = device;
            this.content = content;
            boost1Amount = 0;
            boost2Amount = 0;
            boost3Amount = 0;
            boostAnchorPos = meterPosition;
        }

        public void LoadContent()
        {
            spriteBatch = new SpriteBatch(device);

            boost1OutlineTex = content.Load<Texture2D>("Textures/ui/boost1 outline");
            boost1NotchTex = content.Load<Texture2D>("Textures/ui/boost1 notch");
            boost1BackdropTex = content.Load<Texture2D>("Textures/ui/boost1 backdrop");

            boost2OutlineTex = content.Load<Texture2D>("Textures/ui/boost2 outline");
            boost2NotchTex = content.Load<Texture2D>("Textures/ui/boost2 notch");
            boost2BackdropTex = content.Load<Texture2D>("Textures/ui/boost2 backdrop");
            
            boost3OutlineTex = content.Load<Texture2D>("Textures/ui/boost3 outline");
            boost3NotchTex = content.Load<Texture2D>("Textures/ui/boost3 notch");
            boost3BackdropTex = content.Load<Texture2D>("Textures/ui/boost3 backdrop");


            // Stage 2 sits 118 pixels above the anchor and stage 3 sits 230 pixels above it,
            // nudged 8 and 12 pixels right. Each notch base is 102–107 pixels below its stage's
            // top-left corner, so notch columns grow upward from the bottom of each backdrop.
            boost1Pos = boostAnchorPos;
            boost1NotchPos = new Vector2(boost1Pos.X, boost1Pos.Y + 106);

            boost2Pos = new Vector2(boostAnchorPos.X + 8, boostAnchorPos.Y - 118);
            boost2NotchPos = new Vector2(boost2Pos.X, boost2Pos.Y + 107);

            boost3Pos = new Vector2(boostAnchorPos.X + 12, boostAnchorPos.Y - 230);
            boost3NotchPos = new Vector2(boost3Pos.X, boost3Pos.Y + 102);
        }

        public void Draw(GameTime gameTime, float masterAlpha)
        {
            // Backdrop, then notches, then outline: sprites are drawn in call order, so the
            // outline ends up on top of the notches.
            spriteBatch.Begin();

            spriteBatch.Draw(boost1BackdropTex, boost1Pos, RenderParameterStore.MenuText.ColorWithCustomAlpha(masterAlpha));
            
            // Each notch stands for 0.05 of a stage and sits 5 pixels above the previous one, so a
            // full stage of 1.0 gives about 20 notches in a 100-pixel column.
            float notchLevel = 0;
            float notchIndex = 0;
            while (notchLevel < boost1Amount)
            {
                // When the current notch is only partly covered by the amount, an extra notch is
                // drawn, shifted up by the covered part in pixels. For example, with amount 0.52
                // at notchLevel 0.50: 0.55 − 0.52 = 0.03, which becomes 3, so fill = 5 − 3 = 2 and
                // the extra notch sits 2 pixels above notch 10.
                if (notchLevel + 0.05f - boost1Amount < 0.05f && notchLevel + 0.05f - boost1Amount > 0)
                {
                    float fill = notchLevel + 0.05f - boost1Amount;
                    fill *= 100;
                    fill = (float)Math.Round(fill, 0);
                    fill = 5 - fill;
                    spriteBatch.Draw(boost1NotchTex, boost1NotchPos - (notchIndex * new Vector2(0, 5)) - (fill * new Vector2(0, 1)), RenderParameterStore.MenuForeground.ColorWithCustomAlpha(masterAlpha));
                }
                // The full notch at this index is always drawn, including in the partial case
                // above.
                spriteBatch.Draw(boost1NotchTex, boost1NotchPos - (notchIndex * new Vector2(0, 5)), RenderParameterStore.MenuForeground.ColorWithCustomAlpha(masterAlpha));
                notchLevel += 0.05F;
                notchIndex += 1;
            }

            spriteBatch.Draw(boost1OutlineTex, boost1Pos, RenderParameterStore.MenuText.ColorWithCustomAlpha(masterAlpha));

            spriteBatch.Draw(boost2BackdropTex, boost2Pos, RenderParameterStore.MenuText.ColorWithCustomAlpha(masterAlpha));

            // Counters restart so the second stage's notches stack from boost2NotchPos, again 5
            // pixels per 0.05 of fill.
            notchLevel = 0;
            notchIndex = 0;
            while (notchLevel < boost2Amount)
            {
                if (notchLevel + 0.06f - boost2Amount < 0.05f && notchLevel + 0.05f - boost2Amount > 0)
                {
                    float fill = notchLevel + 0.05f - boost2Amount;
                    fill *= 100;
                    fill = (float)Math.Round(fill, 0);
                    fill = 5 - fill;
                    spriteBatch.Draw(boost2NotchTex, boost2NotchPos - (notchIndex * new Vector2(0, 5)) - (fill * new Vector2(0, 1)), RenderParameterStore.MenuForeground.ColorWithCustomAlpha(masterAlpha));
                }
                spriteBatch.Draw(boost2NotchTex, boost2NotchPos - (notchIndex * new Vector2(0, 5)), RenderParameterStore.MenuForeground.ColorWithCustomAlpha(masterAlpha));
                notchLevel += 0.05F;
                notchIndex += 1;
            }
            spriteBatch.Draw(boost2OutlineTex, boost2Pos, RenderParameterStore.MenuText.ColorWithCustomAlpha(masterAlpha));

            spriteBatch.Draw(boost3BackdropTex, boost3Pos, RenderParameterStore.MenuText.ColorWithCustomAlpha(masterAlpha));

            // The third stage stacks its notches the same way from boost3NotchPos.
            notchLevel = 0;
            notchIndex = 0;
            while (notchLevel < boost3Amount)
            {
                if (notchLevel + 0.06f - boost3Amount < 0.05f && notchLevel + 0.05f - boost3Amount > 0)
                {
                    float fill = notchLevel + 0.05f - boost3Amount;
                    fill *= 100;
                    fill = (float)Math.Round(fill, 0);
                    fill = 5 - fill;
                    spriteBatch.Draw(boost3NotchTex, boost3NotchPos - (notchIndex * new Vector2(0, 5)) - (fill * new Vector2(0, 1)), RenderParameterStore.MenuForeground.ColorWithCustomAlpha(masterAlpha));
                }
                spriteBatch.Draw(boost3NotchTex, boost3NotchPos - (notchIndex * new Vector2(0, 5)), RenderParameterStore.MenuForeground.ColorWithCustomAlpha(masterAlpha));
                notchLevel += 0.05F;
                notchIndex += 1;
            }
            spriteBatch.Draw(boost3OutlineTex, boost3Pos, RenderParameterStore.MenuText.ColorWithCustomAlpha(masterAlpha));

            spriteBatch.End();
        }

        /// <summary>
        /// Maps one overall fraction onto the three stages in sequence by scaling it to 0–3 and
        /// giving each stage its own unit slice. For example, 0.5 gives 1.5, so stage 1 = 1
        /// (clamped), stage 2 = 0.5 and stage 3 = −0.5, clamped to 0. Inputs below 0 or above 1 end
        /// up as all-empty or all-full.
        /// </summary>
        public void SetBoostMeter(float fullValue)
        {
            float newVal = fullValue * 3;
            boost1Amount = newVal;
            boost2Amount = newVal - 1;
            boost3Amount = newVal - 2;

            boost1Amount = MathHelper.Clamp(boost1Amount, 0, 1);
            boost2Amount = MathHelper.Clamp(boost2Amount, 0, 1);
            boost3Amount = MathHelper.Clamp(boost3Amount, 0, 1);
        }
    }
}
