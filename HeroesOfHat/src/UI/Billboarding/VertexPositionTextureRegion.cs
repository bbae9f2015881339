/*
 * A custom vertex that carries a position and a three-component texture coordinate, described to
 * the graphics device by a static declaration.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HeroesOfHat.UI.Billboarding
{
    public struct VertexPositionTextureRegion : IVertexType
    {
        public Vector3 Position;  // XYZ position
        public Vector3 UV;  // XYZ UV

        public VertexPositionTextureRegion(Vector3 position, Vector3 uv)
        {
            this.Position = position;
            this.UV = uv;
        }

        /// <summary>
        /// Each vertex is 24 bytes: position at offset 0, then the texture coordinate at offset 12,
        /// right after three floats, matching the field order.
        /// </summary>
        public static readonly VertexDeclaration VertexDeclaration
            = new VertexDeclaration
        (
                new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
                new VertexElement(sizeof(float) * 3, VertexElementFormat.Vector3, VertexElementUsage.TextureCoordinate, 0)
        );

        VertexDeclaration IVertexType.VertexDeclaration { get { return VertexDeclaration; } }
    }
}
