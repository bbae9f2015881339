using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.Levels;
using HeroesOfHat.Entity.Triggers;
using HeroesOfHat.Entity.Projectiles;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.StatusEffects;

namespace HeroesOfHat.Entity.Misc
{
    /// <summary>
    /// Trigger that knocks a hero upward, damages them and resets their hat when they enter.
    /// </summary>
    public class AccurateKillbox : Trigger, ITriggerTarget
    {
        static readonly float DAMAGE = 30f;
        static readonly float PUSHUP_VEL = 15f;
        static readonly float PUSHUP_TIME = .3f;
        /// <summary>
        /// Constructor for the killbox.
        /// Registers itself as its own trigger target.
        /// </summary>
        /// <param name="model">Model of collisionBox</param>
        /// <param name="position">world position of the modelAABB after undergoing a model transform</param>
        /// <param name="rotation">rotation of the collisionBox.</param>
        /// <param name="scale">Scale of the collisionBox.</param>
        /// <param name="manager">The level manager that holds this element.</param>
        public AccurateKillbox(Model model, Vector3 position, Quaternion rotation, Vector3 scale, WorldManager manager)
            : base(model, position, rotation, scale, manager)
        {
            this.AddLink(this);
        }

        /// <summary>
        /// Updates the trigger.
        /// </summary>
        /// <param name="gameTime">World Time</param>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
        /// <summary>
        /// OnTriggerEnter() is called when someone enters the killbox. Push the hero up, deal damage and reset his hat.
        /// </summary>
        /// <param name="trigger"></param>
        /// <param name="cause"></param>
        /// <param name="time"></param>
        public void OnTriggerEnter(Trigger trigger, WorldEntity cause, GameTime time)
        {
            Hero t = cause as Hero;
            if (t != null)
            {
                // Pushes the hero up at speed 15 for 0.3 seconds as a strong harmful effect.
                LogicalStatusEffect les = LogicalStatusEffect.PushUp(StatusEffectRank.Harmful_Strong, PUSHUP_VEL, PUSHUP_TIME);
                t.StatusEffects.AddEffect(ref les);
                t.ApplyDamage(DAMAGE);
                t.activeHat.ResetHat(true);
            }
        }

        /// <summary>
        /// OnTriggerExit() is called when someone exits the killbox. Nothing happens.
        /// </summary>
        /// <param name="trigger"></param>
        /// <param name="cause"></param>
        /// <param name="time"></param>
        public void OnTriggerExit(Trigger trigger, WorldEntity cause, GameTime time)
        {
        }

        public override void OnCollide(WorldEntity other, GameTime time)
        {
            if (other == null)
                return;
            Hero h = other as Hero;
            // Entry needs a Hero and a passing FixedCollisionTest, so a touch that fails the finer
            // test does nothing.
            if (h != null && WorldManager.FixedCollisionTest(this, h, time))
            {
                // onEnter runs only for a collider not yet tracked, so staying inside does not
                // repeat the push and damage.
                if (!colliders.ContainsKey(other))
                {
                    onEnter(this, other, time);
                }
                // Setting the count to 2 marks the hero as still inside for this frame.
                colliders[other] = 2;
            }
        }

        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            foreach (BasicEffect e in drawMesh.Effects)
            {
                e.EnableDefaultLighting();
                e.AmbientLightColor = new Vector3(0.33f, 0.33f, 0.33f);
                // Draws the collision mesh with the trigger's own transform, so the visible box
                // matches the hitbox.
                e.World = Transform;
                e.View = viewMatrix;
                e.Projection = projectionMatrix;
            }
            drawMesh.Draw();
        }
    }
}
