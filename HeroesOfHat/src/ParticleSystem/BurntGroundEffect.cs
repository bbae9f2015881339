/*
 * Draws a flat textured quad on the ground whose vertex colors keep flickering between red, orange
 * and yellow tones. The constructor builds the four corner vertices once around the given position
 * and uploads them with a fixed six-index buffer. Each Draw call then random-walks each vertex's
 * green channel, uploads the vertices again and renders two triangles with alpha blending. All
 * instances share one static BasicEffect. The first constructor that finds it missing creates it,
 * and the static Unload disposes it, so Unload must not run while an instance can still be drawn.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.Scenes;

namespace HeroesOfHat.ParticleSystem
{
    class BurntGroundEffect
    {
               
        #region Fields

        bool isActive;

        /// <summary>
        /// Shared by every instance and created with the cracked-ground texture by a constructor
        /// that finds it null or disposed. It is released only through Unload.
        /// </summary>
        protected static BasicEffect Effect;

        public Vector2 Size;        

        VertexPositionColorTexture[] Vertices;
        VertexBuffer vb;
        IndexBuffer ib;

        Random r;

        protected float alpha;
        protected Vector3 position = Vector3.Zero;

        protected GamePlayScene Scene;

        /// <summary>
        /// Direction of each vertex's green random walk: false means climbing and true means
        /// falling.
        /// </summary>
        bool[] flip;
        /// <summary>
        /// Green channel per vertex, kept as a short so a step past 255 or below 0 can be seen
        /// before clamping. The four start values differ, so the corners do not change in step.
        /// </summary>
        short[] green;
        #endregion

        #region Properties
        public bool IsActive
        {
            get { return isActive; }
            set
            {
                if (value)
                {
                    // Activation succeeds only when the shared effect is usable and the quad has
                    // area; otherwise the flag stays false, so read IsActive back after setting
                    // it.
                    if (Effect == null || Effect.IsDisposed || Size == Vector2.Zero)
                        isActive = false;
                    else
                        isActive = true;
                }
                else
                    isActive = false;
            }
        }

        public virtual Vector3 Position
        {
            get {return position; }
            set { position = value; }
        }

        public float Alpha { get { return alpha; } }
        #endregion
        #region Initialization
        public BurntGroundEffect(Vector3 position, Vector2 size, GamePlayScene scene)
        {
            r = new Random();

            Scene = scene;
            this.position = position;
            alpha = 1f;

            // Lazy creation means the first instance pays for loading the texture, and instances
            // built after Unload rebuild the effect.
            if (Effect == null || Effect.IsDisposed)
            {
                Effect = new BasicEffect(Scene.SceneManager.GraphicsDevice);
                Effect.VertexColorEnabled = true;
                Effect.TextureEnabled = true;
                Effect.Texture = scene.Content.Load<Texture2D>("Textures/cracked_ground");
            }

            // Size is stored as half-extents. For example, a size of (4, 2) puts the corners at X
            // ± 2 and Z ± 1 around position, giving a 4 by 2 quad lying flat at position.Y.
            Size = size * .5f;
            Vertices = new VertexPositionColorTexture[4];
            flip = new bool[4];

            green = new short[4];
            green[0] = 69;
            green[1] = 255;
            green[2] = 25;
            green[3] = 165;

            // Each corner has its own base color and the matching texture corner; BasicEffect
            // multiplies the texture by these colors. Corner positions are computed only here,
            // from the constructor's position argument.
            Vertices[0] = new VertexPositionColorTexture(new Vector3(position.X - Size.X, position.Y, position.Z - Size.Y), Color.Red, Vector2.Zero);
            Vertices[1] = new VertexPositionColorTexture(new Vector3(position.X - Size.X, position.Y, position.Z + Size.Y), Color.Yellow, Vector2.UnitY);
            Vertices[2] = new VertexPositionColorTexture(new Vector3(position.X + Size.X, position.Y, position.Z + Size.Y), Color.Orange, Vector2.One);
            Vertices[3] = new VertexPositionColorTexture(new Vector3(position.X + Size.X, position.Y, position.Z - Size.Y), Color.OrangeRed, Vector2.UnitX);

            vb = new VertexBuffer(Scene.SceneManager.GraphicsDevice, typeof(VertexPositionColorTexture), 4, BufferUsage.WriteOnly);
            vb.SetData(Vertices);

            // Thirty-two-bit indices match the int element type of DEFAULT_INDICES_ARRAY.
            ib = new IndexBuffer(scene.SceneManager.GraphicsDevice, IndexElementSize.ThirtyTwoBits, 6, BufferUsage.WriteOnly);
            ib.SetData(DEFAULT_INDICES_ARRAY);
        }

        #endregion

        #region Draw
        public virtual void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {

            // Each frame every vertex's green value moves by 0 to 5, since Random.Next(6) excludes
            // 6. For example, at 253 while climbing, a step of 5 gives 258, which clamps to 255
            // and turns the walk downward.
            for (int i = 0; i < Vertices.Length; i++)
            {
                if (!flip[i])
                    green[i] += (short)Math.Round((float)r.Next(6));
                else
                    green[i] -= (short)Math.Round((float)r.Next(6));

                if (green[i] > 255)
                {
                    green[i] = 255;
                    flip[i] = true;
                }
                else if (green[i] < 0f)
                {
                    green[i] = 0;
                    flip[i] = false;
                }

                Vertices[i].Color.G = (byte)green[i];
            }
 
            
            // Uploaded again every frame because the colors just changed.
            vb.SetData(Vertices);
            

            GraphicsDevice device = Scene.SceneManager.GraphicsDevice;

            // Blend and depth states are saved here and restored after drawing, so later draws see
            // the device as it was.
            BlendState oldBlendState = device.BlendState;
            DepthStencilState oldDepthStencilState = device.DepthStencilState;

            device.SetVertexBuffer(vb);
            device.Indices = ib;

            device.BlendState = BlendState.AlphaBlend;
            
            Effect.View = viewMatrix;
            Effect.Projection = projectionMatrix;

            Effect.Alpha = alpha;
            foreach (EffectPass pass in Effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // Four vertices form two triangles taken from the index buffer.
                device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
            }            
            device.BlendState = oldBlendState;
            device.DepthStencilState = oldDepthStencilState;
            device.SetVertexBuffer(null);
            device.Indices = null;
        }
        #endregion

        #region Unload
        public static void Unload()
        {
            if (Effect != null)
            {
                Effect.Dispose();
                Effect = null;
            }
        }
        #endregion

        /// <summary>
        /// The triangles 0-3-2 and 2-1-0 split the quad along its 0–2 diagonal.
        /// </summary>
        public static readonly int[] DEFAULT_INDICES_ARRAY = { 0, 3, 2, 2, 1, 0};
        public static readonly int FADE_SPEED = 4;
    }
}
