/*
 * Ballista turret whose shot is tied to its animation. The StartShootingAnimation hook from Turret
 * only starts the Shoot clip, with a sound if a hero is within 25. Update fires once that
 * non-looping clip has finished and then returns to Idle. Shoot turns the firing direction into a
 * rotation about Z and spawns either a normal arrow or a platform arrow from the WorldManager
 * pools. Heroes who touch the ballista body are pushed up and damaged, unless they are already
 * under a strong push.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.StatusEffects;
using HeroesOfHat.Levels;
using HeroesOfHat;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Projectiles;
using System;
using HeroesOfHat.Audio;
using static HeroesOfHat.Utility.HoHConstants;
using XNAnimation.Controllers;
using XNAnimation;


namespace HeroesOfHat.Entity.Characters.Enemies.ScriptedEnemies
{
    class Ballista : Turret
    {
        public BallistaAnimationController bac;
        private static readonly float BALLISTA_DAMAGE = 8;
        private static readonly float ARROW_DAMAGE = 20;

        public Ballista(WorldManager manager, Vector3 position, Quaternion rotation, Vector3 scale, Model ballistaModel, Vector3 direction, float intervalBetweenShots):
            base(manager, position, rotation, scale, ballistaModel, manager.level.Content.Load<Model>("Models/arrow"), direction, intervalBetweenShots, BALLISTA_DAMAGE, ARROW_DAMAGE, ProjectileType.Arrow)
        {
            // Health scales with size: a scale of (2, 2, 2) gives 20, and Respawn restores the
            // same amount.
            Health = scale.X * 10;
            bac = new BallistaAnimationController(this, manager.level.Content.Load<SkinnedModel>("Models/Enemy_Ballista"), manager.level.Content);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            bac.Update(gameTime);
            // The state check means only the end of a Shoot clip fires. Switching to Idle right
            // away keeps the next frame from firing again.
            if(bac.animationState == BallistaAnimationState.Shoot && bac.animationController.HasFinished)
            {
                Shoot(gameTime);
                bac.crossFadeToClip(BallistaAnimationState.Idle);
            }
        }

        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            bac.Draw(viewMatrix, projectionMatrix);
        }

        protected override void StartShootingAnimation()
        {
            bac.crossFadeToClip(BallistaAnimationState.Shoot);
            if(IsAHeroInRange(25))
            {
                AudioManager.PlayTurretSound();
            }
        }

        public override void Respawn()
        {
            base.Respawn();
            Health = Scale.X * 10;
            enemyState = EnemyState.Cycling;
            bac.crossFadeToClip(BallistaAnimationState.Idle);
        }



        private void HitHero(Hero h)
        {
            // Heroes already at Push rank 2 or higher are skipped, so contact during a strong push
            // adds no further push or damage.
            if(h.StatusEffects.GetRank(StatusEffectType.Push) < 2)
            {
                LogicalStatusEffect pushUp = LogicalStatusEffect.PushUp(StatusEffectRank.Harmful_Strong, 15, 0.3f);
                h.StatusEffects.AddEffect(ref pushUp);
                h.ApplyDamage(25);
            }
        }

        protected override void Shoot(GameTime gameTime)
        {
            Vector2 v1 = new Vector2(1, 0);
            Vector2 v2 = new Vector2(direction.X, direction.Y);
            v2.Normalize();
            float dot = Vector2.Dot(v1, v2);
            // The 2D cross product of +X and the direction gives the sign of the angle, which Acos
            // alone cannot give because it returns 0 to pi. Example: direction (0, -1) gives dot 0
            // and theta pi/2; the determinant is -1, so theta becomes -pi/2.
            float determinant = v1.X * v2.Y - v2.X * v1.Y;
           
            float theta = (float)Math.Acos(dot);

            if (determinant < 0)
                theta *= -1;

            
           

            Quaternion rot = Quaternion.CreateFromAxisAngle(new Vector3(0, 0, 1), theta);
            // Projectiles start half the ballista's height below its position.
            Vector3 loc = new Vector3(Position.X, Position.Y - Height * .5f, Position.Z);

            switch (projectileType)
            {
                case (ProjectileType.Arrow):
                    {
                        Arrow projectile = (Arrow)WorldManager.ArrowPool.Acquire(loc, rot, Scale * 2, this, direction, Arrow.ARROW_LIFETIME, gameTime);
                        projectile.SetValues(projectileDamage, direction*8);
                        WorldManager.AddEntity(projectile);
                        break;
                    }

                case (ProjectileType.ArrowPlatform):
                    {
                        // This case passes the first hero where the Arrow case passes the ballista
                        // itself. It also shifts the spawn 5 units along X, uses a fixed 3 second
                        // lifetime, and uses speed factor 5 instead of 8.
                        Hero hero = WorldManager.level.Heroes[0];
                        PlatformArrow projectile = (PlatformArrow)WorldManager.PlatformArrowPool.Acquire(new Vector3(loc.X + 5, loc.Y, loc.Z), rot,Vector3.One, hero, direction, 3f, gameTime);
                        projectile.SetValues(projectileDamage, direction*5);
                        WorldManager.AddEntity(projectile);
                        break;
                    }
            }
        }

        public override void OnCollide(WorldEntity other, GameTime time)
        {
            Hero h = other as Hero;

            if(h != null)
            {
                HitHero(h);
            }
            base.OnCollide(other, time);
        }
        
    }
}
