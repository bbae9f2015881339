/*
 * A hazard that hurts heroes and returns after hitting a platform. It starts in the Free physics
 * group. Touching a Platform switches it to Kinematic. Update then holds its vertical velocity at
 * the constructor's upVelocity until it is back within one unit of where it was placed, and there
 * it becomes Free again. A hero it touches takes damage and a strong knockback, unless that hero
 * already has a Push effect.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.Entity;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Platforms;
using HeroesOfHat.Audio;
using HeroesOfHat.StatusEffects;
using HeroesOfHat.Levels;

namespace HeroesOfHat.Entity.Characters.Enemies.ScriptedEnemies
{
    class BallAndChain : Enemy
    {
        private static readonly float DAMAGE = 45;
        private static readonly float KNOCK_BACK_SPEED = 5.0f;
        private static readonly float KNOCK_BACK_TIME = 0.3f;
        /// <summary>
        /// Where the ball was placed; Update measures the return distance from this point.
        /// </summary>
        private Vector3 startPosition;
        private float velocityY;

        public BallAndChain(Model model, Vector3 position, Quaternion rotation, Vector3 scale, WorldManager engine, float upVelocity)
            : base(model, position, rotation, scale, engine)
        {
            startPosition = position;
            physicsGroup = PhysicsGroup.Free;
            velocityY = upVelocity;
        }
        /// <summary>
        /// Nothing reads it.
        /// </summary>
        public float MaxDistance { get; set; }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // Only OnCollide sets Kinematic, after a platform hit. The distance is measured in 3D,
            // so the ball must come within 1.0 of startPosition across all axes combined.
            if (physicsGroup == PhysicsGroup.Kinematic)
            {
                if (Vector3.Distance(Position, startPosition) < 1.0f)
                {
                    physicsGroup = PhysicsGroup.Free;
                }
                else
                {
                    // This is reassigned every frame while kinematic, so the vertical speed stays
                    // at upVelocity for the whole return trip.
                    this.velocity.Y = velocityY;
                }
            }
        }

        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            foreach (BasicEffect effect in drawMesh.Effects)
            {
                effect.EnableDefaultLighting();
                // The ambient colour is a fixed 0.33 grey on top of the default lighting. World,
                // view and projection are set on every effect before the mesh is drawn.
                effect.AmbientLightColor = new Vector3(0.33f, 0.33f, 0.33f);

                effect.World = Transform;
                effect.View = viewMatrix;
                effect.Projection = projectionMatrix; 
            }
            drawMesh.Draw();
        }

        public override void OnCollide(WorldEntity other, GameTime time)
        {
            Hero hero = other as Hero;
            // A hero with a Push rank of 1 or higher gets neither knockback nor damage.
            if (hero != null && hero.StatusEffects.GetRank(StatusEffectType.Push) < 1)
            {
                LogicalStatusEffect knockBack = LogicalStatusEffect.KnockBack(StatusEffectRank.Harmful_Strong, KNOCK_BACK_SPEED, KNOCK_BACK_TIME);
                hero.StatusEffects.AddEffect(ref knockBack);
                hero.ApplyDamage(DAMAGE);
            }
            else if (other is Platform)
            {
                physicsGroup = PhysicsGroup.Kinematic;
                // The chain sound plays only when IsAHeroInRange is true for a range of 20.
                if (this.IsAHeroInRange(20))
                {
                    AudioManager.PlayChainBallSound();
                }
            }
        }
    }
}
