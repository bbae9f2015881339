using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.StatusEffects;
using HeroesOfHat.Levels;
using System.Diagnostics;

namespace HeroesOfHat.Entity.Characters
{
    /// <summary>
    /// Class encapsulates the specific taks of a character (an entity that can take, animate, and inflict damage).
    /// </summary>
    public abstract class Character : AnimatedWorldEntity
    {
        private Stopwatch dmgEffectFor;
        private float dmgTime = .44f;
        protected FacingDirection facing;

        /// <summary>
        /// Constructor for a non animated character.
        /// </summary>
        /// <param name="mod">Character model</param>
        /// <param name="pos">World initial position</param>
        /// <param name="rot">World initial rotation</param>
        /// <param name="scale">World initial scale</param>
        /// <param name="engine">Game engine</param>
        public Character(Model mod, Vector3 pos, Quaternion rot, Vector3 scale, WorldManager engine)
            : base(mod, pos, rot, scale, engine)
        {
            Facing = FacingDirection.Left;
            // The unanimated model starts rotated a quarter turn about Up, the same rotation
            // Enemy.Animate uses for facing left. This keeps it consistent with Facing = Left.
            Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver2);
            this.StatusEffects.IsEnabled = true;

            dmgEffectFor = new Stopwatch();
            ShowDamageEffect = false;
        }

        /// <summary>
        /// Constructor for an animated character.
        /// </summary>
        /// <param name="mod">Character model</param>
        /// <param name="pos">World initial position</param>
        /// <param name="rot">World initial rotation</param>
        /// <param name="scale">World initial scale</param>
        /// <param name="engine">Game engine</param>
        public Character(XNAnimation.SkinnedModel mod, Vector3 pos, Quaternion rot, Vector3 scale, WorldManager engine)
            : base(mod, pos, Quaternion.Identity, scale, engine)
        {
            Facing = FacingDirection.Left;
            this.StatusEffects.IsEnabled = true;

            dmgEffectFor = new Stopwatch();
            ShowDamageEffect = false;
        }

        /// <summary>
        /// Ends the damage effect once its time is up and applies the active status effects.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            if (ShowDamageEffect)
            {
                // Elapsed.Milliseconds is only the millisecond part of the elapsed time, from 0 to
                // 999. The 440 ms threshold still works because it is checked every frame well
                // before a full second passes.
                if (dmgEffectFor.Elapsed.Milliseconds >= (dmgTime*1000.0f))
                {
                    dmgEffectFor.Stop();
                    ShowDamageEffect = false;
                }
            }
            // Status effects run every frame, even while the damage flash is still active.
            StatusEffects.ApplyActiveEffects(gameTime);
        }

        public override void OnCollide(WorldEntity other, GameTime time)
        {
        }

        /// <summary>
        /// Applies damage to the character.
        /// </summary>
        /// <param name="damage">Amount of damage</param>
        public virtual void ApplyDamage(float damage)
        {
            // The flash restarts only when there is real damage and the character is still alive.
            // Health is reduced either way, so zero or negative damage changes Health without a
            // flash.
            if (damage > 0 && Health > 0)
            {
                ShowDamageEffect = true;
                dmgEffectFor.Reset();
                dmgEffectFor.Start();
            }
            Health -= damage;
        }

        /// <summary>
        /// Health
        /// </summary>
        public float Health { get; set; }

        /// <summary>
        /// Facing direction.
        /// </summary>
        public FacingDirection Facing
        {
            get
            {
                return facing;
            }
            set
            {
                facing = value;
            }
        }

        /// <summary>
        /// Character exclusive state  -
        /// States unique to characters of each class
        /// </summary>
        public virtual CharacterExclusiveState State { get; set; }

        /// <summary>
        /// This is true for dmgTime seconds after a hit that did damage. Update clears it.
        /// </summary>
        public bool ShowDamageEffect { get; set; }
    }
}
