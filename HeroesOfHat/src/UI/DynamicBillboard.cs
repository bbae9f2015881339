/*
 * A billboard whose position can change after it is created. The Position setter only marks the
 * billboard as changed, and Draw re-uploads the four vertices to the GPU buffer once per change.
 * Draw also moves alpha toward 1 while IsActive and toward 0 while inactive, and stops rendering
 * only once an inactive billboard has fully faded. GenerateBillboard sets the texture region, the
 * size and the starting position, and uploads the vertices directly.
 */
using HeroesOfHat.Scenes;
using HeroesOfHat.UI.Billboarding;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HeroesOfHat.UI
{
    public class DynamicBillboard : Billboard
    {
        /// <summary>
        /// CPU copy of the four vertices. All four share one position and differ only in their UVs,
        /// so uploading this array is the only way the buffer learns a new position.
        /// </summary>
        protected VertexPositionTextureRegion[] billboardVertices;

        /// <summary>
        /// True from a Position set until the next Draw uploads it.
        /// </summary>
        private bool isChanged;

        public override Vector3 Position
        {
            set
            {
                this.position = value;
                isChanged = true;
            }
            get
            {
                return position;
            }
        }

        public DynamicBillboard(GamePlayScene scene) : base(scene)
        {
            billboardVertices = new VertexPositionTextureRegion[4];
            // A WriteOnly buffer sized for exactly four vertices, filled with SetData from
            // billboardVertices.
            Vertices = new VertexBuffer(scene.SceneManager.GraphicsDevice, typeof(VertexPositionTextureRegion), 4, BufferUsage.WriteOnly);

            for (int i = 0; i < billboardVertices.Length; ++i)
            {
                // Vertices start at the origin with the default UV corners until GenerateBillboard
                // supplies a region.
                billboardVertices[i] = new VertexPositionTextureRegion(Vector3.Zero,
                                                                       Billboard.DEFAULT_TEXTURE_OFFSETS[i]);
            }

        }

        public override void GenerateBillboard(int regionID, Vector3 position)
        {
            UVTextureRegion region = Scene.LevelAtlas.GetRegion(regionID);
            // Size is the region's aspect ratio times its default scale; the overload below uses
            // an explicit scale instead.
            Size = region.Ratio * region.DefaultScale;

            for (int i = 0; i < billboardVertices.Length; ++i)
            {
                billboardVertices[i].Position = position;
                billboardVertices[i].UV = region.TextureOffsets[i];
            }

            Vertices.SetData(billboardVertices);

            // Writing the backing field directly leaves isChanged as it was, since the buffer was
            // already uploaded above.
            this.position = position;
        }

        public override void GenerateBillboard(int regionID, Vector3 position, float scale)
        {
            UVTextureRegion region = Scene.LevelAtlas.GetRegion(regionID);
            Size = region.Ratio * scale;

            for (int i = 0; i < billboardVertices.Length; ++i)
            {
                billboardVertices[i].Position = position;
                billboardVertices[i].UV = region.TextureOffsets[i];
            }

            Vertices.SetData(billboardVertices);

            this.position = position;
        }

        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            if (IsActive == false)
            {
                // A fully faded inactive billboard draws nothing, and any pending position change
                // stays flagged until it is drawn again.
                if (alpha <= 0)
                    return;

                // Alpha falls by FADE_SPEED per second, so a fully visible billboard fades out
                // over 1 / FADE_SPEED seconds. The frame that reaches 0 still renders.
                alpha -= FADE_SPEED * (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (alpha < 0)
                    alpha = 0;

                if (isChanged == true)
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
                // Fully visible: only the pending position upload, if there is one, comes before
                // rendering.
                if (alpha >= 1)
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
                    // Fades in at the same rate, clamped at 1.
                    alpha += FADE_SPEED * (float)gameTime.ElapsedGameTime.TotalSeconds;

                    if (alpha > 1)
                        alpha = 1;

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
    }
}
