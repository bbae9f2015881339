using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Triggers;
using HeroesOfHat.Entity.Characters.Enemies;
using HeroesOfHat.Entity.Characters.Enemies.ScriptedEnemies;
using HeroesOfHat.Entity.Projectiles;
using HeroesOfHat.Levels;
using HeroesOfHat.StatusEffects;

namespace HeroesOfHat.Entity.Misc
{
    /// <summary>
    /// A damaging Trigger zone emitted by the Dragon Boss.
    /// </summary>
    public class DragonBreath : Trigger, ITriggerTarget
    {
        private List<heroObjects> heroesInFire;
        private Dragon dragon;
        private int IDmg;
        private int DotDmg;
        private double DotPeriod;
        
        //For spawning fires.
        private int millisBetweenFireballs;
        private int millisSinceLastFireball;

        public Vector3 pos;

        /// <summary>
        /// Left end of flame
        /// </summary>
        private Vector3 left; public Vector3 Left { get { return this.left; } }
        /// <summary>
        /// right end of flame
        /// </summary>
        private Vector3 right; public Vector3 Right { get { return this.right; } }

        public bool active;
        public bool doDamage;

        //For reworking directions;
        /// <summary>
        /// Radians in the X,Y,Z direction!
        /// </summary>
        private Vector3 radiansFromAxis = Vector3.Zero;
        private Vector3 degreesFromAxis = Vector3.Zero;

        /// <summary>
        /// Construct a dragon breath trigger.
        /// </summary>
        /// <param name="model">Fire Model</param>
        /// <param name="position">Static world position</param>
        /// <param name="rotation">Static world rotation</param>
        /// <param name="scale">Static world scale</param>
        /// <param name="manager">WorldManager</param>
        /// <param name="initialDamage">
        ///     The amount of damage taken when entering the trigger.
        ///     Will not repeat.
        /// </param>
        /// <param name="dotDamage">
        ///     The amount of damage taken every secondsBetweenApplications seconds spent
        ///     in this trigger. 
        /// </param>
        /// <param name="secondsBetweenApplications">
        ///     The number of seconds between applications of the dotDamage.
        /// </param>
        /// <param name="dragon">The dragon breathing this fire</param>
        public DragonBreath(Model model, Vector3 position, Quaternion rotation, Vector3 scale, HeroesOfHat.Levels.WorldManager manager, int initialDamage, int dotDamage, double secondsBetweenApplications, Dragon dragon)
            : base(model, position, rotation, scale, manager)
        {
            this.dragon = dragon;
            // The breath is its own trigger target, so its own OnTriggerEnter and OnTriggerExit
            // receive the enter and exit events.
            this.AddLink(this);
            this.heroesInFire = new List<heroObjects>();
            this.IDmg = initialDamage;
            this.DotDmg = dotDamage;
            this.DotPeriod = secondsBetweenApplications;
            this.physicsGroup = PhysicsGroup.Trigger;

            // Registers itself with the manager on construction; callers must not add it again.
            manager.AddEntity(this);

            // Starts off. Heroes are tracked only while active, and damaged only when doDamage is
            // also set.
            this.active = false;
            this.doDamage = false;

            //No particles initially.
            this.millisBetweenFireballs = 500;
            this.millisSinceLastFireball = 0;
        }
        
        public override void Update(GameTime gameTime)
        {
            Place();    // Relocates the trigger relative to the dragon's head.

            if (active)
            {
                //Check for spawn fire particles delay.
                millisSinceLastFireball += gameTime.ElapsedGameTime.Milliseconds;
                // The leftover time is dropped on reset, so with 500 ms and 16 ms frames a
                // fireball spawns every 512 ms rather than every 500 ms.
                if (this.millisBetweenFireballs - millisSinceLastFireball <= 0)
                {
                    millisSinceLastFireball = 0;
                    SpawnFireBall(gameTime);
                }
                

                if(doDamage)
                {
                    for (int c = 0; c < heroesInFire.Count; c++)
                    {
                        // Each hero keeps its own tick timer. With DotPeriod 0.5 s and 16 ms
                        // frames, damage lands on the 32nd frame (0.512 s).
                        this.heroesInFire[c].timeSinceLastTick += gameTime.ElapsedGameTime.Milliseconds / 1000.0;
                        if (DotPeriod - heroesInFire[c].timeSinceLastTick <= 0)
                        {
                            heroesInFire[c].timeSinceLastTick = 0;
                            this.heroesInFire[c].h.ApplyDamage(DotDmg);
                        }
                    }
                    
                }
            }
            else // If it's turned off, clear out its list so heroes don't have to waste cycles in the next enter.
            {
                // Clearing while inactive means heroes already standing in the fire count as new
                // entries once it reactivates.
                heroesInFire.Clear();
            }


            base.Update(gameTime);
        }

        public void OnTriggerEnter( HeroesOfHat.Entity.Triggers.Trigger trig, WorldEntity cause, GameTime time)
        {
            //Hit a character
            Hero h = cause as Hero;
            if (h != null && this.active)
            {
                // A duplicate entry would double the damage over time, so a hero is added at most
                // once.
                if (!ContainsHero(cause))
                {
                    heroObjects hu = new heroObjects();
                    hu.h = h;
                    hu.timeSinceLastTick = 0.0;
                    heroesInFire.Add(hu);
                }

                if (doDamage)
                {
                    // Initial damage applies on every entry while doDamage is set, even when the
                    // hero is already listed.
                    h.ApplyDamage(IDmg);
                }
   
            }



        }

        public void OnTriggerExit(HeroesOfHat.Entity.Triggers.Trigger trig, WorldEntity cause, GameTime time)
        {
            //Left a character
            if (cause is Hero && this.active == true)
            {
                //if they left, they can retake damage on reentry.
                this.remove(cause);
            }
        }

        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
        }


        //Hero collection management subroutines.
        public bool ContainsHero(WorldEntity cause) // Contains
        {
            foreach (heroObjects h in heroesInFire)
            {
                // The cast is safe in both helpers only because their callers pass Heroes; any
                // other WorldEntity throws InvalidCastException.
                if (h.h == (Hero)cause)
                {
                    return true;
                }
            }
            return false;
        }

        public void remove(WorldEntity cause)
        {
            foreach (heroObjects h in heroesInFire)
            {
                if (h.h == (Hero)cause)
                {
                    // Removing inside foreach is valid only because the loop breaks right after.
                    heroesInFire.Remove(h);
                    break;
                }
            }
        }

        //Used to relocate the trigger to its proper position every update cycle relative to the model.
        public void Place()
        {
            Vector3 scale;
            Vector3 translation;
            Quaternion rotateF;             //Gets facing direction.

            //World matrix for the dragon head.
            Matrix boneTransform = dragon.DAC.animationController.GetBoneAbsoluteTransform("TopHeadPoint");
            //This is used for x,y,z positioning and rotation for the overall character.
            Matrix dragonHeadTransform =
                Matrix.CreateScale(1) *
                boneTransform *
                Matrix.CreateFromQuaternion(this.dragon.Rotation) * 
                Matrix.CreateRotationY(180 * (float)Math.PI / 180.0f) * 
                Matrix.CreateTranslation(this.dragon.Position);

            //Get up facing vector.
            boneTransform.Decompose(out scale, out rotateF, out translation);
            if (dragon.Facing == FacingDirection.Left)
            {
                // Both facings mirror the bone rotation's X component. Right facing also adds a
                // 180° Y turn and re-decomposes.
                rotateF.X = rotateF.X * -1;
            }
            else if (dragon.Facing == FacingDirection.Right)
            {
                rotateF.X = rotateF.X * -1;
                boneTransform = Matrix.CreateFromQuaternion(rotateF) * Matrix.CreateRotationY(180 * (float)Math.PI / 180.0f);
                boneTransform.Decompose(out scale, out rotateF, out translation);
            }

            this.Rotation = rotateF;

            // Left and right are the ends of the flame's length at half height in head space.
            // Position is set to the right end.
            this.left = Vector3.Transform(new Vector3(this.Length / 2, this.Height / 2, 0), dragonHeadTransform);
            this.right = Vector3.Transform(new Vector3(-this.Length / 2, this.Height / 2, 0), dragonHeadTransform);

            this.Position = this.right;
        }

        /// <summary>
        /// Fireballs spawn at the BottomLip bone and travel along the Left-to-Right axis of the
        /// flame, so Place must run first.
        /// </summary>
        private void SpawnFireBall(GameTime gameTime)
        {
            //World matrix for the dragon head.
            Matrix boneTransform = dragon.DAC.animationController.GetBoneAbsoluteTransform("BottomLip");
            //This is used for x,y,z positioning and rotation for the overall character.
            Matrix dragonHeadTransform =
                Matrix.CreateScale(1) *
                boneTransform *
                Matrix.CreateFromQuaternion(this.dragon.Rotation) *
                Matrix.CreateRotationY(180 * (float)Math.PI / 180.0f) *
                Matrix.CreateTranslation(this.dragon.Position);

            Vector3 realMouthLocation = Vector3.Transform(Vector3.Zero, dragonHeadTransform);

            Quaternion rotateF;
            if (dragon.Facing == FacingDirection.Left)
            {
                rotateF = Quaternion.CreateFromAxisAngle(Vector3.Up, -(float)(System.Math.PI / 2.0f));
            }
            else
            {
                rotateF = Quaternion.CreateFromAxisAngle(Vector3.Up, (float)(System.Math.PI / 2.0f));
            }

            Vector3 dir;
            // Both branches compute the same direction.
            if (dragon.Facing == FacingDirection.Right)
            {
                dir = Vector3.Normalize(new Vector3(
                    Right.X - Left.X,
                    Right.Y - Left.Y,
                    Right.Z - Left.Z));
            }
            else
            {
                dir = Vector3.Normalize(new Vector3(
                    Right.X - Left.X,
                    Right.Y - Left.Y,
                    Right.Z - Left.Z));
            }

            //Spawn in the fireball.
            Fireball fi = (Fireball)WorldManager.FireballPool.Acquire(
                    realMouthLocation,
                    rotateF,
                    Vector3.One,
                    this,
                    dir,
                    0.2f,       //Lifetime time.
                    gameTime
                    );
            // Speed is 16 times the unit direction. Zero damage and no status effects are passed.
            fi.SetValues(0, 16 * dir, new LogicalStatusEffect[] { });

            WorldManager.AddEntity(fi);
        }
    }
}
