using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using HeroesOfHat.Entity;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.StateManagement;
using HeroesOfHat.UI.Billboarding;
using HeroesOfHat.Scenes;

namespace HeroesOfHat.UI
{
    /**
     * A billboard is a little 3D-rendered scene that gets transposed onto a 2D 
     * plane and faces the player. If it's still confusing, watch some youtube 
     * videos that demonstrate what the purpose is in a 3D video game. "JSP 3D 
     * Billboarding" might be a start.
     */
    public class Billboard
    {
        #region -- Properties --

        // These lists won't change, and are static to save bandwidth.
        public static readonly int[] DEFAULT_INDICES_ARRAY = new int[] { 0, 3, 2, 2, 1, 0 };
        /// <summary>
        /// X,Y are the corner's UV in the unit square; Z is the corner index the shader uses to
        /// pick which way to push the vertex.
        /// </summary>
        public static readonly Vector3[] DEFAULT_TEXTURE_OFFSETS = new Vector3[] { 
        new Vector3(0f, 0f, 0f), 
        new Vector3(0f, 1f, 1f),
        new Vector3(1f, 1f, 2f), 
        new Vector3(1f, 0f, 3f) };
        /// <summary>
        /// Alpha change per second; 4 means a fade from 0 to 1 takes 0.25 s.
        /// </summary>
        public static readonly int FADE_SPEED = 4;
        /// <summary>
        /// Static, so switching it changes every billboard at once.
        /// </summary>
        public static bool ENSURE_OCCLUSION = true;

        /// <summary>
        /// Shared by every billboard; loaded by the first constructor and freed only through
        /// Unload.
        /// </summary>
        protected static Effect Effect;
        protected static IndexBuffer CommonIndexBuffer;
        protected static Texture LevelTexture;

        protected Vector3 position = Vector3.Zero;
        private bool isActive;

        public Vector2 Size;
        protected VertexBuffer Vertices;
        protected float alpha;

        protected GamePlayScene Scene;

        #endregion
        #region -- Encapsulation --

        /// <summary>
        /// Can only be switched on while the shared texture exists and Size is nonzero; otherwise
        /// it stays false.
        /// </summary>
        public bool IsActive
        {
            get { return isActive; }
            set
            {
                if (value)
                {
                    if (LevelTexture == null || LevelTexture.IsDisposed || Size == Vector2.Zero)
                    { isActive = false; }
                    else
                    { isActive = true; }
                }
                else
                {
                    isActive = false;
                }
            }
        }

        public virtual Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        /** But please, read only! */
        public float Alpha
        {
            get { return alpha; }
        }

        #endregion

        #region -- Initialization --

        /// <summary>
        /// Shared resources are reloaded only if missing or disposed, so a new level after Unload
        /// gets fresh ones.
        /// </summary>
        public Billboard(GamePlayScene scene)
        {
            Scene = scene;

            // Only load once, IndexBuffers are common for all billboards.
            if (Effect == null || Effect.IsDisposed)
            {
                Effect = scene.Content.Load<Effect>("UI/BillboardEffect");

                CommonIndexBuffer = new IndexBuffer(scene.SceneManager.GraphicsDevice, IndexElementSize.ThirtyTwoBits,
                    DEFAULT_INDICES_ARRAY.Length, BufferUsage.WriteOnly);
                CommonIndexBuffer.SetData<int>(DEFAULT_INDICES_ARRAY);

                LevelTexture = scene.LevelAtlas.Atlas;
                // The texture is bound once here; every billboard therefore samples the same level
                // atlas.
                Effect.Parameters["BillboardTexture"].SetValue(LevelTexture);
            }
        }

        /**
         * Basic initialization of the billboard.
         * id: According to the AtlasConstants
         * position: Where you want this billboard to be.
         */
        public virtual void GenerateBillboard(int regionID, Vector3 position)
        {
            // We could pull the UVRegion from an earlier work, but for our simple
            // task, I don't see a need for it.
            UVTextureRegion regionData = Scene.LevelAtlas.GetRegion(regionID);

            // The size will simply by one billboard of whatever we're looking up.
            Size = regionData.Ratio * regionData.DefaultScale;

            // Vertice generation.
            VertexPositionTextureRegion[] verticeArray = new VertexPositionTextureRegion[4];
            for (int i = 0; i < verticeArray.Length; ++i)
            {
                // All four vertices start at the same centre point; only the texture offsets
                // differ.
                verticeArray[i] = new VertexPositionTextureRegion(position, regionData.TextureOffsets[i]);
            }


            // Get our vertices ready.
            Vertices = new VertexBuffer(Scene.SceneManager.GraphicsDevice,
                VertexPositionTextureRegion.VertexDeclaration, 4, BufferUsage.WriteOnly);

            Vertices.SetData<VertexPositionTextureRegion>(verticeArray);
        }

        public virtual void GenerateBillboard(int regionID, Vector3 position, float scale)
        {
            // We could pull the UVRegion from an earlier work, but for our simple
            // task, I don't see a need for it.
            UVTextureRegion regionData = Scene.LevelAtlas.GetRegion(regionID);

            // The size will simply by one billboard of whatever we're looking up.
            Size = regionData.Ratio * scale;

            // Vertice generation.
            VertexPositionTextureRegion[] verticeArray = new VertexPositionTextureRegion[4];
            for (int i = 0; i < verticeArray.Length; ++i)
            {
                verticeArray[i] = new VertexPositionTextureRegion(position, regionData.TextureOffsets[i]);
            }


            // Get our vertices ready.
            Vertices = new VertexBuffer(Scene.SceneManager.GraphicsDevice,
                VertexPositionTextureRegion.VertexDeclaration, 4, BufferUsage.WriteOnly);

            Vertices.SetData<VertexPositionTextureRegion>(verticeArray);
        }

        #endregion

        #region Triangle Rendering

        public virtual void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            // Inactive billboards keep rendering while they fade out, then stop once alpha reaches
            // 0.
            if (!IsActive)
            {
                if (alpha <= 0f) { return; } // Don't bother being here.

                // Fade out effect.
                alpha -= FADE_SPEED * (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (alpha < 0.0f) { alpha = 0.0f; }

                renderBillboard(ref viewMatrix, ref projectionMatrix);

                return;
            }

            // --
            if (alpha >= 1f)
            {
                renderBillboard(ref viewMatrix, ref projectionMatrix);

                return;
            }

            // Fade our powers back on!
            alpha += Billboard.FADE_SPEED * (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (alpha > 1f) { alpha = 1f; }

            renderBillboard(ref viewMatrix, ref projectionMatrix);
        }

        protected void renderBillboard(ref Matrix viewMatrix, ref Matrix projectionMatrix)
        {
            GraphicsDevice device = Scene.SceneManager.GraphicsDevice;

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
            // Half size because the shader pushes each corner out from the centre by this amount.
            Effect.Parameters["Size"].SetValue(Size * 0.5f);	// only works with narrow-texture
            Effect.Parameters["Up"].SetValue(tempUp);
            Effect.Parameters["Right"].SetValue(tempRight);
            Effect.Parameters["BBAlpha"].SetValue(alpha);

            // Pass on our matrices and render.
            Effect.CurrentTechnique.Passes[0].Apply();

            // Two passes: depth written only for texels that pass the alpha test, then
            // the leftovers blended without depth writes.
            if (ENSURE_OCCLUSION)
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

            device.SetVertexBuffer(null);
            device.Indices = null;
        }

        /// <summary>
        /// The pass is applied again so effect parameters changed since the last Apply take effect
        /// for this draw.
        /// </summary>
        private void render()
        {
            Effect.CurrentTechnique.Passes[0].Apply();
            // Four vertices, two triangles, from the shared index buffer.
            Scene.SceneManager.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
        }

        #endregion

        #region Garbage Collection

        /// <summary>
        /// Frees the shared effect, index buffer and texture; billboards made afterwards reload
        /// them in the constructor.
        /// </summary>
        public static void Unload()
        {
            if (Effect != null) { Effect.Dispose(); Effect = null; }
            if (CommonIndexBuffer != null) { CommonIndexBuffer.Dispose(); CommonIndexBuffer = null; }
            if (LevelTexture != null) { LevelTexture.Dispose(); LevelTexture = null; }
        }

        #endregion
    }
}
