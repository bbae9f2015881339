/*
 * Runs a chandelier that hangs as a Platform until a Hero's arrow or fireball, or an explosion
 * from a JesterJumpBomb, enters its trigger and switches it to the Free physics group. OnCollide
 * kills any Enemy it touches and, on a null collider, marks the landing and plays the crash sound.
 * Update then counts down RESET_TIME seconds. After that, Reset lifts it back as a Kinematic body
 * until it reaches its starting height, where it becomes a Platform again.
 */
using HeroesOfHat.Audio;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Characters.Enemies.ScriptedEnemies;
using HeroesOfHat.Entity.Projectiles;
using HeroesOfHat.Entity.Projectiles.Hero_Specific;
using HeroesOfHat.Entity.Triggers;
using HeroesOfHat.Levels;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HeroesOfHat.Entity.Platforms
{
    class Chandelier : WorldEntity, ITriggerTarget
    {
        /// <summary>
        /// Set by OnCollide on the first null-collider contact; while true, Update counts down
        /// toward Reset.
        /// </summary>
        private bool hitGround;
        private float timeBeforeReset;
        /// <summary>
        /// Target for the return trip; Update compares only its Y.
        /// </summary>
        private Vector3 originalPosition;
        private bool resetting;

        private static readonly float RESET_TIME = 4f;
        private static readonly float RETURN_SPEED = 5f;

        public Chandelier(Model model, Vector3 position, Quaternion rotation, Vector3 scale, WorldManager engine) :
            base(model, position, rotation, scale, engine)
        {
            this.originalPosition = position;
            this.timeBeforeReset = RESET_TIME;
            this.physicsGroup = PhysicsGroup.Platform;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (this.hitGround)
            {
                // Example: at a 1/60 s frame step the 4 s countdown reaches zero after about 240
                // updates.
                this.timeBeforeReset -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (this.timeBeforeReset <= 0)
                {
                    this.Reset();
                    return;
                }
            }
            else if (this.resetting && this.Position.Y >= originalPosition.Y)
            {
                // Once Y is back at or above the start height, zeroing velocity and restoring
                // Platform ends the lift.
                this.velocity = Vector3.Zero;
                this.resetting = false;
                this.physicsGroup = PhysicsGroup.Platform;
            }
        }

        private void Reset()
        {
            this.resetting = true;
            // A Kinematic body with a fixed upward velocity carries it back up; refilling the
            // timer gives the next fall a full RESET_TIME.
            this.physicsGroup = PhysicsGroup.Kinematic;
            this.velocity = Vector3.Up * RETURN_SPEED;
            this.timeBeforeReset = RESET_TIME;
            this.hitGround = false;
        }


        #region ITriggerTarget Members

        public void OnTriggerEnter(HeroesOfHat.Entity.Triggers.Trigger trigger, WorldEntity cause, GameTime time)
        {
            // Only three causes release it, each with a required owner: an Arrow or Fireball owned
            // by a Hero, or an Explosion owned by a JesterJumpBomb.
            if (cause is Arrow)
            {
                if (((Arrow)cause).Owner is Hero)
                {
                    this.physicsGroup = PhysicsGroup.Free;
                    return;
                }
            }
            else if (cause is Explosion)
            {
                if (((Explosion)cause).Owner is JesterJumpBomb)
                {
                    this.physicsGroup = PhysicsGroup.Free;
                    return;
                }
            }
            else if (cause is Fireball)
            {
                if (((Fireball)cause).Owner is Hero)
                {
                    this.physicsGroup = PhysicsGroup.Free;
                }
            }
        }

        public void OnTriggerExit(HeroesOfHat.Entity.Triggers.Trigger trigger, WorldEntity cause, GameTime time)
        {}
        #endregion

        // hit anything, no matter what
        public override void OnCollide(WorldEntity other, GameTime time)
        {
            //dragon only counts when his head hits it
            if (other is SimpleDragon)
            {
                // The collision is handed back to the dragon and the method returns, so dragon
                // contact neither lands the chandelier nor kills the dragon.
                other.OnCollide(this, time);
                return;
            }
            // A null other counts as landing; the hitGround check keeps the crash sound to one
            // play per fall.
            if (!this.hitGround && other == null)
            {
                this.hitGround = true;
                AudioManager.PlayCrashSound();
            }

            Enemy en = other as Enemy;
            if (en != null)
            {
                // Any Enemy touched gets negative health, whether the chandelier is falling,
                // rising or hanging.
                en.Health = -1f;
            }
        }

        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            ModelMesh mesh = this.model.Meshes["DrawMesh"];
            
            foreach (BasicEffect b in mesh.Effects)
            {
                b.EnableDefaultLighting();
                b.AmbientLightColor = new Vector3(0.33f, 0.33f, 0.33f);
                b.World = this.Transform;
                b.View = viewMatrix;
                b.Projection = projectionMatrix;
            }
            mesh.Draw();
        }


    }
}
