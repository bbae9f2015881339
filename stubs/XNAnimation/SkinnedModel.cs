// Stands in for the XNAnimation library's SkinnedModel, with the drawing settings the game sets on
// the model itself; Draw hands the mesh to MonoGame's SkinnedEffect.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XNAnimation.Effects;

namespace XNAnimation
{
    /// <summary>
    /// A skinned mesh with its skeleton and animation clips, read by
    /// <see cref="XNAnimation.Content.SkinnedModelReader"/>.
    /// </summary>
    public class SkinnedModel
    {
        /// <summary>
        /// Bytes per vertex: position, normal, texture coordinate, four bone indices, four weights.
        /// </summary>
        internal const int VertexStride = 52;

        private static readonly VertexDeclaration vertexDeclaration = new VertexDeclaration(
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
            new VertexElement(24, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
            new VertexElement(32, VertexElementFormat.Byte4, VertexElementUsage.BlendIndices, 0),
            new VertexElement(36, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 0));

        private readonly IGraphicsDeviceService graphics;
        private readonly byte[] vertices;
        private readonly ushort[] indices;

        // Made on the first Draw, so a model can be loaded and animated without a graphics device.
        private SkinnedEffect effect;
        private VertexBuffer vertexBuffer;
        private IndexBuffer indexBuffer;

        internal SkinnedModel(SkinnedModelBoneCollection bones, AnimationClipDictionary clips, byte[] vertices,
            ushort[] indices, IGraphicsDeviceService graphics)
        {
            SkeletonBones = bones;
            AnimationClips = clips;
            this.vertices = vertices;
            this.indices = indices;
            this.graphics = graphics;
            PointLights = new PointLight[] { new PointLight() };
        }

        public SkinnedModelBoneCollection SkeletonBones { get; private set; }

        public AnimationClipDictionary AnimationClips { get; private set; }

        public Matrix World { get; set; }

        public Matrix View { get; set; }

        public Matrix Projection { get; set; }

        /// <summary>
        /// The skinning matrices, one per bone (at most SkinnedEffect.MaxBones).
        /// </summary>
        public Matrix[] BoneTransforms { get; set; }

        public Vector3 DiffuseColor { get; set; }

        public Vector3 AmbientLightColor { get; set; }

        public bool LightEnabled { get; set; }

        public EnabledLights EnabledLights { get; set; }

        public PointLight[] PointLights { get; private set; }

        /// <summary>
        /// Draws the mesh with the current settings. SkinnedEffect has no point lights, so point light
        /// 0 becomes a directional light shining from its position towards the model's origin; it is
        /// on when LightEnabled is set and EnabledLights is One.
        /// </summary>
        public void Draw()
        {
            GraphicsDevice device = graphics.GraphicsDevice;
            if (effect == null)
            {
                effect = new SkinnedEffect(device);
                effect.Texture = new Texture2D(device, 1, 1);
                effect.Texture.SetData(new[] { Color.White });
                vertexBuffer = new VertexBuffer(device, vertexDeclaration, vertices.Length / VertexStride, BufferUsage.WriteOnly);
                vertexBuffer.SetData(vertices);
                indexBuffer = new IndexBuffer(device, IndexElementSize.SixteenBits, indices.Length, BufferUsage.WriteOnly);
                indexBuffer.SetData(indices);
            }

            effect.World = World;
            effect.View = View;
            effect.Projection = Projection;
            effect.SetBoneTransforms(BoneTransforms);
            effect.DiffuseColor = DiffuseColor;
            effect.AmbientLightColor = AmbientLightColor;
            effect.DirectionalLight0.Enabled = LightEnabled && EnabledLights == EnabledLights.One;
            effect.DirectionalLight0.DiffuseColor = PointLights[0].Color;
            effect.DirectionalLight0.Direction = Vector3.Normalize(World.Translation - PointLights[0].Position);

            device.SetVertexBuffer(vertexBuffer);
            device.Indices = indexBuffer;
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, indices.Length / 3);
            }
        }
    }
}
