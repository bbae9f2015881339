/*
 * Gives a hero the chest's hat the first time that hero enters while lacking it, and plays the
 * chest's opening animation and sound once. The chest registers itself as its own trigger target,
 * so its trigger events arrive at its own OnTriggerEnter. That method ignores non-heroes, starts
 * the open clip and sound on first entry, then fills the matching hat slot, equips the hat and
 * rewires the hero's input handlers. Update advances the rigid animation player each frame, and
 * Draw renders the loaded chest model with the bone transforms that player produces.
 */
namespace HeroesOfHat.Entity.Chests
{
    using System;
    using CustomModelAnimation;
    using HeroesOfHat.Audio;
    using HeroesOfHat.Entity.Characters;
    using HeroesOfHat.Entity.Hats;
    using HeroesOfHat.Entity.Triggers;
    using HeroesOfHat.Levels;
    using HeroesOfHat.UI;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    ///     A treasure chest that gives its hat to a hero who opens it and lacks that hat
    /// </summary>
    internal sealed class Chest : Trigger, ITriggerTarget
    {
        /// <summary>
        /// Acts as a template: its type picks the slot and its Model is reused for the new hat, but
        /// this instance is never handed out itself.
        /// </summary>
        private Hat goodie;
        private Model drawable;
        /// <summary>
        /// Holds the same loaded model as drawable; this is the one Draw renders.
        /// </summary>
        private Model rigidModel;
        /// <summary>
        /// Built once in the constructor and never changed, so the chest stays where it was placed.
        /// </summary>
        private Matrix rigidWorld;
        private RootAnimationPlayer rigidRootPlayer;
        private ModelAnimationClip rigidRootClip;
        private RigidAnimationPlayer rigidPlayer;
        private ModelAnimationClip rigidClip;
        private bool isPlaying;
        /// <summary>
        /// Set after the first hero entry, so the open clip and sound run only once.
        /// </summary>
        private bool open;

        /// <summary>
        ///     Constructor
        /// </summary>
        public Chest(Hat hat, Model m, Vector3 position, Quaternion rotation, Vector3 scale, WorldManager engine)
            : base(m, position, rotation, scale, engine)
        {
            // The chest is both the trigger and the target that answers it.
            AddLink(this);
            goodie = hat;
            // The model passed to the base belongs to the trigger; the visible chest is always
            // this content model, whatever m is.
            drawable = engine.level.Content.Load<Model>("Models/treasure_chest");
            rigidModel = drawable;
            // XNA multiplies row vectors, so this scales first, then rotates, then translates.
            rigidWorld = Matrix.CreateScale(scale) * Matrix.CreateFromQuaternion(rotation) * Matrix.CreateTranslation(position);

            // Clips come from the model's Tag; a model without ModelData, or without a Take 001
            // clip, leaves the matching player null.
            ModelData modelData = rigidModel.Tag as ModelData;
            if (modelData != null)
            {
                if (modelData.RootAnimationClips != null && modelData.RootAnimationClips.ContainsKey("Take 001"))
                {
                    rigidRootClip = modelData.RootAnimationClips["Take 001"];
                    rigidRootPlayer = new RootAnimationPlayer();
                    rigidRootPlayer.StartClip(rigidRootClip, 2, 3, false, 1f, TimeSpan.Zero);
                }

                if (modelData.ModelAnimationClips != null && modelData.ModelAnimationClips.ContainsKey("Take 001"))
                {
                    rigidClip = modelData.ModelAnimationClips["Take 001"];
                    rigidPlayer = new RigidAnimationPlayer(rigidModel.Bones.Count);
                    rigidPlayer.StartClip(rigidClip, 1, 38, false, 1f, TimeSpan.Zero);
                    rigidPlayer.StartClip(rigidClip, 2, 3, false, 1f, TimeSpan.Zero);
                }
            }

            open = false;
        }

        /// <summary>
        ///     Opens the chest and hands out the hat when a hero enters
        /// </summary>
        public void OnTriggerEnter(Trigger trig, WorldEntity cause, GameTime time)
        {
            // Only heroes open the chest; any other entity is ignored.
            Hero hero = cause as Hero;
            if (hero == null)
            {
                return;
            }

            if (!open)
            {
                rigidPlayer.StartClip(rigidClip, 1, 38, false, 1f, TimeSpan.Zero);
                AudioManager.PlaySound(AudioManager.OPEN_CHEST);
            }

            // Each hat type has a fixed slot and button: archer uses slot 0 with Hat1, jester uses
            // slot 1 with Hat2, and dragon uses slot 2 with Hat3. A hero whose slot is already
            // filled gets nothing. The goodie stays in the chest, so another hero who lacks the
            // hat can still receive it.
            if (goodie is ArcherHat && hero.hatCollection[0] == null)
            {
                hero.InfoBillboard.SetBillboard(HeroAtlasRegion.Unlock_Archer, 2d);
                hero.InfoBillboard.IsActive = true;
                // The new hat is built for this hero from the goodie's model and the level
                // content.
                hero.hatCollection[0] = new ArcherHat(goodie.Model, hero, WorldManager.level.Content);
                hero.activeHat = hero.hatCollection[0];
                hero.hatCollection[0].Button = hero.owningPlayer.Input.Layout.Hat1;
                // Replaces the value of the first node in each handler list, so the new hat's
                // movement, interaction and control handlers take over from whatever was there.
                hero.MovementHandler.First.Value = new Hero.HeroInputDelegate(hero.hatCollection[0].heroMovementHandler);
                hero.InteractionHandler.First.Value = new Hero.HeroInputDelegate(hero.hatCollection[0].heroInteractionHandler);
                hero.ControlHandler.First.Value = new Hero.HeroInputDelegate(hero.hatCollection[0].heroControlHandler);
            }
            else if (goodie is JesterHat && hero.hatCollection[1] == null)
            {
                hero.InfoBillboard.SetBillboard(HeroAtlasRegion.Unlock_Jester, 2d);
                hero.InfoBillboard.IsActive = true;
                hero.hatCollection[1] = new JesterHat(goodie.Model, hero, WorldManager.level.Content);
                hero.activeHat = hero.hatCollection[1];
                hero.hatCollection[1].Button = hero.owningPlayer.Input.Layout.Hat2;
                hero.MovementHandler.First.Value = new Hero.HeroInputDelegate(hero.hatCollection[1].heroMovementHandler);
                hero.InteractionHandler.First.Value = new Hero.HeroInputDelegate(hero.hatCollection[1].heroInteractionHandler);
                hero.ControlHandler.First.Value = new Hero.HeroInputDelegate(hero.hatCollection[1].heroControlHandler);
            }
            else if (goodie is DragonHat && hero.hatCollection[2] == null)
            {
                hero.InfoBillboard.SetBillboard(HeroAtlasRegion.Unlock_Dragon, 2d);
                hero.InfoBillboard.IsActive = true;
                hero.hatCollection[2] = new DragonHat(goodie.Model, hero, WorldManager.level.Content);
                hero.activeHat = hero.hatCollection[2];
                hero.hatCollection[2].Button = hero.owningPlayer.Input.Layout.Hat3;
                hero.MovementHandler.First.Value = new Hero.HeroInputDelegate(hero.hatCollection[2].heroMovementHandler);
                hero.InteractionHandler.First.Value = new Hero.HeroInputDelegate(hero.hatCollection[2].heroInteractionHandler);
                hero.ControlHandler.First.Value = new Hero.HeroInputDelegate(hero.hatCollection[2].heroControlHandler);
            }

            // Set even when no hat was given, so later entries skip the animation and sound.
            open = true;
        }

        public void OnTriggerExit(Trigger trig, WorldEntity cause, GameTime time)
        {
        }

        /// <summary>
        ///     Updates the state of the chest
        /// </summary>
        public override void Update(GameTime time)
        {
            // Advances the opening clip started on first entry.
            rigidPlayer.Update(time);
            base.Update(time);
        }

        /// <summary>
        ///     Draws the chest
        /// </summary>
        public override void Draw(ref Matrix viewMatrix, ref Matrix projectionMatrix, GameTime gameTime)
        {
            DrawRigidModel(rigidModel, rigidPlayer, rigidRootPlayer, viewMatrix, projectionMatrix);
        }

        private void DrawRigidModel(Model model, RigidAnimationPlayer rigidAnimationPlayer, RootAnimationPlayer rootAnimationPlayer, Matrix viewMatrix, Matrix projectionMatrix)
        {
            // Stays null when no rigid player was created; every mesh then uses the plain chest
            // world matrix.
            Matrix[] boneTransforms = null;
            if (rigidAnimationPlayer != null)
            {
                boneTransforms = rigidAnimationPlayer.GetBoneTransforms();
            }

            foreach (ModelMesh mesh in model.Meshes)
            {
                // The foreach casts each effect to BasicEffect, so a model with any other effect
                // type throws here.
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.Projection = projectionMatrix;
                    effect.View = viewMatrix;
                    if (boneTransforms != null)
                    {
                        // The animated bone transform is applied in chest space first, then the
                        // chest's world matrix places it.
                        effect.World = boneTransforms[mesh.ParentBone.Index] * rigidWorld;
                    }
                    else
                    {
                        effect.World = rigidWorld;
                    }
                }

                mesh.Draw();
            }
        }
    }
}
