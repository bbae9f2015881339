/*
 * Spikes that rise from the ground on a timer, fall back, and damage heroes they touch. Update
 * runs a loop of states: Default counts down to the next attack, ChargingUP plays the spike sound
 * and sets an upward velocity, Attacking switches to a slower downward velocity once the rise
 * limit is reached, and Returning stops at the starting height and goes back to Default.
 * SpikeIndex sets the first delay so several spikes can fire in turn, and OnCollide pushes and
 * damages a hero.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.Levels;
using HeroesOfHat.StatusEffects;
using HeroesOfHat.Audio;

namespace HeroesOfHat.Entity.Characters.Enemies.ScriptedEnemies
{
    /// <summary>
    /// Damaging spikes that pop from the ground.
    /// </summary>
    class SimplerSpikes : Enemy
    {
        private static readonly float DAMAGE = 30f;
        private static readonly float KNOCK_BACK_SPEED = 10f;
        private static readonly float KNOCK_BACK_TIME = 0.3f;

        private static readonly float MAX_TIME_BETWEEN_ATTACKS = 6.0f;
        private static readonly float MIN_TIME_BETWEEN_ATTACKS = 2.5f;
        private static readonly float UPWARD_ATTACK_SPEED = 7.0f;
        private static readonly float RETURN_SPEED = 2.0f;

        private float verticalLimit;
        private float timeBeforeNextAttack;
        private float attackInterval;

        private float originalY;

        public SimplerSpikes(Model model, Vector3 position, Quaternion rotation, Vector3 scale, WorldManager engine)
            : base(model, position, rotation, scale, engine) 
        {
            this.originalY = position.Y;
            // The rise limit is the starting height plus 90% of the model height; for example, Y =
            // 0 and Height = 2 give a limit of 1.8.
            this.verticalLimit = this.Position.Y + 0.9f * this.Height;
            this.physicsGroup = PhysicsGroup.Kinematic;
            this.enemyState = EnemyState.Default;
            this.attackInterval = 2.0f;
        }

        /// <summary>
        /// Only a setter; it delays the first attack by index times the interval, so index 3 waits
        /// 6 s. Each attack after that comes 2 s after the last one ends. It must be set before
        /// Updates begin, since Default starts counting down at once.
        /// </summary>
        public int SpikeIndex { set { this.timeBeforeNextAttack = value * this.attackInterval; } }

        public override void Update(GameTime gameTime)
        {
            switch (enemyState)
            {
                case EnemyState.Attacking:
                    // Checked with >= because Y moves in whole frame steps, so it can pass the
                    // limit slightly before the turn is caught.
                    if (this.Position.Y >= this.verticalLimit)
                    {
                        velocity = Vector3.Down * RETURN_SPEED;
                        this.enemyState = EnemyState.Returning;
                    }
                    break;
                // This state lasts a single Update: it launches the spike at once rather than
                // waiting.
                case EnemyState.ChargingUP:
                    AudioManager.PlaySpikeSound();
                    velocity = Vector3.Up * UPWARD_ATTACK_SPEED;
                    this.enemyState = EnemyState.Attacking;
                    break;
                case EnemyState.Returning:
                    if (this.Position.Y <= this.originalY)
                    {
                        velocity = Vector3.Zero;
                        this.enemyState = EnemyState.Default;
                    }
                    break;
                case EnemyState.Default:
                    this.timeBeforeNextAttack -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (this.timeBeforeNextAttack <= 0.0f)
                    {
                        // The countdown runs only in Default, so one full cycle is the rise, plus
                        // the slower fall, plus 2 s.
                        this.timeBeforeNextAttack = this.attackInterval;
                        this.enemyState = EnemyState.ChargingUP;
                    }
                    break;
            }
        }

        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            foreach (BasicEffect effect in drawMesh.Effects)
            {
                effect.EnableDefaultLighting();
                effect.AmbientLightColor = new Vector3(0.33f, 0.33f, 0.33f);
                effect.World = Transform;
                effect.View = viewMatrix;
                effect.Projection = projectionMatrix;
            }

            drawMesh.Draw();
        }


        /// <summary>
        /// Called when this instance collides with the specified other.
        /// </summary>
        /// <param name="other">The other collidable.</param>
        public override void OnCollide(WorldEntity other, GameTime time)
        {
            if (other is Hero)
            {
                Hero h = other as Hero;
                if (h != null)
                {
                    // GetRank gives -1 when no push is active, so a hero is hit only when no push
                    // of rank 1 or higher is running. This keeps contact over several frames from
                    // dealing damage again until that push has ended.
                    if (h.StatusEffects.GetRank(StatusEffectType.Push) < 1)
                    {
                        LogicalStatusEffect push = LogicalStatusEffect.PushUp(StatusEffectRank.Harmful_Weak, KNOCK_BACK_SPEED, KNOCK_BACK_TIME);
                        h.StatusEffects.AddEffect(ref push);
                        h.ApplyDamage(DAMAGE);
                    }
                }
            }
        }
    }
}
