/*
 * Platform that keeps the velocity it was built with. Once it has travelled farther from its start
 * than the end point lies, it is moved straight back to the start.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Levels;
using HeroesOfHat.Utility;

namespace HeroesOfHat.Entity.Platforms
{
    class PlatformReset : Platform
    {
        public Vector3 PlatformVelocity { get; set; }
        float maxDistance;
        Vector3 startPosition;

        public PlatformReset(Model model, Vector3 pos, Quaternion rot, Vector3 scl,
            WorldManager engine, Vector3 velocity, Vector3 endPosition)
            : base(model, pos, rot, scl, engine)
        {
            physicsGroup = PhysicsGroup.Platform;
            PlatformVelocity = velocity;

            startPosition = pos;
            // Stored squared and compared with a squared distance in Update. A start of (0,0,0)
            // and an end of (10,0,0) give 100, so at x = 10.5 (110.25) the platform jumps back.
            maxDistance = (pos - endPosition).LengthSquared();
            
            this.velocity = velocity;
        }

        public override void Update(GameTime gameTime)
        {
                if ((Position - startPosition).LengthSquared() > maxDistance)
                {
                    WorldManager.moveEntity(this, startPosition);
                }
        }

    }
}
