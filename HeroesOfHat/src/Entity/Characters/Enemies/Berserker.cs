using System;
using HeroesOfHat.Levels;
using HeroesOfHat.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XNAnimation;
using static HeroesOfHat.Utility.HoHConstants;
using HeroesOfHat.Entity.Projectiles;
using XNAnimation.Effects;
using HeroesOfHat.Utility;
using HeroesOfHat.StatusEffects;

namespace HeroesOfHat.Entity.Characters.Enemies
{
    /// <summary>
    /// Melee enemy that charges up when heroes are far away, rushes at them and attacks when in range.
    /// </summary>
    sealed class Berserker : Enemy
    {
        /// <summary>
        /// CHARGE_UP_TIME is a countdown to the charge; ATTACK_CD is the delay set when a charge-up
        /// reaches melee range.
        /// </summary>
        private static readonly float CHARGE_UP_TIME = 3f;
        private static readonly float ATTACK_CD = 1.5f;
        private static readonly float CHARGE_DAMAGE = 20f;
        private static readonly float ATTACK_DAMAGE = 5f;
        private static readonly float CHARGE_SPEED = 15f;
        private static readonly float MOVEMENT_SPEED = 5f;
        private static readonly float ATTACK_RANGE = 1.5f;
        private static readonly float CHARGE_MIN_RANGE = 6f;
        private static readonly float BERSERKER_STARTING_HEALTH = 50f;
        private static readonly float BERSERKER_ATTACK_CD = 2.0f;

        private GamePlayScene level;
        private Model meleeModel;

        #region Initialization Methods

        /// <summary>
        /// Delegating constructor.
        /// </summary>
        /// <param name="model"> Model for the enemy. </param>
        /// <param name="position"> Vector3, representing the position of the enemy. </param>
        public Berserker(Model model, Vector3 position, Quaternion rotation, Vector3 scale, WorldManager engine)
            : base(model, position, rotation, scale, engine)
        {
            this.level = engine.level;
            this.physicsGroup = PhysicsGroup.Free;
            this.IsGrounded = false;
            this.Health = BERSERKER_STARTING_HEALTH;
            this.meleeModel = WorldManager.level.Content.Load<Model>("Models/companion_unit_cube");
        }

        #endregion

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // Read before any state change this frame so movement uses this frame's direction.
            Vector2 movementVector = GetMovementVector(this); //Have to get it up here for the middle ware.

            Vector3 temp = this.FindAxisDistanceToClosestHero();
            // Horizontal (XZ) distance only; height difference is ignored.
            if (Math.Sqrt(Math.Pow(temp.X, 2) + Math.Pow(temp.Z, 2)) > CHARGE_MIN_RANGE) //We are outside of charging distance we need to init/maintain charging.
            {
                if (enemyState != EnemyState.ChargingUP && enemyState != EnemyState.Charging) //If we aren't already charging start charging up
                {
                    this.enemyState = EnemyState.ChargingUP;
                    // Entering ChargingUP sets the countdown to 3 s, and later frames in the same
                    // state count it down.
                    enemyChargeUpTime = CHARGE_UP_TIME;
                }
                else //If we are already charging up decrease the charge up time.
                {
                    this.enemyChargeUpTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                }

                // Once Charging, the state stays set while the hero is far, so the countdown is
                // only used again after the state leaves Charging.
                if (enemyChargeUpTime <= 0f) //If we've finished charging up our attack start charging.
                {
                    this.enemyState = EnemyState.Charging;
                }
            }
            else if (Math.Sqrt(Math.Pow(temp.X, 2) + Math.Pow(temp.Z, 2)) > ATTACK_RANGE) //We are not within attack range but are within charging range, need to move.
            {
                // Between ATTACK_RANGE and CHARGE_MIN_RANGE, a charging berserker rushes at three
                // times walking speed.
                if (this.enemyState == EnemyState.Charging) //If we are charging, move at charge speed.
                {
                     velocity.X = movementVector.X * CHARGE_SPEED;
                     velocity.Z = movementVector.Y * CHARGE_SPEED;
                }
                else //Moving at a slower speed since we are not charging.
                {
                    velocity.X = movementVector.X * MOVEMENT_SPEED;
                    velocity.Z = movementVector.Y * MOVEMENT_SPEED;
                }
            }
            else //We are within attack range.
            {
                // Reaching melee range while still charging up skips the rush and attacks right
                // away; the cooldown set here is overwritten when the attack fires.
                if (this.enemyState == EnemyState.ChargingUP) //If we have just finished charging initialize our attack cool down.
                {
                    this.enemyCooldownTime = ATTACK_CD;
                    this.enemyState = EnemyState.Attacking;
                }
                else if (this.enemyState == EnemyState.AttackCD) //Decrementing our cooldown time.
                {
                    this.enemyCooldownTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (this.enemyCooldownTime <= 0f)
                    {
                        this.enemyState = EnemyState.Attacking;
                    }
                }
                else if (this.enemyState == EnemyState.Charging) //If we are within range and the charge time was short enough we should transition straight to attacking.
                {
                    this.enemyState = EnemyState.Attacking_alt;
                }
            }

            // Attacks start only from Idle or Run, so an attack clip already playing is never cut
            // off.
            if (this.rac.currAnimation == "Idle" || this.rac.currAnimation == "Run")
            {
                if (this.enemyState == EnemyState.Attacking || this.enemyState == EnemyState.Attacking_alt)
                {
                    Attack(this.enemyState, gameTime);
                    this.enemyState = EnemyState.AttackCD;
                    // After each strike, it waits 2 s in AttackCD before striking again.
                    this.enemyCooldownTime = BERSERKER_ATTACK_CD;
                }
            }
        }

        private void Attack(EnemyState state, GameTime gameTime)
        {
            //Spawn the attack with its direction, rotation and area of effect.
            Vector3 direction = (this.Facing == FacingDirection.Left ? new Vector3(-1f, 0f, 0f) : new Vector3(1f, 0f, 0f));
            // Facing left is a half-turn about Y; facing right is the identity rotation.
            Quaternion rotation = (this.Facing == FacingDirection.Left ? new Quaternion(0f, 1f, 0f, 0f) : new Quaternion(0f, 0f, 0f, 1f));
            Vector3 attackScale = new Vector3(HatConstants.AREA_OF_EFFECT_X, HatConstants.AREA_OF_EFFECT_Y, HatConstants.AREA_OF_EFFECT_Z);
            // The melee hit box lives for 0.2 s.
            MeleeAttack attack = (MeleeAttack)WorldManager.MeleeAttackPool.Acquire(Position, rotation,
                attackScale, this, direction, 0.2f, gameTime);

            //Only the attacking states apply damage and knock back.
            if (state == EnemyState.Attacking || state == EnemyState.Attacking_alt)
            {
                // Knockback follows facing, so the push goes away from the berserker.
                float pushForce = this.Facing == FacingDirection.Left ? -MOVEMENT_SPEED : MOVEMENT_SPEED;
                LogicalStatusEffect lse = LogicalStatusEffect.KnockBack(StatusEffectRank.Harmful_Strong, pushForce, 0.5f);
                // Damage is CHARGE_DAMAGE after a charge and ATTACK_DAMAGE otherwise.
                float damage = state == EnemyState.Attacking_alt ? CHARGE_DAMAGE : ATTACK_DAMAGE;
                attack.SetValues(damage, this.velocity, new LogicalStatusEffect[] { lse });
            }

            WorldManager.AddEntity(attack);
        }
    }
}
