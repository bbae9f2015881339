/*
 * Defines an invisible, fixed enemy that acts only through collisions: when a hero touches it, the
 * hero is pushed upward and takes damage. Draw returns at once, so only its collision matters in
 * play.
 */
namespace HeroesOfHat.Entity.Characters.Enemies.ScriptedEnemies
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using HeroesOfHat.Entity.Projectiles;
    using HeroesOfHat.Entity.Platforms;
    using HeroesOfHat.Levels;
    using HeroesOfHat.Entity.Characters;
    using HeroesOfHat.StatusEffects;
    using HeroesOfHat.Utility;


    internal class Rejector : Enemy
    {
        private static readonly float DAMAGE = 50f;
        private static readonly float KNOCK_BACK_SPEED = 20f;
        private static readonly float KNOCK_BACK_TIME = .3f;

        public Rejector(Model model, Vector3 position, Quaternion rotation, Vector3 scale, WorldManager engine) : base(model, position, rotation, scale, engine)
        {
            physicsGroup = PhysicsGroup.Fixed;
        }

        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            // Invisible!
            return;
        }

        public override void OnCollide(WorldEntity other, GameTime time)
        {
            if (other is Hero)
            {
                Hero heroCheck = other as Hero;
                // A hero whose Push rank is already 1 or more is skipped. Otherwise the hero gets
                // a weak harmful push-up with speed 20 lasting 0.3 seconds, followed by 50 damage.
                if (heroCheck != null && heroCheck.StatusEffects.GetRank(StatusEffectType.Push) < 1)
                {
                    LogicalStatusEffect knockDown = LogicalStatusEffect.PushUp(StatusEffectRank.Harmful_Weak, KNOCK_BACK_SPEED, KNOCK_BACK_TIME);
                    heroCheck.StatusEffects.AddEffect(ref knockDown);
                    heroCheck.ApplyDamage(DAMAGE);
                }
            }
        }
    }
}
