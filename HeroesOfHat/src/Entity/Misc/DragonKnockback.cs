/*
 * An invisible trigger volume rides 4 units above a dragon and shoves heroes sideways away from
 * it, dealing 1 damage on each collision call while active. The constructor links the trigger to
 * itself, registers it with the manager and starts it active. Update copies the dragon's position
 * and rotation before running the base trigger update.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using HeroesOfHat.Levels;
using HeroesOfHat.Entity.Triggers;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.StatusEffects;
using HeroesOfHat.Entity.Characters.Enemies;
using static HeroesOfHat.Utility.HoHConstants;

namespace HeroesOfHat.Entity.Misc
{
    public class DragonKnockback : Trigger, ITriggerTarget
    {
        protected static readonly float KNOCK_BACK_SPEED = 8f;
        /// <summary>
        /// Seconds the knockback status effect lasts.
        /// </summary>
        protected static readonly float KNOCK_BACK_TIME = 0.6f;
        /// <summary>
        /// When false, collisions do nothing, but the volume still follows the dragon.
        /// </summary>
        public bool Active;

        private Dragon dragon;
        public DragonKnockback(Model model, Vector3 position, Quaternion rotation, Vector3 scale, WorldManager manager, Dragon dragon) : base(model, position, rotation, scale, manager)
        {
            this.dragon = dragon;
            // Makes this object its own ITriggerTarget, which is why the empty enter and exit
            // handlers exist.
            this.AddLink(this);
            physicsGroup = PhysicsGroup.Trigger;
            manager.AddEntity(this);
            Active = true;
        }

        public override void Update(GameTime gameTime)
        {
            Position = dragon.Position + new Vector3(0, 4f, 0);
            Rotation = dragon.Rotation;
            base.Update(gameTime);
        }

        public override void OnCollide(WorldEntity other, GameTime time)
        {
            if (Active)
            {
                Hero hero = other as Hero;

                // Heroes whose Push resistance is Heroic_Puzzle rank or higher are immune to both
                // the push and the damage.
                if (hero != null && hero.StatusEffects.GetRank(StatusEffectType.Push) < (int)StatusEffectRank.Heroic_Puzzle)
                {
                    // Pushes away along X. With the trigger at X=10, a hero at X=12 gets +8 and a
                    // hero at X=8 gets −8; equal X values give −8.
                    float pushback = (Position.X < hero.Position.X) ? KNOCK_BACK_SPEED : -KNOCK_BACK_SPEED;
                    var status_effect = LogicalStatusEffect.KnockBack(StatusEffectRank.Harmful_Villanous, pushback, KNOCK_BACK_TIME);
                    hero.StatusEffects.AddEffect(ref status_effect);
                    hero.ApplyDamage(1f);
                }
            }
        }

        public void OnTriggerEnter(Trigger trig, WorldEntity cause, GameTime time)
        {

        }

        public void OnTriggerExit(Trigger trig, WorldEntity cause, GameTime time)
        {

        }

        /// <summary>
        /// Left empty, so the volume is never rendered.
        /// </summary>
        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {

        }
    }
}
