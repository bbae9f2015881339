using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.StatusEffects;

namespace HeroesOfHat.Entity.Misc
{
    /// <summary>
    /// A KillBox that burns any character touching it.
    /// </summary>
    public class FireKillBox : KillBox
    {
        /// <summary>
        /// Construct a fire KillBox.
        /// </summary>
        /// <param name="model">3D Model</param>
        /// <param name="position">static world position</param>
        /// <param name="rotation">static world rotation</param>
        /// <param name="scale">static world scale</param>
        /// <param name="manager">WorldManager</param>
        public FireKillBox(Model model, Vector3 position, Quaternion rotation, Vector3 scale, HeroesOfHat.Levels.WorldManager manager)
            : base(model, position, rotation, scale, manager) 
        {
            // Trigger group lets characters pass through while OnCollide still fires.
            this.physicsGroup = PhysicsGroup.Trigger;

        }

        public override void Update(GameTime gameTime)
        {
            
            //Call base to update attached physics component.
            base.Update(gameTime);

        }

        public override void OnCollide(WorldEntity other, GameTime time)
        {
            Character character = other as Character;
            if (character != null)
            {

                // Damage is a flat 1 per collision callback, so the total damage grows with the
                // time spent in contact and the rate at which collisions are reported.
                character.ApplyDamage(1f);
            }



        }

        /// <summary>
        /// Intentionally draws nothing; the box is an invisible hazard volume.
        /// </summary>
        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
        }
    }
}
