/*
 * Draws a rotatable arrow billboard beside a hero that shows the throw direction of the hero's
 * jester hat. Update turns the hat's throw direction into an angle. Draw swaps between the right
 * and left arrow regions when the hero turns, places the billboard beside the hero, fades it in or
 * out and re-uploads moved vertices. renderBillboard then draws it, passing the angle and the
 * hero's position to the effect.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using HeroesOfHat.Entity;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Hats;
using HeroesOfHat.UI.Billboarding;

namespace HeroesOfHat.UI.Billboarding
{
    public class JesterArrowBillboard : HeroBillboard
    {
        /// <summary>
        /// Horizontal distance from the hero: plus hackPosOffset when facing right, minus it when
        /// facing left.
        /// </summary>
        private float offsetX;
        /// <summary>
        /// Angle in radians set by Update and packed into the effect's rotation parameter.
        /// </summary>
        private float Rotation;
        private float hackPosOffset = 3.0f;	// -hack-
        /// <summary>
        /// Compared with the hero's facing on each Draw to detect a turn.
        /// </summary>
        private FacingDirection wasFacing = FacingDirection.Right;

        #region -- Billboard Properties/Initialization --

        public JesterArrowBillboard(Hero hero)
            : base(hero, hero.WorldManager.level.SceneManager.GraphicsDevice, hero.WorldManager.level.Content)
        {
            SetBillboard(HeroAtlasRegion.Arrow_Right);
        }

        /// <summary>
        /// Regenerates the vertices at the hero's position for the given region and resets offsetY;
        /// it always reports success.
        /// </summary>
        public override bool SetBillboard(HeroAtlasRegion type)
        {
            // --
            hero.WorldManager.level.HeroAtlas.GetRegion(type);

            // --
            GenerateBillboard(type, hero.Position);

            // Lifts the arrow 1.5 units above the hero when Draw places it.
            offsetY = 1.5f;
            currentType = type;
            timer = double.MaxValue;

            return true;
        }

        #endregion

        public override void Update(GameTime gameTime)
        {
            // Only the hat in slot 1 is checked; when that slot holds no JesterHat, or the hat is
            // not held, Rotation keeps its last value.
            JesterHat jesterHat =  hero.hatCollection[1] as JesterHat;
            if (this.IsActive && jesterHat != null && jesterHat.isHeldAtLeast)
            {
                // Facing right negates Y; facing left negates X, which mirrors the angle. For
                // throwDirection (1, 1), right gives Atan2(-1, 1) = -π/4 and left gives Atan2(1,
                // -1) = 3π/4.
                if (hero.Facing == FacingDirection.Right)
                    Rotation = (float)Math.Atan2(-jesterHat.throwDirection.Y, jesterHat.throwDirection.X);
                else
                    Rotation = (float)Math.Atan2(jesterHat.throwDirection.Y, -jesterHat.throwDirection.X);
            }

            // The base update runs every frame, whether or not Rotation changed.
            base.Update(gameTime);
        }

        protected override void renderBillboard(ref Matrix viewMatrix, ref Matrix projectionMatrix)
        {
            GraphicsDevice device = hero.WorldManager.level.SceneManager.GraphicsDevice;

            BlendState oldBlendState = device.BlendState;
            DepthStencilState oldDepthStencilState = device.DepthStencilState;

            device.SetVertexBuffer(Vertices);
            device.Indices = CommonIndexBuffer;
            device.BlendState = BlendState.AlphaBlend;

            // Temporary, I just want to see it working.
            Vector3 tempUp = new Vector3(viewMatrix.M12, viewMatrix.M22, viewMatrix.M32);
            Vector3 tempRight = new Vector3(viewMatrix.M11, viewMatrix.M21, viewMatrix.M31);

            Effect.Parameters["ViewMatrix"].SetValue(viewMatrix);
            Effect.Parameters["ProjectionMatrix"].SetValue(projectionMatrix);
            Effect.Parameters["Size"].SetValue(Size * 0.5f);	// only works with narrow-texture
            Effect.Parameters["Up"].SetValue(tempUp);
            Effect.Parameters["Right"].SetValue(tempRight);
            Effect.Parameters["BBAlpha"].SetValue(alpha);
            // The effect receives the hero's own X (position.X minus offsetX), the billboard's Y
            // and the angle in Z, all packed into one vector.
            Effect.Parameters["rotation"].SetValue(new Vector3(position.X - offsetX, position.Y, Rotation));

            
            // Pass on our matrices and render.
            Effect.CurrentTechnique.Passes[0].Apply();

            // Uses the same two-pass depth handling as the base Billboard, driven by the shared
            // ENSURE_OCCLUSION flag.
            if (Billboard.ENSURE_OCCLUSION)
            {
                device.DepthStencilState = DepthStencilState.Default;
                Effect.Parameters["AlphaTest"].SetValue(true);
                Effect.Parameters["AlphaTestGreater"].SetValue(true);
                render();
                device.DepthStencilState = DepthStencilState.DepthRead;
                Effect.Parameters["AlphaTest"].SetValue(true);
                Effect.Parameters["AlphaTestGreater"].SetValue(false);
                render();
            }
            else
            {
                device.DepthStencilState = DepthStencilState.DepthRead;
                Effect.Parameters["AlphaTest"].SetValue(false);
                render();
            }
            




            // Reset to whatever we messed with.
            device.BlendState = oldBlendState;
            device.DepthStencilState = oldDepthStencilState;

            // Unbinding leaves no vertex or index buffer set for the next draw.
            device.SetVertexBuffer(null);
            device.Indices = null;
        }

        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            // Nothing is drawn while no region is set.
            if (currentType == HeroAtlasRegion.None) { return; }

            // --
            if (wasFacing != hero.Facing)
            {
                // A turn regenerates the vertices for the other arrow region and mirrors offsetX
                // to the hero's other side.
                if (hero.Facing == FacingDirection.Right)
                {
                    SetBillboard(HeroAtlasRegion.Arrow_Right);
                    offsetX = hackPosOffset;
                }
                else
                {
                    SetBillboard(HeroAtlasRegion.Arrow_Left);
                    offsetX = -hackPosOffset;
                }
            }

            // The position is then rebuilt every frame. For example, a hero at (10, 2, 0) facing
            // left gives (10 - 3, 2 + 1.5, 0 + 0.5) = (7, 3.5, 0.5).
            wasFacing = hero.Facing;

            // --
            Position = new Vector3(hero.Position.X + offsetX, hero.Position.Y + offsetY, hero.Position.Z + 0.5f);

            // --
            if (!IsActive)
            {
                // An inactive arrow that has fully faded out skips both the vertex update and the
                // draw.
                if (alpha <= 0f) { return; } // Don't bother being here.

                // Fade out effect.
                alpha -= Billboard.FADE_SPEED * (float)gameTime.ElapsedGameTime.TotalSeconds;
                // Alpha changes by FADE_SPEED times the elapsed seconds, so at 4 per second a full
                // fade takes 0.25 s.
                if (alpha < 0.0f) { alpha = 0.0f; }

                // The four vertices are moved and uploaded only while isChanged is set. Clearing
                // the flag stops the same data from being uploaded again next frame.
                if (isChanged)
                {
                    // Change the position only.
                    billboardVertices[0].Position = Position;
                    // All four corners get the same point, as in GenerateBillboard; only their
                    // texture offsets set them apart.
                    billboardVertices[1].Position = Position;
                    billboardVertices[2].Position = Position;
                    billboardVertices[3].Position = Position;

                    // Sync up.
                    Vertices.SetData<VertexPositionTextureRegion>(billboardVertices);
                    isChanged = false;
                }

                renderBillboard(ref viewMatrix, ref projectionMatrix);

                return;
            }
            else
            {
                // Already fully visible, so it draws without changing alpha.
                if (alpha >= 1f)
                {
                    if (isChanged)
                    {
                        // Change the position only.
                        billboardVertices[0].Position = Position;
                        billboardVertices[1].Position = Position;
                        billboardVertices[2].Position = Position;
                        billboardVertices[3].Position = Position;

                        // Sync up.
                        Vertices.SetData<VertexPositionTextureRegion>(billboardVertices);
                        isChanged = false;
                    }

                    renderBillboard(ref viewMatrix, ref projectionMatrix);

                    return;
                }

                // Fade our powers back on!
                alpha += Billboard.FADE_SPEED * (float)gameTime.ElapsedGameTime.TotalSeconds;
                // Fading in is clamped at 1, so the next frame takes the fully visible branch
                // above.
                if (alpha > 1f) { alpha = 1f; }

                if (isChanged)
                {
                    // Change the position only.
                    billboardVertices[0].Position = Position;
                    billboardVertices[1].Position = Position;
                    billboardVertices[2].Position = Position;
                    billboardVertices[3].Position = Position;

                    // Sync up.
                    Vertices.SetData<VertexPositionTextureRegion>(billboardVertices);
                    isChanged = false;
                }

                // The fade-in frame still renders, at the partial alpha.
                renderBillboard(ref viewMatrix, ref projectionMatrix);
            }
        }

    }
}
