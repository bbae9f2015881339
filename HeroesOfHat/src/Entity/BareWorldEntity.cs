/*
 * Draws one static model mesh with fixed lighting and does nothing on collision, for world
 * geometry that only needs to be seen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace HeroesOfHat.Entity
{
    class BareWorldEntity : WorldEntity
    {
        public BareWorldEntity(Model model, Levels.WorldManager engine) : base(model, engine) { }

        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            // Bone transforms are recomputed into a fresh array on each draw. Only drawMesh is
            // rendered, placed by its parent bone's absolute transform times the entity's
            // Transform.
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);

            // The foreach casts each effect to BasicEffect, so a mesh using another effect type
            // throws here.
            foreach (BasicEffect effect in drawMesh.Effects)
            {
                effect.EnableDefaultLighting();
                effect.AmbientLightColor = new Vector3(.33f, .33f, .33f);

                effect.World = transforms[drawMesh.ParentBone.Index] * Transform;
                effect.View = viewMatrix;
                effect.Projection = projectionMatrix;
                
            }
            drawMesh.Draw();
        }

        public override void OnCollide(WorldEntity other, GameTime time)
        {
        }
    }
}
