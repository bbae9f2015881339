/*
 * A platform that spins about the world up axis; it starts in the fixed physics group, so movers
 * collide with it as a fixed surface.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.Levels;

namespace HeroesOfHat.Entity.Platforms
{
    class PlatformRotate : Platform
    {
        float rOffset;

        public PlatformRotate(Model model, Vector3 pos, Quaternion rot, Vector3 scl, WorldManager engine, Vector3 velocity, Vector3 endPosition) : 
            base(model, pos, rot, scl, engine)
        {
            //Have it be fixed initially.
            this.physicsGroup = PhysicsGroup.Fixed;

            rOffset = 0;
        }

        public override void Update(GameTime gameTime)
        {
            // The angle grows by 0.03 radians per call whatever the elapsed time, so one full turn
            // takes about 210 calls (2π / 0.03 ≈ 209).
            rOffset += 0.03f;
            this.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, rOffset);
        }
    }
}
