/*
 * A trigger volume of 20 by 6 by 4, built on the cube model, that follows a SimpleDragon on each
 * update and passes any collision with a Chandelier on to that dragon. It draws nothing.
 */
using HeroesOfHat.Entity.Characters.Enemies.ScriptedEnemies;
using HeroesOfHat.Entity.Platforms;
using HeroesOfHat.Levels;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HeroesOfHat.Entity
{
    class DragonKillBox : WorldEntity
    {
        SimpleDragon fuckingdragon;
        public DragonKillBox(WorldManager manager, SimpleDragon fuckdragon)
            : base(manager.level.Content.Load<Model>("Models/companion_unit_cube"), fuckdragon.Position, Quaternion.Identity, new Vector3(20,6,4), manager)
        {
            fuckingdragon = fuckdragon;
            this.physicsGroup = PhysicsGroup.Trigger;

        }

        public override void Update(GameTime gameTime)
        {
            // Re-centred on the dragon every update, before base.Update runs.
            WorldManager.moveEntity(this,fuckingdragon.Position);

            base.Update(gameTime);
        }
        public override void OnCollide(WorldEntity other, GameTime time)
        {
            // Any other body overlapping the box is ignored.
            if (other is Chandelier)
            {
                fuckingdragon.OnCollide(other, time);
            }
        }
        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            
        }
    }
}
