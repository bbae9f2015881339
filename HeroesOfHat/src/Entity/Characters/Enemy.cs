using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using HeroesOfHat.Scenes;
using HeroesOfHat.Levels;
using HeroesOfHat.Entity.Triggers;

namespace HeroesOfHat.Entity.Characters
{
    /// <summary>
    /// Class that encapsultes enemy-specific data and methods.
    /// </summary>
    public class Enemy : Character, ITriggerTarget
    {
        private static readonly Quaternion FlipRotation = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.Pi);

        protected static Random random = new Random();
        private GamePlayScene level;

        public Vector3 StartingPosition;

        //animation controllers
        public RigidAnimationController rac;
        protected Vector2 movement;

        public EnemyState enemyState;
        protected float enemyCooldownTime; //remaining time the enemy waits before doing something else.
        public EnemyAnimationController eac;
        protected float enemyChargeUpTime;

        /// <summary>
        /// Constructor for an enemy with an un-animated model.
        /// </summary>
        /// <param name="model">Model with no animation</param>
        /// <param name="position">Initial position</param>
        /// <param name="rotation">Initial rotation</param>
        /// <param name="scale">Initial scale</param>
        /// <param name="engine">game engine</param>
        public Enemy(Model model, Vector3 position, Quaternion rotation, Vector3 scale, WorldManager engine)
            : base(model, position, rotation, scale, engine)
        {
            enemyCooldownTime = 0;

            level = engine.level;
            Health = 25;

            enemyState = EnemyState.Default;
            StartingPosition = position;
            // Every enemy built with a model registers itself in the shared enemy list at
            // construction.
            WorldManager.enemies.Add(this);
            rac = new RigidAnimationController(model);            
        }

        /// <summary>
        /// Constructor for an enemy with an animated model.
        /// </summary>
        /// <param name="model">Model with animation</param>
        /// <param name="position">Initial position</param>
        /// <param name="rotation">Initial rotation</param>
        /// <param name="scale">Initial scale</param>
        /// <param name="engine">game engine</param>
        public Enemy(XNAnimation.SkinnedModel model, Vector3 position, Quaternion rotation, Vector3 scale, WorldManager engine)
            : base(model, position, rotation, scale, engine)
        {
            // With a null engine the skinned enemy is not registered and its level, Health and
            // StartingPosition are left unset.
            if (engine != null)
            {
                level = engine.level;
                Health = 25;

                StartingPosition = position;
                WorldManager.enemies.Add(this);
            }
        }

        /// <summary>
        /// Updates the enemy's animation and monitors state changes in enemyState
        /// </summary>
        /// <param name="gameTime">Game time</param>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            Animate(gameTime);

            // The state becomes Dead before HandleDeath runs, so death is handled only once even
            // while Health stays at or below zero.
            if (enemyState != EnemyState.Dead && Health <= 0)
            {
                enemyState = EnemyState.Dead;
                HandleDeath();
            }
        }

        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            if (eac != null)
            {
                eac.Draw(viewMatrix, projectionMatrix);
            }
        }


        /// <summary>
        /// Health is not restored here, so subclasses must reset it themselves, as Snail does.
        /// </summary>
        public virtual void Respawn()
        {
            enemyState = EnemyState.Default;
            IsDead = false;

            velocity = Vector3.Zero;
            this.StatusEffects.ClearAllStatusEffects(false);
        }

        protected virtual void Animate(GameTime gameTime)
        {
            //flip the model around when changing direction
            if (velocity.X < 0 && Facing != FacingDirection.Left)
            {
                Facing = FacingDirection.Left;
                Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver2);
            }
            else if (velocity.X > 0 && facing != FacingDirection.Right)
            {
                Facing = FacingDirection.Right;
                Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, -MathHelper.PiOver2);
            }

            if (eac != null)
            {
                //set animation state to idle when not moving.
                if (velocity.X == 0.0f && velocity.Z == 0.0f && IsGrounded)
                {
                    if (eac.animationState == EnemyAnimationState.Run && eac.animationState != EnemyAnimationState.SwordAttack && eac.animationState != EnemyAnimationState.BowShot && eac.animationState != EnemyAnimationState.Toss)
                    {
                        eac.crossFadeToClip(EnemyAnimationState.Idle);
                    }
                }
                //set animation state to running when moving.
                else if (eac.animationState == EnemyAnimationState.Idle && eac.animationState != EnemyAnimationState.SwordAttack && eac.animationState != EnemyAnimationState.Run)
                {
                    eac.crossFadeToClip(EnemyAnimationState.Run);
                }
            }

            if (eac != null)
            {
                eac.Update(gameTime);
            }
        }


        #region ITriggerTarget Implementation

        public void OnTriggerEnter(Trigger trig, WorldEntity cause, GameTime time)
        {
            // Only heroes entering the linked trigger add this enemy to the world.
            if (cause is Hero)
            {
                level.WorldManager.AddEntity(this);
            }
        }

        public void OnTriggerExit(Trigger trig, WorldEntity cause, GameTime time)
        {
        }

        #endregion

        protected virtual void HandleDeath()
        {
        }

        #region helper functions

        /// <summary>
        /// Helper function that finds the closest player from the player list
        /// </summary>
        /// <returns></returns>
        protected Hero FindClosestHero()
        {
            float aux;
            float smallestDistance = float.MaxValue;
            Hero auxCh = null;

            foreach (Hero ch in WorldManager.level.Heroes)
            {
                // Squared distances give the same order as true distances.
                aux = Vector3.DistanceSquared(ch.Position, this.Position); //using squared to avoid a lot of pointless processing
                if (aux < smallestDistance)
                {
                    smallestDistance = aux;
                    auxCh = ch;
                }
            }

            return auxCh;
        }

        /// <summary>
        /// Returns the position of the closest hero.
        /// </summary>
        /// <returns></returns>
        protected Vector3 FindClosestHeroPosition()
        {
            return FindClosestHero().Position;
        }

        /// <summary>
        /// Returns the position of the closest hero, and assings the hero it is calculating to, to the variable hero.
        /// </summary>
        /// <param name="hero">Hero it is calculating to.</param>
        /// <returns></returns>
        protected Vector3 FindClosestHeroPosition(out Hero hero)
        {
            hero = FindClosestHero();
            return hero.Position;
        }

        /// <summary>
        /// Returns the distance to the closest hero.
        /// </summary>
        /// <returns></returns>
        protected float FindDistanceToClosestHero()
        {
            return Vector3.Distance(FindClosestHero().Position, Position);
        }

        /// <summary>
        /// Returns the distance to the closest hero, and assings the hero it is calculating to, to the variable hero.
        /// </summary>
        /// <param name="hero">Hero it is calculating to.</param>
        /// <returns></returns>
        protected float FindDistanceToClosestHero(out Hero hero)
        {
            hero = FindClosestHero();
            return Vector3.Distance(hero.Position, Position);
        }

        /// <summary>
        /// Returns a Vector3 with the distance in all axis to the closest entity.
        /// </summary>
        /// <returns></returns>
        protected Vector3 FindAxisDistanceToClosestHero()
        {
            Vector3 heroPosition = FindClosestHeroPosition();
            return new Vector3(
                    Math.Abs(Position.X - heroPosition.X),
                    Math.Abs(Position.Y - heroPosition.Y),
                    Math.Abs(Position.Z - heroPosition.Z)
                );
        }

        /// <summary>
        /// Returns a Vector3 with the distance in all axis to the closest entity, and assings the hero it is calculating to, to the variable hero.
        /// </summary>
        /// <param name="hero">Hero it is calculating to.</param>
        /// <returns></returns>
        protected Vector3 FindAxisDistanceToClosestHero(out Hero hero)
        {
            hero = FindClosestHero();
            Vector3 heroPosition = hero.Position;
            return new Vector3(
                    Math.Abs(Position.X - heroPosition.X),
                    Math.Abs(Position.Y - heroPosition.Y),
                    Math.Abs(Position.Z - heroPosition.Z)
                );
        }

        /// <summary>
        /// Returns a random hero from the list of heroes.
        /// </summary>
        /// <returns></returns>
        protected Hero FindRandomHero()
        {
            // Throws if the hero list is empty, because Next(0) returns 0 and the list indexer is
            // then out of range.
            int aux = random.Next(WorldManager.level.Heroes.Count);
            return WorldManager.level.Heroes[aux];
        }

        /// <summary>
        /// Returns the position of a random hero from the list of heroes.
        /// </summary>
        /// <returns></returns>
        protected Vector3 FindRandomHeroPosition()
        {
            return FindRandomHero().Position;
        }

        /// <summary>
        /// Returns the position of a random hero from the list of heroes, and assings the hero it is calculating to, to the variable hero.
        /// </summary>
        /// <param name="hero">Hero it is calculating to.</param>
        /// <returns></returns>
        protected Vector3 FindRandomHeroPosition(out Hero hero)
        {
            hero = FindRandomHero();
            return hero.Position;
        }

        /// <summary>
        /// Checks if any hero is at a distance equal or lesser than the one given.
        /// </summary>
        /// <param name="distance">distance used to calculate</param>
        /// <returns></returns>
        protected bool IsAHeroInRange(float distance)
        {
            // Compares squared values, so a range of 2 matches heroes within a squared distance of
            // 4. A negative range squares to positive and behaves like its absolute value.
            float sqrDistance = distance * distance;
            float auxDistance;

            foreach (Hero hero in WorldManager.level.Heroes)
            {
                auxDistance = Vector3.DistanceSquared(hero.Position, this.Position); //using squared to avoid a lot of pointless processing
                if (auxDistance <= sqrDistance)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks if any hero is at a distance equal or lesser than the one given. If some where in range, the first hero found in range is passed as an OUT parameter.
        /// </summary>
        /// <param name="distance">Distance to be checked.</param>
        /// <param name="hero">First hero instance found in range.</param>
        /// <returns></returns>
        protected bool IsAHeroInRange(float distance, out Hero hero)
        {
            float sqrDistance = distance * distance;
            float auxDistance;

            foreach (Hero heroAux in WorldManager.level.Heroes)
            {
                auxDistance = Vector3.DistanceSquared(heroAux.Position, this.Position); //using squared to avoid a lot of pointless processing
                if (auxDistance <= sqrDistance)
                {
                    hero = heroAux;
                    return true;
                }
            }
            hero = null;
            return false;
        }

        /// <summary>
        /// Checks if any hero is at a distance equal or lesser than the one given. If some where in range, the first hero found in range is passed as an OUT parameter.
        /// </summary>
        /// <param name="distance">Distance to be checked.</param>
        /// <param name="hero">First hero instance found in range.</param>
        /// <returns></returns>
        protected bool IsAHeroInRange(float distance, out Hero hero, out float actualDistance)
        {
            float sqrDistance = distance * distance;
            float auxDistance;

            foreach (Hero heroAux in WorldManager.level.Heroes)
            {
                auxDistance = Vector3.DistanceSquared(heroAux.Position, this.Position); //using squared to avoid a lot of pointless processing
                if (auxDistance <= sqrDistance)
                {
                    hero = heroAux;
                    // A square root is taken only for the hero that is returned. NaN marks "none
                    // in range".
                    actualDistance = (float)Math.Sqrt(auxDistance);
                    return true;
                }
            }
            hero = null;
            actualDistance = float.NaN;
            return false;
        }

        /// <summary>
        /// Checks if a hero is at a distance equal or lesser than the one given. If some where in range, the instance of the hero passed is used.
        /// </summary>
        /// <param name="distance">Distance to be checked.</param>
        /// <param name="hero">Instance of the hero checked.</param>
        /// <returns></returns>
        protected bool IsThisHeroInRange(Hero hero, float distance)
        {
            if (Vector3.DistanceSquared(hero.Position, this.Position) <= distance*distance)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Returns a direction towards the closest hero from enemy (for movement)
        /// </summary>
        /// <param name="e">Enemy whose facing is updated</param>
        /// <returns></returns>
        protected Vector2 GetMovementVector(Enemy e)
        {
            Hero hero;
            // Returns Vector2.Zero when there is no hero. If the hero sits at the same X and Z,
            // Normalize yields NaN components.
            hero = FindClosestHero();
            Vector2 movement;

            if (hero != null)
            {
                Vector3 heroPos = hero.Position;

                // The direction uses the X/Z plane, so height difference is ignored.
                movement = Vector2.Normalize(new Vector2(heroPos.X - this.Position.X, heroPos.Z - this.Position.Z));
                if (movement.X > 0)
                {
                    e.Facing = FacingDirection.Right;
                }
                else
                {
                    e.Facing = FacingDirection.Left;
                }
            }
            else
            {
                return Vector2.Zero;
            }

            return movement;
        }

        /// <summary>
        /// Finds a new waiting time.
        /// </summary>
        /// <param name="min">Minimum amount of seconds</param>
        /// <param name="max">Maximum amount of seconds</param>
        /// <returns></returns>
        protected float ChooseNewInterval(float min, float max)
        {
            // The result is uniform in [min, max). For example, min 1 and max 3 gives a value from
            // 1 up to but not including 3.
            return (float)random.NextDouble() * (max - min) + min;
        }
        #endregion
    }
}
