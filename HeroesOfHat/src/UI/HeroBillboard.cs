/*
 * Draws a fading, camera-facing picture above a hero, taken from a region of the level's hero
 * atlas. The first instance creates a shared effect, texture and six-entry index buffer, and
 * Unload releases them. Each instance owns a four-vertex buffer whose vertices share one point,
 * and Size, Up and Right go to the shader alongside it. SetBillboard picks the region and timer,
 * and Update counts the timer down and deactivates. Draw follows the hero, fades alpha toward 1
 * when active or toward 0 when not, and renders with device states saved and restored.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using HeroesOfHat.UI.Billboarding;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Users.Input;
using static HeroesOfHat.Utility.HoHConstants;

namespace HeroesOfHat.UI
{
    public class HeroBillboard
    {
        #region fields

        /// <summary>
        /// Shared by all instances; a null or disposed effect makes the next constructor reload the
        /// effect, texture and index buffer.
        /// </summary>
        public static Effect Effect;

        protected static IndexBuffer CommonIndexBuffer;
        private static Texture2D HeroTexture;

        protected VertexPositionTextureRegion[] billboardVertices;

        /// <summary>
        /// Set by the Position setter; Draw rewrites the vertex buffer only when it is true.
        /// </summary>
        protected bool isChanged;
        protected bool isActive;
        public Vector2 Size;
        protected VertexBuffer Vertices;

        protected float alpha;
        protected Vector3 position = Vector3.Zero;
        protected HeroAtlasRegion currentType = HeroAtlasRegion.None;
        protected Hero hero;
        /// <summary>
        /// Seconds left before Update deactivates the billboard; Double.MaxValue means no expiry.
        /// </summary>
        protected double timer = Double.MaxValue;
        /// <summary>
        /// Height above the hero's position at which Draw places the billboard, worked out in
        /// GenerateBillboard.
        /// </summary>
        protected float offsetY;

        #endregion fields

        #region props

        /// <summary>
        /// Gets or sets the position of the billboard.
        /// </summary>
        public Vector3 Position
        {
            get { return position; }
            set
            {
                position = value;
                isChanged = true;
            }
        }

        /// <summary>
        /// Gets or sets whether this billboard is active.
        /// </summary>
        public bool IsActive
        {
            get { return isActive; }
            set
            {
                // Activation is refused while the shared texture is missing or disposed, or while
                // Size is still zero. GenerateBillboard, reached through SetBillboard, therefore
                // has to run before IsActive is set to true.
                if (value)
                {
                    if (HeroTexture == null || HeroTexture.IsDisposed || Size == Vector2.Zero)
                    {
                        isActive = false;
                    }
                    else
                    {
                        isActive = true;
                    }
                }
                else
                {
                     isActive = false;
               }
            }
        }

        /// <summary>
        /// Gets the current alpha for the billboard.
        /// </summary>
        public float Alpha
        {
            get { return alpha; }
        }

        /// <summary>
        /// Gets the active type of this billboard.
        /// </summary>
        public HeroAtlasRegion CurrentType
        {
            get { return currentType; }
        }

        #endregion props

        #region functions

        public HeroBillboard(Hero hero, GraphicsDevice graphicsDevice, ContentManager content)
        {
            currentType = HeroAtlasRegion.None;
            alpha = 0.0f;
            timer = Double.MaxValue;
            this.isActive = false;
            this.hero = hero;

            this.Vertices = new VertexBuffer(hero.WorldManager.level.SceneManager.GraphicsDevice, typeof (VertexPositionTextureRegion), 4, BufferUsage.WriteOnly);
            this.billboardVertices = new VertexPositionTextureRegion[4];
            if (Effect == null || Effect.IsDisposed)
            {
                HeroTexture = hero.WorldManager.level.HeroAtlas.Atlas;
                Effect = content.Load<Effect>("UI/HeroBillboardEffect");
                Effect.Parameters["BillboardTexture"].SetValue(HeroTexture);
                CommonIndexBuffer = new IndexBuffer(graphicsDevice, IndexElementSize.ThirtyTwoBits, 6, BufferUsage.WriteOnly);
                CommonIndexBuffer.SetData(Billboard.DEFAULT_INDICES_ARRAY);
            }



            for (int i = 0; i < this.billboardVertices.Length; i++)
                billboardVertices[i] = new VertexPositionTextureRegion(this.hero.Position,
                    Billboard.DEFAULT_TEXTURE_OFFSETS[i]);
        }

        /// <summary>
        /// Changes the type of the billboard.
        /// </summary>
        /// <returns>True if the call was sucessfull, false if the type is already set.</returns>
        public virtual bool SetBillboard(HeroAtlasRegion type)
        {
            // While active, a type with a larger enum value than the current one is rejected, so
            // lower values take precedence; an equal or smaller value replaces it. SetBillboard
            // does not activate the billboard itself.
            if (isActive && (int)currentType < (int)type)
                return false;
            GenerateBillboard(type, hero.Position);
            currentType = type;
            // Double.MaxValue keeps this billboard up until something else deactivates it.
            timer = Double.MaxValue;
            return true;
        }

        public virtual bool SetBillboard(HeroAtlasRegion type, double time)
        {
            if (isActive && (int)currentType < (int)type)
                return false;
            GenerateBillboard(type, hero.Position);
            currentType = type;
            timer = time;
            return true;
        }

        public void GenerateBillboard(HeroAtlasRegion type, Vector3 position)
        {
            UVTextureRegion region = hero.WorldManager.level.HeroAtlas.GetRegion(type);
            // Size is the region's ratio times its default scale. For example, a Size.Y of 2 on a
            // hero of Height 3 gives offsetY = 2 * 0.7 + 3 = 4.4.
            Size = region.Ratio * region.DefaultScale;
            offsetY = (Size.Y * 0.7f) + hero.Height;
            for (int i = 0; i < billboardVertices.Length; i++)
            {
                billboardVertices[i].Position = position;
                billboardVertices[i].UV = region.TextureOffsets[i];
            }

            // Uploads the whole four-vertex array, since the UVs change with the region.
            Vertices.SetData(billboardVertices);
            Position = position;
        }

        /// <summary>
        /// Changes the type of the billboard.
        /// </summary>
        public void GenerateBillboard(HeroAtlasRegion type, float scale, Vector3 position)
        {
            UVTextureRegion region = hero.WorldManager.level.HeroAtlas.GetRegion(type);
            // Same as the other overload, except that the caller's scale replaces the region's
            // default scale.
            Size = region.Ratio * scale;
            offsetY = (Size.Y * 0.7f) + hero.Height;
            for (int i = 0; i < billboardVertices.Length; i++)
            {
                billboardVertices[i].Position = position;
                billboardVertices[i].UV = region.TextureOffsets[i];
            }

            Vertices.SetData(billboardVertices);
            Position = position;
        }

        public virtual void Update(GameTime gameTime)
        {
            // Only a positive timer counts down; once it goes below zero, it is clamped to 0 and
            // the billboard is deactivated. A timer of exactly 0 is left alone. For example, 0.01
            // s left with a 0.016 s frame gives -0.006, and the next Update turns the billboard
            // off.
            if (timer > 0)
            {
                timer -= gameTime.ElapsedGameTime.TotalSeconds;
            }
            else if (timer < 0)
            {
                timer = 0;
                IsActive = false;
            }
        }

        /// <summary>
        /// Depending on whether inactive or active, increase the alpha level correspondingly
        /// </summary>
        /// <param name="viewMatrix">View of camera</param>
        /// <param name="projectionMatrix">Projection of camera</param>
        /// <param name="gameTime">Game Time</param>
        public virtual void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {

            // Nothing is drawn until a type has been set.
            if (currentType == HeroAtlasRegion.None)
                return;

            // Draw assigns Position on every call, which sets isChanged, so each drawn frame
            // rewrites the vertex buffer. The point sits offsetY above the hero and 0.5 along Z.
            Position = new Vector3(hero.Position.X, hero.Position.Y + offsetY, hero.Position.Z+0.5f);
            if (!isActive)
            {
                // Inactive: a billboard already faded to zero returns early. Otherwise alpha drops
                // by FADE_SPEED per second, clamped at 0, and this frame is still rendered.
                if (alpha <= 0.0f)
                    return;
                alpha -= Billboard.FADE_SPEED * (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (alpha < 0.0f)
                    alpha = 0.0f;
                if (isChanged)
                {
                    billboardVertices[0].Position = Position;
                    billboardVertices[1].Position = Position;
                    billboardVertices[2].Position = Position;
                    billboardVertices[3].Position = Position;
                    Vertices.SetData(billboardVertices);
                    isChanged = false;
                }

                renderBillboard(ref viewMatrix, ref projectionMatrix);
            }
            else
            {
                // Active: at full alpha it just renders; below 1, alpha rises by FADE_SPEED per
                // second, clamped at 1.
                if (alpha >= 1.0f)
                {
                    if (isChanged)
                    {
                        billboardVertices[0].Position = Position;
                        billboardVertices[1].Position = Position;
                        billboardVertices[2].Position = Position;
                        billboardVertices[3].Position = Position;
                        Vertices.SetData(billboardVertices);
                        isChanged = false;
                    }

                    renderBillboard(ref viewMatrix, ref projectionMatrix);
                }
                else
                {
                    alpha += Billboard.FADE_SPEED * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (alpha > 1.0f)
                        alpha = 1.0f;
                    if (isChanged)
                    {
                        billboardVertices[0].Position = Position;
                        billboardVertices[1].Position = Position;
                        billboardVertices[2].Position = Position;
                        billboardVertices[3].Position = Position;
                        Vertices.SetData(billboardVertices);
                        isChanged = false;
                    }

                    renderBillboard(ref viewMatrix, ref projectionMatrix);
                }
            }
        }

        /// <summary>
        /// Renders the billboard.
        /// </summary>
        protected virtual void renderBillboard(ref Matrix viewMatrix, ref Matrix projectionMatrix)
        {
            GraphicsDevice graphicsDevice =
                hero.WorldManager.level.SceneManager.GraphicsDevice;
            // Blend and depth-stencil states are saved here and restored at the end, so the rest
            // of the scene is drawn with the states it had.
            BlendState oldBlendState = graphicsDevice.BlendState;
            DepthStencilState oldDepthStencilState = graphicsDevice.DepthStencilState;

            graphicsDevice.SetVertexBuffer(Vertices);
            graphicsDevice.Indices = CommonIndexBuffer;

            graphicsDevice.BlendState = BlendState.AlphaBlend;

            // The first and second columns of the view matrix hold the camera's right and up axes
            // in world space; these go to the effect as Right and Up.
            Vector3 upVector = new Vector3(viewMatrix.M12, viewMatrix.M22, viewMatrix.M32);
            Vector3 rightVector = new Vector3(viewMatrix.M11, viewMatrix.M21, viewMatrix.M31);

            Effect.Parameters["ViewMatrix"].SetValue(viewMatrix);
            Effect.Parameters["ProjectionMatrix"].SetValue(projectionMatrix);
            Effect.Parameters["Size"].SetValue(Size * 0.5f);
            Effect.Parameters["Up"].SetValue(upVector);
            Effect.Parameters["Right"].SetValue(rightVector);
            Effect.Parameters["BBAlpha"].SetValue(alpha);
            Effect.Parameters["rotation"].SetValue(Vector3.Zero);
            Effect.CurrentTechnique.Passes[0].Apply();

            // With ENSURE_OCCLUSION the quad is drawn twice: first writing depth with
            // AlphaTestGreater on, then reading depth only with it off, so the shader's alpha test
            // decides which texels go to each pass. Otherwise a single depth-read pass with no
            // alpha test blends over the scene without writing depth.
            if (Billboard.ENSURE_OCCLUSION)
            {
                graphicsDevice.DepthStencilState = DepthStencilState.Default;
                Effect.Parameters["AlphaTest"].SetValue(true);
                Effect.Parameters["AlphaTestGreater"].SetValue(true);
                render();

                graphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
                Effect.Parameters["AlphaTest"].SetValue(true);
                Effect.Parameters["AlphaTestGreater"].SetValue(false);
                render();
            }
            else
            {
                graphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
                Effect.Parameters["AlphaTest"].SetValue(false);
                render();
            }

            graphicsDevice.BlendState = oldBlendState;
            graphicsDevice.DepthStencilState = oldDepthStencilState;

            // Unbinds the buffers so later draws do not pick up this billboard's vertex and index
            // data.
            graphicsDevice.SetVertexBuffer(null);
            graphicsDevice.Indices = null;
        }
        protected void render()
        {
            // The pass is applied again because parameters set after the earlier Apply reach the
            // device only on the next Apply.
            Effect.CurrentTechnique.Passes[0].Apply();
            // Four vertices from index 0 form two triangles from the six shared indices.
            hero.WorldManager.level.SceneManager.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4,
                0, 2);
        }
        /// <summary>
        /// Disposes the shared resources and nulls them; the next constructor then finds Effect
        /// null and reloads all three.
        /// </summary>
        public static void Unload()
        {
            if (HeroTexture != null)
            {
                HeroTexture.Dispose();
                HeroTexture = null;
            }
            if (Effect != null)
            {
                Effect.Dispose();
                Effect = null;
            }
            if (CommonIndexBuffer != null)
            {
                CommonIndexBuffer.Dispose();
                CommonIndexBuffer = null;
            }
        }
        #endregion
    }
}
