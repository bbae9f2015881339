/*
 * Provides an invisible attack volume in the trigger physics group that stays attached to its
 * owner. Init raises it to half the owner's height and stores its offset from the owner, each
 * Update puts it back at the owner's position plus that offset, and Draw does nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.StateManagement;
using HeroesOfHat.Entity;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Characters.Enemies;
using HeroesOfHat.Levels;
using HeroesOfHat.Entity.Platforms;
using HeroesOfHat.Users;
using Microsoft.Xna.Framework.Input;
using HeroesOfHat.VisualEffects;

namespace HeroesOfHat.Entity.Projectiles
{
    class MeleeAttack : Projectile
    {
        Vector3 offset;

        public MeleeAttack() : base() { }

        public override void Init(WorldEntity newOwner)
        {
            base.Init(newOwner);
            Position = new Vector3(Position.X, Position.Y + owner.Height * 0.5f, Position.Z);
            physicsGroup = PhysicsGroup.Trigger;

            // The offset is taken after the height raise, so it includes that vertical shift.
            offset = Position - owner.Position;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            Position = owner.Position + offset;
        }

        public override void OnCollide(WorldEntity other, GameTime time)
        {
            base.OnCollide(other, time);
        }

        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
        }
    }
}
