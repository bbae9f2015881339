/*
 * Stationary plant enemy that sets a hero's Health to 0 once the hero has stayed inside its
 * trigger for ATTACK_DELAY seconds. The trigger callbacks set colliding while a hero is inside.
 * Update counts enemyCooldownTime down only during that contact and restarts it on each new entry.
 * OnCollide does the kill once the cooldown has run out and then arms it again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using static HeroesOfHat.Utility.HoHConstants;
using HeroesOfHat.Levels;
using HeroesOfHat.StatusEffects;
using HeroesOfHat.Scenes;
using XNAnimation;
using HeroesOfHat.Entity.Projectiles;
using HeroesOfHat.Entity.Characters.Enemies.ScriptedEnemies;
using HeroesOfHat.Entity.Projectiles.Hero_Specific;
using HeroesOfHat.Audio;
using HeroesOfHat.Entity.Triggers;

namespace HeroesOfHat.Entity.Characters.Enemies
{
    sealed class VenusFlyTrap : Enemy, ITriggerTarget
    {
        private GamePlayScene level;
        /// <summary>
        /// Contact state from the previous frame, used to detect the first frame of a new contact.
        /// </summary>
        private bool collidingLastTime;

        private bool colliding;
        public VenusFlyTrapAnimationController animationController;
        private static readonly float ATTACK_DELAY = 2f;

        public VenusFlyTrap(Model model, Vector3 position, Quaternion rotation, Vector3 scale, WorldManager manager)
            : base(model, position, rotation, scale, manager)
        {
            level = manager.level as GamePlayScene;
            enemyCooldownTime = ATTACK_DELAY;
            animationController = new VenusFlyTrapAnimationController(this, manager.level.Content.Load<SkinnedModel>("Models/Enemy_VenusFlyTrap"), manager.level.Content);
        }

      
        public override void Update(GameTime gameTime)
        {
            animationController.Update(gameTime);
            if(colliding)
            {
                if(!collidingLastTime)
                {
                    // On the first frame of contact, the cooldown is set to a fresh ATTACK_DELAY,
                    // so an attack only comes after the hero has stayed inside for the delay.
                    enemyCooldownTime = ATTACK_DELAY;
                }
            
                enemyCooldownTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                // collidingLastTime is cleared once contact ends, so every new entry restarts
                // the cooldown.
                collidingLastTime = true;
            }
            else
            {
                collidingLastTime = false;
            }
        }


        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            animationController.Draw(viewMatrix, projectionMatrix);
        }


        public void OnTriggerEnter(Trigger trigger, WorldEntity cause, GameTime gameTime)
        {
            // Only heroes count; other entities entering the trigger leave colliding unchanged.
            if (cause is Hero)
            {
                colliding = true;
            }
        }

        public override void Respawn()
        {
            base.Respawn();
            Health = 4;
            enemyState = EnemyState.Default;
            animationController.crossFadeToClip(VenusFlyTrapAnimationState.Idle);
        }

        public void OnTriggerExit(Trigger trigger, WorldEntity cause, GameTime gameTime)
        {
            if (cause is Hero)
            {
                colliding = false;
            }
        }

        public override void OnCollide(WorldEntity other, GameTime gameTime)
        {
            Hero hero = other as Hero;
            if(hero != null)
            {
                // A body contact alone does nothing: the hero must also be inside the trigger and
                // have stayed for the full delay. Example: entry at t = 0 sets the cooldown to 2.
                // At about t = 2 it reaches 0, and the next hero contact sets Health to 0 and
                // resets the cooldown to 2.
                if (colliding && enemyCooldownTime <= 0)
                {
                    Attack();
                    hero.Health = 0;
                    enemyCooldownTime = ATTACK_DELAY;
                }
            }
        }

        public void Attack()
        {

        }
    }
}
