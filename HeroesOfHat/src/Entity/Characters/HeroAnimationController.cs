/*
 * Drives the hero's skinned model. crossFadeToClip maps a HeroAnimationState to a named clip, sets
 * looping, speed and playback direction for it, and cross-fades the inherited animation controller
 * into that clip. Draw then poses the model with the controller's bone transforms and renders it
 * with one point light. Draw places the model using the hero's position and rotation and tints it
 * while the hero's damage flag is set. The hero reference is shared both ways: Draw reads the
 * hero, and the victory dance writes the hero's rotation.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using XNAnimation.Controllers;
using XNAnimation;
using XNAnimation.Effects;
using HeroesOfHat.Utility;

namespace HeroesOfHat.Entity.Characters
{
    /// <summary>
    /// Builds on AnimatedCharacterController, whose animationController, skinnedModel and
    /// currentAnimation members this class sets each time a clip is chosen or the model is drawn.
    /// </summary>
    public class HeroAnimationController : AnimatedCharacterController
    {
        /// <summary>
        /// Draw reads Position, Rotation and ShowDamageEffect from this hero, and the VictoryDance
        /// case writes its Rotation, so it must not be null.
        /// </summary>
        public Hero hero;

        /// <summary>
        /// Holds the state last passed to crossFadeToClip. It starts as Idle even though the
        /// constructor never plays a clip, so it can read Idle while no clip is set.
        /// </summary>
        public HeroAnimationState animationState = HeroAnimationState.Idle;

        /// <summary>
        /// These are keys into skinnedModel.AnimationClips and must match the model's clip names
        /// exactly. Some constants differ from their clip names: ARCHERWALKPLATFORM is
        /// "ArcherChargedWalk" and VIKINGDASH is "VikingUppercut".
        /// </summary>
        public static readonly string WALK   = "Walk";
        public static readonly string SLAP = "Slap";
        public static readonly string STUN = "Stun";
        public static readonly string IDLE   = "Idle";
        public static readonly string LAYIDLE = "LayIdle";
        public static readonly string JUMP   = "Jump";
        public static readonly string IMPACT = "Impact";
        public static readonly string DIE    = "Die";
        public static readonly string VICTORYDANCE = "VictoryDance";
        public static readonly string PUNCH  = "Punch";
        public static readonly string ROPECLIMB = "RopeClimb";
        public static readonly string ROPECLIMBSTOP = "RopeClimbStop";
        public static readonly string ARCHERSHOT = "ArcherShot";
        public static readonly string ARCHERSHOOTPLATFORM = "ArcherPlatform";
        public static readonly string ARCHERHOLDPLATFORM = "ArcherHoldPlatform";
        public static readonly string ARCHERSTARTPLATFORM = "ArcherStartPlatform";
        public static readonly string ARCHERWALKPLATFORM = "ArcherChargedWalk";
        public static readonly string PLACINGBOMB = "BombDrop";
        public static readonly string THROWINGBOMB = "BombTossEnd";
        public static readonly string THROWBOMBSTART = "BombTossStart";
        public static readonly string THROWBOMBHOLD = "BombTossHold";
        public static readonly string BOMBBLAST = "BombBlast";
        public static readonly string VIKINGDASH = "VikingUppercut";
        public static readonly string FIREBREATH1 = "FireBreath1";
        public static readonly string FIREBREATH2 = "FireBreath2";
        public static readonly string DRAGONSWING = "DragonSwing";
        public static readonly string DRAGONGLIDE = "DragonGlide";
        public static readonly string DRAGONHATDROP = "DragonHatDrop";
        public static readonly string RAISEARMS = "LiftHands";

        /// <summary>
        /// Holds the clip name last chosen by crossFadeToClip. It stays empty until the first call,
        /// and the first lookup needs a state that has a case.
        /// </summary>
        public string name = "";

        /// <summary>
        /// Draw recomputes this on every call, so the 1.0 set in the constructor is never used for
        /// drawing.
        /// </summary>
        public float modelScale;

        /// <summary>
        /// Sets how long CrossFade blends from the current pose into the new clip.
        /// </summary>
        TimeSpan crossFade;

        /// <summary>
        /// Draw assigns this same vector as the light's position every frame; it does not follow
        /// the hero.
        /// </summary>
        Vector3 pointlightspos = new Vector3(0.0f, 2.0f, 2.0f);

        /// <summary>
        /// A half turn about the up axis; the victory dance uses it to face the hero toward the
        /// camera.
        /// </summary>
        private Quaternion rotateToFacing = Quaternion.CreateFromAxisAngle(Vector3.Up, (float)Math.PI);

        /// <summary>
        /// The base constructor receives the model and content manager. This constructor only keeps
        /// the hero and sets the starting speed and fade length; no clip is set until
        /// crossFadeToClip is first called.
        /// </summary>
        public HeroAnimationController(Hero hero, SkinnedModel model, ContentManager content)
            : base(model,content)
        {
            this.hero = hero;
            // This speed applies only until the first crossFadeToClip, which resets the speed.
            this.animationController.Speed = 0.55f;
            this.modelScale = 1.0f;
            // A 1 ms cross-fade is close to an instant cut between clips.
            this.crossFade = TimeSpan.FromMilliseconds(1);
        }

        /// <summary>
        /// Chooses the clip name and playback settings for the state, records the state, then
        /// starts a cross-fade into that clip. Callers switch the hero's animation only through
        /// this method.
        /// </summary>
        public void crossFadeToClip(HeroAnimationState state)
        {
            // Each call first resets looping, speed 1 and forward playback; a case changes only
            // what differs, so no setting carries over from the previous clip.
            this.animationController.LoopEnabled = true;
            this.animationController.Speed = 1.0f;
            this.animationController.PlaybackMode = PlaybackMode.Forward;
            switch (state)
            {
                // Run reuses the Walk clip with the reset defaults: looping, speed 1, forward.
                case HeroAnimationState.Run:
                    this.name = HeroAnimationController.WALK;
                    break;
                case HeroAnimationState.LayIdle:
                    this.name = HeroAnimationController.LAYIDLE;
                    this.animationController.LoopEnabled = true;
                    break;
                case HeroAnimationState.Idle:
                    this.name = HeroAnimationController.IDLE;
                    this.animationController.Speed = 0.25f;
                    // Idle plays backward at a quarter speed.
                    this.animationController.PlaybackMode = PlaybackMode.Backward;
                    break;
                // Jump plays once at half speed, so the clip takes twice its authored length.
                case HeroAnimationState.Jump:
                    this.name = HeroAnimationController.JUMP;
                    this.animationController.LoopEnabled = false;
                    this.animationController.Speed = 0.5f;
                    break;
                case HeroAnimationState.Impact:
                    this.name = HeroAnimationController.IMPACT;
                    this.animationController.LoopEnabled = false;
                    break;
                // Die plays once and runs faster than authored: a clip one second long at speed
                // 1.45 lasts about 0.69 s.
                case HeroAnimationState.Die:
                    this.name = HeroAnimationController.DIE;
                    this.animationController.LoopEnabled = false;
                    this.animationController.Speed = 1.45f;
                    break;
                case HeroAnimationState.VictoryDance:
                    this.name = HeroAnimationController.VICTORYDANCE;
                    this.animationController.LoopEnabled = true;
                    // The victory dance also overwrites the hero's rotation, not just the
                    // animation.
                    this.hero.Rotation = this.rotateToFacing;
                    break;
                case HeroAnimationState.Punch:
                    this.name = HeroAnimationController.PUNCH;
                    this.animationController.LoopEnabled = false;
                    break;
                case HeroAnimationState.RopeClimb:
                    this.name = HeroAnimationController.ROPECLIMB;
                    this.animationController.LoopEnabled = true;
                    break;
                case HeroAnimationState.RopeClimbStop:
                    this.name = HeroAnimationController.ROPECLIMBSTOP;
                    this.animationController.LoopEnabled = true;
                    break;
                // Among the archer clips, start and shoot play once, while hold and charged walk
                // loop until another state is chosen. The shot itself runs at 1.7 times speed.
                case HeroAnimationState.ArcherShot:
                    this.name = HeroAnimationController.ARCHERSHOT;
                    this.animationController.LoopEnabled = false;
                    this.animationController.Speed = 1.7f;
                    break;
                case HeroAnimationState.ArcherShootPlatform:
                    this.name = HeroAnimationController.ARCHERSHOOTPLATFORM;
                    this.animationController.LoopEnabled = false;
                    this.animationController.Speed = 1f;
                    break;
                case HeroAnimationState.ArcherHoldPlatform:
                    this.name = HeroAnimationController.ARCHERHOLDPLATFORM;
                    this.animationController.LoopEnabled = true;
                    this.animationController.Speed = 1f;
                    break;
                case HeroAnimationState.ArcherStartPlatform:
                    this.name = HeroAnimationController.ARCHERSTARTPLATFORM;
                    this.animationController.LoopEnabled = false;
                    this.animationController.Speed = 1f;
                    break;
                case HeroAnimationState.ArcherChargedWalk:
                    this.name = HeroAnimationController.ARCHERWALKPLATFORM;
                    this.animationController.LoopEnabled = true;
                    this.animationController.Speed = 1f;
                    break;
                // Bomb placing plays once at 1.7 times speed. The toss is split into start (once),
                // hold (looping) and end (once), and the blast plays once.
                case HeroAnimationState.PlacingBomb:
                    this.name = HeroAnimationController.PLACINGBOMB;
                    this.animationController.LoopEnabled = false;
                    this.animationController.Speed = 1.7f;
                    break;
                case HeroAnimationState.ThrowingBomb :
                    this.name = HeroAnimationController.THROWINGBOMB;
                    this.animationController.LoopEnabled = false;
                    this.animationController.Speed = 1f;
                    break;
                case HeroAnimationState.ThrowingBombStart :
                    this.name = HeroAnimationController.THROWBOMBSTART;
                    this.animationController.LoopEnabled = false;
                    this.animationController.Speed = 1f;
                    break;
                case HeroAnimationState.ThrowingBombHold :
                    this.name = HeroAnimationController.THROWBOMBHOLD;
                    this.animationController.LoopEnabled = true;
                    this.animationController.Speed = 1f;
                    break;
                case HeroAnimationState.BombBlast :
                    this.name = HeroAnimationController.BOMBBLAST;
                    this.animationController.LoopEnabled = false;
                    this.animationController.Speed = 1f;
                    break;
                // The VikingDash state plays the clip named VikingUppercut, once, at normal speed.
                case HeroAnimationState.VikingDash :
                    this.name = HeroAnimationController.VIKINGDASH;
                    this.animationController.LoopEnabled = false;
                    this.animationController.Speed = 1f;
                    break;
                // The fire-breath and dragon clips play once at normal speed, except the glide,
                // which loops.
                case HeroAnimationState.FireBreath1:
                    this.name = HeroAnimationController.FIREBREATH1;
                    this.animationController.LoopEnabled = false;
                    this.animationController.Speed = 1f;
                    break;
                case HeroAnimationState.FireBreath2:
                    this.name = HeroAnimationController.FIREBREATH2;
                    this.animationController.LoopEnabled = false;
                    this.animationController.Speed = 1f;
                    break;
                case HeroAnimationState.DragonSwing:
                    this.name = HeroAnimationController.DRAGONSWING;
                    this.animationController.LoopEnabled = false;
                    this.animationController.Speed = 1f;
                    break;
                case HeroAnimationState.DragonGlide:
                    this.name = HeroAnimationController.DRAGONGLIDE;
                    this.animationController.LoopEnabled = true;
                    this.animationController.Speed = 1f;
                    break;
                case HeroAnimationState.DragonHatDrop:
                    this.name = HeroAnimationController.DRAGONHATDROP;
                    this.animationController.LoopEnabled = false;
                    this.animationController.Speed = 1f;
                    break;
                // Slap, Stun and RaiseArms are one-shot clips sped up sharply. At speed 3 a clip
                // covers its full length in a third of the time, and at speed 4 in a quarter.
                case HeroAnimationState.Slap:
                    this.name = HeroAnimationController.SLAP;
                    this.animationController.LoopEnabled = false;
                    this.animationController.Speed = 3f;
                    break;
                case HeroAnimationState.Stun:
                    this.name = HeroAnimationController.STUN;
                    this.animationController.LoopEnabled = false;
                    this.animationController.Speed = 4f;
                    break;
                case HeroAnimationState.RaiseArms:
                    this.name = HeroAnimationController.RAISEARMS;
                    this.animationController.LoopEnabled = false;
                    this.animationController.Speed = 3.6f;
                    break;
            }
            // A state with no case leaves name at the previous clip, so that clip is faded into
            // again. Before any clip is set, the empty name fails the dictionary lookup.
            this.animationState = state;
            // animationState is already set when this lookup runs, so if the name is missing from
            // AnimationClips the lookup throws. animationState then names the new state while the
            // old clip keeps playing.
            this.animationController.CrossFade(skinnedModel.AnimationClips[this.name], crossFade);
            // The same clip is recorded as currentAnimation after the fade starts, so the base
            // class sees the clip the controller is blending into.
            this.currentAnimation = skinnedModel.AnimationClips[this.name];
        }

        /// <summary>
        /// Sets the world, camera, bone, colour and light settings on the shared skinned model,
        /// then draws it. All of these are reassigned on every call, so nothing carries over from
        /// an earlier draw.
        /// </summary>
        public void Draw(Matrix viewMatrix, Matrix projectionMatrix, float scale)
        {
            // A scale of 0 means use the default hero scale; any other value overrides it for this
            // draw.
            this.modelScale = HoHConstants.GameConstants.HERO_SCALE;
            if (scale != 0.0f)
                this.modelScale = scale;
            // Scale, then the hero's rotation, then a fixed half turn so the model faces the
            // game's forward direction, then translation to the hero's position.
            this.skinnedModel.World = Matrix.CreateScale(this.modelScale) * Matrix.CreateFromQuaternion(this.hero.Rotation) * Matrix.CreateRotationY((float)Math.PI) * Matrix.CreateTranslation(this.hero.Position);
            this.skinnedModel.View = viewMatrix;
            this.skinnedModel.Projection = projectionMatrix;
            // Bone transforms are read fresh from the controller each draw, so the pose shown is
            // whatever the controller last computed.
            this.skinnedModel.BoneTransforms = this.animationController.SkinnedBoneTransforms;
            // The whole model is tinted red while the damage effect shows; otherwise it uses a
            // light grey diffuse of 0.8.
            if (this.hero.ShowDamageEffect == true)
                this.skinnedModel.DiffuseColor = Color.Red.ToVector3();
            else
                this.skinnedModel.DiffuseColor = new Vector3(0.8f);
            // Full white ambient light combined with the 0.8 diffuse keeps the model bright even
            // away from the point light.
            this.skinnedModel.AmbientLightColor = Vector3.One;
            this.skinnedModel.LightEnabled = true;
            // Only the first point light is enabled, which is why only PointLights[0] is
            // configured below.
            this.skinnedModel.EnabledLights = EnabledLights.One;
            // A single white point light is placed at a fixed position.
            this.skinnedModel.PointLights[0].Color = Vector3.One;
            this.skinnedModel.PointLights[0].Position = pointlightspos;
            this.skinnedModel.Draw();
        }
    }
}
