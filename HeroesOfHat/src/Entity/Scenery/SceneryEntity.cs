/*
 * Static, non-colliding decoration. Update does nothing, and Draw renders the single drawMesh at
 * the entity Transform with default lighting, adding the WorldManager's fog settings when fog is
 * on.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.Levels;

namespace HeroesOfHat.Entity.Scenery
{
    public class SceneryEntity : WorldEntity
    {

        public SceneryEntity(Model model, Vector3 position, Quaternion rotation, Vector3 scale, WorldManager manager)
            : base(model, position, rotation, scale, manager)
        {
            physicsGroup = PhysicsGroup.NoCollision;

            for (int i = 0; i < drawMesh.Effects.Count; i++)
            {
                // The as-cast expects every effect of drawMesh to be a BasicEffect.
                BasicEffect thisEffect = drawMesh.Effects[i] as BasicEffect;
                thisEffect.AmbientLightColor = new Vector3(.33f, .33f, .33f);
                thisEffect.EnableDefaultLighting();
            }
        }

        public override void Update(GameTime gameTime)
        {
        }

        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            for (int i = 0; i < drawMesh.Effects.Count; i++)
            {
                BasicEffect thisEffect = drawMesh.Effects[i] as BasicEffect;
                thisEffect.EnableDefaultLighting();

                // While fog is enabled, it is switched on and refreshed from WorldManager each
                // frame, so changes to fog color or range show on the next draw.
                if (WorldManager.FogEnabled)
                {
                    thisEffect.FogEnabled = true;
                    thisEffect.FogColor = WorldManager.FogColor;
                    thisEffect.FogStart = WorldManager.FogStart;
                    thisEffect.FogEnd = WorldManager.FogEnd;
                }

                thisEffect.World = Transform;
                thisEffect.View = viewMatrix;
                thisEffect.Projection = projectionMatrix;
            }

            drawMesh.Draw();
        }

        public override void OnCollide(WorldEntity other, GameTime time)
        {
            // Reaching this method throws InvalidOperationException; scenery is placed in the
            // NoCollision group.
            throw new System.InvalidOperationException("Scenery doesn't collide.");
        }
    }
}
