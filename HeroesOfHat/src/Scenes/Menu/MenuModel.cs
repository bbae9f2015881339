/*
 * Shows one menu model with optional rigid animation read from the model's ModelData tag: a root
 * clip that moves the whole model and a per-bone clip, both named "Take 001". The constructor
 * starts both players but leaves isPlaying false, so UpdateModel does not advance them until
 * PlayClip is called. The Completed event of either player clears isPlaying again. DrawRigidModel
 * combines the current bone and root poses with the fixed placement built in the constructor.
 */
using CustomModelAnimation;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using HeroesOfHat.StateManagement;

namespace HeroesOfHat.Scenes.Menu
{
    public class MenuModel
    {
        private ContentManager content;
        private SceneManager sceneManager;
        public Model model;
        private Model rigidModel;
        /// <summary>
        /// Fixed placement: scale, then a rotation about Y in radians, then translation; e.g. a
        /// rotation of MathHelper.Pi turns the model to face the opposite way.
        /// </summary>
        private Matrix rigidWorld;
        private RootAnimationPlayer rigidRootPlayer;
        private ModelAnimationClip rigidRootClip;
        private RigidAnimationPlayer rigidPlayer;
        private ModelAnimationClip rigidClip;
        private bool isPlaying;
        public Matrix transformMatrix;
        public ModelMesh drawMesh;

        public MenuModel(SceneManager scene, Model model, Vector3 scale, float rotation, Vector3 transform)
        {
            this.sceneManager = scene;
            this.model = model;
            this.rigidModel = model;
            this.rigidWorld = Matrix.CreateScale(scale) * Matrix.CreateRotationY(rotation) * Matrix.CreateTranslation(transform);

            if (this.content == null)
            {
                this.content = this.sceneManager.Game.Content;
            }

            // A model whose Tag is not ModelData, or that has no "Take 001" clip, gets no player
            // and is drawn without animation.
            ModelData modelData = this.rigidModel.Tag as ModelData;
            if (modelData != null)
            {
                if (modelData.RootAnimationClips != null && modelData.RootAnimationClips.ContainsKey("Take 001"))
                {
                    this.rigidRootClip = modelData.RootAnimationClips["Take 001"];
                    this.rigidRootPlayer = new RootAnimationPlayer();
                    this.rigidRootPlayer.Completed += this.rigidPlayer_Completed;
                    this.rigidRootPlayer.StartClip(this.rigidRootClip, 1.0f, System.TimeSpan.Zero);
                }

                if (modelData.ModelAnimationClips != null && modelData.ModelAnimationClips.ContainsKey("Take 001"))
                {
                    this.rigidClip = modelData.ModelAnimationClips["Take 001"];
                    // The player is sized to the model's bone count so that DrawRigidModel can
                    // index its transforms by a mesh's ParentBone.Index.
                    this.rigidPlayer = new RigidAnimationPlayer(this.rigidModel.Bones.Count);
                    this.rigidPlayer.Completed += this.rigidPlayer_Completed;
                    this.rigidPlayer.StartClip(this.rigidClip, 1.0f, System.TimeSpan.Zero);
                }
            }
        }

        /// <summary>
        /// Advances the players only while isPlaying is true and skips any player that is null.
        /// </summary>
        public void UpdateModel(GameTime gameTime)
        {
            if (this.isPlaying)
            {
                if (this.rigidRootPlayer != null)
                {
                    this.rigidRootPlayer.Update(gameTime);
                }

                if (this.rigidPlayer != null)
                {
                    this.rigidPlayer.Update(gameTime);
                }
            }
        }

        public void Draw(Matrix viewMatrix, Matrix projectionMatrix, GameTime gameTime)
        {
            this.DrawRigidModel(this.rigidModel, this.rigidPlayer, this.rigidRootPlayer, viewMatrix, projectionMatrix);
        }

        private void DrawRigidModel(Model model, RigidAnimationPlayer rigidAnimationPlayer, RootAnimationPlayer rootAnimationPlayer,
            Matrix viewMatrix, Matrix projectionMatrix)
        {
            // With no per-bone player each mesh gets only the root and world transforms; with no
            // root player the root transform stays Identity.
            Matrix[] transforms = null;

            if (rigidAnimationPlayer != null)
            {
                transforms = rigidAnimationPlayer.GetBoneTransforms();
            }

            Matrix rootTransform = Matrix.Identity;

            if (rootAnimationPlayer != null)
            {
                rootTransform = rootAnimationPlayer.GetCurrentTransform();
            }

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();

                    effect.Projection = projectionMatrix;
                    effect.View = viewMatrix;

                    if (transforms != null)
                    {
                        // Order: the mesh's bone pose, then the root motion, then the fixed menu
                        // placement.
                        effect.World = transforms[mesh.ParentBone.Index] * rootTransform * this.rigidWorld;
                    }
                    else
                    {
                        effect.World = rootTransform * this.rigidWorld;
                    }
                }

                mesh.Draw();
            }
        }

        /// <summary>
        /// Restarts the per-bone clip from zero if that player exists, otherwise the root clip;
        /// does nothing while already playing.
        /// </summary>
        public void PlayClip()
        {
            if (this.rigidPlayer != null && !this.isPlaying)
            {
                this.rigidPlayer.StartClip(this.rigidClip, 1.0f, System.TimeSpan.Zero);
                this.isPlaying = true;
            }

            if (this.rigidRootPlayer != null && !this.isPlaying)
            {
                this.rigidRootPlayer.StartClip(this.rigidRootClip, 1.0f, System.TimeSpan.Zero);
                this.isPlaying = true;
            }
        }

        /// <summary>
        /// Both players share this handler, so whichever finishes first stops all updates.
        /// </summary>
        private void rigidPlayer_Completed(object sender, System.EventArgs e)
        {
            this.isPlaying = false;
        }

        public bool IsPlaying
        {
            get
            {
                return this.isPlaying;
            }
        }
    }
}
