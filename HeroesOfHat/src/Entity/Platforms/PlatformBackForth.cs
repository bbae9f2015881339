/*
 * Moves a platform back and forth between two points. It reverses its velocity whenever it has
 * gone farther from its current start point than the original start-to-end distance.
 */
namespace HeroesOfHat.Entity.Platforms
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using HeroesOfHat.Levels;

    internal class PlatformBackForth : Platform
    { 
        private Vector3 startPosition;
        private Vector3 endPosition;

        public Vector3 PlatformVelocity { get; set; }
        public float MaxDistanceSquared { get; set; }

        public PlatformBackForth(Model model, Vector3 pos, Quaternion rot, Vector3 scl, WorldManager engine, Vector3 velocity, Vector3 endPosition)
            : base(model, pos, rot, scl, engine)
        {
            this.physicsGroup = PhysicsGroup.Platform;
            this.PlatformVelocity = velocity;
            this.startPosition = pos;
            this.endPosition = endPosition;
            MaxDistanceSquared = (Position - endPosition).LengthSquared();
            this.velocity = velocity;
        }

        public override void Update(GameTime gameTime)
        {
            // MaxDistanceSquared is fixed at construction, and each swap makes the old end the new
            // start, so one limit serves both directions. For example, start (0,0,0) and end
            // (10,0,0) give 100, and a position at x=10.2 (104.04) triggers the swap. Only the
            // inherited velocity flips; PlatformVelocity keeps the constructor value.
            if ((startPosition - Position).LengthSquared() > MaxDistanceSquared)
            {
                Vector3 tempSwitch = startPosition;
                startPosition = endPosition;
                endPosition = tempSwitch;
                velocity = -velocity;
            }
            base.Update(gameTime);
        }
    }
}
