/*
 * Ground enemy that walks toward the closest hero and strikes with a short-lived melee hitbox once
 * in range. Update measures distance in the X–Z plane. Beyond 1.5 it moves at ground speed along
 * the base movement vector. Within range it runs a cooldown through enemyState and
 * enemyCooldownTime and calls Attack when not cooling down and the animation is Idle or Run.
 */
namespace HeroesOfHat.Entity.Characters.Enemies
{
    using HeroesOfHat.StatusEffects;
    using static HeroesOfHat.Utility.HoHConstants;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    sealed class StealthStriker : Enemy
    {
        static readonly float STEALTH_STRIKER_STARTING_HEALTH = 150f;
        static readonly float STEALTH_STRIKER_RANGE = 1.5f;
        static readonly float STEALTH_STRIKE_CD = 10f;
        static readonly float STRIKER_GROUNDSPEED = 6f;

        Scenes.GamePlayScene level;
        bool visible;
        Model meleeModel;

        public StealthStriker(Model model, Vector3 position, Quaternion rotation, Vector3 scale, Levels.WorldManager engine)
            : base(model, position, rotation, scale, engine)
        {
            visible = false;
            level = engine.level;
            physicsGroup = PhysicsGroup.Free;
            IsGrounded = false;
            Health = STEALTH_STRIKER_STARTING_HEALTH;
            meleeModel = WorldManager.level.Content.Load<Model>("Models/companion_unit_cube");
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            Vector2 movementVector = GetMovementVector(this);
            Vector3 axisDistToHero = FindAxisDistanceToClosestHero();
            // Y is left out, so a height difference does not affect range. Example: offsets of 1
            // on X and on Z give about 1.41, which is inside range.
            double distToClosestHero = System.Math.Sqrt((System.Math.Pow(axisDistToHero.X, 2) + System.Math.Pow(axisDistToHero.Z, 2)));
            if (distToClosestHero > STEALTH_STRIKER_RANGE)
            {
                this.velocity.X = movementVector.X * STRIKER_GROUNDSPEED;
                // The movement vector's Y component drives the Z velocity.
                this.velocity.Z = movementVector.Y * STRIKER_GROUNDSPEED;
            }
            else
            {
                // Inside range, velocity is not set here and keeps its last value.
                if (enemyState == EnemyState.AttackCD)
                {
                    enemyCooldownTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (enemyCooldownTime <= 0)
                    {
                        enemyState = EnemyState.Default;
                    }
                }
                else
                {
                    // Outside AttackCD the cooldown is held at its full 10 seconds on every
                    // in-range frame.
                    enemyCooldownTime = STEALTH_STRIKE_CD;
                };
                // The striker attacks only while the current animation is Idle or Run; otherwise
                // the attack waits for a later frame.
                if (rac.currAnimation == "Idle" || rac.currAnimation == "Run")
                {
                    if (enemyState != EnemyState.AttackCD)
                    {
                        Attack(gameTime);
                        enemyState = EnemyState.AttackCD;
                        enemyCooldownTime = STEALTH_STRIKE_CD;
                    }
                }
            }
        }

        void Attack(GameTime gameTime)
        {
            Vector3 facing = Facing == FacingDirection.Left ? new Vector3(-1, 0, 0) : new Vector3(1, 0, 0);
            // (0,1,0,0) is a half turn about Y; (0,0,0,1) is the identity.
            Quaternion rotation = Facing == FacingDirection.Left ? new Quaternion(0, 1, 0, 0) : new Quaternion(0, 0, 0, 1);
            Vector3 scale = new Vector3(HatConstants.AREA_OF_EFFECT_X, HatConstants.AREA_OF_EFFECT_Y, HatConstants.AREA_OF_EFFECT_Z);
            Projectiles.MeleeAttack attack = (Projectiles.MeleeAttack)WorldManager.MeleeAttackPool.Acquire(Position, rotation, scale, this, facing, 0.2f, gameTime);
            // Damage 3, moving with the striker's current velocity, with no effects; the pooled
            // attack lasts 0.2 seconds.
            attack.SetValues(3f, velocity, new LogicalStatusEffect[0]);
            WorldManager.AddEntity(attack);
        }
    }
}
