/*
 * Acts as a respawn gate: when a Hero enters, it revives each dead hero with lives left at its
 * position and copies missing hats onto that hero from another player's hero. If its Number is
 * higher than WorldManager.LastCheckPoint's, it also refills every hero's lives and health and
 * becomes the new last checkpoint. The constructor loads the drawn model's "Take 001" clips and
 * pauses them on a still pose; entering restarts the rigid clip. Update advances that clip, and
 * DrawRigidModel applies its bone transforms on top of a world matrix built once at construction.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using HeroesOfHat.Levels;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Audio;
using HeroesOfHat.Utility;
using static HeroesOfHat.Utility.HoHConstants;
using CustomModelAnimation;

namespace HeroesOfHat.Entity.Triggers
{
    /// <summary>
    /// Class for the CheckPoint trigger... when a player walks into the CheckPoint the "game"
    /// state should be saved so that when the player dies they respawn here with the same health
    /// and other items as when they passed through the gate.
    /// </summary>
    public class CheckPoint : Trigger, ITriggerTarget
    {
        /// <summary>
        /// Orders checkpoints; refills and the LastCheckPoint update happen only when this value is
        /// strictly greater than the current last checkpoint's.
        /// </summary>
        public int Number { get; set; }

        // The model to draw for the rigged model
        private Model rigidModel;

        // The World transform for the rigged model
        private Matrix rigidWorld;

        // The RootAnimationPlayer used to play the RootAnimation for the rigged model
        private RootAnimationPlayer rigidRootPlayer;

        // The root clip for the rigged animation
        private ModelAnimationClip rigidRootClip;

        // The RigidAnimationPlayer used to play the rigid clip for the rigged model
        private RigidAnimationPlayer rigidPlayer;

        // The rigid clip for the rigged model
        private ModelAnimationClip rigidClip;

        // The flag to check if the button has already played it's animation
        private bool isPlaying;
        private bool hasPlayed;

        public Model drawable;

        #region Constructor

        /// <summary>
        /// The trigger volume takes scl but with Z forced to 5, while the drawn model keeps the
        /// given scl.
        /// </summary>
        public CheckPoint(Model m, Vector3 pos, Quaternion rot, Vector3 scl, WorldManager engine, int number, Model drawable)
            : base(m, pos, rot, new Vector3(scl.X, scl.Y, 5), engine)
        {
            this.AddLink(this);
            this.Number = number;

            rigidModel = drawable;
            // Built once from the constructor arguments, so drawing does not follow later changes
            // to Position.
            rigidWorld = Matrix.CreateScale(scl) * Matrix.CreateFromQuaternion(rot) * Matrix.CreateTranslation(pos);

            ModelData data = rigidModel.Tag as ModelData;
            if (data != null)
            {
                if (data.RootAnimationClips != null && data.RootAnimationClips.ContainsKey("Take 001"))
                {
                    this.rigidRootClip = data.RootAnimationClips["Take 001"];
                    this.rigidRootPlayer = new RootAnimationPlayer();
                    // Started and paused at once, so the root player holds the 100 to 101 range as
                    // a still pose.
                    this.rigidRootPlayer.StartClip(this.rigidRootClip, 100, 101, false, 1f, TimeSpan.Zero);
                    this.rigidRootPlayer.PauseClip();
                }
                if (data.ModelAnimationClips != null && data.ModelAnimationClips.ContainsKey("Take 001"))
                {
                    this.rigidClip = data.ModelAnimationClips["Take 001"];
                    this.rigidPlayer = new RigidAnimationPlayer(this.rigidModel.Bones.Count);
                    // Paused on the 90 to 91 range as the resting pose; OnTriggerEnter restarts
                    // this clip from 90 over a longer range.
                    this.rigidPlayer.StartClip(this.rigidClip, 90, 91, false, 1f, TimeSpan.Zero);
                    this.rigidPlayer.PauseClip();


                }

            }
        }



        #endregion

        /// <summary>
        /// Handles processing of the checkpoint trigger and on-entry causes save states
        /// </summary>
        public void OnTriggerEnter(Trigger trigger, WorldEntity cause, GameTime gameTime)
        {
            Hero player = cause as Hero;
            if (player != null)
            {
                player.ExpressionModule.SetExpression(UI.GoblinExpression.Excitement, 0.25f);
                foreach (Hero hero in WorldManager.level.Heroes)
                {
                    // Revival needs a spare life: a dead hero with Lives 0 stays dead, one with
                    // Lives 2 comes back with 1.
                    if (hero.State == CharacterExclusiveState.Dead && hero.Lives > 0)
                    {
                        hero.State = CharacterExclusiveState.Ready;
                        hero.velocity = Vector3.Zero;
                        hero.Lives -= 1;
                        WorldManager.moveEntity(hero, this.Position);
                        hero.Health = GameConstants.HERO_STARTING_HEALTH;
                        hero.animationController.crossFadeToClip(HeroAnimationState.Idle);
                        hero.ExpressionModule.SetExpression(UI.GoblinExpression.Dead, 0.25f);
                        hero.IsDead = false;

                        //because of the way the hats system is built, copy the hats of
                        //another hero over to the revived hero
                        Hero active = null;
                        // The hat source is the first hero whose player index differs from the
                        // revived one; with no such hero, hat copying is skipped for that hero.
                        foreach (Hero p in WorldManager.level.Heroes)
                        {
                            if (p.owningPlayer.playerIntIndex != hero.owningPlayer.playerIntIndex)
                            {
                                active = p;
                                break;
                            }
                        }
                        if (active == null)
                            continue;

                        for (int i = 0; i < active.hatCollection.Length; i++)
                        {
                            // Only slots the source fills and the revived hero lacks are copied,
                            // so hats the revived hero already has are kept.
                            if (active.hatCollection[i] != null && hero.hatCollection[i] == null)
                            {
                                Type t = active.hatCollection[i].GetType();
                                // The hat type's first constructor is invoked with the source
                                // model, the revived hero and the level content, so each copied
                                // hat type needs a constructor with that shape listed first.
                                Hats.Hat new_hat = (Hats.Hat)t.GetConstructors()[0].Invoke(new object[] 
                                        {active.hatCollection[i].Model, hero, WorldManager.level.Content});
                                hero.hatCollection[i] = new_hat;

                                // Slot 0 also becomes the active hat; slots 0, 1 and 2 bind to
                                // Hat1, Hat2 and Hat3 of the revived hero's own input layout.
                                if (i == 0)
                                {
                                    hero.activeHat = new_hat;
                                    hero.hatCollection[i].Button = hero.owningPlayer.Input.Layout.Hat1;
                                }
                                else if (i == 1)
                                {
                                    hero.hatCollection[i].Button = hero.owningPlayer.Input.Layout.Hat2;
                                }
                                else if (i == 2)
                                {
                                    hero.hatCollection[i].Button = hero.owningPlayer.Input.Layout.Hat3;
                                }

                                // These overwrite the first node of each handler list, so when
                                // several slots are copied, the last one copied is what those
                                // nodes hold.
                                hero.MovementHandler.First.Value = hero.hatCollection[i].heroMovementHandler;
                                hero.InteractionHandler.First.Value = hero.hatCollection[i].heroInteractionHandler;
                                hero.ControlHandler.First.Value = hero.hatCollection[i].heroControlHandler;
                            }
                        }
                    }

                    //Don't want to call add endlessly
                    if (this.Number > WorldManager.LastCheckPoint.Number)
                    {
                        // This runs for every hero in the level, not only revived ones, and the
                        // test stays true for the whole loop because LastCheckPoint changes only
                        // after it; with two heroes the sound plays twice.
                        AudioManager.PlaySound(AudioManager.CHECKPOINT);
                        hero.Lives = GameConstants.HERO_CHECKPOINT_LIVES;
                        hero.Health = GameConstants.HERO_STARTING_HEALTH;
                    }
					
                    // Restarts the rigid clip from 90 to 188 with rate argument 5f; it is
                    // restarted once per hero in the loop.
                    rigidPlayer.StartClip(this.rigidClip, 90, 188, false, 5f, TimeSpan.Zero);
                    hasPlayed = true;
                }
                if (this.Number > WorldManager.LastCheckPoint.Number)
                {
                    // Updated after the loop so every hero got the refill; re-entering this
                    // checkpoint then fails the Number test.
                    WorldManager.LastCheckPoint = this;
                }
            }
        }

        public void OnTriggerExit(Trigger trigger, WorldEntity cause, GameTime gameTime)
        {
            //dont care...
        }

        public override void Update(GameTime time)
        {
            // Only the rigid player advances; the root player is never updated here, so it keeps
            // its paused pose.
            rigidPlayer.Update(time);
            base.Update(time);
        }

        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            DrawRigidModel(rigidModel, rigidPlayer, rigidRootPlayer, viewMatrix, projectionMatrix);
        }


        private void DrawRigidModel(Model model, RigidAnimationPlayer rigidAnimationPlayer, RootAnimationPlayer rootAnimationPlayer, Matrix viewMatrix, Matrix projectionMatrix)
        {
            // Stays null when there is no rigid player, and then each mesh is drawn with
            // rigidWorld alone.
            Matrix[] boneTransforms = null;

            if (rigidPlayer != null)
            {
                boneTransforms = rigidPlayer.GetBoneTransforms();
            }

            foreach (ModelMesh mesh in model.Meshes)
            {

                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.Projection = projectionMatrix;
                    effect.View = viewMatrix;
                    // Each mesh's animated parent-bone transform is applied before rigidWorld, so
                    // the clip moves parts relative to the placed gate.
                    if (boneTransforms != null)
                        effect.World = boneTransforms[mesh.ParentBone.Index] * rigidWorld;
                    else
                        effect.World = rigidWorld;
                }
                mesh.Draw();
            }
        }
    }
}
