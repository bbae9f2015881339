using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.Levels;
using HeroesOfHat.Entity.Triggers;
using HeroesOfHat.Entity.Projectiles;
using HeroesOfHat.Entity.Characters;
namespace HeroesOfHat.Entity.Misc
{
    /// <summary>
    /// Pairs a hero in the fire with the seconds gathered towards that hero's next damage-over-time
    /// tick.
    /// </summary>
    public class heroObjects
    {
        public Hero h;
        public double timeSinceLastTick;
    }
    /// <summary>
    /// Not your typical killbox. Keep track of heroes in the flames with a list and apply damage constantly while they're inside.
    /// When you've exited, remove them from the list.
    /// </summary>
    public class DragonFireKillBox : Trigger, ITriggerTarget
    {
/*private fields to get the job done*/
        private List<heroObjects> heroesInFire;
        private int IDmg;
        private int DotDmg;
        private double DotPeriod;
        Model drawable;

        Model rigidModel;
        Matrix rigidWorld;
        CustomModelAnimation.RootAnimationPlayer rigidRootPlayer;
        CustomModelAnimation.ModelAnimationClip rigidRootClip;
        CustomModelAnimation.RigidAnimationPlayer rigidPlayer;
        CustomModelAnimation.ModelAnimationClip rigidClip;

        bool isPlaying;

        /// <summary>
        /// Constructor for the fire killbox.
        /// Registers itself as its own trigger target, adds itself to the world manager and loads the animated fire model.
        /// </summary>
        /// <param name="model">Model of collisionBox</param>
        /// <param name="position">world position of the modelAABB after undergoing a model transform</param>
        /// <param name="rotation">rotation of the collisionBox and the fire model.</param>
        /// <param name="scale">Scale of the collisionBox.</param>
        /// <param name="manager">The level manager that holds this element.</param>
        /// <param name="initialDamage">Damage dealt when a hero enters the fire.</param>
        /// <param name="dotDamage">Damage dealt each period while a hero stays in the fire.</param>
        /// <param name="secondsBetweenApplications">Seconds between damage applications.</param>
        public DragonFireKillBox(Model model, Vector3 position, Quaternion rotation, Vector3 scale, WorldManager manager, int initialDamage,
                             int dotDamage, double secondsBetweenApplications)
            : base(model, position, rotation, scale, manager)
        {
            // Linking to itself routes this trigger's enter and exit events into its own
            // OnTriggerEnter and OnTriggerExit.
            this.AddLink(this);
            heroesInFire = new List<heroObjects>();
            this.IDmg = initialDamage;
            this.DotDmg = dotDamage;
            this.DotPeriod = secondsBetweenApplications;
            physicsGroup = PhysicsGroup.Trigger;
            manager.AddEntity(this);
            this.drawable = manager.level.Content.Load<Model>("Models/BossLevel/Fire_Animated");
            this.rigidModel = drawable;
            // The drawn fire is raised one unit above position; its translation is overwritten per
            // copy in DrawRigidModel.
            this.rigidWorld = Matrix.CreateScale(1f) * Matrix.CreateFromQuaternion(rotation) * Matrix.CreateTranslation(position + new Vector3(0,1,0));

            // If this model has animation data
            CustomModelAnimation.ModelData data = rigidModel.Tag as CustomModelAnimation.ModelData;
            if (data != null)
            {
                if (data.RootAnimationClips != null && data.RootAnimationClips.ContainsKey("Take 001"))
                {
                    rigidRootClip = data.RootAnimationClips["Take 001"];
                    rigidRootPlayer = new CustomModelAnimation.RootAnimationPlayer();
                    // The root clip loops over frames 0 to 300 at normal speed.
                    rigidRootPlayer.StartClip(
                        rigidRootClip
                        , 0
                        , 300
                        , true
                        , 1.0f
                        , TimeSpan.Zero
                        );
                }

                // If this model has animation data
                if (data.ModelAnimationClips != null && data.ModelAnimationClips.ContainsKey("Take 001"))
                {
                    rigidClip = data.ModelAnimationClips["Take 001"];
                    rigidPlayer = new CustomModelAnimation.RigidAnimationPlayer(rigidModel.Bones.Count);
                    // The mesh clip loops over the same range at 1.5 times speed, matching the
                    // restart in Update.
                    rigidPlayer.StartClip(
                        rigidClip
                        , 0
                        , 300
                        , true
                        , 1.5f
                        , TimeSpan.Zero
                        );
                }
            }

        }
        /// <summary>
        /// Keeps the fire animation running and applies damage over time to the heroes inside.
        /// </summary>
        /// <param name="gameTime">World Time</param>
        public override void Update(GameTime gameTime)
        {
            // Test to see if animation is running
            if (rigidPlayer.CurrentClip == null)
            {
                // Restarts the flame loop if the player reports no current clip, using the same
                // settings as the constructor.
                rigidPlayer.StartClip(
                    rigidClip
                    , 0
                    , 300
                    , true
                    , 1.5f
                    , TimeSpan.Zero
                    );
            }

            /// Update the animation player
            rigidPlayer.Update(gameTime);
            for (int i = 0; i < heroesInFire.Count; i++)
            {
                // Milliseconds is only the millisecond part of ElapsedGameTime, so a frame of 1.2
                // s adds 0.2 s, not 1.2 s.
                heroesInFire[i].timeSinceLastTick += gameTime.ElapsedGameTime.Milliseconds / (double)1000; ;
                // Fires once timeSinceLastTick reaches DotPeriod; with a 0.5 s period and 16 ms
                // frames, about every 32nd frame.
                if (DotPeriod - heroesInFire[i].timeSinceLastTick <= 0)
                {
                    // Resetting to zero drops any overshoot, so ticks drift slightly later than an
                    // exact period.
                    heroesInFire[i].timeSinceLastTick = 0.0;
                    heroesInFire[i].h.ApplyDamage(DotDmg);
                }
            }
            base.Update(gameTime);
        }
        /// <summary>
        /// OnTriggerEnter() is called when someone enters the killbox. Add him to the collection, then deal the initial damage.
        /// </summary>
        /// <param name="trig"></param>
        /// <param name="cause"></param>
        /// <param name="time"></param>
        public void OnTriggerEnter(Trigger trig, WorldEntity cause, GameTime time)
        {
            Hero h = cause as Hero;
            if (h != null)
            {
                // A hero already in the list keeps their current tick timer instead of getting a
                // second entry.
                if (!(ContainsHero(cause)))
                {
                    heroObjects ho = new heroObjects();
                    ho.h = h;
                    ho.timeSinceLastTick = 0.0;
                    heroesInFire.Add(ho);
                }
                // Initial damage is applied on every enter event, even when the hero was already
                // listed.
                h.ApplyDamage(IDmg);
            }
        }

        /// <summary>
        /// OnTriggerExit() is called when someone exits the killbox. Remove him from the collection.
        /// </summary>
        /// <param name="trig"></param>
        /// <param name="cause"></param>
        /// <param name="time"></param>
        public void OnTriggerExit(Trigger trig, WorldEntity cause, GameTime time)
        {
            // Only heroes are ever added, so exits from anything else are ignored.
            if(cause is Hero)
                remove(cause);
        }

        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            DrawRigidModel(rigidModel, rigidPlayer, rigidRootPlayer, viewMatrix, projectionMatrix);
        }

        void DrawRigidModel(
              Model model
              , CustomModelAnimation.RigidAnimationPlayer rigidAnimationPlayer
              , CustomModelAnimation.RootAnimationPlayer rootAnimationPlayer
              , Matrix viewMatrix
              , Matrix projectionMatrix
              )
        {
            Matrix[] rigidTransforms = null;
            if (rigidPlayer != null)
            {
                rigidTransforms = rigidPlayer.GetBoneTransforms();
            }
            // Flame copies are drawn every 4.4 units along X across the trigger box.
            float distanceBetween = 4.4f;
            Vector3 nextPos = Position + new Vector3(.5f, .9f, 0);
            // Starts at the box's minimum X; copies are drawn while X is below AABB.Max.X, so a
            // box narrower than 4.4 still gets one.
            nextPos.X = this.AABB.Min.X;
            while(nextPos.X < AABB.Max.X)
            {
                foreach (ModelMesh mesh in rigidModel.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.EnableDefaultLighting();

                        effect.Projection = projectionMatrix;
                        effect.View = viewMatrix;
                        // Only the translation of rigidWorld is replaced, keeping the rotation set
                        // in the constructor for every copy.
                        rigidWorld.Translation = nextPos;
                        if (rigidTransforms != null)
                        {
                            effect.World = rigidTransforms[mesh.ParentBone.Index] * rigidWorld;
                        }
                        else
                            effect.World = rigidWorld;
                    }
                    mesh.Draw();
                }
                nextPos.X += distanceBetween;
            }
        }
        //returns true if the Hero cause is contained in the list of heroesInFire
        //if not, false
        public bool ContainsHero(WorldEntity cause)
        {
            // Matches by reference against the stored hero.
            foreach (heroObjects h in heroesInFire)
            {
                if (h.h == cause)
                    return true;
            }
            return false;
        }
        //will remove any hero* that matches cause from the heroesInFire list
        public void remove(WorldEntity cause)
        {
            // Breaking right after Remove is required; continuing the foreach over a changed list
            // would throw.
            foreach (heroObjects h in heroesInFire)
            {
                if (h.h == cause)
                {
                    heroesInFire.Remove(h);
                    break;
                }
            }
        }
    }
}
