/*
 * Invisible, non-colliding emitter that drops a bomb from its fixed start position at a fixed
 * interval; its Draw and OnCollide do nothing. Each bomb comes from WorldManager.BombPool, falls
 * straight down and explodes on contact.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.StatusEffects;
using HeroesOfHat.Entity;
using HeroesOfHat.Levels;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Projectiles;
using HeroesOfHat.Utility;

namespace HeroesOfHat.Entity.Characters.Enemies.ScriptedEnemies
{
    class BombDrop : Enemy
    {
        private static readonly float DEFAULT_SPEED = 5f;

        private static readonly float BOMB_DAMAGE = 20;
        private static readonly float NORMAL_RADIUS = 1f;

        private float timeLeftTillNextBombDrop;
        private float timeBetweenBombDrops;

        private Vector3 startPosition;

        public BombDrop(WorldManager manager, Model model, Vector3 start, float timeBetweenBombDrops) : base(model, start, Quaternion.Identity, Vector3.One, manager)  
        {
            physicsGroup = PhysicsGroup.NoCollision;
            this.startPosition = start;
            this.timeBetweenBombDrops = timeBetweenBombDrops;
            // Starting at 0 makes the first Update drop a bomb at once.
            this.timeLeftTillNextBombDrop = 0;
        }

        public override void Update(GameTime gameTime)
        {
            timeLeftTillNextBombDrop -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            if(timeLeftTillNextBombDrop <= 0)
            {
                // The timer resets to the full interval and does not carry over the overshoot.
                // Example: with an interval of 2, a frame that lands at -0.01 still schedules the
                // next drop a full 2 s later.
                timeLeftTillNextBombDrop = timeBetweenBombDrops;
                DropBomb(gameTime);
            }
        }

        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime) { }

        public override void OnCollide(WorldEntity other, GameTime time) { }

        private void DropBomb(GameTime gameTime)
        {
            Bomb bomb = (Bomb) WorldManager.BombPool.Acquire(startPosition, Quaternion.Identity, Vector3.One, this, Vector3.Zero, Bomb.BOMB_LIFETIME, gameTime);
            // Passes the damage, the radius, and a velocity of (0, -5, 0) from Vector3.Down times
            // DEFAULT_SPEED.
            bomb.SetValues(BOMB_DAMAGE, NORMAL_RADIUS, Vector3.Down * DEFAULT_SPEED);
            bomb.ExplodeOnContact = true;
            WorldManager.AddEntity(bomb);
        }



    }
}
