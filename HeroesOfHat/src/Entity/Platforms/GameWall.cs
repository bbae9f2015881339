/*
 * A Platform variant placed in the Fixed physics group. It skips Platform's spinner update and
 * draws nothing, and its one behavior is that OnTriggerEnter sets its X velocity to 2.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.Levels;
using HeroesOfHat.Entity.Triggers;

namespace HeroesOfHat.Entity.Platforms
{
    sealed class GameWall 
        : Platform
    {
        public GameWall(Model model, Vector3 position, Quaternion rotation, Vector3 scale, WorldManager engine)
            : base(model, position, rotation, scale, engine)
        {
            // Runs after the Platform constructor, so it replaces the Platform group set there
            // with Fixed.
            physicsGroup = PhysicsGroup.Fixed;
            IsGrounded = true;
        }

        public override void Update(GameTime gameTime)
        {
        }

        public override void OnCollide(WorldEntity other, GameTime time)
        {

        }

        public void OnTriggerEnter(Trigger trig, WorldEntity cause, GameTime time)
        {
            // Only X changes, so any existing Y or Z velocity is kept.
            this.velocity.X = 2f;
        }

        public void OnTriggerExit(Trigger trig, WorldEntity cause, GameTime time)
        {
        }

        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
        }
    }
}
