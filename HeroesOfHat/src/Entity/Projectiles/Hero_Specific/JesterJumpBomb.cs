using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Levels;
using HeroesOfHat.StatusEffects;

namespace HeroesOfHat.Entity.Projectiles.Hero_Specific
{
    class JesterJumpBomb : Bomb
    {
        #region Constructor

        public JesterJumpBomb()
        {
        }

        #endregion // Constructor

        #region Init

        public override void Init(WorldEntity newOwner)
        {
            base.Init(newOwner);

            // Set after base.Init, which always resets it to true.
            explodeOnContact = false; // Jester has special touching qualities

            // Bump the position a bit to put it where the hat is
            Position = new Vector3(Position.X, owner.Position.Y + (owner.Height * 0.5f), Position.Z);
        }

        #endregion // Init

        #region Collision

        public override void OnCollide(WorldEntity other, GameTime time)
        {
            // Just because the jester bomb collides with an enemy, doesn't mean we need to handle it... (our base is not seperable :( ... )
            Enemy enemy = other as Enemy;
            // Touching an enemy that is already dead does not detonate the bomb.
            if (enemy != null && enemy.enemyState != EnemyState.Dead)
            {
                RemoveProjectile();
            }
        }

        #endregion // Collision
    }
}
