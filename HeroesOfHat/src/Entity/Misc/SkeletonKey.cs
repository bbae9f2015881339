/*
 * Moves a key that, on reaching an unclaimed key zone, claims it and glides into it, and that a
 * reset switch can send back. Entering a KeyZoneTrigger marks the zone unlocked and switches the
 * key to kinematic motion. Update then steers the key toward the zone at speed 3 until it is
 * within 0.15, when it stops and turns free again. Status effects apply only while the key is not
 * gliding.
 */
namespace HeroesOfHat.Entity.Misc
{
    using System;
    using HeroesOfHat.Entity.Triggers;
    using HeroesOfHat.Levels;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public class SkeletonKey : WorldEntity, ITriggerTarget
    {
        private Vector3 originationLocation;
        /// <summary>
        /// True while gliding toward locklocation; status effects are paused during that time.
        /// </summary>
        private bool unlocking;
        private Vector3 locklocation;

        /// <summary>
        ///     Constructor
        /// </summary>
        public SkeletonKey(Model model, Vector3 position, Quaternion rotation, Vector3 scale, WorldManager manager)
            : base(model, position, rotation, scale, manager)
        {
            this.StatusEffects.IsEnabled = true;
            this.physicsGroup = PhysicsGroup.Free;
            this.originationLocation = position;
            unlocking = false;
            locklocation = Vector3.Zero;
        }

        public override void Update(GameTime gameTime)
        {
            if(unlocking)
            {
                // Stops within 0.15 of the lock rather than at the exact point, because a
                // fixed-speed step rarely lands exactly on it.
                if(Vector3.Distance(locklocation, this.Position) < 0.15f) // aka, the object is basically on the location
                {
                    velocity = Vector3.Zero;
                    physicsGroup = PhysicsGroup.Free;
                    unlocking = false;
                }
                else
                {
                    // The direction is recomputed each frame. For example, from (0,0,0) toward
                    // (3,4,0), the unit vector (0.6,0.8,0) gives a velocity of (1.8,2.4,0).
                    velocity = Vector3.Normalize(locklocation - this.Position) * 3;
                }
            }
            else
            {
                this.StatusEffects.ApplyActiveEffects(gameTime);
            }
            

            base.Update(gameTime);
        }

        public override void OnCollide(WorldEntity other, GameTime time)
        {
            // Touching a locked door makes the door free-moving.
            if(other is LockedDoor)
            {
                ( ( LockedDoor ) other ).physicsGroup = PhysicsGroup.Free;
            }
        }

        public void OnTriggerEnter(Trigger trigger, WorldEntity cause, GameTime time)
        {
            if(trigger is KeyResetSwitch)
            {
                WorldManager.moveEntity(this, ( ( KeyResetSwitch ) trigger ).ResetPosition);
                // Clears velocity so the key does not carry its old motion after the move.
                velocity = Vector3.Zero;
            }
            else if(trigger is KeyZoneTrigger)
            {
                KeyZoneTrigger k = trigger as KeyZoneTrigger;
                // Only the first key claims a zone; later keys entering an unlocked zone are
                // ignored.
                if(!k.Unlocked)
                {
                    unlocking = true;
                    k.Unlocked = true;
                    this.physicsGroup = PhysicsGroup.Kinematic;
                    this.velocity = Vector3.Normalize(trigger.Position - this.Position) * 3;
                    locklocation = k.Position;
                    
                }
            }
        }

        public void OnTriggerExit(Trigger trigger, WorldEntity cause, GameTime time)
        {
        }

        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            // Only the mesh named DrawMesh is drawn; any other meshes are skipped.
            ModelMesh mesh = this.model.Meshes["DrawMesh"];

            foreach (BasicEffect e in mesh.Effects)
            {
                e.EnableDefaultLighting();

                // Set after EnableDefaultLighting so it overrides that method's ambient colour.
                e.AmbientLightColor = new Vector3(0.33f, 0.33f, 0.33f);

                e.World = this.Transform;

                e.View = viewMatrix;
                e.Projection = projectionMatrix;
            }

            mesh.Draw();
        }
    }
}
