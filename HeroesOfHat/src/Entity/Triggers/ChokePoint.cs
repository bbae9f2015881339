/*
 * A one-shot trigger that releases an ambush. The constructor builds eight enemies around its
 * position. The first Hero to enter has them all added to the world, and the trigger then removes
 * itself so that later entries do nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Levels;
using HeroesOfHat.Entity.Characters.Enemies;

namespace HeroesOfHat.Entity.Triggers
{
    /// <summary>
    /// starts an enemy battle when entered
    /// </summary>
    public sealed class ChokePoint : Trigger, ITriggerTarget
    {

        private Enemy[] enemyTeam;

        public ChokePoint(Model m, Vector3 pos, Quaternion rot,
                  Vector3 scl, WorldManager engine)
            : base(m, pos, rot, scl, engine)
        {
            Model m2 = engine.level.Content.Load<Model>("Models/LittleKnightFix");
            // Four Melee and four Ranged knights share one model and sit 2 units below the
            // trigger, split between x offsets of -6 and +6. For a trigger at (10,5,0), the first
            // Melee starts at (4,3,3).
            enemyTeam = new Enemy[]{new Melee(m2,pos+new Vector3(-6,-2,3),Quaternion.Identity, Vector3.One, engine),
                                    new Melee(m2,pos+new Vector3(-6,-2,-1),Quaternion.Identity, Vector3.One, engine),
                                    new Melee(m2,pos+new Vector3(6,-2,1),Quaternion.Identity, Vector3.One, engine),
                                    new Melee(m2,pos+new Vector3(6,-2,-3),Quaternion.Identity, Vector3.One, engine),
                                    new Ranged(m2,pos+new Vector3(6,-2,3),Quaternion.Identity, Vector3.One, engine),
                                    new Ranged(m2,pos+new Vector3(6,-2,-1),Quaternion.Identity, Vector3.One, engine),
                                    new Ranged(m2,pos+new Vector3(-6,-2,1),Quaternion.Identity, Vector3.One, engine),
                                    new Ranged(m2,pos+new Vector3(-6,-2,-3),Quaternion.Identity, Vector3.One, engine)
                                    };

            this.AddLink(this);
        
            this.physicsGroup = PhysicsGroup.Trigger;
        }

        public void OnTriggerEnter(Trigger trigger, WorldEntity cause,GameTime gameTime)
        {
            // Only a Hero sets off the ambush; any other entity entering is ignored.
            if (cause is Hero)
            {
                foreach(Enemy e in this.enemyTeam)
                    this.WorldManager.AddEntity(e);
                // Removing the trigger right after spawning stops the same team from being added a
                // second time.
                this.WorldManager.RemoveEntity(this);
            }
        }

        public void OnTriggerExit(Trigger trigger, WorldEntity cause,GameTime gameTime)
        {

        }
    }

}
